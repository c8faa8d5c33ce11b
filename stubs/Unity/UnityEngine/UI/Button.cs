// Stand-in for UnityEngine.UI.Button (uGUI): a component whose click runs its onClick listeners; interactable is kept.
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
