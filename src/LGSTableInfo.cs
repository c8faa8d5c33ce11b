/*
 * Shows the details of one lobby table: a large table view above a scrollable list that holds a
 * convention section and a watchers section. On entry it takes the table model, or a path string,
 * from the navigation context. It then either asks the server for table info directly or first
 * enters the room, depending on the current user's m_location. Server replies and room_update push
 * events all update the same m_table model and end in reload, which redraws from m_table and
 * m_isDeletedTable. Room updates are ignored until a table-info reply succeeds, and subscriptions
 * are dropped on leave or sleep and restored on enter or wake.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using SELSALIO.Common;

public class LGSTableInfo : SELSALIO.Common.Navigator.LGNavigatorScene, ILGNavbarSegue
{
    /// <summary>
    /// Model of the table shown. afterEnter takes it from the context or builds it, and server
    /// replies and room updates then update it in place.
    /// </summary>
    public SELSALIO.Models.LGMTable m_table;
    /// <summary>
    /// When true, reload empties the views instead of drawing m_table. It is set for an id of 0, a
    /// failed table-info reply or a table_del update.
    /// </summary>
    public bool m_isDeletedTable;
    /// <summary>
    /// Gate for onRoomUpdate: reset to false on each entry and set to true only by a successful
    /// table-info reply.
    /// </summary>
    public bool m_isInTableInfo;
    /// <summary>
    /// Rows for the convention section: each key is localized, each value is shown as is, and null
    /// gives no rows.
    /// </summary>
    Dictionary<string, string> m_convention;
    UIWidget m_bigTablePlacer;
    LGVBigTable m_bigTable;
    UIScrollView m_scroll;
    /// <summary>
    /// Placeholder that holds the info list; its width is copied onto every header and row so they
    /// span the panel.
    /// </summary>
    UIWidget m_tableInfoPlacer;
    UITable m_tableInfo;


    /// <summary>
    /// Runs once per scene instance. It sets up the navbar and toolbar, clears state and finds the
    /// child widgets. The casts in the later handlers expect m_navbar to be an LGVNavBarLobby and
    /// m_toolbar an LGVToolBarLobby.
    /// </summary>
    protected override void onCreate()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        loadNavbar("LGVNavbar", true);
        LGVNavBarLobby t = (LGVNavBarLobby)m_navbar;
        t.caption = string.Empty;
        t.backButtonVisible = true;
        t.backButtonEnable = true;
        t.bankButtonVisible = true;
        t.headerButtonVisible = false;
        t.notificationButtonVisible = true;
        t.optionButtonVisible = false;
        loadToolbar("LGVToolbar", false);

        m_table = null;
        m_isDeletedTable = false;
        m_convention = null;
        m_isInTableInfo = false;

        m_bigTablePlacer = find<UIWidget>("BigTable");
        // The big table view is created inside its placeholder and anchored with zero offsets on
        // every side, so it fills the placeholder.
        m_bigTable = LGVBigTable.table(m_bigTablePlacer, this);
        m_bigTable.GetComponent<UIWidget>().SetAnchor(m_bigTablePlacer.gameObject, 0, 0, 0, 0);

        m_tableInfoPlacer = find<UIWidget>("TableInfo");
        m_scroll = m_tableInfoPlacer.GetComponentInChildren<UIScrollView>();
        m_tableInfo = m_tableInfoPlacer.GetComponentInChildren<UITable>();

        m_tableInfoPlacer.ResetAndUpdateAnchors();
    }

    protected override void onDestroy()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        // Hides the wait modal that afterEnter or onWakeTry may have shown, so it does not outlive
        // the scene.
        SELSALIO.Common.LGApplication.app().modalmanager().modalWaitHide(true);
    }

    protected override void afterEnter()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch, onEventNavbarBankTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventHeaderTouch, onEventNavbarHeaderTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch, onEventNavbarNotificationMailTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch, onEventHelpTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch, onEventProfileTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch, onEventBankTouch);

        // Flags and convention from any earlier visit are cleared before the new context is read.
        // m_table is not cleared here.
        m_isInTableInfo = false;
        m_isDeletedTable = false;
        m_convention = null;
        // Exact type check, so m_context must be non-null. If the context is not exactly an
        // LGMTable, whatever m_table already holds is kept.
        if (m_context.GetType() == typeof(SELSALIO.Models.LGMTable))
        {
            m_table = m_context as SELSALIO.Models.LGMTable;
        }

        if (m_table == null)
        {
            // Fallback when no model is available: a new table with only m_path taken from the
            // context string.
            m_table = new SELSALIO.Models.LGMTable();
            m_table.m_path = m_context as string;
        }

        // Event name for this table's room updates. For example, handle "poker" and room 3 give
        // "/poker/3/room_update".
        string tableUpdatePath = "/"
            + m_table.m_handle + "/"
            + m_table.m_room + "/"
            + "room_update";

        // An id of 0 is treated as no live table. The update subscription is removed and the view
        // is emptied without contacting the server.
        if (m_table.m_id == 0)
        {
            m_isDeletedTable = true;
            eventUnsign(tableUpdatePath, onRoomUpdate);

            reload();
        }
        else
        {
            // The wait modal stays up until onRoomEnter, onTableInfo or an accepted room update
            // hides it.
            SELSALIO.Common.LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            LGVNavBarLobby navbar = (LGVNavBarLobby)m_navbar;
            navbar.caption = localizable("tableinfo.title", string.Empty) + " " + m_table.m_id;

            SELSALIO.Models.LGMUser user = SELSALIO.Models.LGMUser.lgMe();
            // A location of "showTableInfo", set by updateLocationPlayPass or
            // updateLocationWatchPass, skips room_enter and requests table info at once. Any other
            // value enters the room first, and onRoomEnter then sends the info request.
            if (user.m_location == "showTableInfo")
            {
                sendTableInfo();
            }
            else
            {
                sendRoomEnter();
            }

            // Subscribed after the request is sent. Updates still return early until onTableInfo
            // sets m_isInTableInfo.
            eventSign(tableUpdatePath, onRoomUpdate);
        }

    }

    /// <summary>
    /// Drops every subscription made in afterEnter, including room updates; afterEnter makes them
    /// again on the next entry.
    /// </summary>
    protected override void onLeave()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        eventUnsignAll();
    }

    /// <summary>
    /// Two presses of the hardware back button quit the application instead of going back one
    /// scene.
    /// </summary>
    public override void onDoubleHardBackButtonPress()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        Application.Quit();
    }

    /// <summary>
    /// Unsubscribes everything while the app sleeps; onWakeTry restores the same set.
    /// </summary>
    protected override void onSleepTry()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        eventUnsignAll();
    }

    /// <summary>
    /// Re-signs the same handlers as afterEnter plus the room update path, but does not request
    /// table info again. m_table must be set by then. The wait modal shown here is hidden in
    /// onWake.
    /// </summary>
    protected override void onWakeTry()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        SELSALIO.Common.LGApplication.app().modalmanager().modalWaitShow("wait.SessionOpen");

        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventBankTouch, onEventNavbarBankTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventHeaderTouch, onEventNavbarHeaderTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch, onEventNavbarNotificationAwardTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch, onEventNavbarNotificationGiftTouch);
        eventSign(((LGVNavBarLobby)m_navbar).eventNotificationMailTouch, onEventNavbarNotificationMailTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventHelpTouch, onEventHelpTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventProfileTouch, onEventProfileTouch);
        eventSign(((LGVToolBarLobby)m_toolbar).eventBankTouch, onEventBankTouch);

        string tableUpdatePath = "/"
            + m_table.m_handle + "/"
            + m_table.m_room + "/"
            + "room_update";
        eventSign(tableUpdatePath, onRoomUpdate);
    }

    protected override void onWake()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        SELSALIO.Common.LGApplication.app().modalmanager().modalWaitHide(true);
    }

    public override void onEventNavbarBackTouch(object o)
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        // The handler receives an LGEvent and acts only when its name matches the navbar back
        // event.
        SELSALIO.Common.Events.LGEvent e = (SELSALIO.Common.Events.LGEvent)o;
        var eventHandler = ((LGVNavBarLobby)m_navbar).eventBackTouch;
        if (e.m_name == eventHandler)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>"
                + " Event = " + e.m_sender.ToString() + e.m_name);

            SELSALIO.Common.LGApplication.app().navigator().sceneBack();
        }
    }

    public override void onEventNavbarBankTouch(object o)
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        SELSALIO.Common.Events.LGEvent e = (SELSALIO.Common.Events.LGEvent)o;
        var eventHandler = ((LGVNavBarLobby)m_navbar).eventBankTouch;
        if (e.m_name == eventHandler)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>"
                        + " Event = " + e.m_sender.ToString() + e.m_name);

            m_navigator.sceneLoadWithAnimForw("LGSBank");
        }
    }

    public override void onEventProfileTouch(object o)
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        SELSALIO.Common.Events.LGEvent e = (SELSALIO.Common.Events.LGEvent)o;
        var eventHandler = ((LGVToolBarLobby)m_toolbar).eventProfileTouch;
        if (e.m_name == eventHandler)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>"
                        + " Event = " + e.m_sender.ToString() + e.m_name);

            m_navigator.sceneLoadWithAnimForw("LGSProfile");
        }
    }


    /// <summary>
    /// Unlike the navbar handlers above, this toolbar handler does not compare the event name.
    /// </summary>
    public override void onEventBankTouch(object o)
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        m_navigator.sceneLoadWithAnimForw("LGSBank");
    }

    /// <summary>
    /// Null is ignored. A public table opens the game scene directly, and a private one opens the
    /// password scene with the same model.
    /// </summary>
    public void open(SELSALIO.Models.LGMTable table)
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + table);

        if (table != null)
        {
            if (!table.m_private)
            {
                m_navigator.sceneLoadWithAnimForw("LGSGame", table);
            }
            else
            {
                m_navigator.sceneLoadWithAnimForw("LGSTablePassword", table);
            }
        }
    }

    /// <summary>
    /// These methods only write the current user's m_location, which afterEnter reads to choose its
    /// request path. Of them, only updateLocationPlayPass and updateLocationWatchPass write
    /// "showTableInfo".
    /// </summary>
    public void updateLocationCreate()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        SELSALIO.Models.LGMUser user = SELSALIO.Models.LGMUser.lgMe();
        user.m_location = "createTableInfo";
    }

    public void updateLocationPlay()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        SELSALIO.Models.LGMUser user = SELSALIO.Models.LGMUser.lgMe();
        user.m_location = "createTableInfo";
    }

    public void updateLocationPlayPass()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        SELSALIO.Models.LGMUser user = SELSALIO.Models.LGMUser.lgMe();
        user.m_location = "showTableInfo";
    }

    public void updateLocationWatch()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        SELSALIO.Models.LGMUser user = SELSALIO.Models.LGMUser.lgMe();
        user.m_location = "createTableInfo";
    }

    public void updateLocationWatchPass()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        SELSALIO.Models.LGMUser user = SELSALIO.Models.LGMUser.lgMe();
        user.m_location = "showTableInfo";
    }

    /// <summary>
    /// Logs only and leaves m_location unchanged.
    /// </summary>
    public void updateLocationInfo()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
    }

    private void sendRoomEnter()
    {
        // Builds a "room" node with id, handle, update set to "on" and the server version for this
        // game handle. It is sent to /lobby/room_enter, and the reply arrives in onRoomEnter.
        SELSALIO.Common.LGData data = new SELSALIO.Common.LGData("data");
        data.nodeAdd("room");

        data.attrAddInt("room.id", m_table.m_room);
        data.attrAdd("room.handle", m_table.m_handle);
        data.attrAdd("room.update", "on");

        string version = SELSALIO.Game.LGGames.serverVersionForGameWithName(m_table.m_handle);
        data.attrAdd("room.version", version);

        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>"
            + " " + data.toPrettyString());

        SELSALIO.Common.LGApplication.app().session().sendServer("/lobby/room_enter", data, this, onRoomEnter);
    }

    private void onRoomEnter(object o)
    {
        SELSALIO.Common.Events.LGEvent e = (SELSALIO.Common.Events.LGEvent)o;
        SELSALIO.Session.LGSessionRequest r = (SELSALIO.Session.LGSessionRequest)e.m_data;

        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>"
            + " " + r.msg().toPrettyString());

        SELSALIO.Common.LGApplication.app().modalmanager().modalWaitHide(true);
        // On error only the code is logged. No table info is requested, so m_isInTableInfo stays
        // false and the view is left as it was.
        if (r.isError() || r.msg().isNode("error"))
        {
            int errorCode = r.msg().attrInt("error.code");
            logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>"
                + " errorHasOccured - " + errorCode);

            return;
        }

        sendTableInfo();
    }

    private void sendTableInfo()
    {
        // Request keyed by table id, room and handle; the reply is handled by onTableInfo.
        SELSALIO.Common.LGData data = new SELSALIO.Common.LGData("data");
        data.nodeAdd("table");

        data.attrAddInt("table.id", m_table.m_id);
        data.attrAddInt("table.room", m_table.m_room);
        data.attrAdd("table.handle", m_table.m_handle);

        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>"
            + " " + data.toPrettyString());

        SELSALIO.Common.LGApplication.app().session().sendServer("/lobby/table_info2", data, this, onTableInfo);
    }

    private void onTableInfo(object o)
    {
        SELSALIO.Common.Events.LGEvent e = (SELSALIO.Common.Events.LGEvent)o;
        SELSALIO.Session.LGSessionRequest r = (SELSALIO.Session.LGSessionRequest)e.m_data;

        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>"
            + " " + r.msg().toPrettyString());

        SELSALIO.Common.LGApplication.app().modalmanager().modalWaitHide(true);
        // An error reply is handled like a deletion: the model is cleaned, room updates are
        // unsubscribed and the view is emptied, while m_isInTableInfo stays false.
        if (r.isError() || r.msg().isNode("error"))
        {
            m_isDeletedTable = true;
            m_table.clean();
            string tableUpdatePath = "/"
            + m_table.m_handle + "/"
            + m_table.m_room + "/"
            + "room_update";
            eventUnsign(tableUpdatePath, onRoomUpdate);

            reload();

            return;
        }

        // On success the model is refreshed from the "table" node and updates are enabled. The
        // convention pairs are then derived from the model for this handle before the redraw.
        SELSALIO.Common.LGData data = r.msg().node("table");
        m_table.updateTableModelByXmlData(data);
        m_isInTableInfo = true;
        m_convention = m_table.m_convention.toDictionaryFromHandle(m_table.m_handle);
        reload();
    }

    /// <summary>
    /// Push handler for room updates. The command's first child names the message, and that
    /// message's first child is the table it concerns.
    /// </summary>
    private void onRoomUpdate(object o)
    {
        if (!m_isInTableInfo)
        {
            return;
        }

        SELSALIO.Common.Events.LGEvent e = (SELSALIO.Common.Events.LGEvent)o;
        SELSALIO.Session.LGSessionRequest r = (SELSALIO.Session.LGSessionRequest)e.m_data;
        SELSALIO.Common.LGData data = r.cmd();

        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>"
            + " " + data.toPrettyString());

        SELSALIO.Common.LGApplication.app().modalmanager().modalWaitHide(true);

        data = data.node(0);
        string message = data.name();
        // A newly added table in the room does not concern this view.
        if (message == "table_add")
        {
            return;
        }

        SELSALIO.Common.LGData table = data.node(0);
        int idTable = table.attrInt("id");
        // Messages about any other table id are dropped.
        if (m_table.m_id != idTable)
        {
            return;
        }

        if (message == "table_set")
        {
            // When the table carries desc2, it is parsed with the second parser; otherwise desc is
            // parsed.
            if (table.isAttr("desc2"))
            {
                m_table.updateTableModelByStringData2(table.attr("desc2"));
            }
            else
            {
                m_table.updateTableModelByStringData(table.attr("desc"));
            }
            reload();
        }
        else if (message == "table_del")
        {
            // Same handling as a failed table-info reply: model cleaned, updates unsubscribed,
            // view emptied.
            m_isDeletedTable = true;
            m_table.clean();
            string tableUpdatePath = "/"
            + m_table.m_handle + "/"
            + m_table.m_room + "/"
            + "room_update";
            eventUnsign(tableUpdatePath, onRoomUpdate);

            reload();
        }
    }

    /// <summary>
    /// Single redraw point. A deleted table gives the big table a null model and destroys every
    /// list row. Otherwise the model is pushed and the convention and watcher sections are rebuilt.
    /// </summary>
    private void reload()
    {
        logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
        if (m_isDeletedTable)
        {
            m_bigTable.setTableModel(null);
            clearTableInfo();
        }
        else
        {
            m_bigTable.setTableModel(m_table);
            reloadConvention();
            reloadWatchers();
        }
    }

    private void clearTableInfo()
    {
        // Removes child 0 until none remain. This relies on NGUITools.Destroy detaching the child
        // at once, so childCount drops on each pass.
        while (m_tableInfo.transform.childCount != 0)
        {
            Transform t = m_tableInfo.transform.GetChild(0);
            NGUITools.Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// The convention section is built at most once per list. If any child is already tagged
    /// "convention", the method returns without any rebuild or layout, so changes to m_convention
    /// show only after the list has been cleared.
    /// </summary>
    private void reloadConvention()
    {
        bool needCreateConvention = false;
        List<Transform> list = m_tableInfo.GetChildList();
        foreach (Transform item in list)
        {
            if (item.tag == "convention")
            {
                needCreateConvention = true;
                break;
            }
        }

        if (needCreateConvention)
        {
            return;
        }

        // The header prefab is tagged before instantiation, so the copy carries the tag that the
        // check above looks for.
        GameObject prefabParentCell = Resources.Load(SELSALIO.Common.LGApplication.getPathToPrefab("TableInfo/LGVTableInfoSectionCell")) as GameObject;
        prefabParentCell.tag = "convention";
        GameObject parentCell = NGUITools.AddChild(m_tableInfo.gameObject, prefabParentCell);
        UILabel parentLabel = parentCell.GetComponentInChildren<UILabel>();
        parentLabel.text = localizable("tableinfo.convention", string.Empty);

        // Each BoxCollider on the cell gets a UIDragScrollView bound to m_scroll, so dragging over
        // a row scrolls the list.
        BoxCollider[] parentColliders = parentCell.GetComponents<BoxCollider>();
        foreach (BoxCollider item in parentColliders)
        {
            UIDragScrollView drsp = NGUITools.AddMissingComponent<UIDragScrollView>(item.gameObject);
            drsp.scrollView = m_scroll;
        }

        UIWidget parentWidget = parentCell.GetComponent<UIWidget>();
        parentWidget.width = m_tableInfoPlacer.width;

        if (m_convention != null)
        {
            foreach (KeyValuePair<string, string> item in m_convention)
            {
                GameObject prefabCell = Resources.Load(SELSALIO.Common.LGApplication.getPathToPrefab("TableInfo/LGVTableInfoCell")) as GameObject;
                GameObject cell = NGUITools.AddChild(m_tableInfo.gameObject, prefabCell);

                UILabel[] label = cell.GetComponentsInChildren<UILabel>();
                if (label != null)
                {
                    // The cell prefab must hold at least two labels: the first gets the localized
                    // key and the second the raw value.
                    label[0].text = localizable(item.Key);
                    label[1].text = item.Value;
                }
            }
        }

        // Lays the rows out now and also flags UITable to lay them out on its next update, then
        // returns the scroll view to its start.
        m_tableInfo.Reposition();
        m_tableInfo.repositionNow = true;
        m_scroll.ResetPosition();
    }

    /// <summary>
    /// The header is added only when no "watchers" child exists, but watcher rows are rebuilt on
    /// every call. Old LGVUser rows are destroyed first, then one LGVUserLong row is added for each
    /// entry in m_table.m_watchers.
    /// </summary>
    private void reloadWatchers()
    {
        bool needCreateWatchers = false;
        List<Transform> list = m_tableInfo.GetChildList();
        foreach (Transform item in list)
        {
            if (item.tag == "watchers")
            {
                needCreateWatchers = true;
                break;
            }
        }

        if (!needCreateWatchers)
        {
            GameObject prefabParentCell = Resources.Load(SELSALIO.Common.LGApplication.getPathToPrefab("TableInfo/LGVTableInfoSectionCell")) as GameObject;
            prefabParentCell.tag = "watchers";
            GameObject parentCell = NGUITools.AddChild(m_tableInfo.gameObject, prefabParentCell);
            UILabel parentLabel = parentCell.GetComponentInChildren<UILabel>();
            parentLabel.text = localizable("tableinfo.watchers", string.Empty);

            BoxCollider[] parentColliders = parentCell.GetComponents<BoxCollider>();
            foreach (BoxCollider item in parentColliders)
            {
                UIDragScrollView drsp = NGUITools.AddMissingComponent<UIDragScrollView>(item.gameObject);
                drsp.scrollView = m_scroll;
            }

            UIWidget parentWidget = parentCell.GetComponent<UIWidget>();
            parentWidget.width = m_tableInfoPlacer.width;
        }

        LGVUser user = null;
        // Walks the children backward so the indices still to be visited are not shifted by the
        // removals.
        for (int i = m_tableInfo.transform.childCount - 1; i >= 0; i--)
        {
            var child = m_tableInfo.transform.GetChild(i);
            user = child.GetComponent<LGVUser>();
            if (user != null)
            {
                NGUITools.Destroy(child.gameObject);
            }
        }

        for (int i = 0; i < m_table.m_watchers.Count; i++)
        {
            GameObject prefab = Resources.Load(SELSALIO.Common.LGApplication.getPathToPrefab("LGVUserLong")) as GameObject;
            GameObject cell = NGUITools.AddChild(m_tableInfo.gameObject, prefab);
            cell.GetComponent<LGVUser>().setUser(m_table.watcher(i), false);

            BoxCollider[] colliders = cell.GetComponents<BoxCollider>();
            foreach (BoxCollider item in colliders)
            {
                UIDragScrollView drsp = NGUITools.AddMissingComponent<UIDragScrollView>(item.gameObject);
                drsp.scrollView = m_scroll;
            }

            UIWidget widget = cell.GetComponent<UIWidget>();
            widget.width = m_tableInfoPlacer.width;
        }

        m_tableInfo.Reposition();
        m_tableInfo.repositionNow = true;
        m_scroll.ResetPosition();
    }
}
