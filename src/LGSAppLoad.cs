/*
 * Splash scene that fades its splash widget out every frame and waits for two readiness flags
 * before it loads LGSEnter without animation. The session flag is set either in onCreate, when the
 * session is already configured, or by the session config event. The other flag is set by
 * onGameCenterAuth. Whichever handler finds both flags set unsubscribes this scene's events and
 * moves on.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Common.Navigator;

public class LGSAppLoad : LGNavigatorScene {
	protected UIWidget m_splasher;
	protected UISprite m_logo;
	protected bool gca;
	protected bool sca;
	protected bool m_sceneNotFinished;


	public LGSAppLoad() : base () {}

	public void nextwindow() {
		if (m_navigator.canDoBack()) {
			LGApplication.app().navigator().sceneLoadWithoutAnim ("LGSEnter");
		}
	}

	/// On create
	protected override void onCreate() {
		// This lets a session that was configured before the scene was created count as ready
		// without onSessionConfig ever running.
		if (LGApplication.app().session().isConfig()) {
			sca = true;
		}

		LGApplication.log("<color=green>Create " + this.GetType() + "</color>");
		m_splasher = find <UIWidget> ("Splash");
		m_splasher.width = LGApplication.app().width();
		
		m_logo     = find <LGVObject> ("Content").find<UISprite> ("Sprite");
		
		eventSign(LGSession.eventConfig, this.onSessionConfig);

	}

	protected void onGameCenterAuth(LGEvent e) {
		gca = true;

		if(sca) {
			eventUnsignAll();
			nextwindow();
		}
	}

	protected void onSessionConfig(LGEvent e) {
		sca = true;

		// The transition happens only here or in onGameCenterAuth, and only when both flags are
		// set, so neither event alone leaves the splash.
		if(gca) {
			eventUnsignAll();
			nextwindow();
		}
	}

	/// On enter
	protected override void onEnter() {
		m_sceneNotFinished = true;
	}
	
	/// On leave
	protected override void onLeave() {
		LGApplication.log("<color=green>Leave " + this.GetType() + "</color>");
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	/// On destroy
	protected override void onDestroy() {
		LGApplication.log("<color=green>Destroy " + this.GetType() + "</color>");
	}
	
	public override void onUpdate() {

		base.onUpdate ();
		UIWidget splasher = m_splasher;	
		if (splasher) {
			// Each frame, alpha moves toward 0 by the fraction 5 × min(deltaTime, 0.016), which is
			// at most 8% per frame. Starting from alpha 1, it drops below 0.02 after about 47
			// frames (0.92^47 ≈ 0.0199).
			splasher.alpha = Mathf.Lerp (splasher.alpha, 0, Mathf.Min (Time.deltaTime, 0.016f) * 5.0f);
			
			
			// onEnter resets m_sceneNotFinished, so the Enter log is written once per entry.
			if (splasher.alpha < 0.02 && m_sceneNotFinished) {
				m_sceneNotFinished = false;
				LGApplication.log ("<color=green>Enter " + this.GetType () + "</color>");

			}
		}
	}
}
