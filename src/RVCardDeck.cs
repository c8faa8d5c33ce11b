/*
 * Serves as the view of the card deck model and registers itself with GameRevolver on Start. Of
 * the collection callbacks, only returning a card and shuffling have an effect: they hand card
 * positioning to MixCards.
 */
using UnityEngine;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using System.Collections.Generic;
using static LGSGame;

public class RVCardDeck : MonoBehaviour, ILGVCardCollection, ILGVCardDeck {
    public LGMCardDeck m_model;

    void Start () {
        GameRevolver.instance.deck = this;
    }

    /// <summary>
    /// A card returned to the deck is repositioned by MixCards.
    /// </summary>
    public void onReturnCard(LGMCard card)
    {
        MixCards.instance.SetPos(card);
    }

    public void onDrawCard(LGMCard card)
    {
    }

    /// <summary>
    /// After a shuffle, repositions every card the model currently holds through MixCards, one card
    /// at a time.
    /// </summary>
    public void onShuffle()
    {
        foreach (LGMCard card in m_model.cards())
        {
            MixCards.instance.SetPos(card);
        }
    }

    public void placeCard(ILGVCard card, int pos, ILGVCardCollection collection)
    {
    }

    public void removeCard(ILGVCard card)
    {
    }

    public List<LGVCard> cards()
    {
      return null;
    }

    public void setDelay(float delay)
    {
    }

    public void displayCardsTo(float delay)
    {
    }

    public void displayCardsFrom(float delay)
    {
    }

    public void destroy()
    {
    }

    public void clean()
    {
    }

    public void onDestroyCard(LGVObject card)
    {
    }

    public void cleanImmediate()
    {
    }

    public void restore()
    {
    }
}
