/*
 * Asks for a password before joining a private table, then opens the game scene with the same
 * table model. The model comes from the navigation context in onCreate. Every password edit, edit
 * end or enter touch stores the URL-escaped input text in m_table.m_password, and edit end and
 * enter touch also load LGSGame. Navbar and toolbar touches are signed on enter, and every
 * subscription of this scene is dropped on leave.
 */
using UnityEngine;
using System.Xml.Serialization;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Common.Navigator;
using SELSALIO.Session;

public class LGSTablePassword : LGNavigatorScene
{

    /// <summary>
    /// Set from the context with an as cast, so it is null unless the context is an LGMTable.
    /// </summary>
    protected LGMTable m_table;
    public void onEnterTouch()
    {
        // Escaped for use in a URL; for example, "a b" is stored as "a+b".
        m_table.m_password = WWW.EscapeURL(find<UIInput>("Password").value);
        m_navigator.sceneLoadWithAnimForw("LGSGame", m_table);
    }

    public void onPasswordEditChange()
    {
        m_table.m_password = WWW.EscapeURL(find<UIInput>("Password").value);
    }

    public void onPasswordEditEnd()
    {
        m_table.m_password = WWW.EscapeURL(find<UIInput>("Password").value);
        m_navigator.sceneLoadWithAnimForw("LGSGame", m_table);
    }

    /// <summary>
    /// Ignored while a navigator animation is playing.
    /// </summary>
    public void prevwindow()
    {
        if (m_navigator.noAnimPlaying)
        {
            LGApplication.app().navigator().sceneBack();
        }
    }

    public override void onEventNavbarBackTouch(object o)
    {
        SELSALIO.Common.Events.LGEvent e = (SELSALIO.Common.Events.LGEvent)o;
        var eventHandler = ((LGVNavBarLobby)m_navbar).eventBackTouch;
        if (e.m_name == eventHandler)
        {
            LGApplication.log("LGSHello Event", e.m_sender.ToString() + e.m_name);

            LGApplication.app().navigator().sceneBack();
        }
    }

    /// <summary>
    /// Acts only when the event name matches the toolbar profile event.
    /// </summary>
    public override void onEventProfileTouch(object o)
    {
        SELSALIO.Common.Events.LGEvent e = (SELSALIO.Common.Events.LGEvent)o;
        var eventHandler = ((LGVToolBarLobby)m_toolbar).eventProfileTouch;
        if (e.m_name == eventHandler)
        {
            m_navigator.sceneLoadWithAnimForw("LGSProfile");
            LGApplication.log("LGSQuick Event", e.m_sender.ToString() + e.m_name);
        }
    }

    public override void onEventBankTouch(object o)
    {
        m_navigator.sceneLoadWithAnimForw("LGSBank");
    }

    public void onTopUpTouch()
    {
        m_navigator.sceneLoadWithAnimForw("LGSBank");
    }

    protected override void onCreate()
    {
        LGApplication.log("<color=green>Create " + this.GetType().ToString() + "</color>");

        loadNavbar("LGVNavbar", true);
        LGVNavBarLobby t = (LGVNavBarLobby)m_navbar;
        t.caption = localizable("enter.titleHello", "Error");

        t.backButtonVisible = true;
        t.bankButtonVisible = false;
        t.headerButtonVisible = false;
        t.notificationButtonVisible = true;
        t.optionButtonVisible = false;
        loadToolbar("LGVToolbar", false);

        m_table = m_context as SELSALIO.Models.LGMTable;

        // The two status elements start hidden.
        find<UILabel>("LabelZomby").gameObject.SetActive(false);
        find<UISprite>("IconZomby").gameObject.SetActive(false);
        find<UILabel>("EnterPasswordLabel").text = localizable("tablepassword.enterpassword", "Enter Password");
        find<UILabel>("LabelZomby").text = localizable("tablepassword.zo", "Zomby");
    }

    protected override void onEnter()
    {
        LGApplication.log("<color=green>Enter " + this.GetType().ToString() + "</color>");

        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);

        eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch, onEventHelpTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch, onEventProfileTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch, onEventBankTouch);
    }

    protected override void onLeave()
    {
        LGApplication.log("<color=green>Leave " + this.GetType().ToString() + "</color>");
        // Removes every handler this scene signed in onEnter through the application's event
        // manager.
        LGApplication.app().manager().eventUnsignAll(this);
    }

    protected override void onDestroy()
    {
        LGApplication.log("<color=green>Destroy " + this.GetType().ToString() + "</color>");
    }
}
