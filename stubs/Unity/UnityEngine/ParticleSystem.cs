// Stand-in for UnityEngine's ParticleSystem: playing it does nothing (nothing is drawn).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;

		public void Play()
		{
		}
	}
}
