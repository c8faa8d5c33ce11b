using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Game;
using SELSALIO.Models;
using SELSALIO.Session;

// Game at a table (m_context: the LGMTable, or its path "/handle/room/table"); its adapter plays the game
public class LGSGame : LGNavigatorScene {

	public static LGMTable table;

	protected ILGAdapter m_adapter;

	public LGSGame() : base () {
		// made with new by the lobby, without a navigator: enters on the next tick, once its table is set
		if (LGApplication.app().navigator() == null) {
			// The key carries m_uniqueId, so each game made by the lobby gets its own one-shot
			// enter event.
			eventSign("LGSGameEnter" + m_uniqueId, onEventEnter);
			eventSchedule("LGSGameEnter" + m_uniqueId, 1, 0, 0, null);
		}
	}

	private void onEventEnter(LGEvent e) {
		// The event is unsigned before entering, so the scheduled enter runs only once.
		eventUnsign("LGSGameEnter" + m_uniqueId, onEventEnter);
		onEnter();
	}

	public void prevwindow() {
		// Without a navigator the scene leaves by itself. With one, back is ignored while a scene
		// animation plays.
		if (m_navigator == null) {
			onLeave();
		}
		else if (m_navigator.noAnimPlaying) {
			m_navigator.sceneBack();
		}
	}

	public void goToBank() {
		if (m_navigator != null) {
			m_navigator.sceneLoadWithAnimForw("LGSBank");
		}
	}

	// the game puts its own navbar in place of the lobby one
	public void navbarLobbyOff() {
		if (m_navbar != null) {
			Destroy(m_navbar.gameObject);
			m_navbar = null;
		}
	}

	public override void onHardBackButtonPress() {
		m_adapter.hardButtonPress();
	}

	private void onSessionSleep(LGEvent e) {
		m_adapter.sleepGame();
	}

	private void onSessionWake(LGEvent e) {
		m_adapter.wakeGame();
	}

	/// On create
	protected override void onCreate() {
		LGApplication.log ("<color=green>Create " + this.GetType () + "</color>");
		loadNavbar("LGVNavbar", true);
		loadToolbar("LGVToolbar", false);
	}

	/// On enter
	protected override void onEnter() {
		// A string context makes a new table from the path, and any other non-null context is cast
		// to LGMTable. A null context keeps the static table from an earlier game.
		if (m_context is string) {
			table = new LGMTable((string)m_context);
		}
		else if (m_context != null) {
			table = (LGMTable)m_context;
		}

		eventSign(LGSession.eventSleep, onSessionSleep);
		eventSign(LGSession.eventWake, onSessionWake);

		// This must follow setting the table, because the adapter is chosen by its handle.
		m_adapter = LGAdapterCreator.adapter(table.m_handle);
		m_adapter.createGame(table, this);
	}

	/// On leave
	protected override void onLeave() {
		LGApplication.log("<color=green>Leave " + this.GetType() + "</color>");
		// This unsigns sleep and wake, so the adapter is not called after it is destroyed.
		eventUnsignAll();
		m_adapter.destroy(true);
	}
}
