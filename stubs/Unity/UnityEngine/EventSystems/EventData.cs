// Stand-in for UnityEngine.EventSystems' event data (BaseEventData, PointerEventData): what an input event hands to
// its receiver; a pointer event carries the pointer's screen position.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
	}
}
