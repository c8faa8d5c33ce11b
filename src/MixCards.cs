/*
 * Keeps a registry of the card transforms that start as children of this object, keyed by the
 * number before the first underscore in each child's name, and moves cards between this deck and
 * droppedCards. SetPos binds a card model to its view, RemoveFromDeck trims the deck, and Reset
 * brings every registered card back and re-lays it out through ArrangeCards. Awake sets the static
 * instance that the other methods read, so it must run first.
 */
using System.Collections.Generic;
using SELSALIO.Game.Common.Card;
using UnityEngine;
public class MixCards : MonoBehaviour {

	public static MixCards instance;

	public Transform droppedCards;
	public Dictionary<int, Transform> cards = new Dictionary<int, Transform>();

	void Awake() {

		instance = this;
		// get transform to dictionary
		for (int i = 0; i < transform.childCount; i++) {
			Transform card = transform.GetChild (i);
			// A name like "12_x" gives key 12. A name with no underscore makes Substring throw,
			// and a repeated key makes Add throw.
			int type = SELSALIO.Common.LGCommon.stringToInt (card.name.Substring (0, card.name.IndexOf ('_')));
			instance.cards.Add (type, card);
		}
	}

	public void SetPos(LGMCard iCard) {

		int key = iCard.m_id;
		Transform pos = null;
		// An unknown id leaves pos null, and the call then does nothing.
		instance.cards.TryGetValue(key, out pos);
		if (pos != null) {
			
			pos.localScale = Vector3.one;
			CardController cc = pos.GetComponent<CardController>();
			iCard.m_view = cc;
			cc.m_model = iCard;
			pos.SetAsFirstSibling();
		}
	}

	public void RemoveFromDeck(int cardsCount) {

		int count = transform.childCount;
		// Keeps the first cardsCount children. For example, 36 children and cardsCount 24 moves 12
		// cards. Index cardsCount is reused on each pass because every reparent shifts the next
		// card into that slot.
		int tempCount = count - cardsCount;
		if (tempCount == 0)
			return;
		for (int i = 0; i < tempCount; i ++) {
			var card = transform.GetChild(cardsCount);
			card.SetParent(droppedCards);
			card.position = new Vector3(-10000, -10000, -10000);
		}
	}

	public void Arrange() {

		// Moves the first card to the end before ArrangeCards lays the deck out again.
		transform.GetChild(0).SetAsLastSibling();
		GetComponent<ArrangeCards>().Arrange();
	}

	public void AddTrumpCard(int id) {

		Transform pos = null;
		instance.cards.TryGetValue(id, out pos);

		if (pos == null)
			return;
		pos.SetParent(transform);
		pos.SetAsLastSibling();

		if (Debug.isDebugBuild) {
			print ("TRUMP CARD: " + pos.name);
		}
		
		GetComponent<ArrangeCards>().Arrange();
	}

	public void Reset() {

		Debug.Log ("<b>RESET</b>");

		foreach(KeyValuePair<int, Transform> item in instance.cards) {
			item.Value.SetParent(transform);
			item.Value.localRotation = Quaternion.identity;
			item.Value.localScale = Vector3.one;

			item.Value.GetComponent<CardController>().DisableCard(false);
		}
		SlotController.instance.cardCount = 0;
		TouchScript.instance.droppedCards = 0;
		GetComponent<ArrangeCards>().Arrange();
	}
}
