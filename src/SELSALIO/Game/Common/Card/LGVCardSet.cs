/*
 * Moves every card of a card-set model from one view collection to another and then refreshes
 * both. Each card is removed from the source if there is one, then placed in the destination at
 * the position the model gives for it. The delay is set on both collections before the moves, and
 * the display calls that follow use the same delay.
 */
using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardSet : LGObject
	{
		public float m_delay;
		public LGMCardSet m_model;
		public LGVCardSet ()
		{
		}
		
		public static LGVCardSet set ()
		{
			return new LGVCardSet ();
		}
		
		public static LGVCardSet set (LGMCardSet h)
		{
			return new LGVCardSet () {
				m_model = h
			};
		}
		
		/// <summary>
		/// Moves without delay, but does nothing at all when m_delay is non-zero. A null
		/// fromCollection skips every source-side call.
		/// </summary>
		public void move (ILGVCardCollection fromCollection, ILGVCardCollection toCollection)
		{
			if (m_delay != 0) {
				return;
			}
			
			toCollection.setDelay (0);
			for (int i = 0; i < m_model.cards ().Count; i++) {
				if (fromCollection != null) {
					fromCollection.setDelay (0);
				}
				LGMCard cardModel = m_model.cards () [i];
				if (fromCollection != null) {
					fromCollection.removeCard (cardModel.m_view);
				}
				toCollection.placeCard (cardModel.m_view, m_model.position (cardModel), fromCollection);
			}
			
			if (fromCollection != null) {
				// The display calls run once after all cards have moved, so each collection
				// redraws once.
				fromCollection.displayCardsFrom (0);
			}
			toCollection.displayCardsTo (0);
		}
		
		
		
		/// <summary>
		/// Same as the move above but with the given delay, and it runs whatever m_delay holds.
		/// </summary>
		public void move (ILGVCardCollection fromCollection, ILGVCardCollection toCollection, float delay)
		{
			toCollection.setDelay (delay);
			for (int i = 0; i < m_model.cards ().Count; i++) {
				if (fromCollection != null) {
					fromCollection.setDelay (delay);
				}
				LGMCard cardModel = m_model.cards () [i];
				if (fromCollection != null) {
					fromCollection.removeCard (cardModel.m_view);
				}
				toCollection.placeCard (cardModel.m_view, m_model.position (cardModel), fromCollection);
			}
			
			if (fromCollection != null) {
				fromCollection.displayCardsFrom (delay);
			}
			toCollection.displayCardsTo (delay);
		}
	}
}
