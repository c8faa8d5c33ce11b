/*
 * Shows the per-round score table for up to six seats, with round and game results, plus buttons
 * to continue, exit or close. onCreate shrinks the six-row prefab to the seat count. start stores
 * the results, sets the buttons through update, then fills the rows ranked by round score. Which
 * buttons appear and what the timer does depend only on whether the owner's join type is 1.
 */
using SELSALIO.Game.Common.Data;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Common.Modal
{
    public class LGVGameRoundResult : LGVGameModal
    {
        protected LGMGameRoundResult m_results;
        /// <summary>
        /// Result indices ordered by round score, highest first; start writes the first five.
        /// </summary>
        protected int[] m_order = new int[6];

        protected UIButton m_exitButton;
        protected UIButton m_closeButton;
        protected UIButton m_continueButton;
        protected UILabel m_timerLabel;

        protected override void onCreate()
        {
            find<UILabel>("RoundResults").text = localizable("game.game_round_end_title", "Round End");
            find<UILabel>("Player").text = localizable("game.game_results_player", "Player");
            find<UILabel>("Round").text = localizable("game.game_results_round", "Round");
            find<UILabel>("Game").text = localizable("game.game_results_game", "Game");
            m_exitButton = find<UIButton>("ExitGame");
            m_closeButton = find<UIButton>("CloseModal");
            m_continueButton = find<UIButton>("ContinueGame");
            m_timerLabel = find<UILabel>("Timer");
            {
                // Each element shifts by (6 - placesCount) row-label heights, halved with integer
                // division for the centred pieces. With 5 seats and a 40-unit label, the buttons
                // and timer rise 40 and View drops 20. The background and vertical separators lose
                // 40 in height while rising 20.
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
                position = find<UIButton>("ContinueGame").transform.localPosition;
                position.y += (6 - placesCount) * label.height;
                find<UIButton>("ContinueGame").transform.localPosition = position;
                position = find<UIButton>("ExitGame").transform.localPosition;
                position.y += (6 - placesCount) * label.height;
                find<UIButton>("ExitGame").transform.localPosition = position;
                position = find<UIButton>("CloseModal").transform.localPosition;
                position.y += (6 - placesCount) * label.height;
                find<UIButton>("CloseModal").transform.localPosition = position;
                position = find<UILabel>("Timer").transform.localPosition;
                position.y += (6 - placesCount) * label.height;
                find<UILabel>("Timer").transform.localPosition = position;
            }
        }
        public void start(LGMGameRoundResult results, Dictionary<int, string> players)
        {
            int placesCount = m_owner.m_model.placeCount();
            m_results = results;
            // update does not read m_results, so it can run before the table is filled.
            update();
            {
                int i = 0;
                // Empty slots start at int.MinValue, so any real score, even a negative one,
                // outranks them without a count check in the sort.
                int[] ps = new int[6] { int.MinValue, int.MinValue, int.MinValue, int.MinValue, int.MinValue, int.MinValue };
                int[] ss = new int[6] { 0, 1, 2, 3, 4, 5 };
                for (; i < results.count(); ++i)
                {
                    if (results.m_isIntermediate)
                    {
                        ps[i] = results.roundScore(i);
                    }
                    else
                    {
                        ps[i] = results.roundScore(i);
                    }
                }
                {
                    int tt;
                    i = 0;
                    // Descending bubble sort on round score that carries the indices in ss. Only a
                    // strict < swaps, so ties keep the earlier index first. Example: scores -5 and
                    // 10 give ss 1, 0, followed by the empty slots 2 to 5.
                    for (; i < 5; ++i)
                    {
                        for (int j = 0; j < (5 - i); ++j)
                        {
                            if (ps[j] < ps[j + 1])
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
                // Row i shows result ss[i]; seats past the result count show "-" and the Leave
                // text.
                for (; (i < placesCount); ++i)
                {
                    if (i >= results.count())
                    {
                        find<UILabel>("Player" + (i + 1).ToString()).text = "-";
                        find<UILabel>("RoundScore" + (i + 1).ToString()).text = "-";
                        find<UILabel>("RoundResult" + (i + 1).ToString()).text = localizable("game.game_result_leave", "Leave");
                        find<UILabel>("GameScore" + (i + 1).ToString()).text = "-";
                        find<UILabel>("GameResult" + (i + 1).ToString()).text = "";
                    }
                    else
                    {
                        int j = ss[i];
                        int id;
                        UILabel name = find<UILabel>("Player" + (i + 1).ToString());
                        id = results.user(j).m_id;
                        if (players.ContainsKey(id))
                        {
                            // The local player's name takes the colour of the Game header label.
                            if (results.user(j).isMe())
                            {
                                name.color = find<UILabel>("Game").color;
                            }
                            name.text = players[id];
                        }
                        else
                        {
                            name.text = "-";
                        }
                        name = find<UILabel>("RoundScore" + (i + 1).ToString());
                        // Intermediate rounds show a positive round score as Win and anything else
                        // as "-" and Playing, with the game columns empty.
                        if (results.m_isIntermediate)
                        {
                            if (results.roundScore(j) > 0)
                            {
                                name.text = results.roundScore(j).ToString();
                                name = find<UILabel>("RoundResult" + (i + 1).ToString());
                                name.text = localizable("game.game_result_win", "Win");
                            }
                            else
                            {
                                name.text = "-";
                                name = find<UILabel>("RoundResult" + (i + 1).ToString());
                                name.text = localizable("game.game_result_playing", "Playing");
                            }
                            name = find<UILabel>("GameScore" + (i + 1).ToString());
                            name.text = "-";
                            name = find<UILabel>("GameResult" + (i + 1).ToString());
                            name.text = "";
                        }
                        else
                        {
                            // Final rows show scores as plain integers; roundResult and gameResult
                            // are localisation keys with empty fallbacks.
                            name.text = results.roundScore(j).ToString();
                            name = find<UILabel>("RoundResult" + (i + 1).ToString());
                            name.text = localizable(results.roundResult(j), "");
                            name = find<UILabel>("GameScore" + (i + 1).ToString());
                            name.text = results.gameScore(j).ToString();
                            name = find<UILabel>("GameResult" + (i + 1).ToString());
                            name.text = localizable(results.gameResult(j), "");
                        }
                    }
                }
                // Blanks the prefab rows from placesCount up to six.
                for (; (i < 6); ++i)
                {
                    UILabel name = find<UILabel>("Player" + (i + 1).ToString());
                    name.text = "";
                    name = find<UILabel>("RoundScore" + (i + 1).ToString());
                    name.text = "";
                    name = find<UILabel>("RoundResult" + (i + 1).ToString());
                    name.text = "";
                    name = find<UILabel>("GameScore" + (i + 1).ToString());
                    name.text = "";
                    name = find<UILabel>("GameResult" + (i + 1).ToString());
                    name.text = "";
                }
            }
        }
        /// <summary>
        /// joinType 1 shows Continue and Exit; any other value shows only Close. Each call resets
        /// the captions.
        /// </summary>
        public void update()
        {
            m_continueButton.GetComponent<UILabel>().text = localizable("game.game_continue_button", "Continue");
            m_exitButton.GetComponent<UILabel>().text = localizable("game.game_exit_button", "Exit");
            m_closeButton.GetComponent<UILabel>().text = localizable("game.game_close", "Close");
            m_continueButton.gameObject.SetActive(m_owner.m_adapterHelper.m_joinType == 1);
            m_exitButton.gameObject.SetActive(m_owner.m_adapterHelper.m_joinType == 1);
            m_closeButton.gameObject.SetActive(!(m_owner.m_adapterHelper.m_joinType == 1));
            {
                // Moves the timer label to the height of whichever of Continue or Close is
                // visible.
                Vector3 position = m_timerLabel.transform.localPosition;
                if (m_continueButton.gameObject.activeSelf)
                {
                    position.y = m_continueButton.transform.localPosition.y;
                }
                else if (m_closeButton.gameObject.activeSelf)
                {
                    position.y = m_closeButton.transform.localPosition.y;
                }
                else
                {
                    m_timerLabel.gameObject.SetActive(false);
                }
                m_timerLabel.transform.localPosition = position;
            }
        }
        public void onCloseTouch()
        {
        }
        public void onButtonContinueTouch()
        {
            hide();
            m_owner.gameRoundAccept();
        }
        /// <summary>
        /// Leaves through the owner's exit rather than dropping the game.
        /// </summary>
        public void onButtonExitTouch()
        {
            hide();
            m_owner.exit();
        }
        public void onButtonCloseTouch()
        {
            hide();
        }
        /// <summary>
        /// When the timer runs out, joinType 1 continues to the next round; any other value only
        /// closes the modal.
        /// </summary>
        protected override void onTimer()
        {
            if (m_owner.m_adapterHelper.m_joinType == 1)
            {
                onButtonContinueTouch();
            }
            else
            {
                onButtonCloseTouch();
            }
        }
    }
}
