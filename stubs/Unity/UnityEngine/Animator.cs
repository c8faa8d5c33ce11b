// Stand-in for UnityEngine's Animator: setting a parameter does nothing (nothing is animated).
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public void SetInteger(string name, int value)
		{
		}
	}
}
