using UnityEngine;

public class SlotController : MonoBehaviour {

	public static SlotController instance;
	[HideInInspector]
	public int cardCount;			// cards of the lead

	void Awake () {
		instance = this;
	}
}
