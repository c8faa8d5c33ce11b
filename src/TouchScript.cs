using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Card;

// the user's taps on the cards of his hand: a lead of one card or of cards of one suit, an answer, a combination
public class TouchScript : MonoBehaviour {

	public static TouchScript instance;

	public Button bTurn;				// ends a lead of several cards
	public Button bCombination;			// lays the combination of the hand

	public bool touchEnabled = true;
	[HideInInspector]
	public float waitTime;				// the taken trick still lies on the table
	[HideInInspector]
	public int droppedCards;			// my cards laid on the table in this turn

	private List<CardController> dropped = new List<CardController>();
	private List<int> combo;
	private bool sent;

	void Awake () {
		instance = this;
		bTurn.onClick.AddListener(ButtonTurn);
		bCombination.onClick.AddListener(ButtonCombination);
	}

	void Update () {
		if (!touchEnabled || waitTime > 0 || sent || !Input.GetMouseButtonDown(0)) return;

		RaycastHit raycastHit;
		Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycastHit);
		Collider collider = raycastHit.collider;
		if (collider == null || collider.tag != "Card" || !GameRevolver.instance.IsMyTurn()) return;

		CardController card = collider.GetComponent<CardController>();
		if (Hand().Contains(card.m_model) && !dropped.Contains(card)) Drop(card);
	}

	void Drop (CardController card) {
		bool lead = GameRevolver.instance.endRound;
		if (lead && dropped.Count > 0 && dropped[0].m_model.m_suit != card.m_model.m_suit) return;

		dropped.Add(card);
		droppedCards = dropped.Count;
		Transform slot = DeckController.instance.transform.GetChild(RVMath.GetPos(RVMath.placeCount * (droppedCards - 1) + Bura().playerInRound()));
		card.transform.SetParent(slot);
		card.MovePlayerCard(slot.position, slot.rotation);
		(GameRevolver.instance.myCollection as IDealCards).RepositionAllCards();

		if (lead ? Hand().FindAll(c => c.m_suit == card.m_model.m_suit).Count == droppedCards : droppedCards == SlotController.instance.cardCount) {
			ButtonTurn();
		} else {
			bTurn.interactable = lead;
		}
	}

	public void ButtonTurn () {
		if (dropped.Count == 0 || sent) return;
		sent = true;
		bTurn.interactable = false;
		bCombination.interactable = false;
		Bura().turn(string.Join(",", dropped.ConvertAll(c => c.m_model.m_id.ToString())));
	}

	public void ButtonCombination () {
		if (combo == null || sent) return;
		sent = true;
		bTurn.interactable = false;
		bCombination.interactable = false;
		Bura().combo(string.Join(",", combo.GetRange(2, combo.Count - 2).ConvertAll(id => (-id).ToString())), combo[1]);
	}

	// my turn: my cards lying on the table and not played yet
	public void DropCheck () {
		dropped.Clear();
		foreach (CardController card in DeckController.instance.GetComponentsInChildren<CardController>()) {
			if (Hand().Contains(card.m_model)) dropped.Add(card);
		}
		droppedCards = dropped.Count;
		sent = false;
		bTurn.interactable = dropped.Count > 0 && GameRevolver.instance.endRound;
		bCombination.interactable = false;
	}

	// my lead on an empty table: the combination of my hand, if any, is offered
	public void CheckMax () {
		combo = null;
		int seat = GameRevolver.instance.m_adapterHelper.m_myPlace - 1;
		foreach (List<int> avail in Bura().getAvail()) {
			if (avail[0] == seat && avail[avail.Count - 1] < 0) combo = avail;
		}
		bCombination.interactable = combo != null && !sent && dropped.Count == 0;
	}

	LGMBura Bura () {
		return GameRevolver.instance.m_model as LGMBura;
	}

	List<LGMCard> Hand () {
		return (GameRevolver.instance.m_model.placeMy() as LGMBuraPlace).m_hand.cards();
	}
}
