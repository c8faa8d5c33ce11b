/*
 * Vote to play the next round: Yes accepts the round and Cancel exits through the owner. Unlike
 * the base class, timeout takes the Yes path.
 */
namespace SELSALIO.Game.Common.Modal
{
    public class LGVGameVoteRound : LGVGameVote
    {
        public override void onStart()
        {
            base.onStart();
            m_buttonOkCaption = localizable("game.game_yes", "Yes");
            m_buttonCancelCaption = localizable("game.game_exit", "Exit");
            m_titleCaption = localizable("game.game_round_voting_start", "");
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }
        public override void onButtonOk()
        {
            hide();
            m_owner.gameRoundAccept();
        }
        public override void onButtonCancel()
        {
            hide();
            m_owner.exit();
        }
        /// <summary>
        /// An idle player is carried on into the next round instead of leaving.
        /// </summary>
        protected override void onTimer()
        {
            onButtonOk();
        }
    }
}
