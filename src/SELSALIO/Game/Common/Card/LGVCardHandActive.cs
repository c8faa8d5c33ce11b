/*
 * Connects a player's card hand on screen to touch input, so a card can be picked, swiped or
 * dragged onto a target place. A press on a card makes it the current card and sets
 * m_interfaceState to 1. Horizontal motion in state 1 hands the selection on to a neighbouring
 * card. Lifting the finger by more than a quarter of a card's height moves to state 2, where the
 * touch becomes either a swipe through the gesture recognizer or a drag over m_availCards. Release
 * or cancel clears the selection, and a drag that ends on a target goes to the owner's onDrag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardHandActive : LGVCardHandLine
	{
		public bool m_swiping;
		public bool m_dragging;
		protected LGVCard m_currentCard;
		protected Vector2 m_currentOld;
		protected Vector2 m_targetOld;
		protected bool m_correct;
		/// <summary>
		/// Index of the m_availCards entry the dragged card is over; it is read only while
		/// m_correct is true.
		/// </summary>
		protected int m_correctPlace;
		protected bool m_currentIsSelected;
		/// <summary>
		/// Result of the owner's setAvailablePlacesForCard at press time; when true, lifting the
		/// card starts a swipe instead of a drag.
		/// </summary>
		protected bool m_willSwipe;
		/// <summary>
		/// 0 means no active press, 1 means pressed and scrubbing along the row, and 2 means lifted
		/// past a quarter card height.
		/// </summary>
		protected int m_interfaceState;
		/// <summary>
		/// Raised only around the card end/begin pair in touchesMoved, so that re-selecting the
		/// same card does not scale it up again.
		/// </summary>
		protected bool m_scale;
		
		private LGVSvipeGestureRecognizer m_recognizer;
		
		
		public List<LGVCard> m_availCards;
		/// <summary>
		/// The first HandMaxCardsInRow cards, rebuilt by placeCards; m_row2 holds the overflow.
		/// </summary>
		protected List<LGVCard> m_row1;

		
		protected List<LGVCard> m_row2;

		public LGVCardHandActive ()
		{
		}
		
		/// <summary>
		/// Builds the hand from a prefab and sizes and places it to match the widget named
		/// templateName. It applies any known keys in props (values above 0 turn flags on) and
		/// registers the hand as an active object. It lays out existing cards and then attaches a
		/// swipe recognizer that targets this hand.
		/// </summary>
		public static LGVCardHandActive handA (LGMCardHand f, string prefabName, LGVGame parent, LGVGamePlace place, string cardName, string templateName, Dictionary<string, int> props)
		{
			UnityEngine.Object resource = UnityEngine.Resources.Load (LGApplication.getPathToPrefab (prefabName));
			
			GameObject g = parent.addSubview (resource);

			LGVCardHandActive h = g.GetComponent<LGVCardHandActive> ();
			h.m_owner = parent;
			
			h.m_player = place;
			
			UIWidget te = parent.find<UIWidget> (templateName);
			
			// Scale factors are template size over prefab size, so the hand fills the template's
			// area.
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
					if (prop_name == "m_swiping") {
						h.m_swiping = props [prop_name] > 0;
					} else if (prop_name == "m_dragging") {
						h.m_dragging = props [prop_name] > 0;
					} else if (prop_name == "m_groupSuits") {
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

			// placeCards clears these lists, so they must exist before restore() lays out the
			// cards.
			h.m_row1 = new List<LGVCard> ();
			h.m_row2 = new List<LGVCard> ();
			h.m_availCards = new List<LGVCard> ();
			
			h.m_owner.m_activeObjects.Add (h);
			
			if (f.cards ().Count != 0) {
				h.restore ();
			}
			
			h.m_recognizer = new LGVSvipeGestureRecognizer ();
			
			h.m_recognizer.m_isRound = true;
			h.m_recognizer.m_owner = h.m_owner;
			h.m_recognizer.m_target = h;

			return h;
		}
		
		/// <summary>
		/// Drops any selection, hides every card and splits the cards into rows before the base
		/// line layout runs. For example, 20 cards give 18 in m_row1 and 2 in m_row2.
		/// </summary>
		public override List<LGVCard> placeCards (List<LGVCard> pieceArray)
		{
			if (m_currentCard != null) {
				m_currentCard = null;
			}
			m_row1.Clear ();
			m_row2.Clear ();

			for (int i = 0; i < pieceArray.Count; i++) {
				LGVCard card = pieceArray [i];
				card.disclosed = false;
				if(i < HandMaxCardsInRow){                                                  
					m_row1.Add(card);  
				}
				else{
					m_row2.Add(card);  
				}
			}
			return base.placeCards (pieceArray);
		}
		
		public override void swipeUp ()
		{
			if (m_currentCard == null) {
				return;
			}
			
			// The card's collection is recorded so a move caused by onSwipe can be detected
			// afterwards.
			LGMCardCollection oldCard = m_currentCard.m_model.location ();
			
			m_owner.onSwipe (m_currentCard, 2);
			
			// onSwipe may clear the current card during its own processing, so the check is
			// repeated here.
			if(m_currentCard == null){
				return;
			}
			
			// If the card left the hand, the selection is dropped; otherwise the card is put back
			// in its place.
			if (m_currentCard.m_model.location () != oldCard) {
				m_currentCard = null;
			} else {
				m_currentCard.restore ();
			}
		}
		
		public override void swipeDown ()
		{
			if (m_currentCard == null) {
				return;
			}
			
			LGMCardCollection oldCard = m_currentCard.m_model.location ();
			
			m_owner.onSwipe (m_currentCard, 1);
			
			if (m_currentCard.m_model.location () != oldCard) {
				m_currentCard = null;
			} else {
				m_currentCard.restore ();
			}
		}
		
		public override void swipeLeft ()
		{
			if (m_currentCard == null) {
				return;
			}
			
			LGMCardCollection oldCard = m_currentCard.m_model.location ();
			
			m_owner.onSwipe (m_currentCard, 3);
			
			if (m_currentCard.m_model.location () != oldCard) {
				m_currentCard = null;
			} else {
				m_currentCard.restore ();
			}
		}
		
		public override void swipeRight ()
		{
			if (m_currentCard == null) {
				return;
			}
			
			LGMCardCollection oldCard = m_currentCard.m_model.location ();
			
			m_owner.onSwipe (m_currentCard, 4);
			
			if (m_currentCard.m_model.location () != oldCard) {
				m_currentCard = null;
			} else {
				m_currentCard.restore ();
			}
		}
		
		
		public override void touchesBegan (LGVActiveObject obj, Vector2 coords)
		{
			LGVCard card = obj as LGVCard;
			if(!m_cards.Contains(card))
			{
				return;
			}
				
			m_currentCard = card;
			
			m_interfaceState = 1;
			
			// The owner both marks the legal places for this card and reports whether the card
			// should swipe rather than drag.
			m_willSwipe = m_owner.setAvailablePlacesForCard (m_currentCard.m_model.m_id);

			if (!m_willSwipe) {
				// When the card will not swipe, the recognizer's gesture is ended at once so no
				// swipe fires for this press.
				m_recognizer.touchesEnded (new Vector3(coords.x, coords.y, -1f));
			}


			m_correct = false;
			m_targetOld = coords;
			m_currentIsSelected = true;
			
			if (!m_scale) {
				m_currentCard.scaleTo (1.46f, 1.47f, 0.35f);
			}
			// m_currentOld (card position) and m_targetOld (touch position) are the origin that
			// every later drag offset is measured from.
			m_currentOld = new Vector2 (m_currentCard.x (), m_currentCard.y ());
		}
		
		public override void touchesMoved (LGVActiveObject obj, Vector2 coords)
		{
			LGVCard card = obj as LGVCard;
			
			if (!m_currentIsSelected) {
				return;
			}
			if (m_interfaceState == 0) {
				return;
			}
			
			if (m_interfaceState == 1) {
				
				// cardDist is the horizontal step between cards: (view width minus half a card)
				// divided by gaps, capped at half a card. For example, width 800, card width 100
				// and 10 cards give 750/9 = 83, which is capped to 50.
				int columns = m_row1.Count;
				
				int cardDist ;
				int width = m_view.width;
				int halfWidth = card.GetComponent<UIWidget>().width/2;
				if (columns < 2) {
					cardDist = 0;
				} else {
					cardDist = (width - halfWidth) / (columns - 1);
					if (cardDist > halfWidth)
						cardDist = halfWidth;
				}
				
				
				// An upward move of more than a quarter of the card height lifts the card out of
				// the row into state 2.
				if (coords.y - m_targetOld.y > card.GetComponent<UIWidget>().height / 4) {
					
					m_interfaceState = 2;
					

					if(!m_dragging || m_willSwipe){
						m_recognizer.m_newSwipe = true;
					}
					else{
						m_currentCard.moveTo (m_currentOld.x + (coords.x - m_targetOld.x), m_currentOld.y + (coords.y - m_targetOld.y));
					}
					
				} else if (Mathf.Abs (m_targetOld.x - coords.x) > cardDist) {
					// The last card in a row keeps the selection while the touch is to the right
					// of its right edge, so the scrub does not run off the end.
					if (m_row1.IndexOf(m_currentCard) == m_row1.Count - 1 && m_row1.Count > 0 ||
					    m_row2.IndexOf(m_currentCard) == m_row2.Count - 1 && m_row2.Count > 0
					    ) {
						if (m_currentCard.x () + m_currentCard.GetComponent<UIWidget> ().width / 2 < coords.x) {
							return;
						}
					}
					
					if (m_row1.IndexOf(m_currentCard) == 0 ||
					    m_row2.IndexOf(m_currentCard) == 0 
					    ) {
						if (m_currentCard.x () + m_currentCard.GetComponent<UIWidget> ().width / 2 > coords.x) {
							return;
						}
					}

					
					// Releasing the card lets touchesMoved(Vector2) start the neighbouring card in
					// the same call.
					m_currentCard.touchesEnded (coords);
					
					
				}
				return;
			}
			
			// Moving back down within half a card width re-selects the same card through an
			// end/begin pair. That resets the state to 1, and m_scale stops it from growing again.
			if (coords.y-m_targetOld.y < 0 &&  Mathf.Abs(m_targetOld.x - coords.x) < card.GetComponent<UIWidget> ().width/2) {
				
				m_scale = true;
				
				card.touchesEnded (coords);

				card.touchesBegan (coords);
				
				m_scale = false;
			}
			
			if (!m_dragging || m_willSwipe) {
				return;
			}

			for (int i = 0; i < m_availCards.Count; i++) {
				LGVCard anotherCard = m_availCards [i];
				
				int targetX = (int)anotherCard.x ();
				int targetY = (int)anotherCard.y ();
				// Cards rotated sideways get their snap point shifted by a quarter width and half
				// a height.
				if (anotherCard.transform.localRotation.y == 90f || anotherCard.transform.localRotation.y == 270f) {
					targetX += anotherCard.GetComponent<UIWidget> ().width / 4;
					targetY -= anotherCard.GetComponent<UIWidget> ().height / 2;
				}
				
				Vector2 newPos = new Vector2 (m_currentOld.x + (coords.x - m_targetOld.x), m_currentOld.y + (coords.y - m_targetOld.y));
				// The projected card centre must lie within half a target's width and height to
				// count as over it.
				if (Mathf.Abs (newPos.x - anotherCard.x ()) < anotherCard.GetComponent<UIWidget> ().width * 0.5f &&
				    Mathf.Abs (newPos.y - anotherCard.y ()) < anotherCard.GetComponent<UIWidget> ().height * 0.5f) {
					m_correctPlace = anotherCard.m_index;
					// The snap animation plays only on entering a target; staying over it just
					// updates m_correctPlace.
					if (!m_correct) {
						m_currentCard.rotateTo (anotherCard.rotation (), 0.35f);
						m_currentCard.scaleTo (0.6849315f, 0.6802721f, 0.35f);
						m_currentCard.moveTo (targetX, targetY, 0.35f);
					}
					
					m_correct = true;
					
					return;
				}
			}
			
			// Leaving a target undoes the snap rotation and scale before the card follows the
			// finger again.
			if (m_correct) {
				m_currentCard.rotateTo (0, 0.35f);
				
				m_currentCard.scaleTo (1.46f, 1.47f);
			}
			
			m_correct = false;
			m_currentCard.moveTo (m_currentOld.x + (coords.x - m_targetOld.x), m_currentOld.y + (coords.y - m_targetOld.y));
 
		}
		
		public override void touchesEnded (LGVActiveObject obj, Vector2 coords) 
		{			
			m_availCards.Clear ();

			// Without dragging, or with no live selection, the card and the field are restored.
			// With no selection the method stops here.
			if (!m_dragging || !m_currentIsSelected) {
				if (m_currentCard != null) {
					m_currentCard.restore ();
					m_owner.restoreField ();
				}
				
				if (!m_currentIsSelected) {
					m_currentCard = null;
					return;
				}
			}
			
			// 0.6849315 and 0.6802721 are the reciprocals of 1.46 and 1.47, the factors used on
			// selection.
			if (!m_scale && !m_correct) {
				m_currentCard.scaleTo (0.6849315f, 0.6802721f, 0.5f);
				
				if(m_correct && m_dragging){}else{
					m_currentCard.moveTo (m_currentOld.x, m_currentOld.y, 0.5f);
				}
			}
			
			// A drag that ends over a target is handed to the owner. Anything else restacks the
			// hand with arrange().
			if (m_correct && m_dragging) {
				m_owner.restoreField ();
				m_owner.onDrag (m_currentCard, m_correctPlace, null);
			} else {
				arrange();
				m_owner.restoreField ();
			}
			
			m_currentIsSelected = false;
			m_currentCard = null;
			
			m_interfaceState = 0;
		}
		
		public override void touchesCancelled (LGVActiveObject obj, Vector2 coords)
		{
			m_availCards.Clear ();
			if (!m_scale && !m_correct) {
				m_currentCard.scaleTo (0.6849315f, 0.6802721f, 0.5f);
			}
			
			m_interfaceState = 0;
			
			m_currentIsSelected = false;
			m_currentCard = null;
			
		}
		
		/// <summary>
		/// The recognizer sees every touch first. A card is hit-tested only when nothing is
		/// selected and the owner accepts touches.
		/// </summary>
		public override void touchesBegan (Vector2 touch)
		{
			Vector3 touchP = new Vector3 (touch.x, touch.y, 0);
			m_recognizer.touchesBegan (touchP);
			if (m_currentCard != null || !m_owner.isTouchesAvailable()) {
				return;
			}
			
			logMsg ("LGVCardHandActive Touches began" + touch);
			
			object obj = m_owner.hitTest (touch);
			LGVCard card = obj as LGVCard;
			if (card != null && m_cards.Contains (card)) {
				card.touchesBegan (touch);
			}
			
		}
		
		public override void touchesMoved (Vector2 touch) 
		{ 
			Vector3 touchP = new Vector3 (touch.x, touch.y, 0);
			m_recognizer.touchesMoved (touchP);

			// The neighbour index is taken before the current card receives the move. If that move
			// releases the card, m_currentCard is null below and the card at this index is
			// started. For example, with the current card at m_row1 index 3 and the touch to its
			// left, m_row1[2] is started if the touch is within two card widths.
			int row = -1;
			int nextCardInRow = 1;
			if (m_currentCard != null) {
				row = m_row1.IndexOf (m_currentCard);
				if (row < 0) {
					nextCardInRow = 2;
					row = m_row2.IndexOf(m_currentCard);
				}
				if ( m_currentCard.x () > touchP.x) {
					row--;
				} else {
					row++;
				}
				
				m_currentCard.touchesMoved (touch);
			}
			
			if (m_currentCard == null) {
				LGVCard card = null;
				if(nextCardInRow == 1){
					if (row > -1 && row < m_row1.Count) {
						card = m_row1 [row];
					}
				}
				else{
					if (row > -1 && row < m_row2.Count) {
						card = m_row2 [row];
					}	
				}
				
				if (card != null && Mathf.Abs (card.x () - touchP.x) < card.GetComponent<UIWidget> ().width * 2) {
					logMsg ("New card in sequence began");
					card.touchesBegan (touch);
					
				}
			}
			
		}
		
		public override void touchesEnded (Vector2 touch) 
		{ 
			Vector3 touchP = new Vector3 (touch.x, touch.y, 0);
			m_recognizer.touchesEnded (touchP);
			if (m_currentCard != null) {
				m_currentCard.touchesEnded (touch);
			} 
		}
		
		public override void touchesCancelled (Vector2 touch) 
		{ 
			Vector3 touchP = new Vector3 (touch.x, touch.y, 0);
			// A cancel is passed to the recognizer as an end, which closes any gesture in
			// progress.
			m_recognizer.touchesEnded (touchP);
			
			if (m_currentCard != null) {
				m_currentCard.touchesEnded (touch);
			} 
		}

		public override  void destroy() {
			// Undoes the registration made in handA.
			m_owner.m_activeObjects.Remove (this);
			m_recognizer = null;
			base.destroy(); 
		}
		
		/// <summary>
		/// Brings cards to the front in list order so later cards stack on top, restoring the
		/// stacking after a card was lifted.
		/// </summary>
		public void arrange(){
			for(int i=0;i<m_cards.Count;i++){
				LGVCard c = m_cards[i];
				if(c != null){
					m_owner.bringSubviewToFront(c);
				}
			}
		}

	}
}
