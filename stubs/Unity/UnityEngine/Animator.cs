// Stand-in for UnityEngine's Animator: playing a state does nothing (nothing is animated).
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public void Play(string stateName)
		{
		}
	}
}
