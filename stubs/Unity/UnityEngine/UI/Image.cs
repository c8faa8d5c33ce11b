// Stand-in for UnityEngine.UI's Image: it keeps its sprites.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite sprite { get; set; }

		public Sprite overrideSprite { get; set; }
	}
}
