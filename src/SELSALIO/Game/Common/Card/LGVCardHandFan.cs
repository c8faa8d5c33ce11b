/*
 * Lays out an opponent's hand as a fan of rotated cards around the avatar of its game place. The
 * factory takes its card size from the template named after the place's game object. placeCards
 * then rotates and offsets each card by its position and the place's m_align setting.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Views.UI;
using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardHandFan : LGVCardHand
	{
		public LGVCardHandFan ()
		{
		}
		
		public  static LGVCardHandFan hand (LGMCardHand f, string prefabName, LGVGame parent,LGVGamePlace place, string cardName)
		{
			UnityEngine.Object resource = UnityEngine.Resources.Load (LGApplication.getPathToPrefab (prefabName));
			GameObject g = parent.addSubview (resource);
			
			LGVCardHandFan h = g.GetComponent<LGVCardHandFan> ();
			h.m_owner = parent;
			h.m_player = place;
			
			LGVTemplate te = parent.find<LGVTemplate> (place.gameObject.name);
			
			// The hand sits on the place's Avatar widget, offset by the place's own position.
			h.transform.localPosition = place.find<UIWidget> ("Avatar").transform.localPosition + place.transform.localPosition;
			h.m_cardTemplate = te.transform.FindChild ("card").GetComponent<UIWidget> ();
			h.m_cardPrefabName = cardName;
			h.m_model = f;
			f.m_view = h;
			
			h.m_view = h.m_player.GetComponent <UIWidget> ();
			
			if (f.cards ().Count != 0) {
				h.restore ();
			}
			
			return h;
		}
		
		public override List<LGVCard> placeCards (List<LGVCard> pieceArray)
		{
			int n = pieceArray.Count;
			
			if (n < 1) {
				logMsg ("no cards");
				return pieceArray;
			}
			
			int y, x, card_width;
			
			int card_height = (int)m_cardTemplate.localSize.y;
			card_width = (int)m_cardTemplate.localSize.x;
			x = (int)this.x ();
			y = (int)this.y ();
			
			int cnt = n;
			int i = 0;
			for (; cnt > 0; cnt--) {
				LGVCard card = pieceArray [i];
				i++;
				UIWidget w = card.find<UIWidget> ();
				
				// A card already at the hand origin and at the template height is marked placed
				// and is not rescaled.
				card.placed = card.x () == x && card.y () == y && w.localSize.y == card_height;
				
				if (!card.placed) {
					card.scaleTo (card_width / w.localSize.x, card_height / w.localSize.y, card.m_animationDuration);
				}
				
				// The base angle comes from m_align; a value that matches none of the listed codes
				// leaves 31.
				int alignP = 31;
				if ((m_player as LGVGamePlace).m_align == "UC") {
					alignP = 180;
				}
				if ((m_player as LGVGamePlace).m_align == "UR") {
					alignP = 155;
				}
				if ((m_player as LGVGamePlace).m_align == "UL") {
					alignP = 205;
				}
				if ((m_player as LGVGamePlace).m_align == "DL") {
					alignP = -25;
				}
				if ((m_player as LGVGamePlace).m_align == "DC") {
					alignP = 0;
				}
				if ((m_player as LGVGamePlace).m_align == "DR") {
					alignP = -25;
				}
				
				
				// The spread per card shrinks for larger hands. For example, 4 cards use 15
				// degrees and 10 cards use 180/22 ≈ 8.2.
				float deg = n>5 ? 180/(2.2f*n) : 15;
				
				// cnt counts down while i counts up, so the first card gets the largest angle.
				// With n = 4, cnt runs 4 to 1 and n/2 = 2, giving 30, 15, 0 and -15 degrees plus
				// alignP.
				float rot = (cnt - n / 2) * deg + alignP;
				int scaleFactor = LGApplication.app().isPhone() ? 1: 2;
				card.rotateTo (rot, m_immediate ? 0 : card.m_animationDuration);
				// Each card is pushed 10 units (20 on non-phone devices) from the centre along its
				// rotated up direction, which forms the fan.
				card.moveTo (x - 10*scaleFactor*Mathf.Sin (rot * Mathf.PI/180),y + 10 *scaleFactor* Mathf.Cos (rot * Mathf.PI/180), m_immediate ? 0 : card.m_animationDuration);
			}
			
			// Brings the place to the front, above the fanned cards.
			m_owner.bringSubviewToFront (m_player);
			
			return pieceArray;
		}
		
	}
}
