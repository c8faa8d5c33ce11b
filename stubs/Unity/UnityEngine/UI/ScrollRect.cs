// Stand-in for UnityEngine.UI.ScrollRect (uGUI): holds its scroll position (0 bottom .. 1 top); nothing scrolls.
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition { get; set; }
	}
}
