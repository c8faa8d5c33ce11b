/*
 * Game menu modal: onCreate fills the localized labels and enables buttons from game state, and
 * each button handler hides the menu first, then hands off to the owning game or the lobby
 * toolbar.
 */
namespace SELSALIO.Game.Common.Modal
{
	using UnityEngine;
	using SELSALIO;
	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	
	public class LGVGameMenu : LGVGameModal
	{
		public LGVGameMenu() : base()
		{
		}
		
		protected override void onCreate() 
		{
			// The table line joins the localized prefix and the table from the adapter helper with
			// a space.
			find<UILabel>("TableInfo").text = localizable("game.game_table", string.Empty) + " " + m_owner.m_adapterHelper.gameTable();
			find<UILabel>("Profile").text = localizable("game.game_profile", string.Empty);
			find<UILabel>("Options").text = string.Empty;
			find<UILabel>("Help").text = localizable("game.game_help", string.Empty);
			find<UILabel>("Surrender").text = localizable("game.game_surrender", string.Empty);
			find<UILabel>("Draw").text = localizable("game.game_draw", string.Empty);
			find<UILabel>("Watch").text = localizable("game.game_watch", string.Empty);
			find<UILabel>("Exit").text = localizable("game.game_exit", string.Empty);
			
			// Surrender and Draw are enabled only when the owner reports canPerformActions; Watch
			// is enabled only when m_joinType is 1.
			find<UIButton>("Surrender").isEnabled = m_owner.canPerformActions();
			find<UIButton>("Draw").isEnabled = m_owner.canPerformActions();
			find<UIButton>("Watch").isEnabled = m_owner.m_adapterHelper.m_joinType == 1;
		}
		
		public void onCloseTouch()
		{
			hide();
		}
		
		public void onButtonTableInfoTouch()
		{
			hide();
		}
		
		public void onButtonProfileTouch()
		{
			// hide also stops this modal's events and asks the modal manager to hide it before the
			// toolbar action runs.
			hide();
			
			(m_owner.m_adapterHelper.window.m_toolbar as LGVToolBarLobby).onAvatarTouch();
		}
		
		public void onButtonSurrenderTouch()
		{
			hide();
			
			m_owner.modalVotingSurrender();
		}
		
		public void onButtonDrawTouch()
		{
			hide();
			
			m_owner.modalVotingDraw();
		}
		
		public void onButtonWatchTouch()
		{
			hide();
			
			m_owner.gameWatcherEnter();
		}
		
		public void onButtonOptionsTouch()
		{
		}
		
		public void onButtonHelpTouch()
		{
			hide();
			
			(m_owner.m_adapterHelper.window.m_toolbar as LGVToolBarLobby).onInfoTouch();
		}
		
		public void onButtonExitTouch()
		{
			hide();
			
			m_owner.exit();
		}
	}
}
