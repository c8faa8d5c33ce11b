using UnityEngine;
using SELSALIO.Game.Common.Card;

// the table: four slots for every player of the trick, in the order the players lay their cards
public class DeckController : MonoBehaviour, ILGVCardCollection {

	public static DeckController instance;
	[HideInInspector]
	public bool isCombo;			// a combination was laid on the table

	private int[] places;			// the place whose cards lie in each four slots

	void Awake () {
		instance = this;
		places = new int[transform.childCount / 4];
	}

	// the card of column pos / placeCount laid by the pos % placeCount-th player of the trick
	public void placeCard (ILGVCard card, int pos, ILGVCardCollection collection) {
		int slot = RVMath.GetPos(pos);
		CardController cc = card as CardController;
		Transform target = transform.GetChild(slot);
		cc.transform.SetParent(target);
		cc.MovePlayerCard(target.position, target.rotation);
		if (collection is HandController) places[slot / 4] = (collection as HandController).place;
		if (slot < 4) SlotController.instance.cardCount = slot + 1;
		GameRevolver.instance.endRound = false;
	}

	// the cards of the player who takes the trick so far stay bright
	public void SetWinner (int player) {
		for (int i = 0; i < transform.childCount; i++) {
			foreach (CardController card in transform.GetChild(i).GetComponentsInChildren<CardController>()) {
				card.DisableCard(places[i / 4] != player + 1);
			}
		}
	}

	public void removeCard (ILGVCard card) {
	}

	public void setDelay (float delay) {
	}

	public void displayCardsTo (float delay) {
	}

	public void displayCardsFrom (float delay) {
	}

	public void clean () {
		SlotController.instance.cardCount = 0;
	}

	public void cleanImmediate () {
		clean();
	}
}
