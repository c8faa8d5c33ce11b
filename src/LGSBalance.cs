/*
 * Scene that tells the player their game balance is low and points them to the bank. onCreate
 * loads the lobby navbar and toolbar and fills the localized labels. onEnter subscribes the navbar
 * and toolbar touch events, and onLeave removes this scene's subscriptions through the manager, so
 * the handlers run only between entering and leaving. Back returns to the previous scene. Profile,
 * the bank button and the top-up button load other scenes with a forward animation.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Session;
using SELSALIO.Storage;

public class LGSBalance : LGNavigatorScene {

    public LGSBalance() : base () {}
	
	public void prevwindow() {
		// Going back is skipped while a navigator animation is still playing.
		if (m_navigator.noAnimPlaying) {		
			LGApplication.app().navigator().sceneBack ();
		}
	}
	
	public override void onEventNavbarBackTouch(object o) {
		LGEvent e = (LGEvent)o;
		// The handler acts only when the event name matches the navbar's back event, so any other
		// event delivered here is ignored.
		if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch) {
			LGApplication.log("LGSBalance Event", e.m_sender.ToString() + e.m_name); 
			LGApplication.app().navigator().sceneBack();
		}
	}
	
	public override void onEventProfileTouch(object o) {
		LGEvent e = (LGEvent)o;
		// Like the back handler, this reacts only to the toolbar's own profile event name.
		if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventProfileTouch) {
			m_navigator.sceneLoadWithAnimForw("LGSProfile");
			LGApplication.log("LGSQuick Event", e.m_sender.ToString() + e.m_name);
		}
	}
	
	/// <summary>
	/// Unlike the back and profile handlers, this one loads the bank for any event it receives,
	/// without checking the event name.
	/// </summary>
	public override void onEventBankTouch(object o) {
        m_navigator.sceneLoadWithAnimForw("LGSBank");
	}

	/// <summary>
	/// Goes to the same bank scene as the toolbar button but takes no event argument.
	/// </summary>
	public void onTopUpTouch() {
		m_navigator.sceneLoadWithAnimForw("LGSBank");
	}

    /// On create
	protected override void onCreate() {
		LGApplication.log ("<color=green>Create " + this.GetType () + "</color>");
        loadNavbar("LGVNavbar", true);

        // This cast throws if the loaded navbar is not an LGVNavBarLobby. The same holds for the
        // casts in onEnter and in the handlers.
        LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
        navbar.caption = localizable("enter.titleBalance", "Error");
        navbar.backButtonVisible = true;
        navbar.bankButtonVisible = false;
        navbar.headerButtonVisible = false;
        navbar.notificationButtonVisible = true;
        navbar.optionButtonVisible = false;

        loadToolbar("LGVToolbar", false);

        // The bracketed codes in the default text colour the amount yellow in the NGUI label.
        this.find<UILabel>("View").text = localizable("balance.view", "Your game balance is lower than [ffff00]50.00[-]");

        this.find<UILabel>("Comment").text = localizable("balance.help", "Tap this button or your balance icon at the rigth bottom corner to get to the bank");

        this.find<UILabel>("TopUp").text = localizable("balance.topup_now", "Top-up");
	}
	
/// On enter
	protected override void onEnter() {
		LGApplication.log ("<color=green>Enter " + this.GetType () + "</color>");
		
		// Setup events handlers
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch,                     this.onEventNavbarBackTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch,        this.onEventNavbarNotificationAwardTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch,         this.onEventNavbarNotificationGiftTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch,         this.onEventNavbarNotificationMailTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch,                   this.onEventHelpTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch,                this.onEventProfileTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch,                   this.onEventBankTouch);

	}
	
	/// On leave
	protected override void onLeave() {
		LGApplication.log("<color=green>Leave " + this.GetType() + "</color>");
		// Drops the subscriptions made in onEnter when the scene is left.
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	/// On destroy
	protected override void onDestroy() {
		LGApplication.log("<color=green>Destroy " + this.GetType() + "</color>");
	}

}
