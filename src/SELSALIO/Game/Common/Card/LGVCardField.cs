/*
 * Lays out card views on a table area as columns of m_rows cards. Each column is filled from the
 * top row down, and columns run left to right. The field() factory places the view over a template
 * widget, links it with the model, registers it in the owner's m_fieldObjects and rebuilds views
 * if the model already has cards. m_cards mirrors the model by index, with null for gaps. Views
 * without a model are collected in m_availCards and retextured by row. displayCards builds the
 * ordered card array and hands it, directly or after a delay, to Animate, which fades cards in and
 * calls placeCards to compute positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
    public class LGVCardField : LGVCardCollection
    {
        /// <summary>
        /// Number of cards per column. placeCards divides by it, so it must be at least 1.
        /// </summary>
        public int m_rows;
        /// <summary>
        /// 1 selects tight packing in placeCards: columns step by 1 unit when space is short, and
        /// rows spread over the whole template height. Any other value uses card-width steps and a
        /// clamped row gap.
        /// </summary>
        public int m_resizeType;
        /// <summary>
        /// When true, every placed card is re-laid out upright. When false, only cards not already
        /// at their target are moved, and they get a small random tilt.
        /// </summary>
        public bool m_straight;
        /// <summary>
        /// Cards in m_cards whose model is null. They are rebuilt on each displayCards or restore
        /// and are snapped to m_rotationTemplate's rotation rather than tilted.
        /// </summary>
        public List<LGVCard> m_availCards;
        public bool m_allowsUserInteraction;
        public LGVObject m_rotationTemplate;
        public UITexture m_background;

        /// <summary>
        /// Shared across all fields so that each delayed display event has its own name.
        /// </summary>
        private static int g_fieldCtr = 0;

        public LGVCardField() : base()
        {
        }

        static public LGVCardField field(LGMCardField f, string prefabName, LGVGame parent, string templateName, int resizeType, string cardName)
        {
            UnityEngine.Object prefab = Resources.Load(LGApplication.getPathToPrefab(prefabName));
            GameObject obj = parent.addSubview(prefab);
            LGVCardField field = obj.GetComponent<LGVCardField>();
            field.m_owner = parent;
            UIWidget temp = parent.find<UIWidget>(templateName);
            field.scaleTo(temp.localSize.x / field.GetComponent<UIWidget>().localSize.x, temp.localSize.y / field.GetComponent<UIWidget>().localSize.y);
            field.transform.localPosition       = temp.transform.localPosition;
            field.m_cardTemplate                = temp.transform.FindChild("card").GetComponent<UIWidget>();
            field.m_cardPrefabName              = cardName;
            field.m_model                       = f;
            f.m_view                            = field;
            field.m_rows                        = f.m_rows;
            field.m_resizeType                  = resizeType;
            field.m_availCards                  = new List<LGVCard>();
            // m_view is the template widget itself, so placeCards measures the available width and
            // height from the template, not from this view.
            field.m_view                        = temp.GetComponent<UIWidget>();
            field.m_owner.m_fieldObjects.Add(field);

            if (f.cards().Count != 0)
            {
                field.restore();
            }

            return field;
        }

        public override void onStart()
        {
            m_background = this.find<UITexture>("Back");
        }

        /// <summary>
        /// Returns its input. Only positions are changed. Slot i goes to column i / m_rows and row
        /// i % m_rows, with row 0 highest, because y starts at the top and decreases by gap_x per
        /// row. Only whole columns are placed: 5 cards with 2 rows gives 2 columns, and the fifth
        /// card is not moved.
        /// </summary>
        public virtual List<LGVCard> placeCards(List<LGVCard> pieceArray)
        {
            int piecesCnt = (int)pieceArray.Count / m_rows;
            if (piecesCnt < 1)
            {
                logMsg("no cards");
                return pieceArray;
            }

            int x0, y0, gapX, gapY, width, height, firstRows;
            // The longer template side is treated as card height and the shorter as card width, so
            // cards are laid out upright whatever the template's orientation.
            int cardBackWidth = (int)Mathf.Max(m_cardTemplate.localSize.x, m_cardTemplate.localSize.y);
            int cardBackHeight = (int)Mathf.Min(m_cardTemplate.localSize.x, m_cardTemplate.localSize.y);
            bool animating = false;

            int cash_width  = (int)cardBackHeight;
            int cash_height = (int)cardBackWidth;
            int cash_gap    = (int)(cash_width + 2);
            // cash_diff is the column step used when the cards overlap. It is one card width, or 1
            // for resize type 1.
            int cash_diff   = cash_width;

            if (m_resizeType == 1)
                cash_diff = 1;

            width           = (int)(m_view.localSize.x);
            height          = (int)(m_view.localSize.y);
            x0              = (int)(this.x());
            y0              = (int)(this.y());
            // Works out how many columns fit in one pass. Example: width 300, card width 60, 6
            // columns and cash_diff 60 need 360, so firstRows = (300-60)/60 + 1 = 5. gapX then
            // becomes (300-60)/4 = 60, which is under the cap of 62 (card width plus 2).
            if (width < (cash_width + (piecesCnt - 1) * cash_diff))
                firstRows   = Mathf.Max(1, (int)(Mathf.Floor((width - cash_width) / cash_diff)) + 1);
            else
                firstRows   = piecesCnt;

            if (firstRows < 2)
            {
                gapX        = cash_diff;
            } else
            {
                gapX        = (width - cash_width) / (firstRows - 1);
                if (gapX > cash_gap)
                    gapX    = cash_gap;
            }

            int stackCnt    = piecesCnt;
            int x;
            int y;
            // Row spacing starts at 30 on phones and 60 otherwise. With several rows and resize
            // type 1, rows fill the spare height exactly. Otherwise, for example, height 200, card
            // height 90 and 2 rows give min(110, 60) = 60, with a floor of 15. A single row uses
            // 0.
            int gap_x = LGApplication.app().isPhone() ? 30 : 60;
            if (m_rows > 1)
            {
                if (m_resizeType == 1)
                    gap_x   = (int)((height - cash_height) / (m_rows - 1));
                else
                    gap_x   = (int)(Mathf.Max(Mathf.Min((height - cash_height) / (m_rows - 1), gap_x), 15));
            } else
                gap_x = 0;

            int i = 0;
            while (stackCnt > 0)
            {
                // Each pass centres up to firstRows columns on x0. Columns beyond firstRows form
                // another pass, centred again on x0 and using the same y values as the first pass.
                int piecesCntInRows = Mathf.Min(firstRows, stackCnt);

                x = x0 - gapX * (Mathf.Min(firstRows, stackCnt) - 1) / 2;
                while (piecesCntInRows > 0)
                {
                    y = y0 + (m_rows - 1) * gap_x / 2;

                    for (int k = 0; k < m_rows; k++)
                    {
                        if (pieceArray[i] != null)
                        {
                            LGVCard card = pieceArray[i];

                            UIWidget c = card.find<UIWidget>();

                            if (m_straight)
                            {
                                // Only the first card animated in a call gets onMoveEnd, so
                                // onArrange fires once per layout rather than once per card.
                                if (!animating)
                                {
                                    card.onMoveEnd           = this.onArrange;
                                    animating           = true;
                                }

                                // m_immediate turns every duration into 0, so cards jump straight
                                // to their targets.
                                card.rotateTo(0.0f, m_immediate ? 0.0f : card.m_animationDuration, 0.0f);
                                card.scaleTo((float)cardBackHeight / c.localSize.x, (float)cardBackWidth / c.localSize.y, m_immediate ? 0.0f : card.m_animationDuration, 0.0f);
                                card.moveTo(x, y, m_immediate ? 0.0f : card.m_animationDuration, 0.0f);
                                card.alphaTo(1.0f, m_immediate ? 0.0f : card.m_animationDuration, 0.0f);
                            }
                            else
                            {
                                // Cards already at their exact target are left untouched, which
                                // keeps their existing random tilt between layouts.
                                if (card.transform.localPosition.x != x ||
                                         card.transform.localPosition.y != y)
                                {
                                    if (!m_availCards.Contains(card))
                                    {
                                        if (!animating)
                                        {
                                            card.onMoveEnd       = this.onArrange;
                                            animating       = true;
                                        }

                                        // Tilt in degrees, derived as getRnd(0, 10) minus 5, which
                                        // gives each moved card a slightly uneven look.
                                        float rnd = (float)LGCommon.getRnd(0, 10) - 5.0f;
                                        card.rotateTo(rnd, m_immediate ? 0.0f : card.m_animationDuration, 0.0f);
                                        card.scaleTo((float)cardBackHeight / c.localSize.x, (float)cardBackWidth / c.localSize.y, m_immediate ? 0.0f : card.m_animationDuration, 0.0f);
                                        card.moveTo(x, y, m_immediate ? 0.0f : card.m_animationDuration, 0.0f);
                                        card.alphaTo(1.0f, m_immediate ? 0.0f : card.m_animationDuration, 0.0f);
                                        m_owner.bringSubviewToFront(card);
                                    }
                                    else
                                    {
                                        if (!animating)
                                        {
                                            card.onMoveEnd = this.onArrange;
                                            animating = true;
                                        }

                                        // Cards in m_availCards use the no-duration overloads, and
                                        // alpha is set with duration 0, so they snap into place
                                        // instead of animating.
                                        card.rotateTo(m_rotationTemplate.rotation());
                                        card.scaleTo((float)cardBackHeight / c.localSize.x, (float)cardBackWidth / c.localSize.y);
                                        card.moveTo((float)x, (float)y);
                                        card.alphaTo(1.0f, 0.0f, 0.0f);
                                        m_owner.bringSubviewToFront(card);
                                    }
                                }
                            }
                            // Every non-null card in a placed column is flagged, including cards
                            // that were already in position and did not move.
                            card.placed = true;
                        }
                        i++;
                        // Null slots still advance i and y, so gaps keep their place in the grid.
                        y -= gap_x;
                    }
                    stackCnt--;
                    piecesCntInRows--;
                    x += gapX;
                }
            }

            return pieceArray;
        }

        private void onArrange(LGVObject o)
        {
            arrange(m_cards);
        }

        public void arrange(List<LGVCard> cards)
        {
        }

        /// <summary>
        /// First destroys the previous m_availCards, recording each in alreadyProcessed so it is
        /// handled once. The array then follows the model's card count: indices past m_cards become
        /// null, and modelless views not just destroyed are re-collected and retextured.
        /// </summary>
        public override void displayCards(float delay)
        {
            List<LGVCard> cardArray = new List<LGVCard>();
            LGVCard card;
            List<LGVCard> alreadyProcessed = new List<LGVCard>();

            if (m_availCards.Count > 0)
            {
                foreach (LGVCard availcard in m_availCards)
                {
                    if (!alreadyProcessed.Contains(availcard))
                    {
                        availcard.destroy();
                        alreadyProcessed.Add(availcard);
                    }
                }
                m_availCards.Clear();
            }

            int i = 0;
            for (; i < m_model.cards().Count; i++)
            {
                if (i >= m_cards.Count) { cardArray.Add(null); continue; }

                card = m_cards[i];

                if (card == null)
                {
                    cardArray.Add(null);
                    continue;
                }

                if (card.m_model == null && !alreadyProcessed.Contains(card))
                {
                    m_availCards.Add(card);

                    // Rows other than the first (i % m_rows != 0) get the yellow slot image, and
                    // the top row gets the white one, matching the row order used by placeCards.
                    if (i % m_rows != 0)
                    {
                        logMsg("yellow");
                        Texture t = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/card_russian_place_yellow"));
                        card.cardImage.mainTexture = t;
                    }
                    else
                    {
                        logMsg("white");
                        Texture t = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/card_russian_place_white"));
                        card.cardImage.mainTexture = t;
                    }

                    cardArray.Add(card);
                }
                else
                {
                    cardArray.Add(card);
                }
            }

            // Views stored beyond the model's length are kept only if they are modelless and not
            // just destroyed. Each one is followed by an extra null entry.
            for (; i < m_cards.Count; i++)
            {
                card = m_cards[i];

                if (card == null) continue;

                if (card.m_model == null && !alreadyProcessed.Contains(card))
                {
                    m_availCards.Add(card);

                    if (i % m_rows != 0)
                    {
                        logMsg("yellow");
                        Texture t = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/card_russian_place_yellow"));
                        card.cardImage.mainTexture = t;
                    }
                    else
                    {
                        logMsg("white");
                        Texture t = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/card_russian_place_white"));
                        card.cardImage.mainTexture = t;
                    }

                    cardArray.Add(card);
                    cardArray.Add(null);
                }
            }

            alreadyProcessed.Clear();

            // With no delay, Animate runs now with an empty-named event, which tells Animate there
            // is no subscription to remove.
            if (delay == 0.0f)
            {
                LGEvent e = LGEvent.lgEvent(string.Empty, 0L, this, cardArray);
                Animate(e);
            }
            else
            {
                string event_name = "placeCardsField_" + (++g_fieldCtr);
                eventSign(event_name, Animate);
                eventSchedule(event_name, 1, 0, (long)delay, cardArray);
            }
        }

        public void Animate(LGEvent e)
        {
            if (e.m_name != string.Empty) eventUnsign(e.m_name, Animate);

            List<LGVCard> cardArray = e.m_data as List<LGVCard>;

            // Only cards with a model are hidden face-down, brought to the front and, if fully
            // transparent, faded in over 1.0. Modelless views are skipped here but are still
            // positioned by placeCards.
            for (int i = 0; i < cardArray.Count; ++i)
            {
                LGVCard card = cardArray[i];

                if (card == null)
                {
                    continue;
                }

                if (card.m_model == null) continue;
                card.disclosed = false;
                m_owner.bringSubviewToFront(card);
                if (card.find<UIWidget>().alpha == 0.0f)
                {
                    card.alphaTo(1.0f, 1.0f, 0.0f);
                }
            }

            if (m_allowsUserInteraction)
                placeCards(cardArray);
            else
            {
                placeCards(cardArray);
            }
        }

        /// <summary>
        /// Stores the card at slot pos and ignores collection. For example, with 2 entries and pos
        /// 5, nulls are appended at 2, 3 and 4, and the card lands at 5, so indices keep matching
        /// the model's slots.
        /// </summary>
        public override void placeCard(ILGVCard cardd, int pos, ILGVCardCollection collection)
        {
            LGVCard card = cardd as LGVCard;

            if (pos == m_cards.Count)
                m_cards.Add(card);
            else if (pos < m_cards.Count)
                m_cards[pos] = card;
            else
            {
                while (m_cards.Count < pos)
                {
                    m_cards.Add(null);
                }

                m_cards.Add(card);
            }
        }

        /// <summary>
        /// The card must be in m_cards, because IndexOf returning -1 would make the indexer throw.
        /// The slot is set to null rather than removed, so later cards keep their indices.
        /// </summary>
        public override void removeCard(ILGVCard cardd)
        {
            LGVCard card = cardd as LGVCard;

            m_cards [m_cards.IndexOf(card)] = null;

            // anyCard stays true only when no slot holds a card with a model. In that case the
            // whole list is cleared, which also drops null slots and modelless views.
            bool anyCard = true;
            foreach (LGVCard vcard in m_cards)
            {
                if (vcard != null && vcard.m_model != null)
                {
                    anyCard = false;
                    break;
                }
            }

            if (anyCard)
                m_cards.Clear();
        }

        /// <summary>
        /// Rebuilds from the model. Gap cards become null slots, and every other card gets a new
        /// view placed on the card slot and linked both ways. m_availCards is then rebuilt from
        /// modelless entries. With m_immediate, cards are made invisible before placeCards lays
        /// them out, and displayCards(0.0f) then fades them in.
        /// </summary>
        public override void restore()
        {
            if (m_model == null) return;

            clean();

            for (int i = 0; i < m_model.cards().Count; i++)
            {
                LGMCard cardd = m_model.cards()[i];

                if(cardd.m_gap)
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

            List<LGVCard> cardArray = new List<LGVCard>();
            LGVCard cardDumb;

            if (m_availCards.Count > 0)
            {
                foreach (LGVCard availCard in m_availCards)
                {
                    availCard.destroy();
                }
            }

            m_availCards.Clear();

            for (int t = 0; t < m_cards.Count; t++)
            {
                cardDumb = m_cards[t];

                if (cardDumb == null) { cardArray.Add(null); continue; }

                if (cardDumb.m_model == null)
                {
                    m_availCards.Add(cardDumb);

                    if (t % m_rows != 0)
                    {
                        Texture tex = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/card_russian_place_yellow"));
                        cardDumb.cardImage.mainTexture = tex;
                    }
                    else
                    {
                        Texture tex = Resources.Load<Texture>(LGApplication.getPathToUniImg("cards/card_russian_place_white"));
                        cardDumb.cardImage.mainTexture = tex;
                    }

                    cardArray.Add(cardDumb);

                    continue;
                }

                m_owner.bringSubviewToFront(cardDumb);
                cardDumb.disclosed = false;

                if (m_immediate) cardDumb.alphaTo(0.0f, 0.0f, 0.0f);

                cardArray.Add(cardDumb);
            }

            placeCards(cardArray);

            displayCards(0.0f);
        }

        /// <summary>
        /// Unregisters from the owner's m_fieldObjects before the base teardown, so the owner no
        /// longer lists a destroyed field.
        /// </summary>
        public override void destroy()
        {
            m_owner.m_fieldObjects.Remove(this);
            base.destroy();
        }
    }
}
