/*
 * Shows a user's profile as a navigator scene. onCreate builds the nav bar, the toolbar and the
 * profile view from its prefab, and hands the view the user from the context. onEnter signs
 * handlers for the back, profile and bank touches, and onLeave unsigns them all. Back returns to
 * the previous scene, while profile and bank open their scenes with the forward animation.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Models;

// Profile of a user (m_context: the LGMUser)
public class LGSUserInfo : LGNavigatorScene {

	protected LGVUserInfo m_userInfo;

	public LGSUserInfo() : base () {}

	public override void onEventNavbarBackTouch(object o) {
		LGEvent e = (LGEvent)o;
		// The event name is compared, so only this nav bar's back touch moves the navigator back.
		if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch) {
			LGApplication.log("LGSUserInfo Event", e.m_sender.ToString() + e.m_name);
			LGApplication.app().navigator().sceneBack();
		}
	}

	public override void onEventProfileTouch(object o) {
		LGEvent e = (LGEvent)o;
		if (e.m_name == ((LGVToolBarLobby)m_toolbar).eventProfileTouch) {
			m_navigator.sceneLoadWithAnimForw("LGSProfile");
		}
	}

	public override void onEventBankTouch(object o) {
		m_navigator.sceneLoadWithAnimForw("LGSBank");
	}

	/// On create
	protected override void onCreate() {
		LGApplication.log ("<color=green>Create " + this.GetType () + "</color>");
		// The nav bar must be loaded here, because the cast and the settings below use it.
		loadNavbar("LGVNavbar", true);

		LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
		navbar.caption = localizable("userinfo.title", "Profile");
		navbar.backButtonVisible = true;
		navbar.bankButtonVisible = false;
		navbar.headerButtonVisible = false;
		navbar.notificationButtonVisible = false;
		navbar.optionButtonVisible = false;

		loadToolbar("LGVToolbar", false);

		// the profile view opens the user at its start
		Object prefab = Resources.Load(LGApplication.getPathToPrefab("LGVUserInfo"));
		// The view becomes a child of the scene's scroll view.
		GameObject child = NGUITools.AddChild(find<UIScrollView>().gameObject, prefab as GameObject);

		m_userInfo = child.GetComponent<LGVUserInfo>();
		// The context must be an LGMUser, or this cast throws.
		m_userInfo.m_user = (LGMUser)m_context;
		m_userInfo.m_parent = this;
	}

	/// On enter
	protected override void onEnter() {
		eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch,                     this.onEventNavbarBackTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch,                this.onEventProfileTouch);
		eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch,                   this.onEventBankTouch);
	}

	protected override void onLeave() {
		eventUnsignAll();
	}

	protected override void onDestroy() {
		// The profile view is closed together with the scene.
		m_userInfo.close();
	}
}
