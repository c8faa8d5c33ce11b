// Stand-in for UnityEngine's Animator: playing a state or setting a parameter does nothing (nothing is animated);
// the playback speed is kept.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;

		public void Play(string stateName)
		{
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
		}

		public void SetInteger(string name, int value)
		{
		}
	}
}
