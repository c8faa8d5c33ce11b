/*
 * Vote to start a game: Yes accepts through the owner and Exit drops the game. Timeout follows the
 * inherited cancel path, so it also drops the game.
 */
namespace SELSALIO.Game.Common.Modal
{
    public class LGVGameVoteBegin : LGVGameVote
    {
        /// <summary>
        /// base.onStart applies any earlier captions; the localised ones then replace Ok, Cancel
        /// and Title, and the timer caption is reapplied unchanged.
        /// </summary>
        public override void onStart()
        {
            base.onStart();
            m_buttonOkCaption = localizable("game.game_yes", "Yes");
            m_buttonCancelCaption = localizable("game.game_exit", "Exit");
            m_titleCaption = localizable("game.game_voting_start", "");
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }
        public override void onCloseTouch()
        {
        }
        public override void onButtonOk()
        {
            hide();
            m_owner.gameAccept();
        }
        public override void onButtonCancel()
        {
            hide();
            m_owner.gameDrop();
        }
    }
}
