// Stand-in for UnityEngine.UI.Image (uGUI): a component showing a sprite; nothing of it is read yet.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
	}
}
