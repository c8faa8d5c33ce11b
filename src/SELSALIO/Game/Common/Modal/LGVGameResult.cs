/*
 * Shows the end-of-game or intermediate results table for up to six seats and picks which
 * follow-up buttons appear. onCreate shrinks the six-row prefab to the seat count once. start
 * stores the results, flags a short balance, sets the buttons through update, then fills the rows
 * ranked by cash. update runs again when the offer state changes and after a balance event, so its
 * choice depends on fields kept across calls: m_offer, m_wasOffer, m_joiner and m_notEnoughMoney.
 * The touch handlers and the timer hide the modal and pass the chosen action to the owner.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Data;
using SELSALIO.Session;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Common.Modal
{
    public class LGVGameResult : LGVGameModal
    {
        /// <summary>
        /// start assigns this before calling update, which reads m_isIntermediate from it.
        /// </summary>
        protected LGMGameResult m_results;
        /// <summary>
        /// Set when start finds checkBalance failing; only onBalance clears it, after a later check
        /// passes.
        /// </summary>
        protected bool m_notEnoughMoney;
        protected bool m_offer;
        /// <summary>
        /// Set when an offer was shown at a full table with joinType 1; nothing here clears it, so
        /// a later non-full table gets Close without Watch.
        /// </summary>
        protected bool m_wasOffer;
        /// <summary>
        /// Set when any update sees the owner's player count differ from the seat count; nothing
        /// here resets it, and it picks the Play caption instead of Again.
        /// </summary>
        protected bool m_joiner;
        /// <summary>
        /// Result indices in display order, highest cash first; start writes the first five
        /// entries.
        /// </summary>
        protected int[] m_order = new int[6];

        protected UIButton m_exitButton;
        protected UIButton m_spectateButton;
        protected UIButton m_playAgainButton;

        protected override void onCreate()
        {
            // Subscribes to balance changes so onBalance can leave top-up mode while the modal is
            // open.
            eventSign(LGSession.eventBalance, onBalance);
            find<UILabel>("RoundResults").text = localizable("game.game_results_title", "Results");
            find<UILabel>("Player").text = localizable("game.game_results_player", "Player");
            find<UILabel>("Win").text = localizable("game.game_results_win", "Win");
            find<UILabel>("Rating").text = localizable("game.game_results_rating", "Rating");
            m_exitButton = find<UIButton>("ExitGame");
            m_spectateButton = find<UIButton>("Spectate");
            m_playAgainButton = find<UIButton>("PlayAgain");
            {
                // The prefab is laid out for six rows, and every shift below is (6 - placesCount)
                // times the first row label's height. With 4 seats and a 30-unit label that is 60:
                // the lower separator, the buttons and the timer rise 60 and the View widget drops
                // 30. The background and vertical separators lose 60 in height while their centres
                // rise 30, which keeps a centre-pivoted sprite's top edge in place. The halves use
                // integer division, so 1 row of 31 gives 15.
                int placesCount = m_owner.m_model.placeCount();
                UILabel label = find<UILabel>("Player1");
                Vector3 position = find<UISprite>("SeperatorHor2").transform.localPosition;
                position.y += (6 - placesCount) * label.height;
                find<UISprite>("SeperatorHor2").transform.localPosition = position;
                position = find<UIWidget>("View").transform.localPosition;
                position.y -= (6 - placesCount) * label.height / 2;
                find<UIWidget>("View").transform.localPosition = position;
                position = find<UISprite>("MenuBG").transform.localPosition;
                position.y += (6 - placesCount) * label.height / 2;
                find<UISprite>("MenuBG").height -= (6 - placesCount) * label.height;
                find<UISprite>("MenuBG").transform.localPosition = position;
                position = find<UISprite>("MenuSeperatorVer1").transform.localPosition;
                position.y += (6 - placesCount) * label.height / 2;
                find<UISprite>("MenuSeperatorVer1").height -= (6 - placesCount) * label.height;
                find<UISprite>("MenuSeperatorVer1").transform.localPosition = position;
                position = find<UISprite>("MenuSeperatorVer2").transform.localPosition;
                position.y += (6 - placesCount) * label.height / 2;
                find<UISprite>("MenuSeperatorVer2").height -= (6 - placesCount) * label.height;
                find<UISprite>("MenuSeperatorVer2").transform.localPosition = position;
                position = find<UIButton>("Spectate").transform.localPosition;
                position.y += (6 - placesCount) * label.height;
                find<UIButton>("Spectate").transform.localPosition = position;
                position = find<UIButton>("ExitGame").transform.localPosition;
                position.y += (6 - placesCount) * label.height;
                find<UIButton>("ExitGame").transform.localPosition = position;
                position = find<UIButton>("PlayAgain").transform.localPosition;
                position.y += (6 - placesCount) * label.height;
                find<UIButton>("PlayAgain").transform.localPosition = position;
                position = find<UILabel>("Timer").transform.localPosition;
                position.y += (6 - placesCount) * label.height;
                find<UILabel>("Timer").transform.localPosition = position;
            }
        }
        public void start(LGMGameResult results, Dictionary<int, string> players)
        {
            int placesCount = m_owner.m_model.placeCount();
            m_results = results;
            // A failed check turns on top-up mode; a passing check leaves an earlier true value as
            // it is.
            if (!m_owner.m_model.m_convention.checkBalance())
            {
                m_notEnoughMoney = true;
            }
            // Must come after m_results is set because update reads it. Passing false calls
            // show(10) only if an earlier call had set m_offer.
            update(false);
            {
                int i = 0;
                // ps holds each result's cash by result index and ss the matching indices; slots
                // past the result count stay 0.
                int[] ps = new int[6];
                int[] ss = new int[6] { 0, 1, 2, 3, 4, 5 };
                for (; i < results.count(); ++i)
                {
                    if (results.m_isIntermediate)
                    {
                        ps[i] = results.cash(i);
                    }
                    else
                    {
                        ps[i] = results.cash(i);
                    }
                }
                {
                    int tt;
                    i = 0;
                    // Bubble sort, descending by cash, that swaps the indices in ss along with the
                    // values. The (j + 1) < count guard keeps the zero slots past the last result
                    // from swapping in. Only a strict < swaps, so ties keep the earlier index
                    // first. Example: cash 50, 200, 120 gives ss 1, 2, 0.
                    for (; i < 5; ++i)
                    {
                        for (int j = 0; j < (5 - i); ++j)
                        {
                            if (((j + 1) < results.count()) && (ps[j] < ps[j + 1]))
                            {
                                tt = ps[j];
                                ps[j] = ps[j + 1];
                                ps[j + 1] = tt;
                                tt = ss[j];
                                ss[j] = ss[j + 1];
                                ss[j + 1] = tt;
                            }
                        }
                    }
                }
                i = 0;
                for (; i < 5; ++i)
                {
                    m_order[i] = ss[i];
                }
                i = 0;
                // Fills each seat row in rank order, so row i shows result ss[i]; seats past the
                // result count show "-" and the Leave text.
                for (; (i < placesCount); ++i)
                {
                    if (i >= results.count())
                    {
                        find<UILabel>("Player" + (i + 1).ToString()).text = "-";
                        find<UILabel>("CashWin" + (i + 1).ToString()).text = "-";
                        find<UILabel>("GameResult" + (i + 1).ToString()).text = localizable("game.game_result_leave", "Leave");
                        find<UILabel>("RatingChange" + (i + 1).ToString()).text = "-";
                        find<UILabel>("RatingFinal" + (i + 1).ToString()).text = "";
                    }
                    else
                    {
                        int j = ss[i];
                        int id;
                        UILabel name = find<UILabel>("Player" + (i + 1).ToString());
                        id = results.user(j).m_id;
                        // Ids missing from the dictionary show "-"; the local player's name takes
                        // the colour of the Player header label.
                        if (players.ContainsKey(id))
                        {
                            if (results.user(j).isMe())
                            {
                                name.color = find<UILabel>("Player").color;
                            }
                            name.text = players[id];
                        }
                        else
                        {
                            name.text = "-";
                        }
                        name = find<UILabel>("CashWin" + (i + 1).ToString());
                        // Intermediate results show cash and Win only for a positive amount,
                        // otherwise "-" and Playing, and leave the rating columns empty.
                        if (results.m_isIntermediate)
                        {
                            if (results.cash(j) > 0)
                            {
                                // Cash is in hundredths, so 1250 displays as 12.50.
                                name.text = (results.cash(j) / 100.0f).ToString("0.00");
                                name = find<UILabel>("GameResult" + (i + 1).ToString());
                                name.text = localizable("game.game_result_win", "Win");
                            }
                            else
                            {
                                name.text = "-";
                                name = find<UILabel>("GameResult" + (i + 1).ToString());
                                name.text = localizable("game.game_result_playing", "Playing");
                            }
                            name = find<UILabel>("RatingChange" + (i + 1).ToString());
                            name.text = "-";
                            name = find<UILabel>("RatingFinal" + (i + 1).ToString());
                            name.text = "";
                        }
                        else
                        {
                            // For final results, result(j) is a localisation key with an empty
                            // fallback, and the rating change is rateAfter minus rateBefore: 1510
                            // and 1480 show 30.
                            name.text = (results.cash(j) / 100.0f).ToString("0.00");
                            name = find<UILabel>("GameResult" + (i + 1).ToString());
                            name.text = localizable(results.result(j), "");
                            name = find<UILabel>("RatingChange" + (i + 1).ToString());
                            name.text = (results.rateAfter(j) - results.rateBefore(j)).ToString();
                            name = find<UILabel>("RatingFinal" + (i + 1).ToString());
                            name.text = results.rateAfter(j).ToString();
                        }
                    }
                }
                // i carries on from placesCount, blanking the prefab rows that the shrunk layout
                // no longer uses, up to six.
                for (; (i < 6); ++i)
                {
                    UILabel name = find<UILabel>("Player" + (i + 1).ToString());
                    name.text = "";
                    name = find<UILabel>("CashWin" + (i + 1).ToString());
                    name.text = "";
                    name = find<UILabel>("GameResult" + (i + 1).ToString());
                    name.text = "";
                    name = find<UILabel>("RatingChange" + (i + 1).ToString());
                    name.text = "";
                    name = find<UILabel>("RatingFinal" + (i + 1).ToString());
                    name.text = "";
                }
            }
        }
        /// <summary>
        /// Sets the visibility, captions and positions of the three buttons. Cases are checked in
        /// priority order: intermediate results, short balance, joinType 1, then any other join
        /// type. PlayAgain's position is moved in place, so it keeps the slot from the last call.
        /// </summary>
        public void update(bool offered)
        {
            int placesCount = m_owner.m_model.placeCount();
            // Calls show(10) again whenever the offer state flips, in either direction.
            if (m_offer != offered)
            {
                show(10);
            }
            if (m_owner.m_players.Count != placesCount)
            {
                m_joiner = true;
            }
            m_offer = offered;
            // For intermediate results, Exit is hidden, PlayAgain takes Exit's place as Close, and
            // the third button offers Topup or Watch.
            if (m_results.m_isIntermediate)
            {
                m_exitButton.gameObject.SetActive(false);
                m_playAgainButton.gameObject.SetActive(true);
                m_spectateButton.gameObject.SetActive(true);
                m_playAgainButton.transform.localPosition = m_exitButton.transform.localPosition;
                m_playAgainButton.GetComponent<UILabel>().text = localizable("game.game_close_button", "Close");
                if (m_notEnoughMoney)
                {
                    m_spectateButton.GetComponent<UILabel>().text = localizable("game.game_topup", "Topup");
                }
                else
                {
                    m_spectateButton.GetComponent<UILabel>().text = localizable("game.game_watch", "Watch");
                }
            }
            else if (m_notEnoughMoney)
            {
                // For final results with too little money, the third button always offers Topup;
                // joinType 1 keeps Exit, and other join types get Close in Exit's place.
                m_spectateButton.gameObject.SetActive(true);
                m_spectateButton.GetComponent<UILabel>().text = localizable("game.game_topup", "Topup");
                if (m_owner.m_adapterHelper.m_joinType == 1)
                {
                    m_playAgainButton.gameObject.SetActive(false);
                    m_exitButton.gameObject.SetActive(true);
                    m_exitButton.GetComponent<UILabel>().text = localizable("game.game_exit_button", "Exit");
                }
                else
                {
                    m_exitButton.gameObject.SetActive(false);
                    m_playAgainButton.gameObject.SetActive(true);
                    m_playAgainButton.transform.localPosition = m_exitButton.transform.localPosition;
                    m_playAgainButton.GetComponent<UILabel>().text = localizable("game.game_close", "Close");
                }
            }
            else if (m_owner.m_adapterHelper.m_joinType == 1)
            {
                // At a full table, an offer shows Exit plus PlayAgain moved into the hidden
                // Spectate slot, labelled Play for a joiner and Again otherwise. With no offer,
                // the table shows Close and calls show(10) again.
                if (m_owner.m_players.Count == placesCount)
                {
                    m_spectateButton.gameObject.SetActive(false);
                    if (m_offer)
                    {
                        // Remembered so that once the table is no longer full, Watch is not
                        // offered again.
                        m_wasOffer = true;
                        m_exitButton.gameObject.SetActive(true);
                        m_exitButton.GetComponent<UILabel>().text = localizable("game.game_exit_button", "Exit");
                        m_playAgainButton.gameObject.SetActive(true);
                        m_playAgainButton.transform.localPosition = m_spectateButton.transform.localPosition;
                        if (m_joiner)
                        {
                            m_playAgainButton.GetComponent<UILabel>().text = localizable("game.game_play", "Play");
                        }
                        else
                        {
                            m_playAgainButton.GetComponent<UILabel>().text = localizable("game.game_again", "Again");
                        }
                    }
                    else
                    {
                        show(10);
                        m_exitButton.gameObject.SetActive(false);
                        m_playAgainButton.gameObject.SetActive(true);
                        m_playAgainButton.transform.localPosition = m_exitButton.transform.localPosition;
                        m_playAgainButton.GetComponent<UILabel>().text = localizable("game.game_close", "Close");
                    }
                }
                else
                {
                    // At a table that is not full, Close replaces Exit; Watch appears only if no
                    // offer was ever shown.
                    m_exitButton.gameObject.SetActive(false);
                    m_playAgainButton.gameObject.SetActive(true);
                    m_playAgainButton.transform.localPosition = m_exitButton.transform.localPosition;
                    if (m_wasOffer)
                    {
                        m_spectateButton.gameObject.SetActive(false);
                        m_playAgainButton.GetComponent<UILabel>().text = localizable("game.game_close", "Close");
                    }
                    else
                    {
                        m_spectateButton.gameObject.SetActive(true);
                        m_spectateButton.GetComponent<UILabel>().text = localizable("game.game_watch", "Watch");
                        m_playAgainButton.GetComponent<UILabel>().text = localizable("game.game_close_button", "Close");
                    }
                }
            }
            else
            {
                // For any other join type, Close takes Exit's place and the timer is aligned to
                // the Exit button's height. Join is offered only while seats are free.
                m_exitButton.gameObject.SetActive(false);
                m_playAgainButton.gameObject.SetActive(true);
                m_playAgainButton.transform.localPosition = m_exitButton.transform.localPosition;
                {
                    Vector3 position = find<UILabel>("Timer").transform.localPosition;
                    position.y = m_exitButton.transform.localPosition.y;
                    find<UILabel>("Timer").transform.localPosition = position;
                }
                m_playAgainButton.GetComponent<UILabel>().text = localizable("game.game_close", "Close");
                if (m_owner.m_players.Count == placesCount)
                {
                    m_spectateButton.gameObject.SetActive(false);
                }
                else
                {
                    m_spectateButton.gameObject.SetActive(true);
                    m_spectateButton.GetComponent<UILabel>().text = localizable("game.game_join", "Join");
                }
            }
        }
        public void onCloseTouch()
        {
        }
        /// <summary>
        /// With too little money, this enters as a watcher and then opens the bank from the lobby
        /// toolbar. With joinType 2 it enters as a player with place -1; otherwise it enters as a
        /// watcher.
        /// </summary>
        public void onButtonSpectateTouch()
        {
            hide();
            if (m_notEnoughMoney)
            {
                m_owner.gameWatcherEnter();
                (m_owner.m_adapterHelper.window.m_toolbar as LGVToolBarLobby).onBankTouch();
            }
            else if (m_owner.m_adapterHelper.m_joinType == 2)
            {
                m_owner.gamePlayerEnterToPlace(-1);
            }
            else
            {
                m_owner.gameWatcherEnter();
            }
        }
        public void onButtonExitTouch()
        {
            // Hides the modal before the owner drops the game.
            hide();
            m_owner.gameDrop();
        }
        /// <summary>
        /// Always hides the modal, but sends gameAccept only when joinType is not 2 and the adapter
        /// reports no running game. Otherwise, as a Close button, it just dismisses.
        /// </summary>
        public void onButtonPlayAgainTouch()
        {
            hide();
            if ((m_owner.m_adapterHelper.m_joinType == 2) || m_owner.m_adapterHelper.isGameRun())
            {
                return;
            }
            m_owner.gameAccept();
        }
        /// <summary>
        /// Acts only once the balance check passes. Re-running update with the unchanged m_offer
        /// refreshes the buttons without calling show(10).
        /// </summary>
        void onBalance(LGEvent e)
        {
            if (m_owner.m_model.m_convention.checkBalance())
            {
                m_notEnoughMoney = false;
                update(m_offer);
            }
        }
        /// <summary>
        /// If the timer fires while Exit is visible, it behaves as an Exit press and drops the
        /// game; otherwise it only hides.
        /// </summary>
        protected override void onTimer()
        {
            if (m_exitButton.gameObject.activeSelf)
            {
                onButtonExitTouch();
            }
            else
            {
                hide();
            }
        }
    }
}
