// Stand-in for UnityEngine.UI (uGUI). So far only Text, a component holding its string.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; }
		public Font font { get; set; }
	}
}
