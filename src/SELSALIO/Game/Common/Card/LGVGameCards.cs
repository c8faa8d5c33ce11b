/*
 * Provides card views and a base class for card piles. LGVCard shows one card texture chosen from
 * a numeric index and layers highlight and shadow overlay sprites through named states. move hands
 * a card from one ILGVCardCollection to another, and the collections remove, place and re-lay out
 * their cards. LGVCardCollection keeps the card list and removes cards either by fading them out
 * or at once. Its placement, layout and bulk property methods are empty here for subclasses to
 * fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCard : LGVActiveObject , ILGVCard
	{
		//===================
		public UITexture cardImage;
		//===================
		public bool placed;
		public bool freezed;
		
		//===================
		public bool highlighted
		{
			get
			{
				return m_highlighted;
			}
			// Both flags combine into one of four states. For example, highlighted true with
			// shadowed true selects "highlighted_shadowed". Setting an unchanged value returns
			// early, and neither setter selects the yellow states registered in onStart.
			set
			{
				if(m_highlighted == value)
				{
					return;
				}
				
				m_highlighted = value;
				
				//-------------------------
				if(shadowed == true)
				{
					if(m_highlighted == true)
					{
						stateChange("highlighted_shadowed");
					}
					else
					{
						stateChange("shadowed");
					}
				}
				//-------------------------
				else
				{
					if(m_highlighted == true)
					{
						stateChange("highlighted");
					}
					else
					{
						stateChange("normal");
					}
				}			
			}
		}
		
		public bool shadowed
		{
			get
			{
				return m_shadowed;
			}
			// Mirrors the highlighted setter, so the resulting state depends on both flags
			// whichever one is set last.
			set
			{
				if(m_shadowed == value)
				{
					return;
				}
				
				m_shadowed = value;
				//-------------------------
				if(shadowed == true)
				{
					if(m_highlighted == true)
					{
						stateChange("highlighted_shadowed");
					}
					else
					{
						stateChange("shadowed");
					}
				}
				//-------------------------
				else
				{
					if(m_highlighted == true)
					{
						stateChange("highlighted");
					}
					else
					{
						stateChange("normal");
					}
				}		
			}
		}
		
		public bool disclosed
		{
			get
			{
				return m_disclosed;
			}
			// As written, true loads the back texture through setCard(0) and false loads the face
			// from m_model.m_id, so m_model must be set before false is assigned. There is no
			// equality check, so every assignment reloads the texture.
			set
			{
				m_disclosed = value;
				
				//-------------------------
				if(m_disclosed == true)
				{
					setCard(0);
				}
				else
				{
					setCard(m_model.m_id);
				}
			}
		}
		
		//===================
		private bool m_highlighted;
		private bool m_shadowed;
		private bool m_disclosed;
		/// <summary>
		/// Static, so one prefix set through setPrefix applies to every card. Null or empty means
		/// no prefix.
		/// </summary>
		private static string g_prefix;
		//===================
		public LGMCard m_model;
		public float    m_animationDuration;
		
		public LGVCard()
		{
		}
		
		/// <summary>
		/// The prefab needs a UITexture child named "Card". The card starts with the back texture,
		/// which needs no model.
		/// </summary>
		public static LGVCard card(string prefabName, LGVGame parent)
		{
			UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab(prefabName));
			GameObject gameObject = parent.addSubview(obj);
			
			LGVCard component = gameObject.GetComponent<LGVCard>();
			component.cardImage = component.find<UITexture>("Card");
			component.m_owner = parent;
			
			component.m_animationDuration = 0.7f;
			component.disclosed = true;
			
			return component;
		}
		
		/// <summary>
		/// The model is assigned after the card already shows its back, and the face texture is not
		/// loaded until disclosed is set.
		/// </summary>
		public static LGVCard card(string prefabName, LGVGame parent, LGMCard c)
		{
			LGVCard component = card(prefabName,parent);
			component.m_model = c;
			
			return component;
		}
		
		public static void setPrefix(string prefix)
		{
			g_prefix = prefix;
		}
		
		/// <summary>
		/// A state chosen before start, for example by the highlighted setter, is re-applied now
		/// that the skins exist. Otherwise the card starts in "empty".
		/// </summary>
		public override void onStart()
		{
			m_name = "card";
			
			stateAdd("empty");
			stateAdd("normal");
			stateAdd("highlighted");
			stateAdd("highlighted_yellow");
			stateAdd("shadowed");
			stateAdd("highlighted_shadowed");
			stateAdd("highlighted_yellow_shadowed");
			
			skinFind("shade","Shade");
			skinFind("highlight_blue","HighlightBlue");
			skinFind("highlight_yellow","HighlightYellow");
			skinFind("shadow","Shadow");
			
			skinAdd("shade","normal");
			skinAdd("highlight_blue","highlighted");
			skinAdd("highlight_yellow","highlighted_yellow");
			skinAdd("shade","shadowed");
			skinAdd("shadow","shadowed");
			skinAdd("shadow","highlighted_shadowed");
			skinAdd("highlight_blue","highlighted_shadowed");
			skinAdd("shadow","highlighted_yellow_shadowed");
			skinAdd("highlight_yellow","highlighted_yellow_shadowed");
			
			if(stateCurrent() != null && stateCurrent().Length > 0)
			{
				stateChange(stateCurrent());
			}
			else
			{
				stateChange("empty");
			}
		}
		
		/// <summary>
		/// Index 0 shows the back. Otherwise suit = (index-1)/piecesInSuit + 1 and rank =
		/// (index-1)%piecesInSuit + 2. For example, with 13 pieces per suit, index 26 gives suit
		/// value 2 and rank 14, which becomes "A". Ranks 11 to 14 become J, Q, K and A, and other
		/// ranks are written as numbers. A suit value outside the four cases adds no prefix to the
		/// name.
		/// </summary>
		public void setCard(int index)
		{
			if(index == 0)
			{
				Texture texture = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/card_russian_back"));
				cardImage.mainTexture = texture;
				
				return;
			}
			
			//===========================
			string name = string.Empty;
			//===========================
			switch ((LGCardSuit) (((index-1) / LGMCard.piecesInSuit) + 1))
			{
				case LGCardSuit.LGCardSuitSpades:
				{
					name += "spade_";
				}
				break;
				
				case LGCardSuit.LGCardSuitClubs:
				{
					name += "club_";
				}
				break;
				
				case LGCardSuit.LGCardSuitDiamonds:
				{
					name += "diamond_";
				}
				break;
				
				case LGCardSuit.LGCardSuitHearts:
				{
					name += "heart_";
				}
				break;
				
				default:
				{
				
				}
				break;
			}
			//===========================
			switch (((index-1) % LGMCard.piecesInSuit) + 2)
			{
				case 11:
				{
					name += "J";
				}
				break;
				
				case 12:
				{
					name += "Q";
				}
				break;
				
				case 13:
				{
					name += "K";
				}
				break;
				
				case 14:
				{
					name += "A";
				}
				break;
				
				default:
				{
					name += ((index-1) % LGMCard.piecesInSuit) + 2 ;
				}
				break;
			}
			//===========================
			if(g_prefix == null || g_prefix == string.Empty)
			{
				Texture texture = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/" + name));
			
				cardImage.mainTexture = texture;
			}
			else
			{
				// The prefixed image is tried first, and the plain name is the fallback when
				// Resources.Load returns null.
				Texture texture = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/" + g_prefix + name));
				
				if(texture == null)
				{
					texture = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/" + name));
				}
				
				cardImage.mainTexture = texture;
			}
		}
		
		/// <summary>
		/// The source removes the card and re-lays out first, then the target places it and is told
		/// the source. Both use zero delay.
		/// </summary>
		public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position)
		{
			if(fromCollection != null)
			{
				fromCollection.setDelay(0);
				fromCollection.removeCard(this);
				fromCollection.displayCardsFrom(0);
			}
			
			if(toCollection != null)
			{
				toCollection.setDelay(0);
				toCollection.placeCard(this, position, fromCollection);
				toCollection.displayCardsTo(0);
			}
		}
		
		/// <summary>
		/// The delay goes to the source's setDelay and layout. The target's setDelay always gets 0,
		/// while its layout still gets the delay.
		/// </summary>
		public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position, float delay)
		{
			if(fromCollection != null)
			{
				fromCollection.setDelay(delay);
				fromCollection.removeCard(this);
				fromCollection.displayCardsFrom(delay);
			}
			
			if(toCollection != null)
			{
				toCollection.setDelay(0);
				toCollection.placeCard(this, position, fromCollection);
				toCollection.displayCardsTo(delay);
			}
		}
		
		/// <summary>
		/// Only detaches the card from its owner. The model link is left as it is.
		/// </summary>
		public void destroy()
		{
			//----------------
			m_owner.removeChild(this);
		}
	}
	//==================================================================
	//==================================================================
	//==================================================================
	//==================================================================
	public class LGVCardCollection :
	LGVActiveObject,
	ILGVCardCollection
	{
		//=========================
		protected string m_cardPrefabName;
		//=========================
		public UIWidget m_view;
		/// <summary>
		/// Together with m_view, this is a widget a subclass may use to size or place cards.
		/// </summary>
		public UIWidget m_cardTemplate;
		//===========================
		// 表示を同時にするならばtrue
		//===========================
		public bool m_immediate;
		//=========================
		protected LGMCardCollection _m_model;
		/// <summary>
		/// A plain field setter, with no back-link or teardown, unlike the board views.
		/// </summary>
		public LGMCardCollection m_model
		{
			get
			{
				return _m_model;
			}
			set
			{
				_m_model = value;
			}
		}
		
		//必須
		protected List<LGVCard> m_cards;
		
		public LGVCardCollection()
		{
			// The list is created here, so cards() never returns null, even for subclasses that
			// only fill it later.
			m_cards = new List<LGVCard>();
		}
		
	
				
		public virtual void placeCard(ILGVCard card, int pos, ILGVCardCollection collection)
		{
		}
	
		public virtual void removeCard(ILGVCard card)
		{
		}
	
		public virtual List<LGVCard> cards()
		{
			return m_cards;
		}
	
		public virtual void setDelay(float delay)
		{
		}
		
		public virtual void displayCards(float delay)
		{
		}
	
		/// <summary>
		/// The source and target paths both go to displayCards. Subclasses override that one method
		/// to lay out.
		/// </summary>
		public void displayCardsFrom(float delay)
		{
			displayCards(delay);
		}
	
		public void displayCardsTo(float delay)
		{
			displayCards(delay);
		}

		public virtual void destroy()
		{
		}
		
		
		//===========================
		// cardを消す
		//===========================
		public virtual void clean()
		{
			// Each card fades to alpha 0 over its own duration, and onDestroyCard detaches it when
			// the fade ends. The list is cleared right away, so the collection forgets the cards
			// while they are still fading.
			foreach(LGVCard card in m_cards)
			{
				if(card == null)
				{
					continue;
				}
				
				card.onAlphaEnd = onDestroyCard;
				
				card.alphaTo(0,card.m_animationDuration,0);
			}
			
			m_cards.Clear();
			
		}
		
		/// <summary>
		/// The fade callback. It removes the card from this collection's owner and breaks the link
		/// from the model to the card.
		/// </summary>
		public void onDestroyCard(LGVObject card)
		{
			LGVCard c = card as LGVCard;
			
			if(m_owner != null)
			{
				m_owner.removeChild(c);
			}
			
			if(c.m_model != null)
			{
				c.m_model.m_view = null;
			}
			
			c.m_model = null;
		}
		
		/// <summary>
		/// Cleans the immediate.
		/// </summary>
		public virtual void cleanImmediate()
		{
			// Same unlinking as onDestroyCard, done at once with no fade.
			foreach(LGVCard card in m_cards)
			{
				if(card == null)
				{
					continue;
				}
				
				//--------------------
				if(m_owner != null)
				{
					m_owner.removeChild(card);
				}
				//--------------------
				if(card.m_model != null)
				{
					card.m_model.m_view = null;
				}
				
				card.m_model = null;
			}
			
			m_cards.Clear();
		}
		
		#region displayFrom
		/// <summary>
		/// All bulk property setters in these regions are empty here and have effect only where a
		/// subclass overrides them.
		/// </summary>
		public void cardsPropertyActive(LGMCardSet cards, bool active, bool modify)
		{
		}
		
		public void cardsPropertyHighlighted(LGMCardSet cards, bool highlighted, bool modify)
		{
		}

		public void cardsPropertyShadowed(LGMCardSet cards, bool shadowed, bool modify)
		{	
		}
	
		public void cardsPropertyDisclosed(LGMCardSet cards, bool disclosed, bool modify)
		{
		}
	
		public void cardsPropertyFreezed(LGMCardSet cards, bool freezed, bool modify)
		{
		}
		#endregion
	
		#region displayTo
		public void cardsPropertyActive(LGMCardSet cards, bool active, bool modify, float delay)
		{
		}
	
		public void cardsPropertyHighlighted(LGMCardSet cards, bool highlighted, bool modify, float delay)
		{
		}

		public void cardsPropertyShadowed(LGMCardSet cards, bool shadowed, bool modify, float delay)
		{
		}
	
		public void cardsPropertyDisclosed(LGMCardSet cards, bool disclosed, bool modify, float delay)
		{
		}
	
		public void cardsPropertyFreezed(LGMCardSet cards, bool freezed, bool modify, float delay)
		{
		}
		#endregion
	
		#region setCardsProperty
		public void cardsPropertyActive(bool active)
		{	
		}
	
		public void cardsPropertyHighlighted(bool highlighted)
		{
		}
	
		public void cardsPropertyShadowed(bool shadowed)
		{	
		}
	
		public void cardsPropertyDisclosed(bool disclosed)
		{
		}

		public void cardsPropertyFreezed(bool freezed)
		{
		}
		#endregion
	
		#region setCardsPropertyDelay
		public void cardsPropertyActive(bool active, float delay)
		{	
		}
		
		public void cardsPropertyHighlighted(bool highlighted, float delay)
		{
		}

		public void cardsPropertyShadowed(bool shadowed, float delay)
		{	
		}
	
		public void cardsPropertyDisclosed(bool disclosed, float delay)
		{
		}
	
		public void cardsPropertyFreezed(bool freezed, float delay)
		{
		}
		#endregion
	}
}
