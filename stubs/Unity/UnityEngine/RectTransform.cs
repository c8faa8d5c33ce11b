// Stand-in for UnityEngine's RectTransform: the position of a uGUI rectangle against its anchors, kept as a
// component of its own (the GameObject's place in the hierarchy stays on its Transform).
namespace UnityEngine
{
	public sealed class RectTransform : Component
	{
		public Vector2 anchoredPosition { get; set; }
	}
}
