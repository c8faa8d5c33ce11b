/*
 * Lays out a player's hand in the local game. An added card becomes a child, and every card moves
 * to a row centred on the hand, 0.6 apart, each one a little higher so they stack. SortCards
 * reorders the children before the layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameHandController : MonoBehaviour, ICards {

	[HideInInspector]
	public int cardCount;

	private float cardThick = 0.01f;
	private float deltaPos = 0.6f;
	private string[] suits = { "Spade", "Club", "Diamond", "Heart" };

	public IEnumerator AddCard (Transform card) {
		card.SetParent(transform);
		RepositionAllCards();
		yield return new WaitForSeconds(0.1f);
	}

	public void RepositionAllCards () {
		cardCount = transform.childCount;
		// This is the offset of the first card that centres the row. With 3 cards it is -0.6,
		// giving -0.6, 0 and 0.6.
		float const1 = (deltaPos - deltaPos * cardCount) / 2;
		for (int i = 0; i < cardCount; i++) {
			Vector3 newPos = transform.position + new Vector3(const1 + i * deltaPos, cardThick * i, 0);
			transform.GetChild(i).GetComponent<GameCardController>().MovePlayerCard(newPos, transform.rotation);
		}
	}

	// by suit and value, trumps last
	public void SortCards () {
		List<Transform> cards = new List<Transform>();
		foreach (Transform card in transform) {
			cards.Add(card);
		}
		cards.Sort((a, b) => SortValue(a).CompareTo(SortValue(b)));
		foreach (Transform card in cards) {
			card.SetAsLastSibling();
		}
		RepositionAllCards();
	}

	/// <summary>
	/// Trumps, with points over 100, sort after every suit at 400 + points - 100. Other cards sort
	/// by the index of the suit after '_' times 100, plus points.
	/// </summary>
	private int SortValue (Transform card) {
		int points = LocalGameController.instance.CharToPoints(card.name);
		if (points > 100) {
			return 400 + points - 100;
		}
		return System.Array.IndexOf(suits, card.name.Split('_')[1]) * 100 + points;
	}
}
