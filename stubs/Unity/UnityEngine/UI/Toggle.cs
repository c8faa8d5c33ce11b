// Stand-in for UnityEngine.UI.Toggle (uGUI): a component holding its on/off state.
namespace UnityEngine.UI
{
	public class Toggle : MonoBehaviour
	{
		public bool isOn { get; set; }
	}
}
