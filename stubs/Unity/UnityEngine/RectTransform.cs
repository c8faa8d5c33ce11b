// Stand-in for UnityEngine's RectTransform: the rectangle's size as a component of its own (the GameObject's
// hierarchy stays on its Transform).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
	}
}
