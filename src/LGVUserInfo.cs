/*
 * Shows another user's profile panel and the contact actions on it. Start runs firstinit, which
 * finds the child widgets by name and hides the seven action buttons, then runs open. Unless the
 * panel is already open, open subscribes to the contact event and to the user's common, short and
 * stat events, and load fades the panel out, shows a wait modal and sends the three queries. The
 * replies come back through the handlers: the common reply fills the profile and sets m_open, the
 * short reply fills the album, gift and award counters, and the stat reply rebuilds the stat list.
 * resetRelation shows and enables the buttons from m_user.m_relation and m_user.m_ignore, and runs
 * again whenever a contact message from this user arrives.
 */
using System;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

public class LGVUserInfo : LGVObject
{
	public LGSUserInfo					m_parent;

	protected UIButton					m_album;
	protected UIButton					m_gift;
	protected UIButton					m_award;
	protected UILabel					m_nick;
	protected UIWidget					m_avatar;
	protected LGVAvatar 				m_ava;
	protected UILabel					m_rating;
	protected UILabel					m_regdate;
	protected UILabel					m_relationLabel;
	protected UILabel					m_gender;
	protected UILabel					m_birthdate;
	protected UILabel					m_country;
	protected LGVFlag					m_flag;
	protected UILabel					m_language;
	protected UILabel					m_localCountry;
	protected LGVFlag					m_localFlag;
	protected LGVUserRelation			m_relation;
	protected LGVProject				m_project;
	protected UILabel					m_localCity;

	protected LGVObject					m_stat;
	protected LGVObject					m_statPlace;


	protected string					m_languageSelected		= string.Empty;
	protected string					m_countrySelected		= string.Empty;
	protected string					m_genderSelected		= string.Empty;
	protected string					m_birthdaySelected		= string.Empty;

	public LGMUser						m_user;
	/// <summary>
	/// Set true only by onProfileLoad after a successful common reply, and cleared by close; open
	/// skips subscribing while it is true.
	/// </summary>
	protected bool						m_open;

	protected int						m_avatarId;
	protected int						m_genderId;
	protected int						m_countryId;
	protected int						m_languageId;
	/// <summary>
	/// While true, reopen sends no queries; open clears it before load calls reopen.
	/// </summary>
	public bool							m_needOpen				= false;

	protected LGVObject					m_AddToFriendsButton;
	protected LGVObject					m_AddToEnemiesButton;
	protected LGVObject					m_RemoveFromContactButton;
	protected LGVObject					m_MessageButton;
	protected LGVObject					m_BanButton;
	protected LGVObject					m_UnbanButton;
	protected LGVObject					m_PassButton;

	/// <summary>
	/// m_user must be assigned before Start runs, because open reads its event names straight away.
	/// </summary>
	protected LGVUserInfo()				{}

	// NOTIFICATION :

	public void open()
	{
		m_needOpen = false;

		// The counters are blanked and the buttons disabled on every call; only onUserShort fills
		// and enables them again.
		m_nick.text									= string.Empty;
		m_album.GetComponentInChildren<UILabel>().text 	= string.Empty;
		m_gift.GetComponentInChildren<UILabel>().text 	= string.Empty;
		m_award.GetComponentInChildren<UILabel>().text 	= string.Empty;
		
		m_album.isEnabled 							= false;
		m_gift.isEnabled 							= false;
		m_award.isEnabled 							= false;

		// When already open, the counters stay blank and disabled until another short reply
		// arrives, for example after reopen.
		if (m_open) return;
		
		eventSign(	LGApplication.app().contact().eventName(),
		          	onContact);
		eventSign(	m_user.eventCommon,
		          	onUserCommon);
		eventSign(	m_user.eventShort,
		          	onUserShort);
		eventSign(	m_user.eventStat,
		          	onUserStat);

		load();
	}
	public void reopen()
	{
		// The replies reach the handlers subscribed in open, so the queries are only useful after
		// open has run.
		if (m_needOpen) return;

		m_user.queryShort();
		m_user.queryCommon();
		m_user.queryStat();

	}
	public void close()
	{
		// Also removes the avatar-download subscription, and clearing m_open lets the next open
		// subscribe again.
		eventUnsignAll();
		m_open = false;
	}
	public void onContact(LGEvent e)
	{
		// If m_data is not an LGContactMessage, message is null and the sender test below is never
		// reached for a null user.
		LGContactMessage message 					= e.m_data as LGContactMessage;

		// Only messages whose sender is the displayed user refresh the buttons, and only once
		// RelationPlace has produced m_relation.
		if(m_user != null && m_relation != null && message.m_sender == m_user)
			resetRelation();
	}

	private void onUserShort(LGEvent e)
	{
		// Any positive error code leaves the counters blank and the buttons disabled, and moves to
		// the error scene.
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().sceneLoadWithAnimForw("LGSError");
			return;
		}
		m_album.GetComponentInChildren<UILabel>().text 				= m_user.m_photoCount.ToString();
		m_gift.GetComponentInChildren<UILabel>().text 				= m_user.m_giftCount.ToString();
		m_award.GetComponentInChildren<UILabel>().text 				= m_user.m_awardCount.ToString();
		
		m_album.isEnabled 							= true;
		m_gift.isEnabled 							= true;
		m_award.isEnabled 							= true;
	}
	private void onUserCommon(LGEvent e)
	{
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().sceneLoadWithAnimForw("LGSError");
			return;
		}
		onProfileLoad(e);
	}

	private void onUserStat(LGEvent e)
	{
		if(e.m_error > 0)
		{
			LGApplication.app().navigator().sceneLoadWithAnimForw("LGSError");
			return;
		}

		UIWidget container 				= m_statPlace.GetComponent<UIWidget>();
		bool first						= true;
		float currentUp					= 0;

		// Passing true also removes inactive cells. Unity destroys them at the end of the frame,
		// which does not matter here because the new cells are placed explicitly.
		foreach (LGVUserStatCell old in container.GetComponentsInChildren<LGVUserStatCell>(true))
			Destroy(old.gameObject);

		// Cells follow the order of m_statList.Keys, and games that LGCommon does not support get
		// no cell.
		foreach (int gameId in m_user.m_statList.Keys)
		{
			if(!LGCommon.isGameSupported(gameId))
				continue;
			LGVUserStatCell cell 		= LGVUserStatCell.cell(container);
			
			if(first)
			{
				// The first cell is top-aligned with integer heights. With a container 300 high
				// and cells 60 high, the first cell sits at y = 150 - 30 = 120.
				currentUp				= m_statPlace.GetComponent<UIWidget>().height/2 - cell.GetComponent<UIWidget>().height/2;
				first					= false;
			}
			else
			{
				// Each later cell moves down by its own height, giving 60 and then 0 in the
				// example above, so cells of equal height touch.
				currentUp				-= cell.GetComponent<UIWidget>().height;
			}

			cell.transform.localPosition							= new Vector3(0f, currentUp, 0f);
			cell.GetComponent<UIWidget>().width						= container.width;

			cell.setStat(	m_user.stat(gameId));
		}
	}

	// LOAD :
	private void load()
	{
		// The panel stays invisible until onProfileLoad sets alpha back to 1.
		base.GetComponent<UIWidget>().alpha 		= 0;
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

		reopen();
	}

	private void onProfileLoad(LGEvent e)
	{
		// The wait modal is hidden before the first return, so each exit path removes it. A guest
		// session leaves the panel at alpha 0.
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (LGApplication.app().session().loginGuest())
			return;

		base.GetComponent<UIWidget>().alpha 		= 1;
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().sceneLoadWithAnimForw("LGSError");
			return;
		}
		m_open 							= true;

		// Strips every '#' from the nick.
		m_nick.text						= m_user.m_nick.Replace("#",string.Empty);
		m_regdate.text					= m_user.m_enterFirst;
		m_birthdate.text				= m_user.m_birthday;  
		m_rating.text					= m_user.m_level.ToString();

		m_gender.text					= LGCommon.genderById(m_user.m_gender.ToString());
		m_country.text					= LGCommon.countryById(m_user.m_country.ToString());
		m_language.text					= LGCommon.languageById(m_user.m_language.ToString());

		m_avatarId						= m_user.m_avatar;
		m_genderId						= m_user.m_gender;
		m_countryId						= m_user.m_country;
		m_languageId					= m_user.m_language;

		// The geo-located country and city are shown apart from the country set in the profile.
		m_localCountry.text					= LGCommon.countryById(m_user.m_countryGeo.ToString());
		m_localCity.text					= m_user.m_cityGeoName;

		m_localFlag.setFlag(m_user.m_countryGeo);
		m_flag.setFlag(m_user.m_country);
		
		// A cached avatar is shown at once. Otherwise the handler is subscribed before the
		// download starts, and it swaps the indicator for the image.
		if (m_user.m_avatarImage != null)
		{
			m_ava.setImage((Texture)(m_user.m_avatarImage.image()));
		}
		else
		{
			eventSign(m_user.eventAvatarDownloaded, onAvatarDownload);
			m_ava.showIndicator();
			m_user.avatarDownload();
		}

		resetRelation();
	}

	private void resetRelation()
	{
		m_relation.setRelation(m_user.m_relation, m_user.m_ignore);
		// The key is built from the relation number, for example relation 2 gives "relation.r2",
		// with empty text as the fallback.
		m_relationLabel.text				= localizable("relation.r" + m_user.m_relation.ToString(), string.Empty);

		// All seven buttons are made visible first. The branches below only change which are
		// enabled, and swap Ban and Unban.
		m_AddToFriendsButton.unHide();
		m_AddToEnemiesButton.unHide();
		m_RemoveFromContactButton.unHide();
		m_MessageButton.unHide();
		m_BanButton.unHide();
		m_UnbanButton.unHide();
		m_PassButton.unHide();

		UIButton addToFriends 				= m_AddToFriendsButton.GetComponent<UIButton>();
		UIButton addToEnemies		        = m_AddToEnemiesButton.GetComponent<UIButton>();
		UIButton removeFromContact        	= m_RemoveFromContactButton.GetComponent<UIButton>();
		UIButton message    				= m_MessageButton.GetComponent<UIButton>();
		UIButton ban      					= m_BanButton.GetComponent<UIButton>();
		UIButton unban        				= m_UnbanButton.GetComponent<UIButton>();
		UIButton pass       				= m_PassButton.GetComponent<UIButton>();

		// For an ignored user or for yourself, every action is disabled except Unban. For
		// yourself, Ban stays visible but disabled; an ignored user gets a visible, enabled Unban.
		if(m_user.m_ignore || m_user.m_relation == LGMUser.relationMe)
		{
			addToFriends.isEnabled			= false;
			addToEnemies.isEnabled			= false;
			removeFromContact.isEnabled		= false;
			message.isEnabled				= false;
			ban.isEnabled					= false;
			unban.isEnabled					= true;

			if(m_user.m_relation == LGMUser.relationMe)
			{
				m_BanButton.unHide();
				m_UnbanButton.hide();
			}
			else
			{
				m_BanButton.hide();
				m_UnbanButton.unHide();
			}
		}
		else
		{
			ban.isEnabled					= true;
			unban.isEnabled					= false;

			// Friend and enemy buttons are disabled once either relation exists, so a change
			// between the two goes through Remove first.
			if(m_user.m_relation == LGMUser.relationEnemy || m_user.m_relation == LGMUser.relationFriend)
			{
				addToFriends.isEnabled		= false;
				addToEnemies.isEnabled		= false;
			}
			else
			{
				addToFriends.isEnabled		= true;
				addToEnemies.isEnabled		= true;
			}
			if(m_user.m_relation != LGMUser.relationNobody)
			{
				removeFromContact.isEnabled	= true;
			}
			else
			{
				removeFromContact.isEnabled	= false;
			}
			message.isEnabled				= true;
			m_BanButton.unHide();
			m_UnbanButton.hide();
		}
		// Pass is disabled in every case.
		pass.isEnabled						= false;	
	}

	private void onAvatarDownload(LGEvent e)
	{
		// Runs once: the handler removes itself after setting the image.
		m_ava.setImage((Texture)(m_user.m_avatarImage.image()));
		eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
	}

	public void onAlbumTouch()
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSPhoto", m_user);
	}
	public void onAwardTouch()
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserAward", m_user);
	}
	public void onGiftTouch()
	{
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserGift", m_user);
	}

	public void onPassTouch()
	{

	}

	public void onAddFriendTouch()
	{
		// A user with no relation gets an add message; any existing relation gets a change
		// message. The buttons are not updated here, only when resetRelation runs again, for
		// example from onContact.
		if(m_user.isNobody())
		{
			LGContactMessage m 				= LGContactMessage.message(LGContactMessage.typeUserContactAdd(), m_user, string.Empty);
			
			m.m_relation 					= LGContact.relationFriend();
			
			LGApplication.app().contact().send(m);
		}
		else
		{
			LGContactMessage m 				= LGContactMessage.message(LGContactMessage.typeUserContactChange(), m_user, string.Empty);
			
			m.m_relation 					= LGContact.relationFriend();
			
			LGApplication.app().contact().send(m);
		}	
	}

	public void onAddEnemyTouch()
	{
		if(m_user.isNobody())
		{
			LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserContactAdd(), m_user, string.Empty);
			
			m.m_relation = LGContact.relationEnemy();
			
			LGApplication.app().contact().send(m);
		}
		else
		{
			LGContactMessage m 				= LGContactMessage.message(LGContactMessage.typeUserContactChange(), m_user, string.Empty);
			
			m.m_relation 					= LGContact.relationEnemy();
			
			LGApplication.app().contact().send(m);
		}	
	}

	public void onRemoveTouch()
	{
		LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserContactDel(), m_user, string.Empty);
		
		// The delete message carries the current relation.
		m.m_relation = m_user.m_relation;
		
		LGApplication.app().contact().send(m);
	}

	public void onMessageTouch()
	{
		// A user with no relation is first added as a neutral contact; the contacts scene opens in
		// both cases.
		if(m_user.isNobody())
		{
			LGContactMessage m 				= LGContactMessage.message(LGContactMessage.typeUserContactAdd(), m_user, string.Empty);
			
			m.m_relation 					= LGContact.relationNeutral();
			
			LGApplication.app().contact().send(m);
		}
		LGApplication.app().navigator().sceneLoadWithAnimForw("LGSContacts", m_user);
	}

	public void onBanTouch()
	{
		LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserIgnoreAdd(), m_user, string.Empty);

		m.m_ignore = true;
		
		LGApplication.app().contact().send(m);
		// The buttons follow m_user.m_ignore as read right after send, not the value the message
		// asks for.
		if(m_user.m_ignore)
		{
			m_BanButton.hide();
			m_UnbanButton.unHide();			
		}
		else
		{
			m_BanButton.unHide();
			m_UnbanButton.hide();
		}
	}

	public void onUnbanTouch()
	{
		LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserIgnoreDel(), m_user, string.Empty);

		m.m_ignore = false;
		
		LGApplication.app().contact().send(m);

		// Same as in onBanTouch: the toggle reads m_user.m_ignore after sending, not m_ignore of
		// the message.
		if(m_user.m_ignore)
		{
			m_BanButton.hide();
			m_UnbanButton.unHide();
		}
		else
		{
			m_BanButton.unHide();
			m_UnbanButton.hide();			
		}
	}
	// INTERFACE TRIGGER ****************************************************************************************************
	private void firstinit()
	{
		// Looks up children by name. The flag, avatar, relation and project wrappers are built
		// only when their widget exists. The action buttons stay hidden until resetRelation runs.
		m_languageSelected					= string.Empty;
		m_countrySelected					= string.Empty;

		m_album								= find<UIButton>("Album");
		m_gift								= find<UIButton>("Gift");
		m_award								= find<UIButton>("Award");

		m_nick								= find<LGVObject>("Nick").find<UILabel>();
		m_rating							= find<LGVObject>("Level").find<UILabel>();
		m_relationLabel						= find<LGVObject>("Relation").find<UILabel>();
		m_regdate							= find<LGVObject>("Date").find<UILabel>();
		m_gender							= find<LGVObject>("Gender").find<UILabel>();
		m_birthdate							= find<LGVObject>("Birthday").find<UILabel>();
		m_country							= find<LGVObject>("Country").find<UILabel>();
		UIWidget flag 						= find<LGVObject>("Country").find<UIWidget>("Flag");
		m_language							= find<LGVObject>("Language").find<UILabel>();

		m_localCountry						= find<LGVObject>("LocalCountry").find<UILabel>();
		UIWidget localCountryFlag			= find<LGVObject>("LocalCountry").find<UIWidget>("Flag");
		m_localCity							= find<LGVObject>("LocalCity").find<UILabel>();
		UIWidget relation 					= find<UIWidget>("RelationPlace");
		UIWidget project 					= find<UIWidget>("Project");

		m_stat								= find<LGVObject>("stat");
		m_statPlace							= find<LGVObject>("ListContainer");
		
		// Both geo labels show the "country.c0" text until a profile has loaded.
		m_localCountry.text						= localizable("country.c0", string.Empty);
		m_localCity.text						= localizable("country.c0", string.Empty);

		m_avatar							= find<UIWidget>("Avatar");
		if(m_avatar)		m_ava					= LGVAvatar.avatar(m_avatar);

		if (flag)			m_flag					= LGVFlag.flag(flag);
		if (localCountryFlag)	m_localFlag			= LGVFlag.flag(localCountryFlag);

		if(relation)		m_relation				= LGVUserRelation.RelationImg(relation);
		if(project)			m_project				= LGVProject.project(project);

		m_AddToFriendsButton						= find<LGVObject>("AddToFriends");
		m_AddToEnemiesButton		        		= find<LGVObject>("AddToEnemies");
		m_RemoveFromContactButton		        	= find<LGVObject>("RemoveFromContact");
		m_MessageButton    					       	= find<LGVObject>("Message");
		m_BanButton      					     	= find<LGVObject>("Ban");
		m_UnbanButton        				      	= find<LGVObject>("Unban");
		m_PassButton       				     		= find<LGVObject>("Pass");
		
		m_AddToFriendsButton.hide();
		m_AddToEnemiesButton.hide();
		m_RemoveFromContactButton.hide();
		m_MessageButton.hide();
		m_BanButton.hide();
		m_UnbanButton.hide();
		m_PassButton.hide();

		m_AddToFriendsButton.find<UILabel>().text 				= localizable("userinfo.relation_to_friend", "Add friend");
		m_AddToEnemiesButton.find<UILabel>().text 				= localizable("userinfo.relation_to_enemy", "Add enemy");
		m_RemoveFromContactButton.find<UILabel>().text 			= localizable("userinfo.relation_remove", "Remove");
		m_MessageButton.find<UILabel>().text 					= localizable("userinfo.relation_message", "Message");
		m_BanButton.find<UILabel>().text 						= localizable("userinfo.relation_to_ban", "Ignore");
		m_UnbanButton.find<UILabel>().text 						= localizable("userinfo.relation_to_unban", "Forgive");
		m_PassButton.find<UILabel>().text 						= localizable("userinfo.profile_pass", "Play together ->");

		BoxCollider[] 						bcArray;
		bcArray								= finds<BoxCollider>();
		
		UIScrollView 						sv;
		sv									= GetComponentInParent<UIScrollView>();
		
		// Each collider under this object gets a UIDragScrollView tied to the parent scroll view,
		// so dragging on any control scrolls the enclosing list.
		foreach (BoxCollider element in bcArray)
		{
			UIDragScrollView				dsv;
			dsv								= element.gameObject.AddComponent<UIDragScrollView>();
			dsv.scrollView					= sv;
		}
	}
	void Start () 
	{
		// firstinit must come first, because open writes to the buttons and labels it finds.
		firstinit();
		open();
	}

	void Update () 
	{
		
	}
}
