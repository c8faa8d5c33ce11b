/*
 * Shows a player's hand of cards. The hand() factory loads a prefab, fits it over a named
 * template, links view and model both ways and restores views if the model already has cards.
 * m_cards is kept aligned with the model's card list by index, with null where the model has a gap
 * or a card without a view. placeCard resyncs that alignment, and removeCard compacts it.
 * displayCards gathers the non-null views and, at once or after a delay, Animate brings them
 * forward and sets whether they show face-down. In this class, placeCards leaves positions
 * unchanged.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
    public class LGVCardHand : LGVCardCollection
    {
        public LGVGameObject m_player;
        /// <summary>
        /// When true, Animate marks cards not disclosed. When false, it marks them disclosed.
        /// </summary>
        public bool m_allowsUserInteraction;

        /// <summary>
        /// Shared by all hands, giving each delayed display event a unique name.
        /// </summary>
        private static int g_handCtr = 0;

        public LGVCardHand() : base()
        {
        }

        static public LGVCardHand hand(LGMCardHand f, string prefabName, LGVGame parent, string templateName)
        {
            UnityEngine.Object prefab = Resources.Load(LGApplication.getPathToPrefab(prefabName));
            GameObject obj = parent.addSubview(prefab);
            LGVCardHand hand = obj.GetComponent<LGVCardHand>();
            hand.m_owner = parent;
            UIWidget temp = parent.find<UIWidget>(templateName);
            hand.scaleTo(temp.localSize.x / hand.GetComponent<UIWidget>().localSize.x, temp.localSize.y / hand.GetComponent<UIWidget>().localSize.y);
            hand.transform.localPosition = temp.transform.localPosition;
            hand.m_cardTemplate = temp.transform.FindChild("card").GetComponent<UIWidget>();
            hand.m_model = f;
            f.m_view = hand;
            hand.m_view = temp.GetComponent<UIWidget>();

            if (f.cards().Count != 0)
            {
                hand.restore();
            }

            return hand;
        }

        public virtual List<LGVCard> placeCards(List<LGVCard> pieceArray)
        {
            return pieceArray;
        }

        /// <summary>
        /// Null slots are dropped, so Animate receives only real card views. Their order follows
        /// m_cards.
        /// </summary>
        public override void displayCards(float delay)
        {
            List<LGVCard> cardArray = new List<LGVCard>();

            {
                LGVCard card;
                int i = 0;
                for (; i < m_cards.Count; ++i)
                {
                    if (m_cards[i] == null) { continue; }

                    card = m_cards[i];

                    cardArray.Add(card);
                }
            }

            if (delay == 0.0f)
            {
                LGEvent e = LGEvent.lgEvent(string.Empty, 0L, this, cardArray);
                Animate(e);
            }
            else
            {
                string event_name = "placeCardsHand_" + (++g_handCtr);
                eventSign(event_name, Animate);
                eventSchedule(event_name, 1, 0, (long)delay, cardArray);
            }
        }

        public void Animate(LGEvent e)
        {
            // An empty name means a direct call from displayCards with no subscription to remove.
            if (e.m_name != string.Empty) eventUnsign(e.m_name, Animate);

            List<LGVCard> cardArray = e.m_data as List<LGVCard>;

            // Every card is brought to the front in array order, so later cards end up above
            // earlier ones. placeCards is called once per card with the whole array.
            for (int i = 0; i < cardArray.Count; ++i)
            {
                LGVCard card = cardArray[i];
                m_owner.bringSubviewToFront(card);

                if (m_allowsUserInteraction)
                {
                    card.disclosed = false;
                    placeCards(cardArray);
                }
                else
                {
                    card.disclosed = true;
                    placeCards(cardArray);
                }
            }
        }

        /// <summary>
        /// Removes each card view from the owner and unlinks it from its model, then empties the
        /// list.
        /// </summary>
        public override void destroy()
        {
            foreach (LGVCard card in m_cards)
            {
                if (card == null)
                {
                    continue;
                }

                m_owner.removeChild(card);
                card.m_model.m_view = null;
                card.m_model = null;
            }
            m_cards.Clear();
        }

        /// <summary>
        /// Ignores its arguments and realigns m_cards with the model, one index at a time, without
        /// creating views. Example: model [A, gap, B] with m_cards [A, B]: index 1 is nulled to
        /// give [A, null], and index 2 appends B's view to give [A, null, B]. Model [A, C, B] with
        /// m_cards [A, B] inserts C's view at 1.
        /// </summary>
        public override void placeCard(ILGVCard cardd, int pos, ILGVCardCollection collection)
        {
            for (int i = 0; i < m_model.cards().Count; i++)
            {
                // Past the end of m_cards, model cards are appended as their view, or as null for
                // a gap or a missing view.
                if (m_cards.Count == i)
                {
                    LGMCard c = m_model.cards()[i];

                    if (c.m_gap)
                    {
                        m_cards.Add(null);
                    }
                    else
                    {
                        if  (c.m_view==null)
                        {
                            m_cards.Add(null);
                        }
                        else
                        {
                            m_cards.Add(c.m_view as LGVCard);
                        }
                    }
                }
                else
                {
                    LGMCard c = m_model.cards()[i] as LGMCard;
                    LGVCard d = m_cards[i] as LGVCard;

                    if (c.m_gap && d != null)
                    {
                        m_cards[i] = null;
                    }
                    else if (!c.m_gap && d == null)
                    {
                        m_cards[i] = c.m_view as LGVCard;
                    }
                    else if (!c.m_gap && c.m_view as LGVCard != d)
                    {
                        if (c.m_view==null)
                        {
                            m_cards.Insert(i, null);
                            logMsg ("CARD WITHOUT VIEW !!!!!");
                        }
                        else
                        {
                            m_cards.Insert(i, c.m_view as LGVCard);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first occurrence and shifts later views left, unlike the field, which leaves
        /// a null slot.
        /// </summary>
        public override void removeCard(ILGVCard cardd)
        {
            LGVCard card = cardd as LGVCard;

            m_cards.Remove(card);
        }

        /// <summary>
        /// If views already exist, the list is rebuilt from the model's current views without
        /// creating any, and then redisplayed. Otherwise a new view is created for each non-gap
        /// model card, placed on the card slot and linked both ways.
        /// </summary>
        public override void restore()
        {
            if (m_model == null) return;

            if (m_cards.Count != 0)
            {
                m_cards.Clear();
                for (int i = 0; i < m_model.cards().Count; i++)
                {
                    LGMCard ci = m_model.cards()[i];
                    if (ci.m_gap)
                    {
                        m_cards.Add(null);
                    }
                    else if (ci.m_view==null)
                    {
                        m_cards.Add(null);
                    }
                    else
                    {
                        m_cards.Add(ci.m_view as LGVCard);
                    }
                }

                displayCards(0.0f);
                return;
            }

            for (int i = 0; i < m_model.cards().Count; i++)
            {
                LGMCard cardd = m_model.cards()[i];

                if (cardd.m_gap)
                {
                    m_cards.Add(null);
                }
                else
                {
                    LGVCard card = LGVCard.card(this.m_cardPrefabName, m_owner);
                    card.m_model = cardd;
                    cardd.m_view = card;

                    m_owner.bringSubviewToFront(card);
                    card.scaleTo(m_cardTemplate.localSize.x / card.GetComponent<UIWidget>().localSize.x, m_cardTemplate.localSize.y / card.GetComponent<UIWidget>().localSize.y);
                    card.transform.localPosition = m_cardTemplate.transform.localPosition + base.transform.localPosition;

                    m_cards.Add(card);
                }
            }

            displayCards(0.0f);
        }
    }
}
