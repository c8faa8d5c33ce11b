/*
 * Runs a lobby room scene: a paged collection of the room's tables, a large preview of one
 * selected table, three filters, and the server messages for entering, refreshing and leaving the
 * room. onCreate builds the widgets once. afterEnter may first send a low-balance player to
 * another scene; otherwise it subscribes to navbar, toolbar, swipe and room-update events, takes
 * the room from the navigation context, and sends either room_enter or room_info. The responses
 * fill m_room and rebuild the collection through update, and later room_update events change
 * single tables. m_segueWithServerNotification decides whether leaving sends room_leave and
 * whether returning re-enters the room or only refreshes it.
 */
using UnityEngine;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Session;

public class LGSQuick : LGNavigatorScene, ILGNavbarSegue
{
    protected UIWidget m_bigTablePlace;
    protected UIWidget m_collectionPlace;

    protected LGVBigTable m_bigTable = null;
    protected LGVQuickCollection m_collection = null;

    protected UILabel m_suitable;
    protected UILabel m_allBlinds;
    protected UILabel m_anyPlaces;
    protected UILabel m_filter1;
    protected UILabel m_filter2;
    protected UILabel m_filter3;
 
    protected UILabel m_tableTextInvitation;
    protected UILabel m_collectionTextInvitation;
    protected UILabel m_invitationCreate;

    protected UIButton m_scrollLeftButton;
    protected UIButton m_scrollRightButton;

    protected UIButton m_tableInfoButton;

    /// <summary>
    /// Starts as the application's launch count. It picks the low-balance destination in afterEnter
    /// and is incremented after each redirect there.
    /// </summary>
    private int m_launch;
    /// <summary>
    /// Time of the last low-balance redirect, as returned by LGCommon.now(). It starts at 0, so the
    /// first afterEnter with a low balance always redirects.
    /// </summary>
    long m_wasInRoom;

    /// <summary>
    /// Room whose tables are shown. afterEnter replaces it with the navigation context, or with a
    /// new room whose m_path is the context string.
    /// </summary>
    private LGMRoom m_room;
    /// <summary>
    /// True only after a successful room_enter or room_info response. onRoomUpdate ignores events
    /// while it is false. Leave, sleep and wake clear it.
    /// </summary>
    private bool m_isInRoom;
    /// <summary>
    /// Set when room_enter is sent, and cleared when room_leave is sent, so sendRoomLeave goes out
    /// at most once per enter. It is also set for unsupported games, so a later leave message still
    /// goes out.
    /// </summary>
    private bool m_isInRoomYet;
    /// <summary>
    /// 1 means leaving sends room_leave and the next afterEnter sends a fresh room_enter. The
    /// updateLocation*Pass and updateLocationInfo methods set it to -1 before going to a related
    /// scene, so room_leave is skipped and the return only sends room_info. afterEnter sets it back
    /// to 1, and onDestroy sets it to 0.
    /// </summary>
    private int m_segueWithServerNotification;

    override protected void onCreate()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        loadNavbar("LGVNavbar", true);

        LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
        navbar.caption = string.Empty;
        navbar.backButtonVisible = false;
        navbar.backButtonEnable = false;
        navbar.bankButtonVisible = true;
        navbar.headerButtonVisible = false;
        navbar.notificationButtonVisible = true;
        navbar.optionButtonVisible = true;


        loadToolbar("LGVToolbar", false);

        m_collectionPlace = find<UIWidget>("Collection");
        m_collection = LGVQuickCollection.quickCollection(m_collectionPlace, this);

        m_bigTablePlace = find<UIWidget>("Table");
        m_bigTable = LGVBigTable.table(m_bigTablePlace,this);
        // Zero anchor offsets stretch the big table to fill its placeholder widget.
        m_bigTable.GetComponent<UIWidget>().SetAnchor(m_bigTablePlace.gameObject, 0, 0, 0, 0);



        // Each filter object's label is looked up twice. The m_filter1..3 fields read the same
        // labels as m_anyPlaces, m_suitable and m_allBlinds, so updateFiltersNames overwrites the
        // default texts set here.
        LGVObject suitable = find<LGVObject>("Suitable");
        m_suitable = suitable.find<UILabel>("Label");
        m_suitable.text = localizable("filters.FilterPlacesAll", "for any places");

        LGVObject allBlinds = find<LGVObject>("AllBlinds");
        m_allBlinds = allBlinds.find<UILabel>("Label");
        m_allBlinds.text = localizable("filters.FilterBetsAll", "any bet");

        LGVObject anyPlaces = find<LGVObject>("AnyPlaces");
        m_anyPlaces = anyPlaces.find<UILabel>("Label");
        m_anyPlaces.text = localizable("filters.FilterNardidMarsAll", "all types");

        // m_filter2 is the "Suitable" label, matching m_collection.m_filters[1] and
        // onSuitableTouch.
        LGVObject filter2 = find<LGVObject>("Suitable");
        m_filter2 = filter2.find<UILabel>("Label");
        m_filter2.text = localizable("filters.FilterPlacesAll", "for any places");

        // m_filter3 is the "AllBlinds" label, matching m_filters[2] and onBlindsTouch.
        LGVObject filter3 = find<LGVObject>("AllBlinds");
        m_filter3 = filter3.find<UILabel>("Label");
        m_filter3.text = localizable("filters.FilterBetsAll", "any bet");

        // m_filter1 is the "AnyPlaces" label, matching m_filters[0] and onAnyPlacesTouch.
        LGVObject filter1 = find<LGVObject>("AnyPlaces");
        m_filter1 = filter1.find<UILabel>("Label");
        m_filter1.text = localizable("filters.FilterNardidMarsAll", "all types");


        m_tableTextInvitation = find<UILabel>("TableInfo");
        m_tableTextInvitation.text = localizable("quick.TableTextInvitation", "Please select table to view it");

        m_collectionTextInvitation = find<UILabel>("CollectionTextInvitation");
        m_collectionTextInvitation.text = localizable("quick.CollectionTextInvitation", "There are no suitable tables here, please cteate your own");
        
        m_invitationCreate = find<UILabel>("InvitationCreate");
        m_invitationCreate.text = localizable("quick.CollectionTableCreateButton", "Create table");


        // All three prompts start hidden. updateTextInvintations shows the right one once table
        // data has arrived.
        m_tableTextInvitation.gameObject.SetActive(false);
        m_collectionTextInvitation.gameObject.SetActive(false);
        m_invitationCreate.gameObject.SetActive(false);

        m_scrollLeftButton = find<UIButton>("LeftScrollButton");
        m_scrollRightButton = find<UIButton>("RightScrollButton");

        m_tableInfoButton = find<UIButton>("TableInfoButton");
        // The info button stays disabled until setBigTable puts a table into the preview.
        m_tableInfoButton.isEnabled = false;


        // Fields start null, so a placeholder room exists before afterEnter swaps in the real one.
        // This keeps onDestroy's m_room.clean() from failing.
        if (m_room == null)
        {
            m_room = new LGMRoom();
        }

        // A new scene defaults to mode 1, a full room_enter on the first afterEnter. onDestroy
        // puts it back to 0.
        if (m_segueWithServerNotification == 0)
        {
            m_segueWithServerNotification = 1;
        }

        m_isInRoom = false;
        m_isInRoomYet = false;

        m_launch = LGApplication.app().launchCount();
    }

    override protected void onDestroy()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        // Hides any wait spinner left open by a request that never got its response.
        LGApplication.app().modalmanager().modalWaitHide(true);

        // sendRoomLeave does nothing unless an enter is still outstanding, so calling it after
        // onLeave has already left is harmless.
        sendRoomLeave();
        m_room.clean();
        // The collection is released here and set to null, so no collection method may run after
        // destroy.
        m_collection.destroy();
        m_collection = null;
        m_isInRoom = false;
        m_isInRoomYet = false;

        m_segueWithServerNotification = 0;
    }

    override protected void afterEnter()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        long myMoney = LGApplication.app().session().balance();
        long currentTime = LGCommon.now();

        // Redirects when the balance is below 2500 and more than 1000*60*10 = 600000 time units
        // have passed since the last redirect. For example, with a balance of 1000 and a launch
        // count of 1, the first entry goes to LGSHello and m_launch becomes 2. Another entry
        // inside that window loads the room normally, and the next one after it goes to
        // LGSBalance.
        if (myMoney < 2500 && (currentTime - m_wasInRoom) > (1000 * 60 * 10))
        {
            m_wasInRoom = LGCommon.now();
            if (m_launch < 2)
            {
                m_navigator.sceneLoadWithAnimForw("LGSHello");
            }
            else
            {
                m_navigator.sceneLoadWithAnimForw("LGSBalance");
            }
            m_launch++;
            // Returning here skips every event subscription and the room request, so the scene
            // stays inert until it is entered again.
            return;
        }

        LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
        // These subscriptions are removed by eventUnsignAll in onLeave and onSleepTry. They must
        // be repeated on each entry and in onWake.
        eventSign(navbar.eventBackTouch, new System.Action<LGEvent>(onEventNavbarBackTouch));
        eventSign(navbar.eventBankTouch, new System.Action<LGEvent>(onEventNavbarBankTouch));
        eventSign(navbar.eventHeaderTouch, new System.Action<LGEvent>(onEventNavbarHeaderTouch));
        eventSign(navbar.eventNotificationAwardTouch, new System.Action<LGEvent>(onEventNavbarNotificationAwardTouch));
        eventSign(navbar.eventNotificationGiftTouch, new System.Action<LGEvent>(onEventNavbarNotificationGiftTouch));
        eventSign(navbar.eventNotificationMailTouch, new System.Action<LGEvent>(onEventNavbarNotificationMailTouch));
        eventSign(navbar.eventOptionsTouch, new System.Action<LGEvent>(onEventNavbarOptionsTouch));

        LGVToolBarLobby toolbar = (LGVToolBarLobby)m_toolbar;
        eventSign(toolbar.eventHelpTouch, new System.Action<LGEvent>(onEventHelpTouch));
        eventSign(toolbar.eventProfileTouch, new System.Action<LGEvent>(onEventProfileTouch));
        eventSign(toolbar.eventBankTouch, new System.Action<LGEvent>(onEventBankTouch));

        // A swipe left shows the next page and a swipe right shows the previous one.
        eventSign("LGVScrollViewSwipeLeft", new System.Action<LGEvent>(onScrollLeft));
        eventSign("LGVScrollViewSwipeRight", new System.Action<LGEvent>(onScrollRight));

        // This placeholder caption stays only when the game is unsupported. Otherwise the room
        // handle replaces it below.
        setTitle("Комната");


        // The context is either a room model or a room path string. In the string case the handle
        // and id keep whatever defaults a new LGMRoom has.
        m_room = m_context as LGMRoom;
        if (m_room == null)
        {
            m_room = new LGMRoom();
            m_room.m_path = m_context as string;
        }

        m_collection.setRoom(m_room);

        // For an unsupported game no request is sent and no room_update subscription is made.
        // Setting both flags lets onRoomUpdate pass its guard and lets onLeave and onDestroy still
        // send room_leave.
        if (!SELSALIO.Game.LGGames.isSupportedGame(m_room.m_handle))
        {
            logMsg("<color=red><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " Game is not supported!</b></color>");
            m_isInRoomYet = true;
            m_isInRoom = true;
            return;
        }


        m_isInRoom = false;
        
        // Only a fresh enter clears the old tables and blanks the view. When returning from a
        // table-info or password scene the old tables stay visible until room_info answers.
        if(m_segueWithServerNotification == 1)  m_room.clean();
        setTitle(m_room.m_handle);
        // The wait spinner is hidden by onRoomEnter or onRoomInfo when the response arrives.
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        if(m_segueWithServerNotification == 1) update(false);
        m_bigTable.setTableModel(null);
        m_tableInfoButton.isEnabled = false;

        if (m_segueWithServerNotification == 1)
        {
            sendRoomEnter();
        }
        else
        {
            sendRoomInfo();
        }
        // A -1 set by an updateLocation* call applies to exactly one return. Later leaves send
        // room_leave again.
        m_segueWithServerNotification = 1;


        // Room updates come on an event named after the room path, so this depends on m_room being
        // resolved above.
        eventSign(m_room.m_path + "/room_update", new System.Action<LGEvent>(onRoomUpdate));
    }

    override protected void onLeave()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        m_isInRoom = false;
        // With mode -1 the player is going to a scene tied to this room, so the server membership
        // is kept.
        if (m_segueWithServerNotification == 1)
        {
            sendRoomLeave();
        }
        eventUnsignAll();
    }

    public void setBigTable(LGMTable table)
    {
        // Called when a table in the collection is chosen. It hides the "select a table" prompt
        // and allows opening its info.
        m_bigTable.setTableModel(table);

        m_tableTextInvitation.gameObject.SetActive(false);
        m_tableInfoButton.isEnabled = true;
    }

    /// <summary>
    /// On this scene a double hardware back press quits the application instead of navigating back.
    /// </summary>
    public override void onDoubleHardBackButtonPress()
    {
        Application.Quit();
        return;
    }
    
    override protected void onSleepTry()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        // Clearing the flag makes late room updates ignored until onWake's room_info succeeds.
        m_isInRoom = false;
        eventUnsignAll();
    }

    override protected void onWakeTry()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        // The spinner shown here is hidden and shown again in onWake, and finally hidden by
        // onRoomInfo.
        LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");
    }

    override protected void onWake()
    {
        Debug.Log("<B>onWake*******************************</B>");

        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        LGApplication.app().modalmanager().modalWaitHide(true);
        m_isInRoom = false;
        LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");

        LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
        eventSign(navbar.eventBackTouch, new System.Action<LGEvent>(onEventNavbarBackTouch));
        eventSign(navbar.eventBankTouch, new System.Action<LGEvent>(onEventNavbarBankTouch));
        eventSign(navbar.eventHeaderTouch, new System.Action<LGEvent>(onEventNavbarHeaderTouch));
        eventSign(navbar.eventNotificationAwardTouch, new System.Action<LGEvent>(onEventNavbarNotificationAwardTouch));
        eventSign(navbar.eventNotificationGiftTouch, new System.Action<LGEvent>(onEventNavbarNotificationGiftTouch));
        eventSign(navbar.eventNotificationMailTouch, new System.Action<LGEvent>(onEventNavbarNotificationMailTouch));
        eventSign(navbar.eventOptionsTouch, new System.Action<LGEvent>(onEventNavbarOptionsTouch));

        LGVToolBarLobby toolbar = (LGVToolBarLobby)m_toolbar;
        eventSign(toolbar.eventHelpTouch, new System.Action<LGEvent>(onEventHelpTouch));
        eventSign(toolbar.eventProfileTouch, new System.Action<LGEvent>(onEventProfileTouch));
        eventSign(toolbar.eventBankTouch, new System.Action<LGEvent>(onEventBankTouch));

        eventSign("LGVScrollViewSwipeLeft", new System.Action<LGEvent>(onScrollLeft));
        eventSign("LGVScrollViewSwipeRight", new System.Action<LGEvent>(onScrollRight));

        eventSign(m_room.m_path + "/room_update", new System.Action<LGEvent>(onRoomUpdate));

        // After a wake only room_info is sent, not room_enter, so m_isInRoomYet keeps its earlier
        // value.
        sendRoomInfo();
    }


    protected void setTitle(string title)
    {
        LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
        // Looks up the caption under "game." plus the room handle, with an empty string as the
        // default.
        string localizedTitle = localizable("game." + title, string.Empty);
        navbar.caption = localizedTitle;
    }

    public void onTableInfoTouch()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        // Sets mode -1 before navigating, so leaving for table info does not send room_leave.
        updateLocationInfo();
        m_navigator.sceneLoadWithAnimForw("LGSTableInfo", m_bigTable.m_table);
    }

    public void onCreateTouch()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        long myMoney = LGApplication.app().session().balance();
        // Creating a table needs a balance of at least 2500. Below that the player is sent to
        // LGSBalance. onCreateTouch2 does the same but sends the player to LGSBank.
        if (myMoney < 2500)
        {
            m_navigator.sceneLoadWithAnimForw("LGSBalance");
            return;
        }

        updateLocationCreate();
        // The new table is built from the room's handle and id, with 0 as its third argument.
        m_navigator.sceneLoadWithAnimForw("LGSGame", new LGMTable(m_room.m_handle, m_room.m_id, 0));
    }

    public void onCreateTouch2()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        long myMoney = LGApplication.app().session().balance();
        if (myMoney < 2500)
        {
            m_navigator.sceneLoadWithAnimForw("LGSBank");
            return;
        }

        updateLocationCreate();
        m_navigator.sceneLoadWithAnimForw("LGSGame", new LGMTable(m_room.m_handle, m_room.m_id, 0));
    }

    public void onLeftScrollButtonTouch()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        // The left button shows the previous page, which matches updateScrollIndicators enabling
        // it only when m_tablesBefore is non-empty.
        onScrollRight(null);
    }

    public void onRightScrollButtonTouch()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        // The right button shows the next page.
        onScrollLeft(null);
    }

    protected void onScrollLeft(LGEvent e)
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        // Paging only happens when there are tables on the next page. Either way the prompts and
        // arrows are refreshed.
        if (m_collection.m_tablesAfter.Count > 0)
        {
            m_collection.nextPage();
        }
        // If the previewed table is no longer on the visible page, the preview is cleared.
        // Contains(null) on an empty preview also clears, which has no visible effect.
        if (m_collection.m_tables.Contains(m_bigTable.m_table)==false)
        {
            m_bigTable.setTableModel(null);
        }
        updateTextInvintations();
        updateScrollIndicators();
    }

    protected void onScrollRight(LGEvent e)
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        if (m_collection.m_tablesBefore.Count > 0)
        {
            m_collection.prevPage();
        }
        if (m_collection.m_tables.Contains(m_bigTable.m_table) == false)
        {
            m_bigTable.setTableModel(null);
        }
        updateTextInvintations();
        updateScrollIndicators();
    }

    public void onAnyPlacesTouch()
    {
        onFilterButtonTouch(0);
    }

    public void onSuitableTouch()
    {
        onFilterButtonTouch(1);
    }

    public void onBlindsTouch()
    {
        onFilterButtonTouch(2);
    }

    /// <summary>
    /// filterIndex must be 0, 1 or 2, the indexes the three touch handlers pass. The order matters:
    /// change the filter, relabel, rebuild the page, refresh the prompts and arrows, and only then
    /// persist the filter.
    /// </summary>
    public void onFilterButtonTouch(int filterIndex)
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> filterIndex = " + filterIndex);

        m_collection.changeFilter(m_collection.m_filters[filterIndex]);

        updateFiltersNames();

        m_collection.update();
        updateTextInvintations();
        updateScrollIndicators();

        m_collection.saveFilter();
    }

    public override void onEventNavbarBackTouch(object o)
    {
        LGEvent e = (LGEvent)o;
        // Acts only when the event name matches the navbar's back event, so any other event
        // delivered to this handler is ignored.
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
        {
            logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> Event = " + e.m_sender.ToString() + e.m_name);

            LGApplication.app().navigator().sceneBack();
        }
    }

    public override void onEventNavbarBankTouch(object o)
    {
        LGEvent e = (LGEvent)o;
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBankTouch)
        {
            logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> Event = " + e.m_sender.ToString() + e.m_name);

            LGApplication.log("LGSQuick Event", e.m_sender.ToString() + e.m_name);
            LGApplication.app().navigator().sceneLoadWithAnimForw("LGSBank");
        }
    }

    public override void onEventNavbarOptionsTouch(object o)
    {
        LGEvent e = (LGEvent)o;
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventOptionsTouch)
        {
            logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> Event = " + e.m_sender.ToString() + e.m_name);
            // The navbar options button acts as a "create table", with the same balance check as
            // onCreateTouch.
            onCreateTouch();
        }

    }

    public override void onEventProfileTouch(object o)
    {
        LGEvent e = (LGEvent)o;

        if (e.m_name== ((LGVToolBarLobby)m_toolbar).eventProfileTouch)
        {
            logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> Event = " + e.m_sender.ToString() + e.m_name);

            LGApplication.log("LGSQuick Event", e.m_sender.ToString() + e.m_name);
            m_navigator.sceneLoadWithAnimForw("LGSProfile");
        }
    }

    public override void onEventBankTouch(object o)
    {
        LGEvent e = (LGEvent)o;

        // Unlike the navbar handlers, this does not check the event name before opening the bank.
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> Event = " + e.m_sender.ToString() + e.m_name);

        m_navigator.sceneLoadWithAnimForw("LGSBank");
    }

    public void updateTextInvintations()
    {
        m_tableTextInvitation.gameObject.SetActive(false);
        m_collectionTextInvitation.gameObject.SetActive(false);
        m_invitationCreate.gameObject.SetActive(false);

        // An empty room, counting the current, next and previous pages, shows the create-table
        // prompt. The text depends on the balance: below 2500 the Balance text, below 10000 the
        // Balance2 text, otherwise the normal text. For example, 5000 gives
        // CollectionTextInvitationBalance2.
        if ((m_collection.m_tables.Count + m_collection.m_tablesAfter.Count + m_collection.m_tablesBefore.Count) == 0)
        {
            m_collection.removePresentedTables();
            m_collectionTextInvitation.gameObject.SetActive(true);
            long myMoney = LGApplication.app().session().balance();
            m_collectionTextInvitation.text = (myMoney < 2500) ? localizable("quick.CollectionTextInvitationBalance", string.Empty) : (myMoney < 10000) ? localizable("quick.CollectionTextInvitationBalance2", string.Empty) : localizable("quick.CollectionTextInvitation", string.Empty);
            m_invitationCreate.gameObject.SetActive(true);
            m_invitationCreate.text = (myMoney < 2500) ? localizable("quick.CollectionTableCreateButtonBalance", "Create table") : localizable("quick.CollectionTableCreateButton", "Create table");
        }
        else if (m_collection.m_idSelectedTableForRoom.Count > 0)
        {
            if (m_bigTable.m_table==null)
            {
                m_tableTextInvitation.gameObject.SetActive(true);
                m_tableTextInvitation.text = localizable("quick.TableTextInvitation", string.Empty);
            }
        }
        else
        {
            m_tableTextInvitation.gameObject.SetActive(true);
            m_tableTextInvitation.text = localizable("quick.TableTextInvitation", string.Empty);
        }
    }

    public void updateScrollIndicators()
    {
        // The arrows follow the page lists. For example, with 3 tables before and 0 after, only
        // the left (previous) button is enabled.
        if ((m_collection.m_tables.Count + m_collection.m_tablesAfter.Count + m_collection.m_tablesBefore.Count) == 0)
        {
            m_scrollLeftButton.isEnabled = false;
            m_scrollRightButton.isEnabled = false;
        }
        else
        {
            m_scrollLeftButton.isEnabled = m_collection.m_tablesBefore.Count > 0;
            m_scrollRightButton.isEnabled = m_collection.m_tablesAfter.Count > 0;
        }
    }

    public void resetFilters()
    {
        m_collection.resetFilters();
    }

    public void updateFiltersNames()
    {
        // Filter names are written into the labels that match the touch handler indexes 0, 1 and
        // 2.
        string filter1Name = m_collection.m_filters[0].getName();
        m_filter1.text = filter1Name;

        string filter2Name = m_collection.m_filters[1].getName();
        m_filter2.text = filter2Name;

        string filter3Name = m_collection.m_filters[2].getName();
        m_filter3.text = filter3Name;
    }

    public void open(LGMTable table)
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + table);

        // A null table is ignored. A private table goes through the password scene first.
        if (table != null)
        {
            if (table.m_private == false)
            {
                m_navigator.sceneLoadWithAnimForw("LGSGame", table);
            }
            else
            {
                m_navigator.sceneLoadWithAnimForw("LGSTablePassword", table);
            }
        }
    }

    public void updateLocationCreate()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
    }

    public void updateLocationPlay()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
    }

    public void updateLocationPlayPass()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        // Mode -1 keeps room membership while the player goes to a table scene and comes back, as
        // described for m_segueWithServerNotification.
        m_segueWithServerNotification = -1;
    }

    public void updateLocationWatch()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
    }

    public void updateLocationWatchPass()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        m_segueWithServerNotification = -1;
    }

    public void updateLocationInfo()
    {
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");

        m_segueWithServerNotification = -1;
        LGMUser me = LGMUser.lgMe();
        // Also records on the current user that the player is viewing table info.
        me.m_location = "showTableInfo";
    }

    
    void sendRoomEnter()
    {
        // The flag is set before the response arrives, so a leave during the wait still sends
        // room_leave.
        m_isInRoomYet = true;
        LGData message = new LGData("data");
        message.nodeAdd("room");
        message.attrAddInt("room.id", m_room.m_id);
        message.attrAdd("room.handle", m_room.m_handle);
        // "room.update" set to "on" is sent only with enter, not with room_info. The version comes
        // from the game registry for this handle.
        message.attrAdd("room.update", "on");

        string gameVersion = SELSALIO.Game.LGGames.serverVersionForGameWithName(m_room.m_handle);
        message.attrAdd("room.version", gameVersion);

        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + message.toPrettyString());
        LGApplication.app().session().sendServer("/lobby/room_enter", message, this, new System.Action<LGEvent>(onRoomEnter));
    }

    void sendRoomInfo()
    {
        LGData message = new LGData("data");
        message.nodeAdd("room");
        message.attrAddInt("room.id", m_room.m_id);
        message.attrAdd("room.handle", m_room.m_handle);

        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + message.toPrettyString());
        // The response is read from "room.tables", while the enter response is read from "tables".
        LGApplication.app().session().sendServer("/lobby/room_info2", message, this, new System.Action<LGEvent>(onRoomInfo));
    }

    void sendRoomLeave()
    {
        // Without an outstanding enter there is nothing to leave, so repeated calls from onLeave
        // and onDestroy send only one message.
        if (m_isInRoomYet == false)
        {
            return;
        }
        LGData message = new LGData("data");
        message.nodeAdd("room");
        message.attrAddInt("room.id", m_room.m_id);
        message.attrAdd("room.handle", m_room.m_handle);
        message.attrAdd("room.return", "1");

        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + message.toPrettyString());
        // The leave is fire-and-forget: no receiver or callback is registered.
        LGApplication.app().session().sendServer("/lobby/room_leave", message, null, null);
        m_isInRoomYet = false;
    }


    void onRoomEnter(object o)
    {
        LGEvent e = (LGEvent)o;
        LGSessionRequest request = (LGSessionRequest)e.m_data;

        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + request.msg().toPrettyString());

        LGApplication.app().modalmanager().modalWaitHide(true);

        // An error is either a failed request or an "error" node in the reply. Both leave
        // m_isInRoom false, so room updates stay ignored and the table view is not rebuilt.
        if (request.isError() || request.msg().isNode("error"))
        {
            int code = request.msg().attrInt("error.code");
            logMsg("<color=red><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> errorHasOccured - " + code);
            return;
        }

        LGData tablesData = request.msg().node("tables");
        m_room.updateTableModelsByData(tablesData);

        m_isInRoom = true;
        m_isInRoomYet = true;

        // Forced update resets the filters, rebuilds the page and computes the prompts and arrows
        // from the new tables.
        update(true);

        updateScrollIndicators();
    }

    void onRoomInfo(object o)
    {
        LGEvent e = (LGEvent)o;
        LGSessionRequest request = (LGSessionRequest)e.m_data;
        logMsg("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + request.msg().toPrettyString());

        LGApplication.app().modalmanager().modalWaitHide(true);

        if (request.isError())
        {
            logMsg("<color=red><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> errorHasOccured - " + request.error());

            // On failure the prompts are hidden and the arrows disabled, instead of showing an
            // empty-room prompt.
            update(false);

            return;
        }

        LGData tablesData = request.msg().node("room.tables");
        m_room.updateTableModelsByData(tablesData);

        m_isInRoom = true;

        update(true);

        updateScrollIndicators();
    }

    void onRoomUpdate(object o)
    {
        // Updates arriving before the room data is loaded, or after leaving or sleeping, are
        // dropped.
        if (!m_isInRoom) return;

        LGEvent e = (LGEvent)o;
        LGSessionRequest request = (LGSessionRequest)e.m_data;
        
        // The command's first child is named by the change type, and that child's first child
        // carries the table attributes with its "id".
        LGData cmd = request.cmd();
        cmd = cmd.node(0);
        string type = cmd.name();
        
        // "table_add" commands are skipped. An unknown id in any other non-delete command creates
        // the model through updateTableModelByData and is passed on as just added.
        if(type == "table_add") return;
        
        LGData data = cmd.node(0);
        int tableID = data.attrInt("id");
        LGMTable tableModel = null;
        m_room.m_tables.TryGetValue(tableID, out tableModel);
                
        bool justAdded = (tableModel == null);
		
        bool delete = false;
        if(type == "table_del") delete = true;
        
        // Deleting a table the room never knew changes nothing.
        if(justAdded && delete)
        {
            return;
        }
        
        if (delete)
        {
            m_room.m_tables.Remove(tableID);
        }
        else
        {
            // For an existing id this updates the model. For a new id it creates one, so
            // tableModel is non-null in both cases.
            tableModel = m_room.updateTableModelByData(data);
        }
        
        // The collection is updated in place with one table instead of being rebuilt. For example,
        // "table_del" for known id 42 removes it from m_room and calls update(false, true, model
        // 42).
        m_collection.update(justAdded,delete,tableModel);
        

        // If the previewed table changed and is still on the visible page, the preview is redrawn.
        // Otherwise the preview is cleared and table info is disabled.
        if (m_bigTable.m_table == tableModel)
        {
            if (m_collection.m_tables.Contains(tableModel))
            {
                m_bigTable.setTableModel(tableModel);
            }
            else
            {
                m_bigTable.setTableModel(null);
                m_tableInfoButton.isEnabled = false;
            }
        }

        updateTextInvintations();
        updateScrollIndicators();
    }

    /// <summary>
    /// Resets the filters to their defaults and rebuilds the page. With force false the prompts
    /// stay hidden and the arrows disabled, which is the state shown while waiting for server data.
    /// </summary>
    void update(bool force)
    {
        m_tableInfoButton.isEnabled = false;

        resetFilters();
        updateFiltersNames();

        m_collection.update();

        if (force)
        {
            updateTextInvintations();
            updateScrollIndicators();
        }
        else
        {
            m_tableTextInvitation.gameObject.SetActive(false);
            m_collectionTextInvitation.gameObject.SetActive(false);
            m_invitationCreate.gameObject.SetActive(false);

            m_scrollLeftButton.isEnabled = false;
            m_scrollRightButton.isEnabled = false;
        }
    }

}
