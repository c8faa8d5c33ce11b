/*
 * Lobby navigation bar that turns taps on its back, options, header, bank and notification buttons
 * into manager events, and shows one pending notification. Each event name is a fixed path with
 * the bar's m_uniqueId appended. While enabled, the bar listens to the contact service and raises
 * static gift, award or mail flags shared by every lobby bar. showNotification picks one flag in
 * the order award, gift, mail, skins the notification button and starts a blinking fade.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

public class LGVNavBarLobby : LGVNavBar {
	
	protected static string m_eventBackTouch = "/event/navbar/back";
	protected static string m_eventOptionsTouch = "/event/navbar/options";
	protected static string m_eventHeaderTouch = "/event/navbar/header";
	
	
	protected static string m_eventNotificationMailTouch = "/event/navbar/notificationMail";
	protected static string m_eventNotificationAwardTouch = "/event/navbar/notificationAward";
	protected static string m_eventNotificationGiftTouch = "/event/navbar/notificationGift";
	protected static string m_eventBankTouch = "/event/navbar/bank";
	
	protected enum NotificationTypes{
		Gift,
		Award,
		Mail
	}
	
	/// <summary>
	/// Maps a notification type to the base sprite name that showNotification extends with _up or
	/// _down. A value not listed gives an empty string.
	/// </summary>
	protected string getImageNameByNotificationType(NotificationTypes t){
		if( t == NotificationTypes.Gift){
			return "navbar_present";
		}if( t == NotificationTypes.Award){
			return "navbar_award";
		}if( t == NotificationTypes.Mail){
			return "navbar_mail";
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Each visibility setter activates or deactivates the named child's GameObject, and does
	/// nothing when no UIButton of that name is found.
	/// </summary>
	public bool backButtonVisible{
		set{
			if(find<UIButton>("BackContainer")!=null)
				find<UIButton>("BackContainer").gameObject.SetActive(value);
		}
	}
	
	public bool bankButtonVisible{
		set{
			if(find<UIButton>("BankContainer")!=null)
				find<UIButton>("BankContainer").gameObject.SetActive(value);
		}
	}
	
	public bool headerButtonVisible{
		set{
			if(find<UIButton>("Header")!=null)
				find<UIButton>("Header").gameObject.SetActive(value);
		}
	}
	
	public bool optionButtonVisible{
		set{
			if(find<UIButton>("OptionContainer")!=null)
				find<UIButton>("OptionContainer").gameObject.SetActive(value);
		}
	}
	
	public bool notificationButtonVisible{
		set{
			if(find<UIButton>("NotificationContainer")!=null)
				find<UIButton>("NotificationContainer").gameObject.SetActive(value);
		}
	}
	
	/// <summary>
	/// The enable setters change only the button's isEnabled state and leave it visible.
	/// </summary>
	public bool backButtonEnable{
		set{
			if(find<UIButton>("BackContainer")!=null)
				find<UIButton>("BackContainer").isEnabled = value;
		}
	}
	
	public bool bankButtonEnable{
		set{
			if(find<UIButton>("BankContainer")!=null)
				find<UIButton>("BankContainer").isEnabled = value;
		}
	}
	
	public bool headerButtonEnable{
		set{
			if(find<UIButton>("Header")!=null)
				find<UIButton>("Header").isEnabled = value;
		}
	}
	
	public bool optionButtonEnable{
		set{
			if(find<UIButton>("OptionContainer")!=null)
				find<UIButton>("OptionContainer").isEnabled = value;
		}
	}
	
	public bool notificationButtonEnable{
		set{
			if(find<UIButton>("NotificationContainer")!=null)
				find<UIButton>("NotificationContainer").isEnabled = value;
		}
	}
	
	/// <summary>
	/// Setting the caption only queues the text, and Update writes it to the label. Until the next
	/// Update, the getter still returns the old text.
	/// </summary>
	public string caption{
		get{
			return find<UILabel>("Caption").text;
		}
		set{
			newCaption = value;
			changeCaption = true;
		}
	}
	
	public Color color{
		get{
			return find<UILabel>("Caption").color;
		}
		set{
			find<UILabel>("Caption").color = value;
		}
	}
	
	private string newCaption = string.Empty;
	private bool   changeCaption = false;
	
	/// <summary>
	/// Per-bar switches for which notification kinds this bar reacts to. They filter incoming
	/// contact messages and what showNotification displays.
	/// </summary>
	public bool m_needGiftNotify = true;
	public bool m_needAwardNotify = true;
	public bool m_needMailNotify = true;
	
	/// <summary>
	/// These are static, so a flag raised through one bar is seen by every lobby bar.
	/// </summary>
	static public bool m_GiftNotify = false;
	static public bool m_AwardNotify = false;
	static public bool m_MailNotify = false;
	
	/// <summary>
	/// Sender of the last user message, passed as the data of the mail notification event.
	/// </summary>
	protected LGMUser m_lastMailFrom = null;
	
	public LGVNavBarLobby (){
		
	}
	
	
	void Update () {
		if(changeCaption){	
			changeCaption = false;
			find<UILabel>("Caption").text = newCaption;	
		}
	}
	
	/// <summary>
	/// Example: a bar whose m_uniqueId is 7 publishes back taps as /event/navbar/back7.
	/// </summary>
	public string eventBackTouch 
    {
        get { return m_eventBackTouch+m_uniqueId; }
    }
	
	public string eventOptionsTouch 
    {
        get { return m_eventOptionsTouch+m_uniqueId; }
    }
	
	public string eventHeaderTouch 
    {
        get { return m_eventHeaderTouch+m_uniqueId; }
    }
	
	public string eventNotificationMailTouch 
    {
        get { return m_eventNotificationMailTouch+m_uniqueId; }
    }
	
	public string eventNotificationGiftTouch 
    {
        get { return m_eventNotificationGiftTouch+m_uniqueId; }
    }
	
	public string eventNotificationAwardTouch
    {
        get { return m_eventNotificationAwardTouch+m_uniqueId; }
    }
	
	public string eventBankTouch
    {
        get { return m_eventBankTouch+m_uniqueId; }
    }
	
    /// <summary>
    /// The two handlers install each other as the onAlphaEnd callback. The object fades up to 1.0,
    /// then down to 0.3, and repeats for as long as the callbacks keep firing.
    /// </summary>
    public void onNotificatoionAlphaEnd1(LGVObject n)
    {
		n.onAlphaEnd = onNotificatoionAlphaEnd2;
        n.alphaTo(1.0f, 0.5f, 0f);
    }

    public void onNotificatoionAlphaEnd2(LGVObject n)
    {
        n.onAlphaEnd = onNotificatoionAlphaEnd1;
        n.alphaTo(0.3f, 0.5f, 0f);
    }

    /// <summary>
    /// Example: with award and mail both pending and enabled, award wins. The button then uses
    /// navbar_award_up for normal, hover and disabled, and navbar_award_down when pressed. With
    /// nothing pending, every state gets noimg.
    /// </summary>
    public void showNotification()
    {
        UIButton n = find<UIButton>("NotificationContainer");

        if (n != null)
        {
            string imageName = string.Empty;
            bool show = false;
			
			if ( m_needAwardNotify && m_AwardNotify ){
				imageName = getImageNameByNotificationType( NotificationTypes.Award );
				show = true;	
			}else if( m_needGiftNotify && m_GiftNotify ){	
				imageName = getImageNameByNotificationType( NotificationTypes.Gift );
				show = true;	
			}else if( m_needMailNotify && m_MailNotify ){
				imageName = getImageNameByNotificationType( NotificationTypes.Mail );
				show = true;	
			}
            

            if (show)
            {
                n.normalSprite = imageName+"_up";
                n.hoverSprite = imageName+"_up";
                n.pressedSprite = imageName+"_down";
                n.disabledSprite = imageName+"_up";
                
                // Starts the blink with the fade down to 0.3.
                onNotificatoionAlphaEnd2(n.GetComponent<LGVObject>());
            }
            else
            {
                n.normalSprite = "noimg";
                n.hoverSprite = "noimg";
                n.pressedSprite = "noimg";
                n.disabledSprite = "noimg";
            }
        }
    }

	/// <summary>
	/// Raises at most one static flag per message. A user message also records its sender, and a
	/// gift counts only if its sender is not marked ignored. The button is refreshed even when no
	/// flag changed.
	/// </summary>
	protected void onContactEvent(LGEvent e)
    {
		LGContactMessage message = e.m_data as LGContactMessage;

        if (m_needMailNotify && message.m_type == LGContactMessage.typeUserMessage())
        {
            m_lastMailFrom = message.m_sender;
            m_MailNotify = true;
        }
        else if (m_needAwardNotify && message.m_type == LGContactMessage.typeUserAward())
        {
            m_AwardNotify = true;
        }
        else if (m_needGiftNotify && message.m_type == LGContactMessage.typeUserGift() && !message.m_sender.m_ignore)
        {
            m_GiftNotify = true;
        }

        showNotification();
    }
	
    protected override void onCreate()
    {
        base.onCreate();
	}
    
	/// <summary>
	/// Every tap handler sends its event only while the navigator reports that it can go back.
	/// </summary>
	public  void onBackTouch()
	{
		if(m_navigator.canDoBack()){
			LGApplication.app().manager().eventSend(this, eventBackTouch, this);
			LGApplication.log("LGVNavBarLobby", "onBackTouch "+eventBackTouch);
		}
	}
	
	public  void onOptionsTouch()
	{
		if(m_navigator.canDoBack()){
			LGApplication.app().manager().eventSend(this, eventOptionsTouch, this);
			LGApplication.log("LGVNavBarLobby", "onOptionsTouch "+eventOptionsTouch);
		}
	}
	
	public  void onHeaderTouch()
	{
		if(m_navigator.canDoBack()){
			LGApplication.app().manager().eventSend(this, eventHeaderTouch, this);
			LGApplication.log("LGVNavBarLobby", "onHeaderTouch "+eventHeaderTouch);
		}
	}
	
	/// <summary>
	/// Sends one event, choosing by the same award, gift, mail order as showNotification, but it
	/// reads only the static flags. The mail event carries the last sender instead of the bar.
	/// </summary>
	public  void onNotificationTouch()
	{
        if (m_navigator.canDoBack())
        {
			if (m_AwardNotify)
            {
                eventSend(eventNotificationAwardTouch, this);
            }
            else if (m_GiftNotify)
            {
                eventSend(eventNotificationGiftTouch, this);
            }
            else if (m_MailNotify)
            {
                eventSend(eventNotificationMailTouch, m_lastMailFrom);
            }
        }
	}
	
	
	public  void onBankTouch()
	{
		if(m_navigator.canDoBack()){
			LGApplication.app().manager().eventSend(this, eventBankTouch, this);
			LGApplication.log("LGVNavBarLobby", "onBankTouch "+eventBankTouch);
		}
	}
			
    /// <summary>
    /// Subscribes to contact events only when the application exists and its contact service is
    /// present and open, then shows any flags already set. OnDisable drops every subscription, so
    /// each re-enable subscribes afresh.
    /// </summary>
    private void OnEnable()
    {
		if(LGApplication.app()!=null && LGApplication.app().contact()!=null && LGApplication.app().contact().isOpen()){
			eventSign(LGApplication.app().contact().eventName(), onContactEvent);
		}
		
        showNotification();
    }

    private void OnDisable()
    {
        eventUnsignAll();
    }
}
