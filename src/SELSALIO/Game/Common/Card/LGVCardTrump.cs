/*
 * Shows the trump indicator as a card, a suit symbol, or both, with update choosing the look from
 * the m_showCard and m_showSuit flags. The static trump factory loads the prefab, stores optional
 * template widgets for placing the card and the suit, and links model and view both ways. onStart
 * registers the named states that update and the show methods switch between. showCard and
 * showSuit move and scale the view onto their templates, while the combined mode only switches
 * state. clear resets both flags and hides everything.
 */
namespace SELSALIO.Game.Common.Card
{
	using System;
	using UnityEngine;
	using SELSALIO;
	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	
	public class LGVCardTrump : LGVCard, ILGVCardTrump
	{
		private UIWidget m_templateCard;
		private UIWidget m_templateSuit;
		public bool m_showSuit { get; set; }
		public bool m_showCard { get; set; }
		
		public LGVCardTrump() : base()
		{
		}
		
		public static LGVCardTrump trump(LGMCardTrump d, string prefabName, LGVGame parent, string templateCard, string templateSuit, bool showCard, bool showSuit)
		{
			UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab(prefabName));
			GameObject sub = parent.addSubview(obj);
			LGVCardTrump card = sub.GetComponent<LGVCardTrump>();
			
			card.m_owner = parent;
			card.m_showCard = showCard;
			card.m_showSuit = showSuit;
			
			// An empty template name leaves that template null, and showCard or showSuit then
			// return without changing anything.
			if(templateCard.Length > 0) card.m_templateCard = parent.find<UIWidget>(templateCard);
			if(templateSuit.Length > 0) card.m_templateSuit = parent.find<UIWidget>(templateSuit);
			
			card.cardImage = card.find<UITexture>("Card");
			
			card.m_animationDuration = 0.7f;
			
			card.m_model = d;
			d.m_view = card;
			
			return card;
		}
		
		public override void onStart()
		{
			m_name = "card";
			
			stateAdd("empty");
			stateAdd("card");
			stateAdd("suit_spade");
			stateAdd("suit_club");
			stateAdd("suit_heart");
			stateAdd("suit_diamond");
			stateAdd("suit_ace");
			stateAdd("card_suit_spade");
			stateAdd("card_suit_club");
			stateAdd("card_suit_heart");
			stateAdd("card_suit_diamond");
			stateAdd("card_suit_ace");
			
			skinFind("shade", "Shade");
			skinFind("clubs", "Clubs");
			skinFind("hearts", "Hearts");
			skinFind("diamonds", "Diamonds");
			skinFind("spades", "Spades");
			skinFind("suit", "Suit");
			skinFind("highlight_blue", "HighlightBlue");
			skinFind("highlight_yellow", "HighlightYellow");
			skinFind("shadow", "Shadow");
			
			// Each combined state gets the shade skin plus its suit skin, so the card and the suit
			// draw together.
			skinAdd("shade", "card");
			skinAdd("spades", "suit_spade");
			skinAdd("hearts", "suit_heart");
			skinAdd("clubs", "suit_club");
			skinAdd("diamonds", "suit_diamond");
			skinAdd("suit", "suit_ace");
			skinAdd("shade", "card_suit_spade");
			skinAdd("spades", "card_suit_spade");
			skinAdd("shade", "card_suit_heart");
			skinAdd("hearts", "card_suit_heart");
			skinAdd("shade", "card_suit_club");
			skinAdd("clubs", "card_suit_club");
			skinAdd("shade", "card_suit_diamond");
			skinAdd("diamonds", "card_suit_diamond");
			skinAdd("shade", "card_suit_ace");
			skinAdd("suit", "card_suit_ace");

			stateChange("empty");
		}
		
		public void update()
		{
			// Flags are checked in this order: both, card only, suit only, neither; neither hides
			// the card image.
			if(m_showCard == true && m_showSuit == true) {
				showCardSuit();
			}
			else if(m_showCard == true) {
				stateChange("card");
				showCard();
			}
			else if(m_showSuit == true) {
				showSuit();
			}
			else {
				stateChange("empty");
				cardImage.alpha = 0f;
			}
		}
		
		public void setSuit(LGCardSuit suit)
		{
			// Sets the model id to the first piece of the suit; for example, with piecesInSuit of
			// 13, suit value 2 gives id 26.
			m_model.m_id = ((int) suit) * LGMCard.piecesInSuit;
		}
		
		private void showCardSuit()
		{
			switch(m_model.m_suit) {
			case LGCardSuit.LGCardSuitSpades:
				stateChange("card_suit_spade");
				break;
			case LGCardSuit.LGCardSuitClubs:
				stateChange("card_suit_club");
				break;
			case LGCardSuit.LGCardSuitHearts:
				stateChange("card_suit_heart");
				break;
			case LGCardSuit.LGCardSuitDiamonds:
				stateChange("card_suit_diamond");
				break;
			case LGCardSuit.LGCardSuitAce:
				stateChange("card_suit_ace");
				break;
			// Jokers share the ace state and None falls back to empty; any other suit value leaves
			// the state unchanged.
			case LGCardSuit.LGCardSuitJoker:
				stateChange("card_suit_ace");
				break;
			case LGCardSuit.LGCardSuitNone:
				stateChange("empty");
				break;
			}
			cardImage.alpha = 1f;
		}
		
		private void showCard()
		{
			if(m_templateCard == null) return;
			
			// Scale factor is template size over this view's widget size per axis.
			scaleTo((m_templateCard.localSize.x / (float) GetComponent<UIWidget>().localSize.x), (m_templateCard.localSize.y / (float) GetComponent<UIWidget>().localSize.y));
			this.transform.localPosition = m_templateCard.transform.localPosition;
			
			// The card is turned a quarter turn and left face down through disclosed = false.
			rotateTo(90f);
			
			cardImage.alpha = 1f;
			
			disclosed = false;
		}
		
		private void showSuit()
		{
			if(m_templateSuit == null) return;
			
			// Sizes against the Suit child rather than the whole card, so the symbol fills the
			// template.
			scaleTo((m_templateSuit.localSize.x / (float) find<UIWidget>("Suit").localSize.x), (m_templateSuit.localSize.y / (float) find<UIWidget>("Suit").localSize.y));
			this.transform.localPosition = m_templateSuit.transform.localPosition;
			
			rotateTo(0f);
			
			switch(m_model.m_suit) {
			case LGCardSuit.LGCardSuitSpades:
				stateChange("suit_spade");
				break;
			case LGCardSuit.LGCardSuitClubs:
				stateChange("suit_club");
				break;
			case LGCardSuit.LGCardSuitHearts:
				stateChange("suit_heart");
				break;
			case LGCardSuit.LGCardSuitDiamonds:
				stateChange("suit_diamond");
				break;
			case LGCardSuit.LGCardSuitAce:
				stateChange("suit_ace");
				break;
			case LGCardSuit.LGCardSuitJoker:
				stateChange("suit_ace");
				break;
			case LGCardSuit.LGCardSuitNone:
				stateChange("empty");
				break;
			}
			// The card image is hidden so only the suit symbol shows.
			cardImage.alpha = 0f;
		}
		
		public override void clear()
		{
			m_showCard = false;
			m_showSuit = false;
			
			update();
		}
	}
}
