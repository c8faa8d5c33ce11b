using System.Collections;
using UnityEngine;
using SELSALIO.Game.Common.Card;

// the cards in the hand of a seat
public interface IDealCards {
	void SetPlace (int placeId);
	void SetHand (LGMCardHand hand);
	IEnumerator AddCard (Transform card);
	void RepositionAllCards ();
	void ResetCardCount ();
}
