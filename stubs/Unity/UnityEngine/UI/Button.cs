// Stand-in for UnityEngine.UI's Button: its onClick listeners run when the host invokes them; interactable is kept.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public bool interactable { get; set; } = true;

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}
}
