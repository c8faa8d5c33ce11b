/*
 * Surrender confirmation: Yes sends the surrender vote to the owner, while Cancel, the hardware
 * back button and timeout only hide the dialog.
 */
namespace SELSALIO.Game.Common.Modal
{
    public class LGVGameVoteSurrender : LGVGameVote
    {
        /// <summary>
        /// The localised captions replace any set before start; the title falls back to an empty
        /// string.
        /// </summary>
        public override void onStart()
        {
            base.onStart();
            m_buttonOkCaption = localizable("game.game_yes", "Yes");
            m_buttonCancelCaption = localizable("game.game_cancel", "Exit");
            m_titleCaption = localizable("game.game_voting_surrender", "");
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }
        public override void onButtonOk()
        {
            hide();
            m_owner.gameVotingSurrender();
        }
        public override void onButtonCancel()
        {
            hide();
        }
        public override void onHardBackButtonPress()
        {
            hide();
        }
    }
}
