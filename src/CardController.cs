using System.Collections;
using UnityEngine;
using SELSALIO.Game.Common.Card;

// a card of the online game, the view of its LGMCard
public class CardController : GameCardController, ILGVCard {

	public LGMCard m_model;

	public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position, float delay)
	{
		if (fromCollection != null) {
			fromCollection.removeCard(this);
			fromCollection.displayCardsFrom(delay);
		}
		if (toCollection != null) {
			toCollection.placeCard(this, position, fromCollection);
			toCollection.displayCardsTo(delay);
		}
	}

	// to the trick pile
	public IEnumerator Move(Transform target)
	{
		return Move(transform, target);
	}
}
