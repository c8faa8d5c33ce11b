// Stand-in for UnityEngine.UI.Text (uGUI): a component holding its string and font.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; }
		public Font font { get; set; }
	}
}
