// Stand-in for UnityEngine.UI.Image (uGUI): a component showing a sprite.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite overrideSprite { get; set; }
	}
}
