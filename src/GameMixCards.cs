/*
 * Returns every card of the local game to this deck and shuffles it. The cards are collected once
 * in Awake, then reset to the deck's rotation and scale and enabled again before the shuffle and
 * arrange.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMixCards : MonoBehaviour {

	public static GameMixCards instance;

	private List<Transform> cards = new List<Transform>();

	void Awake () {
		instance = this;
		for (int i = 0; i < transform.childCount; i++) {
			cards.Add(transform.GetChild(i));
		}
	}

	public void Reset () {
		foreach (Transform card in cards) {
			card.SetParent(transform);
			card.localRotation = Quaternion.identity;
			card.localScale = Vector3.one;
			card.GetComponent<GameCardController>().DisableCard(false);
		}
		// Each pass moves a random one of the first i children to the end, which shuffles the
		// whole deck.
		for (int i = transform.childCount; i > 0; i--) {
			transform.GetChild(Random.Range(0, i)).SetAsLastSibling();
		}
		GetComponent<GameArrangeCards>().Arrange();
	}
}
