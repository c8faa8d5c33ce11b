// Stand-in for UnityEngine's RectTransform: the size of a uGUI rectangle and its position against its anchors, kept
// as a component of its own (the GameObject's place in the hierarchy stays on its Transform).
namespace UnityEngine
{
	public sealed class RectTransform : Component
	{
		public Vector2 sizeDelta { get; set; }

		public Vector2 anchoredPosition { get; set; }
	}
}
