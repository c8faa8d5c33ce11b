// Stand-in for UnityEngine.UI.Image (uGUI): a component showing a sprite (overrideSprite over the sprite it has).
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite overrideSprite { get; set; }
	}
}
