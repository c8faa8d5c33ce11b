/*
 * Shows a card deck model as a single stacked widget whose skin tracks how many cards the model
 * holds. The static deck() factory loads a prefab, fits it over a named template widget and links
 * view and model both ways. Drawing creates a card view on the deck's card slot. Placing a card
 * back moves it onto the slot and fades it out, and onDestroyCard then removes it. When m_delay is
 * nonzero, both steps are deferred through a scheduled event with a unique name, and its handler
 * unsubscribes itself. setImage re-picks the skin after each change.
 */
using System;
using System.Runtime.Remoting;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Card
{
    public class LGVCardDeck : LGVCardCollection, ILGVCardDeck
    {
        /// <summary>
        /// Delay passed to eventSchedule, truncated to long. Exactly 0 makes drawCard and placeCard
        /// act at once instead of scheduling.
        /// </summary>
        private float m_delay;

        /// <summary>
        /// Counter shared by every deck instance, so each scheduled draw or place event gets a
        /// distinct name and concurrent delayed animations never share a handler subscription.
        /// </summary>
        private static int g_deckCtr = 0;

        public LGVCardDeck() : base()
        {
        }

        /// <summary>
        /// The scale factor is the template size divided by the prefab widget size on each axis, so
        /// a 200-wide template over a 100-wide prefab gives 2. m_model must be assigned before
        /// setImage, or setImage returns without choosing a skin.
        /// </summary>
        static public LGVCardDeck deck(LGMCardDeck d, string prefabName, LGVGame parent, string templateName, string cardName)
        {
            UnityEngine.Object prefab = Resources.Load(LGApplication.getPathToPrefab(prefabName));
            GameObject obj = parent.addSubview(prefab);
            LGVCardDeck deck = obj.GetComponent<LGVCardDeck>();
            deck.m_owner = parent;
            UIWidget temp = parent.find<UIWidget>(templateName);
            deck.scaleTo(temp.localSize.x / deck.GetComponent<UIWidget>().localSize.x, temp.localSize.y / deck.GetComponent<UIWidget>().localSize.y);
            deck.transform.localPosition = temp.transform.localPosition;
            // The template must have a child named "card". Its widget supplies the size and offset
            // that every card drawn from or returned to this deck uses.
            deck.m_cardTemplate = temp.transform.FindChild("card").GetComponent<UIWidget>();
            deck.m_model = d;
            d.m_view = deck;

            deck.m_cardPrefabName = cardName;

            // onStart also calls setImage. Calling it here covers the case where the model was
            // attached after onStart ran, because the call in onStart returns early while m_model
            // is null.
            deck.setImage();

            return deck;
        }

        /// <summary>
        /// States must be registered before setImage runs, because setImage switches among exactly
        /// these names.
        /// </summary>
        public override void onStart()
        {
            m_name = "deck";

            stateAdd("empty");
            stateAdd("widow");
            stateAdd("widow1");
            stateAdd("widow2");
            stateAdd("widow3");
            stateAdd("widow4");
            stateAdd("widow5");

            skinFind("widow", "Widow");
            skinFind("widow1", "Widow1");
            skinFind("widow2", "Widow2");
            skinFind("widow3", "Widow3");
            skinFind("widow4", "Widow4");
            skinFind("widow5", "Widow5");

            skinAdd("widow", "widow");
            skinAdd("widow1", "widow1");
            skinAdd("widow2", "widow2");
            skinAdd("widow3", "widow3");
            skinAdd("widow4", "widow4");
            skinAdd("widow5", "widow5");

            setImage();
        }

        /// <summary>
        /// Maps the model's card count to a skin: 16 or more gives "widow", 5 to 15 gives "widow5",
        /// 4 down to 1 give "widow4" to "widow1", and 0 gives "empty". For example, 10 cards
        /// selects "widow5".
        /// </summary>
        private void setImage()
        {
            if (m_model == null)
              return;

            int cards_cnt = (m_model as LGMCardDeck).cards().Count;
            if (cards_cnt > 15)
                stateChange("widow");
            else if (cards_cnt > 4)
                stateChange("widow5");
            else if (cards_cnt == 4)
                stateChange("widow4");
            else if (cards_cnt == 3)
                stateChange("widow3");
            else if (cards_cnt == 2)
                stateChange("widow2");
            else if (cards_cnt == 1)
                stateChange("widow1");
            else if (cards_cnt == 0)
                stateChange("empty");
            else
                stateChange("empty");
        }

        /// <summary>
        /// Detaches the returned card's view from the owner and clears the model's link to it, so
        /// the model does not keep a reference to a removed view. The skin is refreshed whether or
        /// not a view existed.
        /// </summary>
        public void onReturnCard(LGMCard card)
        {
            if (card.m_view != null)
            {
                m_owner.removeChild(card.m_view as LGVCard);
                card.m_view = null;
            }

            setImage();
        }

        public void onDrawCard(LGMCard card)
        {
            LGVCard vcard = LGVCard.card(this.m_cardPrefabName, m_owner);
            vcard.m_model = card;
            card.m_view = vcard;

            if (this.m_delay == 0.0f)
            {
                m_owner.bringSubviewToFront(vcard);

                vcard.scaleTo(m_cardTemplate.localSize.x / vcard.GetComponent<UIWidget>().localSize.x, m_cardTemplate.localSize.y / vcard.GetComponent<UIWidget>().localSize.y);
                // The card slot is positioned relative to the deck, so adding the deck's own local
                // position gives the slot's position in the owner's space, which is where the new
                // card view lives.
                vcard.transform.localPosition = m_cardTemplate.transform.localPosition + base.transform.localPosition;

                setImage();
            }
            else
            {
                // Pre-increment, so the first scheduled draw is named "drawCardDeck_1".
                string event_name = "drawCardDeck_" + (++g_deckCtr);

                this.eventSign(event_name, Animate1);
                this.eventSchedule(event_name, 1, 0, (long)m_delay, vcard);
            }
        }

        public void onShuffle()
        {
            setImage();
        }

        public override void setDelay(float delay)
        {
            m_delay = delay;
        }

        /// <summary>
        /// Delayed half of onDrawCard. Unlike the immediate path, it also marks the card disclosed.
        /// It unsubscribes first, so each uniquely named event fires this handler once.
        /// </summary>
        public void Animate1(LGEvent e)
        {
            eventUnsign(e.m_name, Animate1);

            LGVCard vcard = e.m_data as LGVCard;

            m_owner.bringSubviewToFront(vcard);

            vcard.disclosed = true;

            vcard.scaleTo(m_cardTemplate.localSize.x / vcard.GetComponent<UIWidget>().localSize.x, m_cardTemplate.localSize.y / vcard.GetComponent<UIWidget>().localSize.y);
            vcard.transform.localPosition = m_cardTemplate.transform.localPosition + base.transform.localPosition;

            setImage();
        }

        /// <summary>
        /// pos and collection are ignored. The card slides and scales onto the deck's slot while
        /// fading to alpha 0. Because onAlphaEnd is set to onDestroyCard, the view is removed and
        /// unlinked when the fade ends.
        /// </summary>
        public override void placeCard(ILGVCard cardd, int pos, ILGVCardCollection collection)
        {
            LGVCard card = cardd as LGVCard;

            if (this.m_delay == 0.0f)
            {
                card.highlighted = false;
                card.onAlphaEnd = this.onDestroyCard;
                card.moveTo(
                    m_cardTemplate.transform.localPosition.x + base.transform.localPosition.x,
                    m_cardTemplate.transform.localPosition.y + base.transform.localPosition.y,
                            card.m_animationDuration, 0.0f);
                card.scaleTo(m_cardTemplate.localSize.x / card.GetComponent<UIWidget>().localSize.x, m_cardTemplate.localSize.y / card.GetComponent<UIWidget>().localSize.y, card.m_animationDuration, 0.0f);
                card.alphaTo(0.0f, card.m_animationDuration, 0.0f);
            }
            else
            {
                string event_name = "placeCardDeck_" + (++g_deckCtr);

                this.eventSign(event_name, Animate2);
                this.eventSchedule(event_name, 1, 0, (long)m_delay, card);
            }
        }

        public void Animate2(LGEvent e)
        {
            eventUnsign(e.m_name, Animate2);

            LGVCard card = e.m_data as LGVCard;

            card.highlighted = false;
            card.onAlphaEnd = this.onDestroyCard;
            card.moveTo(
                m_cardTemplate.transform.localPosition.x + base.transform.localPosition.x,
                m_cardTemplate.transform.localPosition.y + base.transform.localPosition.y,
                        card.m_animationDuration, 0.0f);
            card.scaleTo(m_cardTemplate.localSize.x / card.GetComponent<UIWidget>().localSize.x, m_cardTemplate.localSize.y / card.GetComponent<UIWidget>().localSize.y, card.m_animationDuration, 0.0f);
            card.alphaTo(0.0f, card.m_animationDuration, 0.0f);
        }

        public override void destroy()
        {
            m_owner.removeChild(this);
            m_cardTemplate = null;
        }

        /// <summary>
        /// Callback at the end of a card's fade-out. It removes the view from the owner, clears the
        /// model-to-view and view-to-model links, and then updates the deck skin for the new count.
        /// </summary>
        public void onDestroyCard(LGVObject card)
        {
            LGVCard vcard = card as LGVCard;

            if (m_owner != null)
                m_owner.removeChild(vcard);

            if (vcard.m_model != null)
                vcard.m_model.m_view = null;
            vcard.m_model = null;

            this.setImage();
        }

        public override void clean()
        {
            base.clean();
            this.setImage();
        }
    }
}
