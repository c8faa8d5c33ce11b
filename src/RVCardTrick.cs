/*
 * Collects the cards placed into a trick and later animates them onto this object's transform.
 * placeCard buffers each card, and displayCardsTo starts a coroutine that waits out a delay shared
 * through TouchScript.instance.waitTime before moving all buffered cards and clearing the buffer.
 */
using UnityEngine;
using System.Collections;
using static LGSGame;
using SELSALIO.Game.Common.Card;
using System.Collections.Generic;

public class RVCardTrick : MonoBehaviour, ILGVCardCollection {

    /// <summary>
    /// Cards placed since the last drop. The list is cleared only after DropCards has moved them.
    /// </summary>
    List<CardController> takeCards = new List<CardController>();

    /// <summary>
    /// A card that is not a CardController is added as null. DropCards skips null entries.
    /// </summary>
    public void placeCard(ILGVCard card, int pos, ILGVCardCollection collection)
    {
        takeCards.Add(card as CardController);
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

    /// <summary>
    /// The incoming delay is divided by 1000, so 1500 becomes a 1.5 second wait.
    /// </summary>
    public void displayCardsTo(float delay)
    {
        StartCoroutine(DropCards(delay / 1000));
    }

    public void displayCardsFrom(float delay)
    {
    }

    /// <summary>
    /// Counts TouchScript.instance.waitTime down once per frame, so any other code that writes
    /// waitTime lengthens or shortens this wait.
    /// </summary>
    IEnumerator DropCards(float delay)
    {
        TouchScript.instance.waitTime = delay;
        while (TouchScript.instance.waitTime > 0)
        {
            TouchScript.instance.waitTime -= Time.deltaTime;
            yield return null;
        }

        // Starts one move coroutine per buffered card toward this transform, then clears the
        // buffer so the next trick starts empty.
        foreach (CardController crd in takeCards)
        {
            if (crd != null)
            {
                StartCoroutine(crd.Move(transform));
            }
        }

        takeCards.Clear();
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
