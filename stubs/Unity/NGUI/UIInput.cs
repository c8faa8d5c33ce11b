// Stand-in for NGUI's UIInput (a text field): the text typed in, as set by the host.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public string value = string.Empty;
}
