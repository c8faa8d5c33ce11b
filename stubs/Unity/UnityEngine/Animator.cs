// Stand-in for UnityEngine's Animator: playing a state or setting a parameter does nothing (nothing is animated).
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public void Play(string stateName)
		{
		}

		public void SetInteger(string name, int value)
		{
		}
	}
}
