/*
 * Drives the on-screen table for one game session in Unity. An enterAs* call loads a layout prefab
 * whose path comes from the concrete type name, the seat count and the join role. create then
 * builds one seat view per seat, chatCreate attaches chat, and updateView sets the action and
 * spectator state. Server notifications arrive through the public methods, which update shared
 * modal and voting state and then call protected virtual hooks. m_canPerformActions gates the
 * voting dialogs, the exit path and the toolbar. Update polls the first touch or the primary mouse
 * button each frame and passes scaled coordinates to every entry of m_activeObjects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Modal;
using SELSALIO.Chat;
using SELSALIO.Views.UI;

using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Modal;

namespace SELSALIO.Game.Common
{
    /// <summary>
    /// Most public entry points do shared bookkeeping and then call a matching protected virtual
    /// on* hook whose base body is empty, so a subclass changes behavior by overriding the hook
    /// rather than the entry point.
    /// </summary>
    public class LGVGame : LGVActiveObject, ILGVGame
    {
                /// <summary>
                /// Adapter for the session: it supplies the window, join type, seat numbers and
                /// waiter flag read here, and it receives every outgoing action, such as gameDrop,
                /// gameAccept and the voting calls.
                /// </summary>
                public LGGameBase m_adapterHelper { get; set; }

                /// <summary>
                /// Read for the seat count, the place list, the convention (bet text, team mode,
                /// balance check) and the game and round running state; it must be set before any
                /// enterAs* call, because path building and create read it.
                /// </summary>
                public LGMGame m_model { get; set; }
        /// <summary>
        /// Assigned only by chatCreate, and only when m_window is loaded.
        /// </summary>
        protected LGChat m_chat = null;
                /// <summary>
                /// Root of the layout prefab instantiated by an enterAs* call; null until then and
                /// again after destroy, and several methods return early while it is null.
                /// </summary>
                public GameObject m_window;
                public UIWidget m_modalLayer;
                /// <summary>
                /// Found by child name in onStart; addSubview parents new objects here and hitTest
                /// searches its children.
                /// </summary>
                public UIWidget m_gameLayer;
                /// <summary>
                /// Seat views keyed by model place id, filled by playerAdd and emptied by
                /// playerDel, destroy and placeOrder; gameEnd compares its count with the seat
                /// count.
                /// </summary>
                public Dictionary<int, LGVGamePlace> m_players = new Dictionary<int, LGVGamePlace>();
                /// <summary>
                /// Seat views keyed by model place id, filled by create for every model place;
                /// place(pid) looks up here, and destroy and placeOrder destroy each entry.
                /// </summary>
                protected Dictionary<int, LGVGamePlace> m_places = new Dictionary<int, LGVGamePlace>();

                public int m_voting;

        /// <summary>
        /// Maps user id to nickname, kept by onAdd; it stays null until the first onAdd and is
        /// passed as it is to the game and round result dialogs.
        /// </summary>
        protected Dictionary<int, string> m_users;

                public ArrayList m_fieldObjects;

                /// <summary>
                /// Every translated touch from the touches* overrides goes to each entry; both
                /// lists are recreated in onStart, which drops earlier contents.
                /// </summary>
                public ArrayList m_activeObjects;

        /// <summary>
        /// Set while the mouse button is held, so Update can report touchesMoved on every frame
        /// between press and release.
        /// </summary>
        private bool m_isPressed = false;

        /// <summary>
        /// Set by gameEnd and cleared by gameAccept, by gameEnd itself when not every seat has a
        /// player, and by modalGameBegin when it hands the flag over to m_newFlag.
        /// </summary>
        protected bool m_endFlag = false;

        /// <summary>
        /// Set only in modalGameBegin, when m_endFlag was set for a player with a result dialog
        /// shown, and cleared by gameAccept.
        /// </summary>
        protected bool m_newFlag = false;

        private bool m_isCreate = false;

        /// <summary>
        /// True from this client's own draw request in gameVotingDraw until a rejection, the draw
        /// result, a withdrawn offer or the round end clears it; it decides whether draw events
        /// show the wait overlay or the accept dialog.
        /// </summary>
        private bool m_offerer = false;

        /// <summary>
        /// Starts true so the first Update call applies subview ordering; bringSubviewToFront and
        /// setNeedReorder raise it again.
        /// </summary>
        private bool m_needReorder = true;

        /// <summary>
        /// Created by chatCreate around the chat; chatDestroy and onChat dereference it, so they
        /// need chatCreate to have run with a loaded window.
        /// </summary>
        protected LGVSlidingSubView m_slidingSubView;

                /// <summary>
                /// Read only by setCanPerformActions: a player sees the toolbar while actions are
                /// disabled only when this is true.
                /// </summary>
                public bool m_doesShowToolbar = false;

                /// <summary>
                /// Whether this client may act now; changed only through setCanPerformActions and
                /// checked by the voting dialog builders and by exit.
                /// </summary>
                private bool m_canPerformActions = false;

                public LGVGame()
                {
                        
                }

                /// <summary>
                /// Prepares the object lists and both layers before any enterAs* call; the
                /// GameLayer and ModalLayer children are looked up by name, and the game layer
                /// takes the width and height of this object's widget.
                /// </summary>
                public override void onStart()
                {
                        // Fresh lists on every start, so anything registered before onStart is
                        // lost.
                        m_fieldObjects = new ArrayList();
                        m_activeObjects = new ArrayList();

            m_gameLayer = find<UIWidget>("GameLayer");
            m_gameLayer.width = this.GetComponent<UIWidget>().width;
            m_gameLayer.height = this.GetComponent<UIWidget>().height;

            m_modalLayer = find<UIWidget>("ModalLayer");
                }

        /// <summary>
        /// Opens the chat for this table, wraps it in a sliding subview, adds a chat button when
        /// the layout has a "chat" container, and subscribes onChat to the chat's event. The
        /// enterAs* methods call it right after create, once m_window exists.
        /// </summary>
        protected void chatCreate()
        {
            if (m_window == null)
            {
                return;
            }

            // The chat from LGChat.lgChat is opened on the adapter's table and then gets enter and
            // info, in that order.
            m_chat = LGChat.lgChat();
            m_chat.open(m_adapterHelper.gameTable());
            m_chat.enter();
            m_chat.info();

            m_slidingSubView = new LGVSlidingSubView(m_chat);

            UIWidget container = find<UIWidget>("chat");
            // UIWidget converts to false when missing or destroyed, so a layout without a chat
            // container gets no button, while the subview and the event subscription are still set
            // up.
            if (container)
            {
                // The button prefab is instantiated under the container, and its LGVObject
                // component becomes the control that starts the sliding subview.
                Object prefab = Resources.Load(LGApplication.getPathToPrefab("game/Chat/LGVChatButton"));
                GameObject go = NGUITools.AddChild(container.gameObject, prefab as GameObject);
                LGVObject control = go.GetComponent<LGVObject>();

                m_slidingSubView.startButton(control, 1, true);
            }

            // Every chat event reaches onChat; without this subscription lightenPicker would never
            // run.
            eventSign(m_chat.eventName(), onChat);

        }
        
        protected void chatHide(bool hide)
        {
            if (m_window == null)
            {
                return;
            }
        }
        
        /// <summary>
        /// Needs chatCreate to have run past its m_window check, because m_slidingSubView is
        /// assigned only there.
        /// </summary>
        protected void chatDestroy()
        {
            m_slidingSubView.stop();
        }

        /// <summary>
        /// Only room messages highlight the chat picker; other message types are ignored. The event
        /// data must be an LGChatMessage, because a null result from the as cast is dereferenced.
        /// </summary>
        protected void onChat(LGEvent e)
        {
            LGChatMessage msg = e.m_data as LGChatMessage;
            if (msg.m_type == LGChatMessage.typeRoomMessage)
            {
                m_slidingSubView.lightenPicker();
            }
        }


        /// <summary>
        /// A header tap opens the game menu, which modalGameMenu refuses while any modal is already
        /// shown.
        /// </summary>
        private void onEventNavbarHeaderTouch(LGEvent e)
        {
            modalGameMenu();
        }

        /// <summary>
        /// A back tap goes through exit, so while actions are allowed it asks for confirmation
        /// instead of leaving.
        /// </summary>
        private void onEventNavbarBackTouch(LGEvent e)
        {
            exit();
        }
        /// <summary>
        /// Goes to the bank only when the event's name equals the navbar's back-touch event name,
        /// and passes every event to the window's own bank handler either way.
        /// </summary>
        private void onEventNavbarBankTouch(LGEvent e)
        {
            if (e.m_name == ((LGVNavBarLobby)m_adapterHelper.window.m_navbar).eventBackTouch)
            {
                m_adapterHelper.window.goToBank();
                LGApplication.log("LGSGame Event", e.m_sender.ToString() + e.m_name);
            }
            m_adapterHelper.window.onEventNavbarBankTouch(e);
        }
        private void onEventNavbarNotificationTouch(LGEvent e)
        {
        }
        private void onEventNavbarOptionsTouch(LGEvent e)
        {
        }


        /// <summary>
        /// Builds the table around a loaded m_window: it sets up the window's navbar and
        /// background, subscribes the navbar events, creates one seat view per seat from per-game
        /// prefabs, binds each model place to its seat view and finally calls onCreate. The navbar
        /// work runs before the m_window check, so it happens even when the layout failed to load.
        /// </summary>
        public void create()
                {
            // finishReplace is called on the adapter before the navbar is swapped for the game
            // navbar.
            m_adapterHelper.finishReplace();

            m_adapterHelper.window.navbarLobbyOff();
            m_adapterHelper.window.loadNavbar("game/common/LGVNavbarGame", true);

            m_adapterHelper.window.m_BG.load(LGApplication.getPathToUniImg("Background/ui_background_game"));
            
            // The loaded navbar is cast to LGVNavBarLobby; only the back, bank and header buttons
            // stay visible.
            LGVNavBarLobby navbar = (LGVNavBarLobby)m_adapterHelper.window.m_navbar;
            navbar.backButtonVisible = true;
            navbar.bankButtonVisible = true;
            navbar.headerButtonVisible = true;
            navbar.notificationButtonVisible = false;
            navbar.optionButtonVisible = false;
                        
            // Each navbar event is routed to a handler here, and the three notification events
            // share one empty handler; destroy removes them all through eventUnsignAll.
            eventSign(((LGVNavBarLobby)m_adapterHelper.window.m_navbar).eventBackTouch, onEventNavbarBackTouch);
            eventSign(((LGVNavBarLobby)m_adapterHelper.window.m_navbar).eventBankTouch, onEventNavbarBankTouch);
            eventSign(((LGVNavBarLobby)m_adapterHelper.window.m_navbar).eventHeaderTouch, onEventNavbarHeaderTouch);
            eventSign(((LGVNavBarLobby)m_adapterHelper.window.m_navbar).eventNotificationAwardTouch, onEventNavbarNotificationTouch);
            eventSign(((LGVNavBarLobby)m_adapterHelper.window.m_navbar).eventNotificationGiftTouch, onEventNavbarNotificationTouch);
            eventSign(((LGVNavBarLobby)m_adapterHelper.window.m_navbar).eventNotificationMailTouch, onEventNavbarNotificationTouch);
            eventSign(((LGVNavBarLobby)m_adapterHelper.window.m_navbar).eventOptionsTouch, onEventNavbarOptionsTouch);

            // The window's subview height is set one below the window widget's depth, the same
            // rule Update applies to this view when m_needReorder is set.
            m_adapterHelper.window.setSubviewHeight(m_adapterHelper.window.find<UIWidget>().depth - 1);

            // In both join branches the caption is the localized text for "games." plus the
            // adapter's game handle, a space and the bet text; for example, a localized name
            // "Chess" and a bet text "100" give "Chess 100".
            if (m_adapterHelper.m_joinType == LGGameBase.JoinAsPlayer)
            {
                                                string bet = m_model.m_convention.betToString();
                                                string caption = localizable("games." + m_adapterHelper.gameHandle(), string.Empty) + " " + bet;                
                ((LGVNavBarLobby)m_adapterHelper.window.m_navbar).caption = caption;
                ((LGVNavBarLobby)m_adapterHelper.window.m_navbar).color = Color.black;
            }
                        else
            {
                                                string bet = m_model.m_convention.betToString();
                                                string caption = localizable("games." + m_adapterHelper.gameHandle(), string.Empty) + " " + bet;                
                ((LGVNavBarLobby)m_adapterHelper.window.m_navbar).caption = caption;
                ((LGVNavBarLobby)m_adapterHelper.window.m_navbar).color = Color.black;
            }            
                        
                        // Takes the last dot-separated part of the runtime type name as the name
                        // and drops its first three characters for the folder; for example, a type
                        // A.B.LGVChess gives the name LGVChess and the folder chess. A name
                        // shorter than three characters makes Substring throw
                        // ArgumentOutOfRangeException.
                        string name = GetType().ToString().Split(new char[] {'.'})[GetType().ToString().Split(new char[] {'.'}).Length - 1];
                        string folder = name.Substring(3).ToLower();

                        if (m_window == null)
                        {
                                logMsg("TEMPLATE VIEW WAS NOT LOADED!!!!!!! UNABLE TO DISPLAY GAME VIEW!");
                                return;
                        }

                        // For seat i, the LGVTemplate child named Place<i> supplies the context
                        // suffix of the prefab path and the position; for example, folder chess,
                        // name LGVChess and context 2 load game/chess/place/LGVChessPlace2.
                        for (int i = 0; i < m_model.placeCount(); i++)
                        {
                                LGVTemplate place = find<LGVTemplate>("Place" + i);
                                LGVGamePlace view;
                                string path = "game/" + folder + "/place/" + name + "Place" + place.context;
                                view = LGVGamePlace.place(path, this, place.context);

                                view.m_game = this;

                                // The new view takes the same Place<i> name as its template;
                                // relativePlayerPlacer, spectateBegin and spectateEnd later find
                                // it under that name with find<LGVGamePlace>.
                                view.gameObject.name = "Place" + i;
                                view.transform.localPosition = place.transform.localPosition;
                        }
            
            // Binds each model place to the seat view rotated for this client, creates that view
            // and stores it by model id. Dictionary.Add throws on a repeated id, which is why
            // placeOrder clears m_places before calling create again.
            foreach (LGMGamePlace p in m_model.m_places)
                        {
                                LGVGamePlace place = relativePlayerPlacer(p.m_id);
                                place.m_model = p;
                                place.create();
                                m_places.Add(place.m_model.m_id, place);
            }
            
                        // onCreate runs last, after every seat view is in m_places.
                        onCreate();
                }
        
        protected virtual void onCreate()
        {
        }
        
        /// <summary>
        /// Tears the table down. Event subscriptions go first, so no navbar or chat event reaches a
        /// half-destroyed view; then the layout, the seat views and m_players are released and
        /// onDestroy runs. With no layout loaded, only the unsubscribe happens and onDestroy is
        /// skipped.
        /// </summary>
        public void destroy()
        {
            eventUnsignAll();

            if (m_window == null)
            {
                return;
            }

            NGUITools.Destroy(m_window.gameObject);

            foreach (LGVGamePlace p in m_places.Values)
            {
                p.destroy();
            }
            m_places.Clear();

            // LGVGamePlace components attached directly to the layout root object also have
            // destroy called on them.
            LGVGamePlace[] comps = m_window.GetComponents<LGVGamePlace>();
            foreach (LGVGamePlace comp in comps)
            {
                comp.destroy();
            }

            // With m_window cleared, later chatCreate, chatHide and destroy calls return early
            // until an enterAs* call loads a new layout.
            m_window = null;

            m_players.Clear();

            onDestroy();
        }
        
        protected virtual void onDestroy()
        {
        }
        
        /// <summary>
        /// Runs only the onClear hook; gameEnd and roundEnd call it before showing their result
        /// dialogs.
        /// </summary>
        public override void clear()
        {
            onClear();
        }
        
        protected virtual void onClear()
        {
        }
        
                public void context(LGMGameContext context)
                {
                        onContext(context);
                }
        
                protected virtual void onContext(LGMGameContext context)
                {
                
                }
        
                public void enterAsCreator()
                {
                        onEnterAsCreator();
                }
        
                protected virtual void onEnterAsCreator()
                {
                
                }
        
                public void leaveAsCreator()
                {
                        onLeaveAsCreator();
                }
        
                protected virtual void onLeaveAsCreator()
                {
                
                }
        
                /// <summary>
                /// Loads the waiter layout game/&lt;folder&gt;/place/&lt;name&gt;&lt;count&gt;W,
                /// where count is 22 for team conventions and the seat count otherwise. It then
                /// runs create, chatCreate, updateView, onEnterAsWaiter and a reorder request, in
                /// that order. A missing prefab is logged and nothing else changes; for example, a
                /// non-team LGVChess table with 2 seats loads game/chess/place/LGVChess2W.
                /// </summary>
                public void enterAsWaiter()
                {
                string name = GetType().ToString().Split(new char[] {'.'})[GetType().ToString().Split(new char[] {'.'}).Length - 1];
                string folder = name.Substring(3).ToLower();

                int cnt = m_model.m_convention.team() ? 22 : m_model.placeCount();

                        string path = "game/" + folder + "/place/" + name + cnt + "W";
                        Object obj = Resources.Load(LGApplication.getPathToPrefab(path));
                        if (obj == null)
                        {
                                LGApplication.log("Could not load game scene " + path);
                                return;
                        }
                        // The layout is added under this object and resized to this object's
                        // widget before any of its children is read.
                        m_window = NGUITools.AddChild(this.gameObject, (GameObject)obj);
                        m_window.GetComponent<UIWidget>().width = this.GetComponent<UIWidget>().width;
                        m_window.GetComponent<UIWidget>().height = this.GetComponent<UIWidget>().height;

                        // Every child widget recomputes its anchors and updates now, so the
                        // template positions that create copies come from the resized layout
                        // within this same call.
                        UIWidget[] widgets = m_window.GetComponentsInChildren<UIWidget>();
                        foreach(UIWidget w in widgets)
                        {
                                w.UpdateAnchors();
                                w.Update();
            }

            if (m_window == null)
                        {
                                LGApplication.log("Could not load game scene " + path);
                return;
            }
            
                        // updateView must follow create, because spectateBegin and spectateEnd
                        // look up the seat views that create instantiates.
                        create();
                        
                        chatCreate();
                        
                        updateView();
                
                onEnterAsWaiter();
                // Asks for subview ordering on the next Update, once the new layout and seats
                // exist.
                setNeedReorder();
                }
        
                protected virtual void onEnterAsWaiter()
                {
                
                }
        
                public void leaveAsWaiter()
                {
                        onLeaveAsWaiter();
                }
        
                protected virtual void onLeaveAsWaiter()
                {
                
                }
        
                /// <summary>
                /// Same sequence as enterAsWaiter, but it loads the player layout ending in P; for
                /// example, a non-team LGVChess table with 4 seats loads
                /// game/chess/place/LGVChess4P.
                /// </summary>
                public void enterAsPlayer()
                {
                string name = GetType().ToString().Split(new char[] {'.'})[GetType().ToString().Split(new char[] {'.'}).Length - 1];
                string folder = name.Substring(3).ToLower();

                int cnt = m_model.m_convention.team() ? 22 : m_model.placeCount();

                        string path = "game/" + folder + "/place/" + name + cnt + "P";
                        Object obj = Resources.Load(LGApplication.getPathToPrefab(path));
                        if (obj == null)
                        {
                                LGApplication.log("Could not load game scene " + path);
                                return;
                        }
                        m_window = NGUITools.AddChild(this.gameObject, (GameObject)obj);
                        m_window.GetComponent<UIWidget>().width = this.GetComponent<UIWidget>().width;
                        m_window.GetComponent<UIWidget>().height = this.GetComponent<UIWidget>().height;

                        UIWidget[] widgets = m_window.GetComponentsInChildren<UIWidget>();
                        foreach(UIWidget w in widgets)
                        {
                                w.UpdateAnchors();
                                w.Update();
            }
			
            if (m_window == null)
                        {
                                LGApplication.log("Could not load game scene " + path);
                return;
            }

                        create();
                                                
                        chatCreate();
                                                
                        updateView();
                        
                onEnterAsPlayer();
                setNeedReorder();
                }
        
                protected virtual void onEnterAsPlayer()
                {
                
                }
        
                public void leaveAsPlayer()
                {
                        onLeaveAsPlayer();
                }
        
                protected virtual void onLeaveAsPlayer()
                {
                
                }
        
                /// <summary>
                /// Same sequence and the same W layout path as enterAsWaiter; only the final hook,
                /// onEnterAsWatcher, differs.
                /// </summary>
                public void enterAsWatcher()
                {
                string name = GetType().ToString().Split(new char[] {'.'})[GetType().ToString().Split(new char[] {'.'}).Length - 1];
                string folder = name.Substring(3).ToLower();

                int cnt = m_model.m_convention.team() ? 22 : m_model.placeCount();

                        string path = "game/" + folder + "/place/" + name + cnt + "W";
                        Object obj = Resources.Load(LGApplication.getPathToPrefab(path));
                        if (obj == null)
                        {
                                LGApplication.log("Could not load game scene " + path);
                                return;
                        }
                        m_window = NGUITools.AddChild(this.gameObject, (GameObject)obj);
                        m_window.GetComponent<UIWidget>().width = this.GetComponent<UIWidget>().width;
                        m_window.GetComponent<UIWidget>().height = this.GetComponent<UIWidget>().height;

                        UIWidget[] widgets = m_window.GetComponentsInChildren<UIWidget>();
                        foreach(UIWidget w in widgets)
                        {
                                w.UpdateAnchors();
                                w.Update();
            }
			
            if (m_window == null)
                        {
                                LGApplication.log("Could not load game scene " + path);
                return;
            }

                        create();
                                                
                        chatCreate();
                                                
                        updateView();
                        
                onEnterAsWatcher();
                setNeedReorder();
                }
        
                protected virtual void onEnterAsWatcher()
                {
                
                }
        
                public void leaveAsWatcher()
                {
                        onLeaveAsWatcher();
                }
        
                protected virtual void onLeaveAsWatcher()
                {
                
                }
        
                public void waiterEnter(LGMGameUser user)
                {
                        onWaiterEnter(user);
                }
        
                protected virtual void onWaiterEnter(LGMGameUser user)
                {
                
                }
        
                public void waiterLeave(LGMGameUser user)
                {
                        onWaiterLeave(user);
                }
        
                protected virtual void onWaiterLeave(LGMGameUser user)
                {
                
                }
        
                public void playerEnter(LGMGameUser user, LGMGamePlace place)
                {
                        onPlayerEnter(user, place);
                }
        
                protected virtual void onPlayerEnter(LGMGameUser user, LGMGamePlace place)
                {
                
                }
        
                public void playerLeave(LGMGameUser user, LGMGamePlace place)
                {
                        onPlayerLeave(user, place);
                }
        
                protected virtual void onPlayerLeave(LGMGameUser user, LGMGamePlace place)
                {
                
                }
        
                public void watcherEnter(LGMGameUser user)
                {
                        onWatcherEnter(user);
                }
        
                protected virtual void onWatcherEnter(LGMGameUser user)
                {
                
                }
        
                public void watcherLeave(LGMGameUser user)
                {
                        onWatcherLeave(user);
                }
        
                protected virtual void onWatcherLeave(LGMGameUser user)
                {
                
                }
        
                /// <summary>
                /// The dictionary indexer throws KeyNotFoundException when pid has no entry, as
                /// before create or for an id missing from the model's places.
                /// </summary>
                public virtual LGVGamePlace place(int pid)
                {
            LGVGamePlace view = m_places[pid];
                	
                	return view;
                }
                
                /// <summary>
                /// Returns the first seat reporting isMyPlace, or null when none does; the as cast
                /// also yields null when that seat is not an LGVGamePlaceMy.
                /// </summary>
                public virtual LGVGamePlaceMy placeMy()
                {
                    foreach (LGVGamePlace p in m_places.Values)
                    {
                        if(p.isMyPlace())
                            return p as LGVGamePlaceMy;
                }
                    return null;
            }
            
        /// <summary>
        /// Rebuilds every seat view from scratch: it destroys them, empties both maps, reruns
        /// create and updateView, and passes the order map only to onPlaceOrder. create also
        /// repeats its navbar setup and event subscriptions.
        /// </summary>
        public void placeOrder(Dictionary<int, int> order)
        {
            foreach (LGVGamePlace p in m_places.Values)
            {
                p.destroy();
            }
            m_places.Clear();
            m_players.Clear();

            create();
            updateView();
            
            onPlaceOrder(order);
        }
        
        protected virtual void onPlaceOrder(Dictionary<int, int> order)
        {
        }
        
        /// <summary>
        /// Through modalGameBegin, shows the start-of-game vote, or returns a result dialog that is
        /// still showing, before calling the hook.
        /// </summary>
        public void gameBeginOffer()
        {
            modalGameBegin();

            onGameBeginOffer();
        }
        
        protected virtual void onGameBeginOffer()
        {
        }
        
        public void gameBeginVote(LGMGamePlace place, bool vote)
        {
            onGameBeginVote(place, vote);
        }
        
        protected virtual void onGameBeginVote(LGMGamePlace place, bool vote)
        {
        }
        
        /// <summary>
        /// Hides every modal and then sets the action flag. A false begin disables actions for
        /// everyone; a true begin enables them only for players, and other join types keep their
        /// current value.
        /// </summary>
        public void gameBegin(bool begin)
        {
            modalHideAll();

			if (!begin)
				setCanPerformActions(false);
				else if (m_adapterHelper.m_joinType == LGGameBase.JoinAsPlayer)
				setCanPerformActions(true);

            if (begin)
            {
                
            }

            onGameBegin(begin);
        }
        
        protected virtual void onGameBegin(bool begin)
        {

        }
        
        /// <summary>
        /// Marks the end, clears the view and shows the result dialog. The end flag survives only
        /// while every seat has a player; for example, 3 entries in m_players at a 4-seat table
        /// reset it, so a following modalGameBegin does not set m_newFlag.
        /// </summary>
        public void gameEnd(LGMGameResult result)
        {
            m_endFlag = true;
            
            clear();
            
            modalGameEnd(result);
            
            if (m_players.Count < m_model.placeCount())
                m_endFlag = false;

            restorePlaces();
            
            onGameEnd(result);
        }
        
        protected virtual void onGameEnd(LGMGameResult result)
        {
        }

        public void roundBeginOffer()
        {
            modalRoundBegin();

            onRoundBeginOffer();
        }
        
        protected virtual void onRoundBeginOffer()
        {
        }
        
        public void roundBeginVote(LGMGamePlace place, bool vote)
        {
            onRoundBeginVote(place, vote);
        }
        
        protected virtual void onRoundBeginVote(LGMGamePlace place, bool vote)
        {
        }
        
        /// <summary>
        /// Lookers keep the dialog named LGVGameRoundResult while every other modal is hidden;
        /// other join types lose all modals. The action flag then follows the same rule as in
        /// gameBegin.
        /// </summary>
        public void roundBegin(bool begin)
        {
			if (m_adapterHelper.m_joinType == LGGameBase.JoinAsLooker)
                modalHideAllExcept("LGVGameRoundResult");
            else
                modalHideAll();

			if (!begin)
				setCanPerformActions(false);
				else if (m_adapterHelper.m_joinType == LGGameBase.JoinAsPlayer)
				setCanPerformActions(true);

            onRoundBegin(begin);
        }
        
        protected virtual void onRoundBegin(bool begin)
        {
        }
        
        /// <summary>
        /// After clear, a pending draw request from this client is dropped: the flag is cleared and
        /// the wait overlay hidden before the round result dialog is shown.
        /// </summary>
        public void roundEnd(LGMGameRoundResult result)
        {
            clear();

            if (m_offerer)
            {
                m_offerer = false;
                LGApplication.app().modalmanager().modalWaitHide(true);
            }

            modalRoundEnd(result);

            onRoundEnd(result);
        }
        
        protected virtual void onRoundEnd(LGMGameRoundResult result)
        {
        }
        
        public void surrenderOffer()
        {
            onSurrenderOffer();
        }
        
        protected virtual void onSurrenderOffer()
        {
        }
        
        public void surrenderVote(LGMGamePlace place, bool vote)
        {
            onSurrenderVote(place, vote);
        }
        
        protected virtual void onSurrenderVote(LGMGamePlace place, bool vote)
        {
        }
        
        public void surrender(bool surrender)
        {
            onSurrender(surrender);
        }

        protected virtual void onSurrender(bool surrender)
        {
        }
        
        /// <summary>
        /// With an offer, the requesting client (m_offerer) waits under an overlay, and every other
        /// client gets the accept dialog, which modalVotingDrawAccept withholds while actions are
        /// disabled. Without an offer, only the pending request is forgotten.
        /// </summary>
        public void drawOffer(bool offer)
        {
            if (!offer)
            {
                m_offerer = false;
            }
            else
            {
                if (m_offerer)
                {
                    LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
                }
                else
                {
                    modalVotingDrawAccept();
                }
            }

            onDrawOffer();
        }
        
        protected virtual void onDrawOffer()
        {
        }
        
        /// <summary>
        /// A rejection closes whichever draw UI this client has: the requester's wait overlay and
        /// flag, or the accept dialog named LGVGameVoteDrawAccept for the others. An accepting vote
        /// changes nothing here and only reaches the hook.
        /// </summary>
        public void drawVote(LGMGamePlace place, bool vote)
        {
            if (!vote)
            {
                if (m_offerer)
                {
                    m_offerer = false;
                    LGApplication.app().modalmanager().modalWaitHide(true);
                }
                else
                {
                    modalDestroy("LGVGameVoteDrawAccept");
                }
            }

            onDrawVote(place, vote);
        }
        
        protected virtual void onDrawVote(LGMGamePlace place, bool vote)
        {
        }
        
        /// <summary>
        /// The result ends the draw vote either way, so the same cleanup as for a rejected vote
        /// runs before onDraw gets the outcome.
        /// </summary>
        public void draw(bool draw)
        {
            if (m_offerer)
            {
                m_offerer = false;
                LGApplication.app().modalmanager().modalWaitHide(true);
            }
            else
            {
                modalDestroy("LGVGameVoteDrawAccept");
            }

            onDraw(draw);
        }
        
        protected virtual void onDraw(bool draw)
        {
        }
        
        public void turnOffers(ArrayList places)
        {
            onTurnOffers(places);
        }
        
        protected virtual void onTurnOffers(ArrayList places)
        {
        }
        
        public void turnOffer(LGMGamePlace place)
        {
            onTurnOffer(place);
        }
        
        protected virtual void onTurnOffer(LGMGamePlace place)
        {
        }
        
        public void turnMake(bool make)
        {
            onTurnMake(make);
        }
        
        protected virtual void onTurnMake(bool make)
        {
        }
        
        /// <summary>
        /// The overload with the acting place calls its own hook, separate from the one-argument
        /// onTurnMake.
        /// </summary>
        public void turnMake(bool make, LGMGamePlace place)
        {
            onTurnMake(make, place);
        }
        
        protected virtual void onTurnMake(bool make, LGMGamePlace place)
        {
        }

        /// <summary>
        /// Closes any open LGVGameChat modal, asks the modal manager to show the prefab at name,
        /// and returns its LGVGameModal with m_owner set to this before create is called. Returns
        /// null when the manager shows nothing.
        /// </summary>
        public virtual LGVGameModal modalCreate(string name, bool unique)
        {
            LGVGameModal modal = null;

            LGApplication.app().modalmanager().modalHide( typeof(LGVGameChat), true );
            LGVModal m = LGApplication.app().modalmanager().modalShow(name, unique);
            if (m == null)
            {
                return null;
            }
            modal = m.GetComponent<LGVGameModal>() as LGVGameModal;
            modal.m_owner = this;
            modal.create();            
            return modal;            
        }

        /// <summary>
        /// Hides the modal registered under name without first checking isModalShow, unlike
        /// modalFind.
        /// </summary>
        public virtual void modalDestroy(string name)
        {
            LGVModal modal = LGApplication.app().modalmanager().getModal(name);
            modal.GetComponent<LGVGameModal>().hide();
        }
        
        /// <summary>
        /// Looks modals up by their short name, such as LGVGameResult, while modalCreate takes the
        /// full prefab path; returns null when that modal is not shown.
        /// </summary>
        public LGVGameModal modalFind(string name)
        {
            if(LGApplication.app().modalmanager().isModalShow(name))
            {
                return (LGVGameModal)LGApplication.app().modalmanager().getModal(name).GetComponent<LGVGameModal>();
            }else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Opens the game menu only when no modal at all is shown, so the header tap does nothing
        /// while one is open. If the manager returns a menu that is already showing, it is hidden
        /// instead.
        /// </summary>
        protected virtual LGVGameModal modalGameMenu()
        {
            if (LGApplication.app().modalmanager().modalCount() > 0)
            {
                return null;
            }

            LGVGameMenu modal = modalCreate("game/common/Modal/LGVGameMenu", true) as LGVGameMenu;
            if (modal == null)
            {
                return null;
            }

            if (modal.isShow())
            {
                modal.hide();
                return modal;
            }

            modal.show();
            return modal;
        }
        
        
        /// <summary>
        /// Returns null while the model reports a running game. If a result dialog is shown, a
        /// player trades m_endFlag for m_newFlag when the flag is set, and a dialog reporting
        /// isWillShow is refreshed with update(true) and returned; other join types get such a
        /// dialog back unchanged. In every other case lookers get null, and everyone else gets a
        /// fresh start vote after all modals are hidden.
        /// </summary>
        protected virtual LGVGameModal modalGameBegin()
        {
            if (m_model.isGameRun())
            {
                return null;
            }
            
            LGVGameResult oldModal = modalFind ("LGVGameResult") as LGVGameResult;
            if (oldModal != null)
            {
                if ( m_adapterHelper.m_joinType == LGGameBase.JoinAsPlayer)
                {
                    if (m_endFlag)
                    {
                        m_endFlag = false;
                        m_newFlag = true;
                    
                        if (oldModal.isWillShow())
                        {
                            oldModal.update(true);
                            return oldModal;
                        }
                    }
                    else if (oldModal.isWillShow())
                    {
                        oldModal.update(true);
                        return oldModal;
                    }                        
                }
                else
                if (oldModal.isWillShow())
                {
                    return oldModal;
                }
            }
            if (m_adapterHelper.m_joinType == LGGameBase.JoinAsLooker)
            {
                return null;
            }
            
            modalHideAll();
            
            LGVGameVoteBegin modal = modalCreate("game/common/Modal/LGVGameVoteBegin", true) as LGVGameVoteBegin;
            if (modal == null)
            {
                return null;
            }

            modal.show(10);
            return modal;
        }
        
        /// <summary>
        /// Shown only once the model no longer reports a running game. All other modals are hidden,
        /// and the result dialog gets the result plus the m_users nickname map, which is still null
        /// if onAdd never ran.
        /// </summary>
        protected virtual LGVGameModal modalGameEnd(LGMGameResult result)
        {            
            if (m_model.isGameRun())
            {
                return null;
            }

            modalHideAll();
            
            LGVGameResult modal = modalCreate("game/common/Modal/LGVGameResult", true) as LGVGameResult;
            if (modal == null)
            {
                return null;
            }

            modal.start(result, m_users);
            modal.show(10);
            return modal;
        }
        
        /// <summary>
        /// Offers the next-round vote only between rounds of a running game. A round result dialog
        /// reporting isWillShow is returned instead, lookers get null, and otherwise all modals are
        /// hidden first.
        /// </summary>
        protected virtual LGVGameModal modalRoundBegin()
        {
            if (!m_model.isGameRun())
            {
                return null;
            }
            
            if (m_model.isRoundRun())
            {
                return null;
            }
            
            LGVGameRoundResult oldModal = modalFind ("LGVGameRoundResult") as LGVGameRoundResult;
            if (oldModal != null)
            {
                if (oldModal.isWillShow())
                {
                    return oldModal;
                }
            }
            if (m_adapterHelper.m_joinType == LGGameBase.JoinAsLooker)
            {
                return null;
            }
            
            modalHideAll();
            
            LGVGameVoteRound modal = modalCreate("game/common/Modal/LGVGameVoteRound", true) as LGVGameVoteRound;
            if (modal == null)
            {
                return null;
            }

            modal.show(10);
            return modal;
        }

        /// <summary>
        /// Same between-rounds guard as modalRoundBegin, but it shows the round result without
        /// hiding other modals first.
        /// </summary>
        protected virtual LGVGameModal modalRoundEnd(LGMGameRoundResult result)
        {            
            if (!m_model.isGameRun())
            {
                return null;
            }
            
            if (m_model.isRoundRun())
            {
                return null;
            }
            
            LGVGameRoundResult modal = modalCreate("game/common/Modal/LGVGameRoundResult", true) as LGVGameRoundResult;
            if (modal == null)
            {
                return null;
            }

            modal.start(result, m_users);
            modal.show(10);
            return modal;
        }
        
        /// <summary>
        /// The surrender, draw and draw-accept dialogs share one gate: they return null while
        /// actions are disabled, as for lookers or while updateView sees no running game.
        /// </summary>
        public virtual LGVGameModal  modalVotingSurrender()
        {            
            if (!m_canPerformActions)
            {
                return null;
            }            

            LGVGameVoteSurrender  modal = modalCreate("game/common/Modal/LGVGameVoteSurrender", true) as LGVGameVoteSurrender ;
            if (modal == null)
            {
                return null;
            }

            modal.show(10);
            return modal;
        }

        public virtual LGVGameModal  modalVotingDraw()
        {            
            if (!m_canPerformActions)
            {
                return null;
            }            
            
            LGVGameVoteDraw  modal = modalCreate("game/common/Modal/LGVGameVoteDraw", true) as LGVGameVoteDraw ;
            if (modal == null)
            {
                return null;
            }

            modal.show(10);
            return modal;
        }

        public virtual LGVGameModal modalVotingDrawAccept()
        {            
            if (!m_canPerformActions)
            {
                return null;
            }            
            
            LGVGameVoteDrawAccept  modal =
                modalCreate("game/common/Modal/LGVGameVoteDrawAccept", true)
                    as LGVGameVoteDrawAccept;
            if (modal == null)
            {
                return null;
            }

            modal.show(10);
            return modal;
        }

        /// <summary>
        /// The exit confirmation has no action gate; exit calls it only while actions are allowed.
        /// </summary>
        protected virtual LGVGameModal modalVotingExit()
        {            
            LGVGameVoteExit  modal = modalCreate("game/common/Modal/LGVGameVoteExit", true) as LGVGameVoteExit ;
            if (modal == null)
            {
                return null;
            }

            modal.show(10);
            return modal;
        }
        
        protected virtual void modalHideAll()
        {
            modalHideAllExcept(null);
        }
        
        /// <summary>
        /// Hides every shown modal that carries an LGVGameModal component and whose object name
        /// differs from name; passing null hides them all.
        /// </summary>
        protected virtual void modalHideAllExcept(string name)
        {
            // скрываем все модальные view    
            for(int i = 0; i < LGApplication.app().modalmanager().modalCount(); i++) 
            {
                LGVGameModal modal = LGApplication.app().modalmanager().modal(i).GetComponent<LGVGameModal>();
                if (modal != null)
                {
                    if (modal.name != name)
                    {
                        modal.hide();
                    }
                }
            }
        }
        
        public bool canPerformActions()
        {
            return m_canPerformActions;
        }
        
        /// <summary>
        /// Besides storing the flag, sets the toolbar: it is shown only for a player while actions
        /// are disabled and m_doesShowToolbar is true, and every other combination hides it.
        /// </summary>
        protected void setCanPerformActions(bool _canPerformActions)
        {
            m_canPerformActions = _canPerformActions;
            
            if (!_canPerformActions)
            {
                if (m_adapterHelper.m_joinType == LGGameBase.JoinAsPlayer)
                {
                    if (m_doesShowToolbar)
                    {
                        showToolbar();
                    }
                    else
                    {
                        hideToolbar();
                    }
                }
                else
                {
                    hideToolbar();
                }
            }
            else
            {
                if (m_adapterHelper.m_joinType == LGGameBase.JoinAsPlayer)
                {
                    hideToolbar();
                }
                else
                {
                    hideToolbar();
                }
            }
        }

        public void showToolbar()
        {
            m_adapterHelper.window.m_toolbar.unHide();
        }

        public void hideToolbar()
        {
            m_adapterHelper.window.m_toolbar.hide();
        }

        /// <summary>
        /// Instantiates v under the game layer and returns the new object; the cast throws
        /// InvalidCastException when v is not a GameObject.
        /// </summary>
        public GameObject addSubview(UnityEngine.Object v)
        {
            GameObject o = NGUITools.AddChild(m_gameLayer.gameObject, (GameObject)v);            
            return o;
        }
        
        public void insertSubview(LGVGameObject v, int index)
        {
        }
        
        /// <summary>
        /// Reorders through the LGVGameObject on the game layer and raises the flag, so Update
        /// reapplies subview depth on the next frame.
        /// </summary>
        public void bringSubviewToFront(LGVGameObject v)
        {            
            m_gameLayer.GetComponent<LGVGameObject>().bringSubviewToFront(v);
            m_needReorder = true;
        }
        
        public int indexOfSubview(LGVObject v)
        {
            return 0;
        }
        
        /// <summary>
        /// Divides pos by half the application height, which undoes the scaling the touches*
        /// overrides apply; for example, height 640 turns (160, -320) into (0.5, -1). It returns
        /// the hit object with the greatest widget depth, or null. Because objects are scanned from
        /// last to first and only a strictly greater depth replaces the result, the later child in
        /// GetComponentsInChildren order wins a tie.
        /// </summary>
        public LGVGameObject hitTest(Vector2 pos)
        {
            LGVGameObject[] objects = m_gameLayer.GetComponentsInChildren<LGVGameObject>();
            Vector3 point = new Vector3(pos.x, pos.y) / (LGApplication.app().height()  / 2);
            LGVGameObject result = null;
            for (int i = objects.Length - 1; i > -1; i--)
            {
                if (objects[i].hitTest(point))
                {
                    if (result == null || result.GetComponent<UIWidget>().depth < objects[i].GetComponent<UIWidget>().depth)
                    {
                        result = objects[i];
                    }
                }
            }
            
            return result;
        }
        
        public virtual bool setAvailablePlacesForCard(int card)
        {
            return true;
        }
        
        public virtual void restoreField()
        {
        }
        
        public virtual bool onSwipe(LGVGameObject obj, int direction)
        {
            return false;
        }
        
        public virtual bool onDrag(LGVGameObject obj, int place, LGVGameObject dst)
        {
            // игрок перетаскивает карту
            return false;
        }
        
        /// <summary>
        /// The empty-seat button leaves the table through exit, with the same confirmation rules as
        /// the back button.
        /// </summary>
        public virtual void onButtonEmptyTouch(LGVGamePlaceMy place)
        {
            exit();
        }
        
        public virtual void onButtonWhiteTouch(LGVGamePlaceMy place)
        {
        }

        public virtual void onButtonRedTouch(LGVGamePlaceMy place)
        {
        }

        public virtual void onButtonYellowTouch(LGVGamePlaceMy place)
        {
        }

        public virtual void onButtonGreenTouch(LGVGamePlaceMy place)
        {
        }

        public virtual void onButtonBlueTouch(LGVGamePlaceMy place)
        {
        }
        
        /// <summary>
        /// Converts a screen position to world space with the root camera and scales it by half the
        /// application height; for example, world (0.5, -1) with height 640 becomes (160, -320).
        /// The result goes to every active object, and the list must not change during the loop,
        /// because an ArrayList enumerator throws once its list is modified.
        /// </summary>
        public override void touchesBegan(Vector2 touch)
        {
            Vector3 pos = LGApplication.root().GetComponent<Camera>().ScreenToWorldPoint(new Vector3(touch.x, touch.y)) * LGApplication.app().height() / 2f;            
            touch.x = pos.x;
            touch.y = pos.y;
            
            foreach (LGVGameObject obj in m_activeObjects)
            {
                obj.touchesBegan(touch);
            }
        }
        
        /// <summary>
        /// Same conversion and fan-out as touchesBegan, applied to moves.
        /// </summary>
        public override void touchesMoved(Vector2 touch)
        {
            Vector3 pos = LGApplication.root().GetComponent<Camera>().ScreenToWorldPoint(new Vector3(touch.x, touch.y)) * LGApplication.app().height() / 2f;            
            touch.x = pos.x;
            touch.y = pos.y;

            foreach (LGVGameObject obj in m_activeObjects)
            {
                obj.touchesMoved(touch);
            }
        }
        
        /// <summary>
        /// Ended and cancelled touches use the same conversion; Update clears m_isPressed before
        /// calling either one for touch input.
        /// </summary>
        public override void touchesEnded(Vector2 touch)
        {
            Vector3 pos = LGApplication.root().GetComponent<Camera>().ScreenToWorldPoint(new Vector3(touch.x, touch.y)) * LGApplication.app().height() / 2f;            
            touch.x = pos.x;
            touch.y = pos.y;

            foreach (LGVGameObject obj in m_activeObjects)
            {
                obj.touchesEnded(touch);
            }
        }
        
        public override void touchesCancelled(Vector2 touch)
        {
            Vector3 pos = LGApplication.root().GetComponent<Camera>().ScreenToWorldPoint(new Vector3(touch.x, touch.y)) * LGApplication.app().height() / 2f;            
            touch.x = pos.x;
            touch.y = pos.y;

            foreach (LGVGameObject obj in m_activeObjects)
            {
                obj.touchesCancelled(touch);
            }
        }
        
        /// <summary>
        /// Passes a touch already routed through another active object on unchanged; these
        /// overloads do no coordinate conversion.
        /// </summary>
        public override void touchesBegan(LGVActiveObject obj, Vector2 coords)
        {
            foreach (LGVGameObject o in m_activeObjects)
            {
                o.touchesBegan(obj, coords);
            }
        }
        
        public override void touchesMoved(LGVActiveObject obj, Vector2 coords)
        {
            foreach (LGVGameObject o in m_activeObjects)
            {
                o.touchesMoved(obj, coords);
            }
        }
        
        public override void touchesEnded(LGVActiveObject obj, Vector2 coords)
        {
            foreach (LGVGameObject o in m_activeObjects)
            {
                o.touchesEnded(obj, coords);
            }
        }
        
        public override void touchesCancelled(LGVActiveObject obj, Vector2 coords)
        {
            foreach (LGVGameObject o in m_activeObjects)
            {
                o.touchesCancelled(obj, coords);
            }
        }
        
        /// <summary>
        /// Asks the adapter, not m_model, whether a game is running.
        /// </summary>
        public bool isTouchesAvailable()
        {
            return m_adapterHelper.isGameRun();
        }
        
        public void setNeedReorder()
        {
            m_needReorder = true;
        }
        
        /// <summary>
        /// Applies a pending reorder once and then turns input into touches* calls. A touch on
        /// screen takes priority: only the first finger is followed, and stationary touches make no
        /// call. Otherwise the primary mouse button acts as a finger: press begins, release ends,
        /// and every frame in between reports a move even if the pointer stayed still.
        /// </summary>
        void Update()
        {
            if (!m_isCreate)
            {
                m_isCreate = true;                
            }
            
            // The subview height is set one below this view's widget depth, and the flag is
            // dropped so this runs once per request.
            if (m_needReorder)
            {
                setSubviewHeight(find<UIWidget>().depth - 1);
                m_needReorder = false;
            }
            
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    touchesBegan(Input.GetTouch(0).position);
                    m_isPressed = true;
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    touchesMoved(Input.GetTouch(0).position);
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    m_isPressed = false;
                    touchesEnded(Input.GetTouch(0).position);
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    m_isPressed = false;
                    touchesCancelled(Input.GetTouch(0).position);
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                m_isPressed = true;
                touchesBegan(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            }
            else if (Input.GetMouseButtonUp(0))
            {
                m_isPressed = false;
                touchesEnded(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            }
            else if (m_isPressed)
            {
                touchesMoved(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            }
        }
        
        /// <summary>
        /// Players and waiters may act only while the game runs, and lookers never can. Spectator
        /// mode on the seat views is switched on only for a looker whom the adapter does not flag
        /// as a waiter, at a table with no running game whose convention balance check passes;
        /// every other case switches it off.
        /// </summary>
        public void updateView()
        {
            if (m_adapterHelper.m_joinType == LGGameBase.JoinAsLooker)
            {
                setCanPerformActions(false);
            }
            else
            {
                setCanPerformActions(m_model.isGameRun());
            }
            
            if (!m_adapterHelper.m_waiter)
            {
                if (!m_model.isGameRun())
                {
                    if (m_adapterHelper.m_joinType == LGGameBase.JoinAsLooker)
                    {
                        if (m_model.m_convention.checkBalance())
                        {
                            spectateBegin();
                        }
                        else
                        {
                            spectateEnd();
                        }
                    }
                    else
                    {
                        spectateEnd();
                    }
                }
                else
                {
                    spectateEnd();
                }
            }
            else
            {
                spectateEnd();
            }
        }

        /// <summary>
        /// Registers the rotated seat view for place.m_id in m_players; a second add for the same
        /// id throws ArgumentException from Dictionary.Add.
        /// </summary>
        public void playerAdd(LGMGamePlace place)
        {
            if (place.m_user != null && place.m_user.m_id == m_adapterHelper.m_myId)
            {                
            }

            LGVGamePlace view = relativePlayerPlacer(place.m_id);            
            m_players.Add(place.m_id, view);
        }

        /// <summary>
        /// Removing an id that is not present does nothing.
        /// </summary>
        public void playerDel(int id)
        {
            m_players.Remove(id);       
        }

        /// <summary>
        /// Rotates seats so that this client's own seat lands on view Place0 when m_myPlace uses
        /// the same 1-based numbering as pid. The place id becomes 0-based and is shifted by
        /// m_myPlace, with 0 treated as 1. For example, with 4 seats and m_myPlace 2, pid 2 gives
        /// (1-2+1+4)%4 = 0 and pid 1 gives (0-2+1+4)%4 = 3. Adding the seat count keeps the sum
        /// positive for valid ids, and a seat count of 0 throws DivideByZeroException.
        /// </summary>
        public LGVGamePlace relativePlayerPlacer(int pid)
        {
            pid -= 1;
                                    
            int pos = (pid - (m_adapterHelper.m_myPlace != 0 ? m_adapterHelper.m_myPlace : 1) + 1 + m_model.placeCount()) % m_model.placeCount();
            return find<LGVGamePlace>("Place" + pos);            
        }
        
        public void restorePlaces()
        {
            for (int i = 0; i < m_model.placeCount(); i++)
            {
            }
        }
        
        /// <summary>
        /// Marks each Place&lt;i&gt; view as a spectator and refreshes it, and spectateEnd does the
        /// reverse; both find the views by name, so they need create to have run.
        /// </summary>
        public void spectateBegin()
        {
            for (int i = 0; i < m_model.placeCount(); i++)
            {
                LGVGamePlace place = find<LGVGamePlace>("Place" + i);
                place.spectator = true;
                place.update();
            }
        }
        
        public void spectateEnd()
        {
            for (int i = 0; i < m_model.placeCount(); i++)
            {
                LGVGamePlace place = find<LGVGamePlace>("Place" + i);
                place.spectator = false;
                place.update();
            }
        }

        /// <summary>
        /// The seating request goes to the adapter only when the convention's balance check passes;
        /// otherwise it is dropped silently.
        /// </summary>
        public void gamePlayerEnterToPlace(int pid)
        {
            if ( ! m_model.m_convention.checkBalance())
            {
                return;
            }

            m_adapterHelper.gamePlayerEnterToPlace(pid);
        }

        /// <summary>
        /// While actions are allowed, asks for confirmation through the exit vote, unless another
        /// modal is open, in which case the call is ignored. When actions are not allowed, the
        /// table is left at once through gameDrop.
        /// </summary>
        public void exit()
        {
            if (m_canPerformActions)
            {
                if (LGApplication.app().modalmanager().modalCount() > 0)
                {
                    return;
                }
                
                modalVotingExit();
            }
            else
            {
                gameDrop();
            }
        }

        public void gameDrop()
        {
            m_adapterHelper.gameDrop();
        }

        public void gameWatcherEnter()
        {
            m_adapterHelper.gameWatcherEnter();
        }

        /// <summary>
        /// Both end-of-game flags are reset after the acceptance is sent, so the next gameEnd and
        /// modalGameBegin start from a clean state.
        /// </summary>
        public void gameAccept()
        {
            m_adapterHelper.gameAccept();
            m_newFlag = false;
            m_endFlag = false;
        }
    
        /// <summary>
        /// Round acceptance exists only for adapters implementing ILGGameCentralized2; with any
        /// other adapter the call does nothing.
        /// </summary>
        public void gameRoundAccept()
        {
            ILGGameCentralized2 hlp = m_adapterHelper as ILGGameCentralized2;
            if (hlp != null)
            {
                hlp.gameRoundAccept();
            }
        }
        
        /// <summary>
        /// m_offerer is set before the request goes out, so a later drawOffer(true) shows this
        /// client the wait overlay instead of the accept dialog.
        /// </summary>
        public void gameVotingDraw()
        {
            m_offerer = true;
            
            m_adapterHelper.gameVotingDraw();
        }

        public void gameVotingSurrender()
        {
            m_adapterHelper.gameVotingSurrender();
        }

        public void gameDrawAccept()
        {
            m_adapterHelper.gameVotingAccept();
        }

        public void gameDrawDecline()
        {
            m_adapterHelper.gameVotingDecline();
        }

        /// <summary>
        /// Reopens the next-round vote only between rounds of a running game; otherwise nothing
        /// happens.
        /// </summary>
        public void decline()
        {
            if (m_model.isGameRun() && !m_model.isRoundRun())
            {
                modalRoundBegin();
            }
        }

        /// <summary>
        /// Adds or overwrites the nickname for user.m_id and creates the map on first use; the game
        /// and round result dialogs read it.
        /// </summary>
        public void onAdd(LGMGameUser user)
        {
            if (m_users == null)
            {
                m_users = new Dictionary<int, string>();
            }
            if (m_users.ContainsKey(user.m_id))
            {
                m_users[user.m_id] = user.m_user.m_nick;
            }
            else
            {
                m_users.Add(user.m_id, user.m_user.m_nick);
            }           
        }

        public void receive(LGData data)
        {
            onReceive(data);
        }

        protected virtual void onReceive(LGData data)
        {
        }

        public void turnTimeIsUpForPlace(LGMGamePlace place)
        {
            onTurnTimeIsUpForPlace(place);
        }

        protected virtual void onTurnTimeIsUpForPlace(LGMGamePlace place)
        {
        }

        public void gameTimeIsUpForPlace(LGMGamePlace place)
        {
            onGameTimeIsUpForPlace(place);
        }

        protected virtual void onGameTimeIsUpForPlace(LGMGamePlace place)
        {
        }

        public void votingStarted(string subject)
        {
            onVotingStarted(subject);
        }

        protected virtual void onVotingStarted(string subject)
        {
        }

        public void votingAccept(string subject, LGMGamePlace place)
        {
            onVotingAccept(subject, place);
        }

        protected virtual void onVotingAccept(string subject, LGMGamePlace place)
        {
        }

        public void votingSuccessful(string subject)
        {
            onVotingSuccessful(subject);
        }

        protected virtual void onVotingSuccessful(string subject)
        {
        }

        public void votingFailed(string subject)
        {
            onVotingFailed(subject);
        }

        protected virtual void onVotingFailed(string subject)
        {
        }

        public void loadRecoverData(LGData data, bool immediate)
        {
            onLoadRecoverData(data, immediate);
        }

        protected virtual void onLoadRecoverData(LGData data, bool immediate)
        {
        }
    }
}
