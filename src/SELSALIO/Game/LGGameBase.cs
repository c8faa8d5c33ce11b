/*
 * Game controller base that sits between a host adapter and a game's model and view. rootCreate
 * attaches the adapter and wires the model and view built by onCreate. Later root* calls deliver
 * table, player, vote and result events: each updates local seat state, calls an overridable on*
 * hook and, if no error came with the event, forwards it to the model. The game* methods pass the
 * player's actions back to the adapter, doing nothing or returning defaults while none is
 * attached. A centralized subclass adds round and turn events and exposes both directions through
 * two interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Place;
using UnityEngine;

namespace SELSALIO.Game {
    public abstract class LGGameBase : LGObject {
        /// <summary>
        /// Values stored in m_joinType; 0 there means neither seated nor watching, as set by waiter
        /// entry and by successful leaves.
        /// </summary>
        public static int JoinAsPlayer = 1;
        public static int JoinAsLooker = 2;

        public LGAdapterStandard root {
            get { return this.m_root; }
        }

        public LGSGame window {
            get { return this.m_window; }
        }

        private LGAdapterStandard m_root = null;
        private LGSGame m_window = null;

        /// <summary>
        /// Session id taken from the application session whenever a waiter, player or watcher entry
        /// arrives.
        /// </summary>
        public int m_myId = 0;
        /// <summary>
        /// Seat id taken from the place on player entry; zero while waiting, watching or after
        /// leaving.
        /// </summary>
        public int m_myPlace = 0;
        public Boolean m_waiter = false;

        public int m_joinType = 0;

        protected LGMGame m_model = null;
        protected ILGVGame m_view = null;
        protected LGMGameConvention m_convention = null;
        protected LGVGameConvention m_conventionView = null;
        private GameObject screenshot;

        public LGGameBase() {
            this.m_root = null;
            this.m_window = null;
            this.m_model = null;
            this.m_view = null;
            this.m_convention = null;
            this.m_conventionView = null;

            this.m_myId = 0;
            this.m_myPlace = 0;
            this.m_waiter = false;

            this.m_joinType = 0;
        }

        /// <summary>
        /// onCreate must assign m_model, which is dereferenced right away; m_view is optional. The
        /// model and view are then linked both ways and each is given this controller as its
        /// helper.
        /// </summary>
        private void create() {
            this.onCreate();

            this.m_model.m_adapterHelper = this;

            if (this.m_view != null) {
                this.m_view.m_adapterHelper = this;
            }

            if (this.m_view != null) {
                this.m_view.m_model = this.m_model;
            }

            this.m_model.m_view = this.m_view;
        }

        private void destroy() {
            // The convention view is hidden and destroyed before onDestroy, so subclasses tear
            // down with it already gone.
            if (this.m_conventionView != null) {
                this.m_conventionView.hide();
                this.m_conventionView.destroy();
            }

            this.onDestroy();
        }

        public void startReplace() {

            Debug.Log("***************START REPLACE********************");
        }

        public void finishReplace() {

            Debug.Log("***************FINISH REPLACE********************");
        }

        protected virtual void onParseTableData(LGData data) {
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());

            // A missing convention node leaves m_convention as it was; rootCreate is what resets
            // it to null.
            LGData convention = data.node("convention");

            if (convention == null) {
                return;
            }

            this.m_convention = this.onConventionReceive(data.node("convention"));
        }

        protected virtual void onAnalyseTableData(LGData data) {
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
        }

        protected virtual int onIntention(int intention) {
            // Maps intention 1 to 3 and every other value to 2; rootIntention hands the result to
            // the adapter.
            if (intention == 1) {
                return 3;
            }

            return 2;
        }

        protected virtual void onEnterAsCreator(LGMError error, LGMTable table, LGData data) {
        }

        protected virtual void onLeaveAsCreator(LGMError error) {
        }

        protected virtual LGMGameConvention onConventionReceive(LGData data) {
            return null;
        }

        protected virtual LGMGameContext onContextReceive(LGData data) {
            return null;
        }

        protected virtual void onEnterAsWaiter(LGMError error, LGMTable table, LGData data) {
        }

        protected virtual void onLeaveAsWaiter(LGMError error) {
        }

        protected virtual void onEnterAsPlayer(LGMError error, LGMTable table, LGData data) {
        }

        protected virtual void onLeaveAsPlayer(LGMError error) {
        }

        protected virtual void onEnterAsWatcher(LGMError error, LGMTable table, LGData data) {
        }

        protected virtual void onLeaveAsWatcher(LGMError error) {
        }

        protected virtual void onWaiterEnter(LGMError error, LGMUser user) {
        }

        protected virtual void onWaiterLeave(LGMError error, LGMUser user) {
        }

        protected virtual void onPlayerEnter(LGMError error, LGMUser user, LGMPlace place) {
        }

        protected virtual void onPlayerLeave(LGMError error, LGMUser user, LGMPlace place) {
        }

        protected virtual void onWatcherEnter(LGMError error, LGMUser user) {
        }

        protected virtual void onWatcherLeave(LGMError error, LGMUser user) {
        }

        protected virtual void onGameBeginOffer(LGMError error) {
        }

        protected virtual void onGameBeginVote(LGMError error, LGMPlace place, Boolean vote) {
        }

        protected virtual void onGameBegin(LGMError error, LGData data) {
        }

        protected virtual void onGameEnd(LGMError error, LGData data) {
        }

        protected virtual LGMGameResult onGameResultReceive(LGData data) {
            LGMGameResult result = new LGMGameResult();
            // Fixed six slots, so at most six result nodes are supported; a seventh throws
            // IndexOutOfRangeException when filling the array.
            int[] _prizesArray = new int[6];
            int[] _indexArray = new int[] {0, 1, 2, 3, 4, 5};
            for (int i = 0; i < data.nodeCount(); i++) {
                LGData uResultData = data.node(i);
                _prizesArray[i] = uResultData.attrInt("result.cash");
            }

            int _count = data.nodeCount();
            int _temp = 0;
            // Bubble sort by cash, highest first, swapping the index array in step so it ends up
            // listing original node positions in that order. For example, cash 10, 30, 20 becomes
            // 30, 20, 10 with indices 1, 2, 0. The strict less-than keeps equal cash in original
            // order.
            for (int pass = 0; pass < _count - 1; pass++) {
                for (int j = 0; j < _count - 1 - pass; j++) {
                    if (_prizesArray[j] < _prizesArray[j + 1]) {
                        _temp = _prizesArray[j];
                        _prizesArray[j] = _prizesArray[j + 1];
                        _prizesArray[j + 1] = _temp;

                        _temp = _indexArray[j];
                        _indexArray[j] = _indexArray[j + 1];
                        _indexArray[j + 1] = _temp;
                    }
                }
            }

            for (int i = 0; i < data.nodeCount(); i++) {
                LGData uData = data.node(_indexArray[i]);

                LGMUser uUser = LGMUser.lgUser(uData.attrInt("id"));
                LGData uResultData = uData.node("result");
                int cash = uResultData.attrInt("cash");
                string stateKey;
                // The reason is tested before the result, so a surrender or leave overrides win or
                // lose. For example, reason leave with result win gives game_result_leave.
                // Anything unmatched gets an empty key.
                if (uResultData.attrStr("reason") == "surrender_offer") {
                    stateKey = "game_result_surrender";
                } else if (uResultData.attrStr("reason") == "leave") {
                    stateKey = "game_result_leave";
                } else if (uResultData.attrStr("result") == "lose") {
                    stateKey = "game_result_lose";
                } else if (uResultData.attrStr("result") == "win") {
                    stateKey = "game_result_win";
                } else {
                    stateKey = string.Empty;
                }
                int rate_b = uResultData.attrInt("rate_before");
                int rate_a = uResultData.attrInt("rate_after");
                // Entries are added in descending cash order, so the result lists the top earner
                // first.
                result.add(uUser, cash, rate_a, rate_b, stateKey);
            }
            return result;
        }

        //#Mark Root
        public void rootView(LGSGame window) {
            // Only stores the window; rootDestroy later uses it to navigate back.
            this.m_window = window;
        }

        /// <summary>
        /// Resets identity and convention, then wires the model and view before telling the adapter
        /// the game has loaded, so the adapter never sees a half-built game.
        /// </summary>
        public void rootCreate(LGAdapterStandard adapter) {
            this.m_root = adapter;
            this.m_myId = 0;
            this.m_myPlace = 0;
            this.m_convention = null;

            this.create();
            this.m_root.gameLoaded();
        }

        /// <summary>
        /// Tears down and unregisters this object's events and schedules but keeps m_window, unlike
        /// rootDestroy, so the window can still be referenced afterward.
        /// </summary>
        public void rootSleep() {
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> " + this.m_window);

            this.destroy();

            this.m_root = null;
            LGApplication.app().manager().eventUnsignAll(this);
            LGApplication.app().manager().eventUnscheduleAll(this);
        }

        /// <summary>
        /// Performs the same teardown as rootSleep. When down is false, it also returns to the
        /// previous window and drops the window reference; when down is true, both are skipped.
        /// </summary>
        public void rootDestroy(Boolean down) {
            Debug.Log("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> " + down + " " + this.m_window);

            this.destroy();

            this.m_root = null;
            LGApplication.app().manager().eventUnsignAll(this);
            LGApplication.app().manager().eventUnscheduleAll(this);

            if (down == true) {
                return;
            }

            if (this.m_window != null) {
                this.m_window.prevwindow();
            }

            this.m_window = null;
        }

        public void rootShow() {
        }

        public void rootHide() {
        }

        public void rootHardButton() {
            if ((this.m_view != null) && (this.m_view != null)) {
                this.m_view.exit();
            }
        }

        /// <summary>
        /// Dropped silently when no adapter is attached.
        /// </summary>
        public void rootIntention(int intention) {
            if (m_root != null) {
                this.m_root.gameIntention(this.onIntention(intention));
            }
        }

        public void rootCreatorEnter(LGMTable t) {
            this.onEnterAsCreator(null, t, null);
        }

        /// <summary>
        /// The model leaves creator mode whether or not an error came; the error only adds a log
        /// line.
        /// </summary>
        public void rootCreatorLeave(LGMError e) {
            this.onLeaveAsCreator(e);

            this.m_model.leaveAsCreator();

            if (e != null) {
                this.logMsg(MethodInfo.GetCurrentMethod().Name + " Root declined convention!");
                return;
            }
        }

        public void rootWaiterEnter(LGMError error, LGMTable table, LGData data) {
            // Identity fields are set before parsing, so the hooks below already see the new role.
            this.m_myId = LGApplication.app().session().id();
            this.m_myPlace = 0;
            this.m_waiter = true;
            this.m_joinType = 0;

            this.onParseTableData(data);

            // The hook must return a non-null context here, and by this point m_convention must be
            // non-null; the base versions of onContextReceive and onConventionReceive return null,
            // so subclasses override them.
            LGMGameContext context = this.onContextReceive(data);

            context.m_table = table;

            this.m_model.m_convention = this.m_convention;
            this.m_model.m_convention.m_table = table;

            // The hook runs even on error so the subclass can react, but the model only enters
            // waiter mode on success, and table analysis happens after that.
            this.onEnterAsWaiter(error, table, data);

            if (error != null) {
                return;
            }

            this.m_model.enterAsWaiter(context);

            this.onAnalyseTableData(data);
        }

        /// <summary>
        /// On error nothing changes. On success the model leaves, the waiting modal is hidden and
        /// the waiter flag cleared.
        /// </summary>
        public void rootWaiterLeave(LGMError error) {
            this.onLeaveAsWaiter(error);

            if (error != null) {
                return;
            }

            this.m_model.leaveAsWaiter();
            LGApplication.app().modalmanager().modalWaitHide(true);

            if (error == null) {
                this.m_waiter = false;
            }
        }

        public virtual void rootPlayerEnter(LGMError error, LGMTable table, LGMPlace place, LGData data) {
            // table, place and data are all dereferenced here, so none may be null.
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> " + "table = " + table.m_id + " place = " + place.m_id + " data = " + data.toPrettyString());

            this.m_myId = LGApplication.app().session().id();
            this.m_myPlace = place.m_id;
            this.m_waiter = false;
            this.m_joinType = LGGameBase.JoinAsPlayer;

            this.onParseTableData(data);

            LGMGameContext context = this.onContextReceive(data);

            context.m_table = table;

            this.m_model.m_convention = this.m_convention;
            this.m_model.m_convention.m_table = table;

            // As with waiter entry, the hook sees errors but the model and analysis only run on
            // success.
            this.onEnterAsPlayer(error, table, data);

            if (error != null) {
                return;
            }

            this.m_model.enterAsPlayer(context);

            this.onAnalyseTableData(data);
        }

        /// <summary>
        /// On success the seat state returns to its idle values; on error it is left as it was.
        /// </summary>
        public virtual void rootPlayerLeave(LGMError error) {
            this.onLeaveAsPlayer(error);

            if (error != null) {
                return;
            }

            this.m_model.leaveAsPlayer();

            if (error == null) {
                this.m_waiter = false;
                this.m_joinType = 0;
                this.m_myPlace = 0;
            }
        }

        public void rootWatcherEnter(LGMError error, LGMTable table, LGData data) {
            this.m_myId = LGApplication.app().session().id();
            this.m_myPlace = 0;
            this.m_waiter = false;
            // Watching is recorded as JoinAsLooker with no seat.
            this.m_joinType = LGGameBase.JoinAsLooker;

            this.onParseTableData(data);

            LGMGameContext context = this.onContextReceive(data);

            context.m_table = table;

            this.m_model.m_convention = this.m_convention;
            this.m_model.m_convention.m_table = table;

            this.onEnterAsWatcher(error, table, data);

            if (error != null) {
                return;
            }

            this.m_model.enterAsWatcher(context);

            this.onAnalyseTableData(data);
        }

        public void rootWatcherLeave(LGMError error) {
            this.onLeaveAsWatcher(error);

            if (error != null) {
                return;
            }

            this.m_model.leaveAsWatcher();

            if (error == null) {
                this.m_waiter = false;
                this.m_joinType = 0;
                this.m_myPlace = 0;
            }
        }

        public void rootPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order) {
            this.doPlayerAdd(error, place, order);
        }

        public void rootPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order) {
            this.doPlayerDel(error, place, order);
        }

        /// <summary>
        /// The new seat order is applied before the hook and even when an error came. The model
        /// then gets a fresh game user built from the place's user id.
        /// </summary>
        private void doPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order) {
            if (order != null) {
                this.m_model.placeOrder(order);
            }

            this.onPlayerEnter(error, place.m_user, place);

            if (error != null) {
                return;
            }

            LGMGamePlace uPlace = this.m_model.placeById(place.m_id);
            LGMGameUser uUser = new LGMGameUser(place.m_user.m_id);

            this.m_model.playerEnter(uUser, uPlace);
        }

        /// <summary>
        /// Here the order is applied only on success and only after the model has removed the
        /// player. The user is taken from the model's place rather than from the incoming place.
        /// </summary>
        private void doPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order) {
            this.onPlayerLeave(error, place.m_user, place);

            if (error != null) {
                return;
            }

            LGMGamePlace uPlace = this.m_model.placeById(place.m_id);
            LGMGameUser uUser = uPlace.m_user;

            this.m_model.playerLeave(uUser, uPlace);

            if (order != null) {
                this.m_model.placeOrder(order);
            }
        }

        /// <summary>
        /// Waiter and watcher arrivals and departures only reach the hooks; the model is not
        /// touched.
        /// </summary>
        public void rootWaiterAdd(LGMUser waiter) {
            this.onWaiterEnter(null, waiter);
        }

        public void rootWaiterDel(LGMUser waiter) {
            this.onWaiterLeave(null, waiter);
        }

        /// <summary>
        /// These pass a null error, so the model is always updated.
        /// </summary>
        public void rootPlayerAddToPlace(LGMPlace place, Dictionary<int, int> order) {
            this.doPlayerAdd(null, place, order);
        }

        public void rootPlayerDelFromPlace(LGMPlace place, Dictionary<int, int> order) {
            this.doPlayerDel(null, place, order);
        }

        public void rootWatcherAdd(LGMUser watcher) {
            this.onWatcherEnter(null, watcher);
        }

        public void rootWatcherDel(LGMUser watcher) {
            this.onWatcherLeave(null, watcher);
        }

        public virtual void rootGameOffer(LGMError error) {
            this.onGameBeginOffer(error);

            if (error != null) {
                return;
            }

            this.m_model.gameBeginOffer();
        }

        public void rootGameAccept(LGMError error, LGMPlace place) {
            // Unlike the other handlers, an error returns before the hook, so hook and model only
            // see successful accepts, recorded as a yes vote.
            if (error != null) {
                if (error.m_id == LGMError.errorGameNotEnoughMoney) {

                }
                return;
            }

            this.onGameBeginVote(error, place, true);

            LGMGamePlace uPlace = this.m_model.placeById(place.m_id);

            this.m_model.gameBeginVote(uPlace, error == null);
        }

        public virtual void rootGameBegin(LGMError error, LGData data) {
            // The hook always runs; the model receives success as error == null.
            this.onGameBegin(error, data);
            this.m_model.gameBegin(error == null);
        }

        public void rootTop(LGMError error, LGData top) {
        }

        public void rootGameEnd(LGData data) {
            // The hook runs before the result is built, and the model receives the sorted result
            // last.
            this.onGameEnd(null, data);
            LGMGameResult gameResult = this.onGameResultReceive(data);
            this.m_model.gameEnd(gameResult);
        }

        public void rootError(LGMError error) {
            // A null error is ignored; otherwise its id is logged.
            if (error == null) {
                return;
            }

            logMsg("<color=red><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id);
            if (error.m_id == LGMError.errorGameNotEnoughMoney) {

            }
        }

        //#Mark Interface
        protected virtual bool onIsGameRun() {
            // Without an attached adapter the game counts as not running; the same holds for
            // rounds below.
            if (this.m_root != null) {
                return this.m_root.isGameRun();
            }
            return false;
        }

        protected virtual bool onIsRoundRun() {
            if (this.m_root != null) {
                return this.m_root.isRoundRun();
            }
            return false;
        }

        /// <summary>
        /// The getters below fall back to an empty string or 0 while no adapter is attached.
        /// </summary>
        public String gameHandle() {
            if (this.m_root != null) {
                return this.m_root.handle();
            }

            return String.Empty;
        }

        public int roomId() {
            if (this.m_root != null) {
                return this.m_root.roomId();
            }

            return 0;
        }

        public int gameId() {
            if (this.m_root != null) {
                return this.m_root.gameId();
            }

            return 0;
        }

        public int gameTable() {
            if (this.m_root != null) {
                return this.m_root.tableId();
            }

            return 0;
        }

        public int gameBet() {
            if (this.m_root != null) {
                return this.m_root.gameBet();
            }

            return 0;
        }

        public int gameFee() {
            if (this.m_root != null) {
                return this.m_root.gameFee();
            }

            return 0;
        }

        public Boolean isGameRun() {
            return this.onIsGameRun();
        }

        public Boolean isRoundRun() {
            return this.onIsRoundRun();
        }

        public void gamePlayerEnterToPlace() {
            if (this.m_root != null) {
                this.m_root.gamePlayerEnterToPlace();
            }
        }

        public void gamePlayerEnterToPlace(int pid) {
            if (this.m_root != null) {
                this.m_root.gamePlayerEnterToPlace(pid);
            }
        }

        public void gameWatcherEnter() {
            if (this.m_root != null) {
                this.m_root.gameWatcherEnter();
            }
        }

        /// <summary>
        /// The convention is stored locally even with no adapter, then serialized with
        /// saveConvention for the adapter; a null convention throws here.
        /// </summary>
        public void gameApplyConvention(LGMGameConvention convention) {
            this.m_convention = convention;

            LGData data = this.m_convention.saveConvention();

            if (this.m_root != null) {
                this.m_root.gameApplyConvention(data);
            }
        }

        public void gameAccept() {
            if (this.m_root != null) {
                this.m_root.gameAccept();
            }
        }

        public void gameVotingSurrender() {
            if (this.m_root != null) {
                this.m_root.gameVotingSurrender();
            }
        }

        public void gameVotingDraw() {
            if (this.m_root != null) {
                this.m_root.gameVotingDraw();
            }
        }

        public void gameVotingAccept() {
            if (this.m_root != null) {
                this.m_root.gameVotingAccept();
            }
        }

        public void gameVotingDecline() {
            if (this.m_root != null) {
                this.m_root.gameVotingDecline();
            }
        }

        public void gameDrop() {
            if (this.m_root != null) {
                this.m_root.gameDrop();
            }
        }
    }

    /// <summary>
    /// Adds round, turn, surrender and draw events to the base flow, plus explicit interface
    /// members that forward to the public methods.
    /// </summary>
    public abstract class LGGameCentralizedBase : LGGameBase, ILGGameCentralized1, ILGGameCentralized2 {
        protected LGGameCentralizedBase() {
        }

        protected virtual void onRoundBeginOffer(LGMError error) {
        }

        protected virtual void onRoundBeginVote(LGMError error, LGMPlace place, Boolean vote) {
        }

        protected virtual void onRoundBegin(LGMError error, LGData data) {
        }

        protected virtual void onRoundEnd(LGMError error, LGData data) {
        }

        /// <summary>
        /// Built from the model's places rather than from data. Each place reports its round score
        /// and a running total of game plus round score; for example, game 10 and round 3 gives 13.
        /// Every place must have a user.
        /// </summary>
        protected virtual LGMGameRoundResult onRoundResultReceive(LGData data) {
            LGMGameRoundResult roundResult = new LGMGameRoundResult();
            foreach (LGMGamePlace uPlace in this.m_model.m_places) {
                roundResult.add(uPlace.m_user.m_user, uPlace.m_scoreRound, string.Empty, uPlace.m_scoreGame + uPlace.m_scoreRound, string.Empty);
            }
            return roundResult;
        }

        protected virtual void onTurnOffer(LGMError error, LGData data, LGMPlace place) {
        }

        protected virtual void onTurnOffers(LGMError error, LGData data, List<LGMPlace> places) {
        }

        protected virtual void onTurnOfferCancel(LGMError error, LGMPlace place) {
        }

        protected virtual void onTurnMake(LGMError error, LGData data) {
        }

        protected virtual void onTurnMake(LGMError error, LGData data, LGMPlace place) {
        }

        protected virtual void onSurrenderOffer(LGMError error) {
        }

        protected virtual void onSurrenderVote(LGMError error, LGMPlace place, Boolean vote) {
        }

        protected virtual void onSurrender(LGMError error) {
        }

        protected virtual void onDrawOffer(LGMError error) {
        }

        protected virtual void onDrawVote(LGMError error, LGMPlace place, Boolean vote) {
        }

        protected virtual void onDraw(LGMError error) {
        }

        //#Mark Root
        public void rootRoundOffer() {
            // No error is possible here, so the model always moves to the round offer.
            this.onRoundBeginOffer(null);

            this.m_model.roundBeginOffer();
        }

        public void rootRoundAccept(LGMError error, LGMPlace place) {
            // The hook sees the vote even with an error, but only an error-free accept reaches the
            // model.
            this.onRoundBeginVote(error, place, true);

            if (error != null) {
                return;
            }

            LGMGamePlace uPlace = this.m_model.placeById(place.m_id);

            this.m_model.roundBeginVote(uPlace, true);
        }

        public void rootRoundDecline(LGMError error, LGMPlace place) {
            // Mirrors rootRoundAccept with a no vote.
            this.onRoundBeginVote(error, place, false);

            if (error != null) {
                return;
            }

            LGMGamePlace uPlace = this.m_model.placeById(place.m_id);

            this.m_model.roundBeginVote(uPlace, false);
        }

        public void rootRoundBegin(LGMError error, LGData data) {
            this.onRoundBegin(error, data);
            this.m_model.roundBegin(error == null);
        }

        public void rootRoundEnd(LGData data) {
            this.onRoundEnd(null, data);
            // The round result comes from the model's own scores, so it is read after the hook has
            // had the chance to update them from data.
            LGMGameRoundResult roundResult = this.onRoundResultReceive(data);
            this.m_model.roundEnd(roundResult);
        }

        public void rootTurnOffer(LGData data, LGMPlace place) {
            this.onTurnOffer(null, data, place);

            LGMGamePlace uPlace = this.m_model.placeById(place.m_id);
            this.m_model.turnOffer(uPlace);
        }

        /// <summary>
        /// Each incoming place is mapped to the model's place with the same id, keeping the
        /// incoming order.
        /// </summary>
        public void rootTurnOffers(LGData data, List<LGMPlace> places) {
            this.onTurnOffers(null, data, places);

            ArrayList uPlaces = new ArrayList();

            foreach (LGMPlace place in places) {
                LGMGamePlace uPlace = this.m_model.placeById(place.m_id);

                uPlaces.Add(uPlace);
            }

            this.m_model.turnOffers(uPlaces);
        }

        public void rootTurnOfferCancel(LGMError error, LGMPlace place) {
            this.onTurnOfferCancel(error, place);

            LGMGamePlace uPlace = this.m_model.placeById(place.m_id);
            // The model is called even on error and receives the success flag.
            this.m_model.turnOfferCancel(error == null, uPlace);
        }

        public void rootTurnMake(LGMError error, LGData data, LGMPlace place) {
            // The hook gets null for the error; only the model receives the success flag.
            this.onTurnMake(null, data, place);

            LGMGamePlace uPlace = this.m_model.placeById(place.m_id);
            this.m_model.turnMake(error == null, uPlace);
        }

        public void rootTurnMake(LGData data) {
            // The placeless form always reports success to the model.
            this.onTurnMake(null, data);
            this.m_model.turnMake(true);
        }

        public void rootSurrenderOffer(LGMError error) {
        }

        public void rootDrawOffer(LGMError error, LGMPlace place) {
        }

        public void rootDrawAccept(LGMError error, LGMPlace place) {
        }

        public void rootDrawDecline(LGMError error, LGMPlace place) {
        }

        public void rootFinishOffer(LGMError error, LGMPlace place) {
        }

        public void rootFinishAccept(LGMError error, LGMPlace place) {
        }

        public void rootFinishDecline(LGMError error, LGMPlace place) {
        }

        //#Mark Interface
        public void gameRoundAccept() {
            // Uses the public root property, so the same no-adapter check applies.
            if (this.root != null) {
                this.root.gameRoundAccept();
            }
        }

        public void gameRoundDecline() {
            if (this.root != null) {
                this.root.gameRoundDecline();
            }
        }

        public void gameTurnMake(LGData data) {
            if (this.root != null) {
                this.root.gameTurnMake(data);
            }
        }

        #region ILGGameCentralized1 implementation
        /// <summary>
        /// Each interface member forwards to the public method of the same name, so callers through
        /// the interface and through the class get the same behavior.
        /// </summary>
        void ILGGameCentralized1.rootView(LGSGame window) {
            this.rootView(window);
        }

        void ILGGameCentralized1.rootCreate(LGAdapterStandard adapter) {
            this.rootCreate(adapter);
        }

        void ILGGameCentralized1.rootSleep() {
            this.rootSleep();
        }

        void ILGGameCentralized1.rootDestroy(Boolean down) {
            this.rootDestroy(down);
        }

        void ILGGameCentralized1.rootShow() {
            this.rootShow();
        }

        void ILGGameCentralized1.rootHide() {
            this.rootHide();
        }

        void ILGGameCentralized1.rootHardButton() {
            this.rootHardButton();
        }

        void ILGGameCentralized1.rootIntention(int intention) {
            this.rootIntention(intention);
        }

        void ILGGameCentralized1.rootCreatorEnter(LGMTable t) {
            this.rootCreatorEnter(t);
        }

        void ILGGameCentralized1.rootCreatorLeave(LGMError e) {
            this.rootCreatorLeave(e);
        }

        void ILGGameCentralized1.rootWaiterEnter(LGMError error, LGMTable table, LGData data) {
            this.rootWaiterEnter(error, table, data);
        }

        void ILGGameCentralized1.rootWaiterLeave(LGMError error) {
            this.rootWaiterLeave(error);
        }

        void ILGGameCentralized1.rootWatcherEnter(LGMError error, LGMTable table, LGData data) {
            this.rootWatcherEnter(error, table, data);
        }

        void ILGGameCentralized1.rootWatcherLeave(LGMError error) {
            this.rootWatcherLeave(error);
        }

        void ILGGameCentralized1.rootPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order) {
            this.rootPlayerAdd(error, place, order);
        }

        void ILGGameCentralized1.rootPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order) {
            this.rootPlayerDel(error, place, order);
        }

        void ILGGameCentralized1.rootWaiterAdd(LGMUser waiter) {
            this.rootWaiterAdd(waiter);
        }

        void ILGGameCentralized1.rootWaiterDel(LGMUser waiter) {
            this.rootWaiterDel(waiter);
        }

        void ILGGameCentralized1.rootPlayerAddToPlace(LGMPlace place, Dictionary<int, int> order) {
            this.rootPlayerAddToPlace(place, order);
        }

        void ILGGameCentralized1.rootPlayerDelFromPlace(LGMPlace place, Dictionary<int, int> order) {
            this.rootPlayerDelFromPlace(place, order);
        }

        void ILGGameCentralized1.rootWatcherAdd(LGMUser watcher) {
            this.rootWatcherAdd(watcher);
        }

        void ILGGameCentralized1.rootWatcherDel(LGMUser watcher) {
            this.rootWatcherDel(watcher);
        }

        void ILGGameCentralized1.rootGameAccept(LGMError error, LGMPlace place) {
            this.rootGameAccept(error, place);
        }

        void ILGGameCentralized1.rootTop(LGMError error, LGData top) {
            this.rootTop(error, top);
        }

        void ILGGameCentralized1.rootGameEnd(LGData data) {
            this.rootGameEnd(data);
        }

        void ILGGameCentralized1.rootError(LGMError error) {
            this.rootError(error);
        }
        #endregion

        #region ILGGameCentralized2 implementation
        /// <summary>
        /// Getters and actions forward to the public methods, keeping their no-adapter defaults.
        /// </summary>
        String ILGGameCentralized2.gameHandle() {
            return this.gameHandle();
        }

        int ILGGameCentralized2.roomId() {
            return this.roomId();
        }

        int ILGGameCentralized2.gameId() {
            return this.gameId();
        }

        int ILGGameCentralized2.gameTable() {
            return this.gameTable();
        }

        int ILGGameCentralized2.gameBet() {
            return this.gameBet();
        }

        int ILGGameCentralized2.gameFee() {
            return this.gameFee();
        }

        Boolean ILGGameCentralized2.isGameRun() {
            return this.isGameRun();
        }

        Boolean ILGGameCentralized2.isRoundRun() {
            return this.isRoundRun();
        }

        void ILGGameCentralized2.gameApplyConvention(LGMGameConvention convention) {
            this.gameApplyConvention(convention);
        }

        void ILGGameCentralized2.gamePlayerEnterToPlace() {
            this.gamePlayerEnterToPlace();
        }

        void ILGGameCentralized2.gamePlayerEnterToPlace(int pid) {
            this.gamePlayerEnterToPlace(pid);
        }

        void ILGGameCentralized2.gameWatcherEnter() {
            this.gameWatcherEnter();
        }

        void ILGGameCentralized2.gameAccept() {
            this.gameAccept();
        }

        void ILGGameCentralized2.gameVotingSurrender() {
            this.gameVotingSurrender();
        }

        void ILGGameCentralized2.gameVotingDraw() {
            this.gameVotingDraw();
        }

        void ILGGameCentralized2.gameVotingAccept() {
            this.gameVotingAccept();
        }

        void ILGGameCentralized2.gameVotingDecline() {
            this.gameVotingDecline();
        }

        void ILGGameCentralized2.gameDrop() {
            this.gameDrop();
        }
        #endregion
    }
}
