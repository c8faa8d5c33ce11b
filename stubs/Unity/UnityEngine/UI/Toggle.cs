// Stand-in for UnityEngine.UI's Toggle: it keeps its state.
namespace UnityEngine.UI
{
	public class Toggle : MonoBehaviour
	{
		public bool isOn { get; set; }

		public bool interactable { get; set; } = true;
	}
}
