/*
 * Places the table slots of the local game. Every player owns four consecutive slots, counted from
 * the player who leads. Each group spreads its slots to fit the cards of the lead.
 */
using System.Collections;
using UnityEngine;

public class GameSlotController : MonoBehaviour {

	public static GameSlotController instance;
	[HideInInspector]
	public int cardCount;			// cards of the lead
	public float slotWidth = 0.5f;

	private Vector3[] startPos;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Start runs after every Awake, so TouchControls.instance is set. The base positions stored
	/// here are what every spread starts from.
	/// </summary>
	void Start () {
		Transform targets = TouchControls.instance.targets;
		startPos = new Vector3[targets.childCount];
		for (int i = 0; i < targets.childCount; i++) {
			startPos[i] = targets.GetChild(i).localPosition;
		}
	}

	// every player has 4 slots, in turn order from the player who leads
	public int FirstSlot (int player) {
		int n = LocalGameController.instance.playerCount;
		// With 3 players and player 2 leading, player 0 gets slot 4 and player 2 gets slot 0.
		return (player - TouchControls.instance.startPlayer + n) % n * 4;
	}

	public int CardsOnSlots (int player) {
		Transform targets = TouchControls.instance.targets;
		int first = FirstSlot(player);
		int count = 0;
		for (int i = first; i < first + 4; i++) {
			count += targets.GetChild(i).childCount;
		}
		return count;
	}

	public int GetFreeSlot () {
		Transform targets = TouchControls.instance.targets;
		int first = FirstSlot(TouchControls.instance.nextPlayer);
		int i = first;
		// The search stops at the fourth slot even when it is full, so the result always lies
		// within the player's group.
		while (i < first + 3 && targets.GetChild(i).childCount > 0) {
			i++;
		}
		return i;
	}

	public void ResetSlot () {
		StartCoroutine(MoveSlots(0, false));
	}

	public void MoveSlots (int n) {
		// A lead of n cards uses slots 0..n-1 of each group.
		StartCoroutine(MoveSlots(n - 1, true));
	}

	// spreads the slots 0..n of every player side by side
	public IEnumerator MoveSlots (int n, bool animate) {
		Transform targets = TouchControls.instance.targets;
		float counter = animate ? 0f : 1f;
		while (true) {
			for (int i = 0; i < targets.childCount; i++) {
				int k = i % 4;
				// The used slots are centred. For n = 2 (three slots) the offsets are -1, 0 and 1
				// slot widths, and unused slots go back to their base.
				Vector3 end = startPos[i] + new Vector3(k <= n ? slotWidth * (k - n / 2f) : 0f, 0, 0);
				targets.GetChild(i).localPosition = Vector3.Lerp(targets.GetChild(i).localPosition, end, counter);
			}
			// Without animation the counter starts at 1, so the first pass snaps into place.
			// Otherwise the lerp grows by 0.1 each frame until it reaches 1.
			if (counter >= 1f) yield break;
			counter += 0.1f;
			yield return null;
		}
	}
}
