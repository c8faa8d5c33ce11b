/*
 * The lobby toolbar shows the current user's nickname, cash balance, country flag, avatar and two
 * three-level ratings, and turns info, avatar and bank touches into events sent through the app
 * manager. onCreate builds the avatar and flag views and blanks the nickname and cash. onEnter
 * fills the fields from the user and session, starts an avatar download when no image is held, and
 * subscribes to balance, profile and avatar events. unHide subscribes the same balance, profile
 * and upload handlers again, while hide and onLeave call eventUnsignAll.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Session;
using SELSALIO.Common.Navigator;
using SELSALIO.Models;
using SELSALIO.Common.Events;

public class LGVToolBarLobby : LGVToolBar
{ 
	
	// DATA
	protected static string m_eventHelpTouch = "/event/toolbar/info";
    /// <summary>
    /// Event names append m_uniqueId to a shared static prefix, so each toolbar gets its own names;
    /// an id of 7 yields the prefix followed by "7".
    /// </summary>
    public string eventHelpTouch { get { return m_eventHelpTouch + m_uniqueId.ToString(); } }

    protected static string m_eventProfileTouch = "/event/toolbar/profile";
    public string eventProfileTouch { get { return m_eventProfileTouch + m_uniqueId.ToString(); } }

    protected static string m_eventBankTouch = "/event/toolbar/bank";
    public string eventBankTouch { get { return m_eventBankTouch + m_uniqueId.ToString(); } }

	protected LGMUser       m_userMe;
    protected LGVAvatar     m_userAvatar;
    protected UIWidget      m_avatar;
    protected LGVFlag       m_flag;

    public string   GetNickname()           { return find<UILabel>("Nickname").text; }
    public void     SetNickname(string s)   { find<UILabel>("Nickname").text = s; }

    public string   GetCash()           { return find<UILabel>("Cash").text; }

    /// <summary>
    /// Amounts are in hundredths: 12345 shows "123.45" and 5 shows "0.05". Any negative value
    /// blanks the label, and onCreate relies on this by passing -1.
    /// </summary>
    public void SetCash(long s)
    {
        if (s < 0) find<UILabel>("Cash").text = string.Empty;
        else
            find<UILabel>("Cash").text = (s / 100) + "." + (s % 100).ToString("00");
    }

    /// <summary>
    /// Values 1 to 3 show the matching Rate child and hide the other two; any other value hides all
    /// three.
    /// </summary>
    public void SetRating(int r)
    {
        switch (r)
        {
            case 1: { find("Bg.Rating.Rate1").gameObject.SetActive(true); find("Bg.Rating.Rate2").gameObject.SetActive(false); find("Bg.Rating.Rate3").gameObject.SetActive(false); break; }
            case 2: { find("Bg.Rating.Rate1").gameObject.SetActive(false); find("Bg.Rating.Rate2").gameObject.SetActive(true); find("Bg.Rating.Rate3").gameObject.SetActive(false); break; }
            case 3: { find("Bg.Rating.Rate1").gameObject.SetActive(false); find("Bg.Rating.Rate2").gameObject.SetActive(false); find("Bg.Rating.Rate3").gameObject.SetActive(true); break; }
            default: { find("Bg.Rating.Rate1").gameObject.SetActive(false); find("Bg.Rating.Rate2").gameObject.SetActive(false); find("Bg.Rating.Rate3").gameObject.SetActive(false); break; }
        }

    }

    /// <summary>
    /// Follows the same rule for the money rating children.
    /// </summary>
    public void SetMoneyRating(int r)
    {
        switch (r)
        {
            case 1: { find("Bg.MoneyRating.Rate1").gameObject.SetActive(true); find("Bg.MoneyRating.Rate2").gameObject.SetActive(false); find("Bg.MoneyRating.Rate3").gameObject.SetActive(false); break; }
            case 2: { find("Bg.MoneyRating.Rate1").gameObject.SetActive(false); find("Bg.MoneyRating.Rate2").gameObject.SetActive(true); find("Bg.MoneyRating.Rate3").gameObject.SetActive(false); break; }
            case 3: { find("Bg.MoneyRating.Rate1").gameObject.SetActive(false); find("Bg.MoneyRating.Rate2").gameObject.SetActive(false); find("Bg.MoneyRating.Rate3").gameObject.SetActive(true); break; }
            default: { find("Bg.MoneyRating.Rate1").gameObject.SetActive(false); find("Bg.MoneyRating.Rate2").gameObject.SetActive(false); find("Bg.MoneyRating.Rate3").gameObject.SetActive(false); break; }
        }

    }
	
	/// <summary>
	/// Handles both the download and the upload events but unsubscribes only from the download
	/// event, so the upload subscription stays in place.
	/// </summary>
	private void onAvatarDownload(LGEvent e)
	{
        m_userAvatar.setImage(m_userMe.m_avatarImage.image());
        eventUnsign(m_userMe.eventAvatarDownloaded, onAvatarDownload);
	}

    protected override void onCreate()
    {
        m_avatar = find<UIWidget>("Avatar");
        m_userAvatar = LGVAvatar.avatar(m_avatar);

        UIWidget flag = find<UIWidget>("Flag");
        m_flag = LGVFlag.flag(flag);

        m_userMe = LGMUser.lgMe();

		SetNickname(string.Empty);
        SetCash(-1);

        setSubviewHeight(find<UIWidget>().depth - 1);
    }

    /// <summary>
    /// Acts only when the navigator can go back. Unlike the avatar and bank handlers, it also loads
    /// the LGSHelp scene after sending its event.
    /// </summary>
    public void onInfoTouch()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.app().manager().eventSend(this, eventHelpTouch, (object)this, 0);
            LGApplication.log("LGVToolBar", "onInfoTouch " + eventHelpTouch);
           m_navigator.sceneLoadWithAnimForw("LGSHelp");
        }

    }

    public void onAvatarTouch()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.app().manager().eventSend(this, eventProfileTouch, (object)this, 0);
            LGApplication.log("LGVToolBar", "onAvatarTouch " + eventProfileTouch);
        }

    }

    public void onBankTouch()
    {
        if (m_navigator.canDoBack())
        {
            LGApplication.app().manager().eventSend(this, eventBankTouch, this, 0);
            LGApplication.log("LGVToolBar", "onBankTouch " + eventBankTouch);
        }

    }
	

    /// <summary>
    /// The balance is read once for the log outside the try, so only failures inside the try are
    /// caught and logged.
    /// </summary>
    protected void onBalance(LGEvent e)
    {
        logMsg("BALANCE UPDATE!!!!!!!!" + LGApplication.app().session().balance());
        try
        {
            SetCash(LGApplication.app().session().balance());
        }
        catch
        {
            logMsg("FUCKING TOOLBAR FAILED");
        }
        return;
    }

    /// <summary>
    /// Redraws all user fields and starts a new avatar download, keeping the indicator shown until
    /// onAvatarDownload sets the image.
    /// </summary>
    protected virtual void onUpdateInfo(LGEvent e)
    {
        LGApplication.log("<color=red>onUpdate " + e.m_name + " " + e.m_data.ToString() + "</color>");

        eventUnsign(m_userMe.eventMinimal, onUpdateInfo);

		SetNickname(m_userMe.m_nick);
		SetCash(LGApplication.app().session().balance());
        m_flag.setFlag(m_userMe.m_countryGeo);
        eventSign(m_userMe.eventAvatarDownloaded, onAvatarDownload);
        m_userAvatar.showIndicator();
        m_userMe.avatarDownload();
    }

    /// <summary>
    /// Drops subscriptions before adding them, so repeated unHide calls do not register handlers
    /// twice; the fields are not redrawn here.
    /// </summary>
    public override void unHide()
    {
        base.unHide();
        eventUnsignAll();
        eventSign(LGSession.eventBalance, onBalance);
        eventSign(LGSession.eventProfileSave, onUpdateInfo);
        eventSign(LGSession.eventProfile, onUpdateInfo);
        eventSign(m_userMe.eventAvatarUploaded, onAvatarDownload);
    }

    public override void hide()
    {
        base.hide();
        eventUnsignAll();
    }

    /// <summary>
    /// Begins by unsubscribing everything, so entering again does not duplicate handlers. When no
    /// avatar image is held, the download handler is subscribed before the download starts.
    /// </summary>
    protected override void onEnter()
    {
        eventUnsignAll();
		SetNickname(m_userMe.m_nick);
        SetCash(LGApplication.app().session().balance());
        m_flag.setFlag(m_userMe.m_countryGeo);

        if (m_userMe.m_avatarImage != null)
            m_userAvatar.setImage(LGMUser.lgMe().m_avatarImage.image());
        else
        {
            eventSign(m_userMe.eventAvatarDownloaded, onAvatarDownload);
            m_userAvatar.showIndicator();
            m_userMe.avatarDownload();
        }

        eventSign(LGSession.eventBalance, onBalance);
        eventSign(LGSession.eventProfileSave, onUpdateInfo);
        eventSign(LGSession.eventProfile, onUpdateInfo);
        eventSign(m_userMe.eventAvatarUploaded, onAvatarDownload);
        
    }

    /// <summary>
    /// This also drops a pending avatar download handler.
    /// </summary>
    protected override void onLeave()
    {
        eventUnsignAll();
    }


  

}
