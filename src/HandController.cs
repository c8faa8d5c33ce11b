/*
 * Shows a seat's hand in the online game as a card collection view. placeCard parents a card here
 * and lays out the row again, removeCard unparents it, and displayCardsFrom lays out the cards
 * left. SetHand must come before any layout, because the hand model sets the order of the
 * children.
 */
using System.Collections;
using UnityEngine;
using SELSALIO.Game.Common.Card;

// the hand of a seat: the cards of its LGMCardHand side by side, in the order of the hand
public class HandController : MonoBehaviour, IDealCards, ILGVCardCollection {

	[HideInInspector]
	public int place;
	[HideInInspector]
	public int cardCount;

	private float cardThick = 0.01f;
	private float deltaPos = 0.6f;
	private LGMCardHand hand;

	public void SetPlace (int placeId) {
		place = placeId;
	}

	public void SetHand (LGMCardHand cards) {
		hand = cards;
	}

	public void ResetCardCount () {
		cardCount = 0;
	}

	public IEnumerator AddCard (Transform card) {
		card.SetParent(transform);
		RepositionAllCards();
		yield return new WaitForSeconds(0.1f);
	}

	public void RepositionAllCards () {
		// Each card still parented here moves last in the model's order, so children follow the
		// hand. Cards missing from the model end up first.
		foreach (LGMCard c in hand.cards()) {
			CardController card = c.m_view as CardController;
			if (card != null && card.transform.parent == transform) card.transform.SetAsLastSibling();
		}
		cardCount = transform.childCount;
		// With 4 cards the first card sits at -0.9, and the rest follow 0.6 apart.
		float const1 = (deltaPos - deltaPos * cardCount) / 2;
		for (int i = 0; i < cardCount; i++) {
			Vector3 newPos = transform.position + new Vector3(const1 + i * deltaPos, cardThick * i, 0);
			transform.GetChild(i).GetComponent<CardController>().MovePlayerCard(newPos, transform.rotation);
		}
	}

	public void placeCard (ILGVCard card, int pos, ILGVCardCollection collection) {
		StartCoroutine(AddCard((card as CardController).transform));
	}

	public void removeCard (ILGVCard card) {
		(card as CardController).transform.SetParent(null);
	}

	public void setDelay (float delay) {
	}

	public void displayCardsTo (float delay) {
	}

	public void displayCardsFrom (float delay) {
		RepositionAllCards();
	}

	public void clean () {
	}

	public void cleanImmediate () {
	}
}
