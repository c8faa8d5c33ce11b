/*
 * Lays out a hand as straight or slightly tilted rows of overlapping cards inside a template
 * widget, wrapping to further rows after HandMaxCardsInRow cards. Rows step downward, and cards
 * advance left or right as set by the m_nextCardInRowPosition bit flags. Optional suit gaps,
 * centring and a spacing cap change the step between cards.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardHandLine : LGVCardHand
	{          
		/// <summary>
		/// Row limit shared by every line hand and by the active hand's row split.
		/// </summary>
		public static  int HandMaxCardsInRow = 18;
		public bool m_straight;
		public bool m_groupSuits;
		public int m_centerOffset;
		public int m_maxOffset;
		public int m_minOffset;
		public int m_nextCardInRowPosition;
		public bool m_avatarTopmost;
		/// <summary>
		/// Bit flags, combined with OR in m_nextCardInRowPosition.
		/// </summary>
		public static int NEXT_CARD_LEFT = 1;
		public static int NEXT_CARD_RIGHT = 2;
		public static int NEXT_CARD_ABOVE = 4;
		public static int NEXT_CARD_UNDER = 8;

		public LGVCardHandLine ()
		{
		}
		
		/// <summary>
		/// Same setup as LGVCardHandActive.handA without the swipe and drag options, and the hand
		/// is left inactive.
		/// </summary>
		public static  LGVCardHandLine hand (LGMCardHand f, string prefabName, LGVGame parent,LGVGamePlace place, string cardName, string templateName, Dictionary<string, int> props)
		{
			UnityEngine.Object resource = UnityEngine.Resources.Load (LGApplication.getPathToPrefab (prefabName));
			
			GameObject g = parent.addSubview (resource);
			
			LGVCardHandLine h = g.GetComponent<LGVCardHandLine> ();
			
			h.m_owner = parent;
			
			h.m_player = place;
			

			UIWidget te = parent.find<UIWidget> (templateName);
			
			h.scaleTo (te.localSize.x / h.GetComponent<UIWidget> ().localSize.x, te.localSize.y / h.GetComponent<UIWidget> ().localSize.y);
			h.transform.localPosition = te.transform.localPosition;
			
			h.m_cardTemplate = te.transform.FindChild ("card").GetComponent<UIWidget> ();
			h.m_cardPrefabName = cardName;
			h.m_model = f;
			f.m_view = h;

			h.m_view = te.GetComponent <UIWidget> ();
			
			h.m_nextCardInRowPosition = NEXT_CARD_RIGHT | NEXT_CARD_ABOVE;
			h.m_centerOffset = 0;
			
			if (props != null) {
				foreach (string prop_name in props.Keys) {
					if (prop_name == "m_groupSuits") {
						h.m_groupSuits = props [prop_name] > 0;
					} else if (prop_name == "m_straight") {
						h.m_straight = props [prop_name] > 0;
					} else if (prop_name == "m_centerOffset") {
						h.m_centerOffset = props [prop_name];
					} else if (prop_name == "m_minOffset") {
						h.m_minOffset = props [prop_name];
					} else if (prop_name == "m_maxOffset") {
						h.m_maxOffset = props [prop_name];
					} else if (prop_name == "m_nextCardInRowPosition") {
						h.m_nextCardInRowPosition = props [prop_name];
					}
					else if (prop_name == "m_avatarTopmost") {
						h.m_avatarTopmost = props [prop_name] > 0;
					}
					
				}
			}
			
			
			if (f.cards ().Count != 0) {
				h.restore ();
			}
			
			h.m_active = false;
			return h;
		}
		
		public override List<LGVCard> placeCards (List<LGVCard> pieceArray)
		{
			
			int n = pieceArray.Count;
			
			if (n < 1) {
				logMsg ("no cards");
				return pieceArray;
			}
			
			// With more than one row, the first row is raised to the front.
			if (n > HandMaxCardsInRow) {
				for (int i = 0; i < HandMaxCardsInRow; i++) {
					LGVCard card = pieceArray [i];
					m_owner.bringSubviewToFront (card);
				}
				
			}
			
			// Raising the cards in reverse order leaves the first card on top.
			if ((m_nextCardInRowPosition & NEXT_CARD_UNDER) > 0) {
				for (int i = n - 1; i > -1; i--) {
					LGVCard card = pieceArray [i];
					m_owner.bringSubviewToFront (card);
				}
			}
			
			int y, x, card_width, card_height;
			
			int card_min_side = (int)Mathf.Max (m_cardTemplate.localSize.x, m_cardTemplate.localSize.y);
			
			int card_max_side = (int)Mathf.Min (m_cardTemplate.localSize.x, m_cardTemplate.localSize.y);
			
			int dx;
			
			int dy = card_max_side;
			
			card_width = card_min_side;
			card_height = card_max_side;
			
			
			x = (int)this.x ();
			y = (int)this.y ();
			
			int width = (int)m_view.localSize.x;
			int height = (int)m_view.localSize.y;

			// Moves x to the left edge of the row; with NEXT_CARD_LEFT it moves to the right end
			// instead, and dx is negated later.
			x -= (width-dy)/2;
			
			if ((m_nextCardInRowPosition & NEXT_CARD_LEFT) > 0) {
				x += width - dy;
			}
			
			// If the view is taller than card_width, the baseline is raised by the difference.
			y += (height > card_width ? height : card_width) - card_width;
			
			// Vertical spacing between successive rows.
			dy = card_width / 3 + 5;
			
			int row_cards = 0;
			if (n > HandMaxCardsInRow) {
				row_cards = HandMaxCardsInRow;
			} else {
				row_cards = n;
			}
			
			if (row_cards < 2) {
				dx = 0;
			} else {
				if(m_groupSuits){
					bool s = false;
					bool h = false;
					bool c = false;
					bool d = false;
					int mod = 0;
					foreach(LGVCard card in pieceArray){
						if(card.m_model.m_suit == LGCardSuit.LGCardSuitClubs){
							c = true;
						}
						if(card.m_model.m_suit == LGCardSuit.LGCardSuitSpades){
							s = true;
						}
						if(card.m_model.m_suit == LGCardSuit.LGCardSuitHearts){
							h = true;
						}
						if(card.m_model.m_suit == LGCardSuit.LGCardSuitDiamonds){
							d = true;
						}
					}
					if(s){
						mod++;	
					}
					if(h){
						mod++;	
					}
					if(d){
						mod++;	
					}
					if(c){
						mod++;	
					}
					// Each suit present adds one gap's width for the break between suits. For
					// example, 10 cards in 2 suits give (width − card_height)/10: 9 card steps
					// plus 1 suit gap.
					dx = (width - card_height) / (row_cards - 2 + mod);
				}
				else{
					// For example, width 600, card_height 60 and 10 cards give 540/9 = 60. The
					// default cap of card_height + 3 = 63 leaves it unchanged.
					dx = (width - card_height) / (row_cards - 1);
				}
				
				
				int maxDx;
				
				if (m_maxOffset > 0) {
					maxDx = card_height * m_maxOffset / 100;
				} else {
					maxDx = card_height + 3;
				}
				if (dx > maxDx) {
					dx = maxDx;
				}
				
			}
			
			
			int cnt1 = n;
			int j = 0;
			
			
			
			int dcx =0;
			int doy = 0;
			
			if((m_nextCardInRowPosition & NEXT_CARD_LEFT) > 0)
			{
				dx *= -1;
			}
			
			while(cnt1>0){
				dcx = 0;
				if (m_centerOffset > 0) {
					// Centres the row's span, dx × (cards − 1) + card_height, on m_centerOffset,
					// with a floor of 0. For example, offset 300, dx 40 and 5 cards give 300 − 110
					// = 190.
					dcx = m_centerOffset - (dx * (Mathf.Min (row_cards, cnt1)-1) + card_height) / 2;
					if (dcx < 0) {
						dcx = 0;
					}
				}

					
				for (int i = 0; i < row_cards; i++, cnt1--, dcx += dx) {
					LGVCard card = pieceArray [j];
					if(m_groupSuits && j>0){
						LGVCard another_card = pieceArray [j-1];
						if(card.m_model.m_suit != another_card.m_model.m_suit){
							dcx += dx;
						}
					}
					j++;
					// continue still runs the loop increment, so a frozen card keeps its slot and
					// the cards after it do not shift.
					if (card.freezed)
						continue;
				
					UIWidget w = card.find<UIWidget> ();
			
					// Cards already at their target are not animated again.
					if (card.transform.localPosition.x == x + dcx && card.transform.localPosition.y == y + doy) {
				
					} else {
						if (m_straight) {
							card.rotateTo (0, card.m_animationDuration);
							card.scaleTo (card_max_side / w.localSize.x, card_min_side / w.localSize.y, m_immediate ? 0 : card.m_animationDuration);
							card.moveTo (x + dcx, y + doy, m_immediate ? 0 : card.m_animationDuration);
							card.alphaTo (1, m_immediate ? 0 : card.m_animationDuration);
						} else {
							// A non-straight hand tilts each card by LGCommon.getRnd(0,5) and
							// raises it to the front.
							float rot = LGCommon.getRnd (0,5);
							card.rotateTo (rot, card.m_animationDuration);
							card.scaleTo (card_max_side / w.localSize.x, card_min_side / w.localSize.y, m_immediate ? 0 : card.m_animationDuration);
							card.moveTo (x + dcx, y + doy, m_immediate ? 0 : card.m_animationDuration);
							card.alphaTo (1, m_immediate ? 0 : card.m_animationDuration);
					
							m_owner.bringSubviewToFront (card);
						}
				
					}
					card.placed = true;
			
			
				}
			
				doy -= dy;
				// The final row shrinks to the remaining count. For example, 20 cards give a row
				// of 18 and then a row of 2.
				if (row_cards > cnt1) {
					row_cards = cnt1;
				}
			}

			if (m_avatarTopmost) {
				m_owner.bringSubviewToFront (m_player);
			}
			
			return pieceArray;
			
		}
	}
}
