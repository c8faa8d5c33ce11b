/*
 * Models one seat at a game table: the place record and user that occupy it, its scores, and a
 * display state and light colour. Each public event method first adjusts m_state or m_light where
 * the event calls for it. It then calls a protected virtual on* hook for subclasses and forwards
 * to the attached ILGVGamePlace view, which may be null. Occupancy resolves three ways throughout:
 * a seated user gives Occupy, otherwise EmptyJoin when canEnter allows, otherwise Empty. canEnter,
 * gameId and the timing readers dereference m_game or m_place, so those must be set before they
 * run.
 */
using UnityEngine;
using System.Collections;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Data;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place {

	public class LGMGamePlace : LGMGameObject {
		// static
		public static int g_placeGuid = 0;
		/// <summary>
		/// Requires m_game to be set; it simply delegates to the parent game.
		/// </summary>
		public int gameId() { return m_game.gameId(); }

		// Guid
		private int m_guid;

		// member
		public LGMPlace m_place;
		public LGMGameUser m_user;

		// view
		protected ILGVGamePlace _m_view;

		// parent game
		public LGMGame m_game;

		// score
		public int m_scoreGame;
		public int m_scoreRound;
		
		// state
		public enum LGMGamePlaceState {
			LGMGamePlaceStateNone = 0,
			LGMGamePlaceStateLight = 1,
			LGMGamePlaceStateActive = 2,
			LGMGamePlaceStateShine = 3,
			LGMGamePlaceStateEmpty = 4,
			LGMGamePlaceStateEmptyJoin = 5,
			LGMGamePlaceStateOccupy = 6,
			LGMGamePlaceStateOccupyVote = 7,
			LGMGamePlaceStateMiss = 8,
			LGMGamePlaceStateMissEmpty = 9,
		};
		/// <summary>
		/// Event methods write this directly rather than through setState, so the view picks it up
		/// from its own forwarded call or an explicit update.
		/// </summary>
		public LGMGamePlaceState m_state;

		// light
		public enum LGMGamePlaceLight {
			LGMGamePlaceLightNone = 0,
			LGMGamePlaceLightWhite = 1,
			LGMGamePlaceLightRed = 2,
			LGMGamePlaceLightYellow = 3,
			LGMGamePlaceLightGreen = 4,
			LGMGamePlaceLightBlue = 5,
		};
		public LGMGamePlaceLight m_light;
		
		// constructor/destructor
		public LGMGamePlace() {
			// Pre-increments the shared static counter, so the first place gets 1; the number
			// builds this place's private clear event key, e.g. LGMGamePlace1::clear:delay.
			m_guid = ++g_placeGuid;
			
			m_id = 0;
			m_place = null;
			// Goes through the m_view setter, so onSetView runs here even though the view is null.
			m_view = null;
			m_user = null;
			m_game = null;
			
			m_state = LGMGamePlaceState.LGMGamePlaceStateNone;
			m_light = LGMGamePlaceLight.LGMGamePlaceLightNone;

			m_scoreGame = 0;
			m_scoreRound = 0;
		}
		public LGMGamePlace(int id, LGMPlace place, LGMUser user) { // create without game
			m_guid = ++g_placeGuid;
			
			// setPlace below overwrites m_id with the place's own id, so with id 3 and a place
			// whose m_id is 7 the result is 7; with no place and id <= 0, m_id is not assigned
			// here.
			if (id > 0) m_id = id;
			if (place != null) setPlace(place);
			m_view = null;
			if (user != null) {
				// Wraps only the user's id in a fresh LGMGameUser, which looks the user up again,
				// and links it back to this seat.
				setUser(new LGMGameUser(user.m_id));
				m_user.m_place = this;
			}
			m_game = null;
			m_state = LGMGamePlaceState.LGMGamePlaceStateNone;
			m_light = LGMGamePlaceLight.LGMGamePlaceLightNone;
			
			m_scoreGame = 0;
			m_scoreRound = 0;
		}

		// set/get logic object
		public void setPlace(LGMPlace place) {
			m_place = place;
			if (m_place != null) m_id = m_place.m_id;
		}
		public void setUser(LGMGameUser user) {
			m_user = user;

		}

		// set/get view
		public ILGVGamePlace m_view {
			get { return _m_view; }
			set {
				// Keeps the two-way link: the view's model is pointed at this place unless it
				// already is, and onSetView runs on every assignment, null included.
				if (value != null && value.m_model != this) value.m_model = this;
				_m_view = value;
				onSetView();
			}
		}
		protected virtual void onSetView() {
		}

		// state
		public void setState(LGMGamePlaceState state) {
			m_state = state;
			if (m_view != null) m_view.update();
		}
		public void setLight(LGMGamePlaceLight light) {
			m_light = light;
			if (m_view != null) m_view.update();
		}

		// create/destroy
		public void create() {
			// user
			if (m_user != null) m_user.create();

			// place
			if (m_user != null) {
				// Same three-way occupancy rule as gameBegin and gameEnd; without a user it calls
				// canEnter, which needs m_game.
				m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
			} else if (canEnter()) {
				m_state = LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
			} else {
				m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;
			}
			// The hook runs after the state is settled and before the view is created, so the
			// view's create sees the final state.
			onCreate();

			// view
			if (m_view != null) m_view.create();
		}
		protected override bool onCreate() {
			return true;
		}
		
		public void destroy() {
			if (Debug.isDebugBuild) Debug.Log ("<b><color=red>DESTROY</color></b>");
			
			// The subclass hook runs first, while user, view and game are still attached.
			onDestroy();
			
			if (m_user != null) {
				// When the user's m_place is this seat, its destroy already empties the seat; the
				// setUser call below also covers a user whose back-link was never set.
				m_user.destroy();
				setUser(null);
			}
			
			if (m_view != null) m_view.destroy();
			
			LGEventManager mgr = LGApplication.app().manager();
			mgr.eventUnsignAll(this);

			// Assigning through the setter runs onSetView once more, with null.
			m_view = null;
			m_game = null;
		}
		protected override void onDestroy() {
		}

		// clear
		public void clear() {
			// Cancels any pending delayed clear under this seat's key before running onClear, so a
			// scheduled clear cannot fire afterwards.
			string strKey = "LGMGamePlace"+m_guid+"::clear:delay";
			eventUnsign(strKey, onClearSchedule);
			eventUnschedule(strKey);
			
			onClear();
		}
		public void clear(float delay) {
			string strKey = "LGMGamePlace"+m_guid+"::clear:delay";
			eventUnsign(strKey, onClearSchedule);
			eventUnschedule(strKey);
			
			// Any earlier schedule is cancelled first, so repeated calls restart the wait instead
			// of stacking; delay is scaled by 1000, e.g. 0.5 becomes 500.
			eventSign(strKey, onClearSchedule);
			eventSchedule(strKey, 1, 1, (long)(delay*1000.0f), this);
		}
		protected virtual void onClearSchedule(LGEvent e) {
			// Calling the immediate clear also unsigns this handler, so each schedule fires
			// onClear once.
			clear ();
		}
		protected virtual void onClear() {
		}
		
		// enter as creator
		public void enterAsCreator() {
			onEnterAsCreator();
			if (m_view != null) m_view.enterAsCreator();
		}
		protected virtual void onEnterAsCreator() {
		}
		public void leaveAsCreator() {
			onLeaveAsCreator();
			if (m_view != null) m_view.leaveAsCreator();
		}
		protected virtual void onLeaveAsCreator() {
		}
		
		// enter as waiter
		public void enterAsWaiter() {
			onEnterAsWaiter();
			if (m_view != null) m_view.enterAsWaiter();
		}
		protected virtual void onEnterAsWaiter() {
		}
		public void leaveAsWaiter() {
			onLeaveAsWaiter();
			if (m_view != null) m_view.leaveAsWaiter();
		}
		protected virtual void onLeaveAsWaiter() {
		}
		
		// enter and leave as player
		public void enterAsPlayer() {
			onEnterAsPlayer();
			if (m_view != null) m_view.enterAsPlayer();
		}
		protected virtual void onEnterAsPlayer() {
		}
		public void leaveAsPlayer() {
			onLeaveAsPlayer();
			if (m_view != null) m_view.leaveAsPlayer();
		}
		protected virtual void onLeaveAsPlayer() {
		}

		public void enterAsWatcher() {
			onEnterAsWatcher();
			if (m_view != null) m_view.enterAsWatcher();
		}
		protected virtual void onEnterAsWatcher() {
		}
		public void leaveAsWatcher() {
			onLeaveAsWatcher();
			if (m_view != null) m_view.leaveAsWatcher();
		}
		protected virtual void onLeaveAsWatcher() {
		}
		
		// player enter/leave
		public void playerEnter(LGMGameUser user) {
			// Links seat and user both ways and marks the seat occupied; the light is left as it
			// was.
			setUser(user);
			user.m_place = this;
			m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;

			onPlayerEnter(user);
			if (m_view != null) m_view.playerEnter();
		}
		protected virtual void onPlayerEnter(LGMGameUser user) {
		}
		public void playerLeave(LGMGameUser user) {
			// Acts on m_user rather than the argument, so a user must be seated; when user is that
			// same object, the hooks below receive it already destroyed, with its m_user and
			// m_place cleared.
			m_user.destroy();
			setUser(null);
			if (canEnter()) {
				m_state = LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
			} else {
				m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;
			}
			// After a leave the seat shows white whether or not it can be joined.
			m_light = LGMGamePlaceLight.LGMGamePlaceLightWhite;

			onPlayerLeave(user);
			if (m_view != null) m_view.playerLeave();
		}
		protected virtual void onPlayerLeave(LGMGameUser user) {
		}
		
		// game event
		public void gameBeginOffer() {
			m_state = LGMGamePlaceState.LGMGamePlaceStateOccupyVote;

			onGameBeginOffer();
			if (m_view != null) m_view.gameBeginOffer();
		}
		protected virtual void onGameBeginOffer() {
		}
		public void gameBeginVote(bool vote) {
			// from state not reset to appropriate state
			// on receiving vote event
			// you must resolve individually
			if (vote) {
				m_state = LGMGamePlaceState.LGMGamePlaceStateShine;
				m_light = LGMGamePlaceLight.LGMGamePlaceLightGreen;
			}

			onGameBeginVote(vote);
			if (m_view != null) m_view.gameBeginVote(vote);
		}
		protected virtual void onGameBeginVote(bool vote) {
		}
		public void gameBegin(bool begin) {
			if (m_user != null) {
				m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
			} else if (canEnter()) {
				m_state = LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
			} else {
				m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;
			}
			// The light resets to white whatever begin is; only the state depends on occupancy and
			// canEnter.
			m_light = LGMGamePlaceLight.LGMGamePlaceLightWhite;

			onGameBegin(begin);
			if (m_view != null) m_view.gameBegin(begin);
		}
		protected virtual void onGameBegin(bool begin) {
		}
		public void gameEnd() {
			if (m_user != null) {
				m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
			} else if (canEnter()) {
				m_state = LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
			} else {
				m_state = LGMGamePlaceState.LGMGamePlaceStateEmpty;
			}

			// The view refreshes from the new state before the hook runs, then gets its gameEnd
			// call afterwards.
			if (m_view != null) m_view.update();
			onGameEnd();
			if (m_view != null) m_view.gameEnd();
		}
		protected virtual void onGameEnd() {
		}
		
		public void roundBeginOffer() {
			// A seat in Miss keeps that state through the round offer, vote and begin steps.
			if (m_state != LGMGamePlaceState.LGMGamePlaceStateMiss)
				m_state = LGMGamePlaceState.LGMGamePlaceStateOccupyVote;

			onRoundBeginOffer();
			if (m_view != null) m_view.roundBeginOffer();
		}
		protected virtual void onRoundBeginOffer() {
		}
		public void roundBeginVote(bool vote) {
			if (m_state != LGMGamePlaceState.LGMGamePlaceStateMiss) {
				// The vote value does not gate this change, unlike gameBeginVote; only Miss blocks
				// it.
				m_state = LGMGamePlaceState.LGMGamePlaceStateShine;
				m_light = LGMGamePlaceLight.LGMGamePlaceLightGreen;
			}
			
			onRoundBeginVote(vote);
			if (m_view != null) m_view.roundBeginVote(vote);
		}
		protected virtual void onRoundBeginVote(bool vote) {
		}
		public void roundBegin(bool begin) {
			if (m_state != LGMGamePlaceState.LGMGamePlaceStateMiss)
				m_state = LGMGamePlaceState.LGMGamePlaceStateOccupy;
			
			onRoundBegin(begin);
			if (m_view != null) m_view.roundBegin(begin);
		}
		protected virtual void onRoundBegin(bool begin) {
		}
		public void roundEnd() {
			// Round end changes neither state nor light.
			onRoundEnd();
			if (m_view != null) m_view.roundEnd();
		}
		protected virtual void onRoundEnd() {
		}
		
		public void surrenderOffer() {
			onSurrenderOffer();
			if (m_view != null) m_view.surrenderOffer();
		}
		protected virtual void onSurrenderOffer() {
		}
		public void surrenderVote(bool vote) {
			onSurrenderVote(vote);
			if (m_view != null) m_view.surrenderVote(vote);
		}
		protected virtual void onSurrenderVote(bool vote) {
		}
		public void surrender(bool surrender) {
			onSurrender(surrender);
			if (m_view != null) m_view.surrender(surrender);
		}
		protected virtual void onSurrender(bool surrender) {
		}
		
		public void drawOffer() {
			onDrawOffer();
			if (m_view != null) m_view.drawOffer();
		}
		protected virtual void onDrawOffer() {
		}
		public void drawVote(bool vote) {
			onDrawVote(vote);
			if (m_view != null) m_view.drawVote(vote);
		}
		protected virtual void onDrawVote(bool vote) {
		}
		public void draw(bool draw) {
			onDraw(draw);
			if (m_view != null) m_view.draw(draw);
		}
		protected virtual void onDraw(bool draw) {
		}
		
		// turn option
		public void turnOffer() {
			onTurnOffer();
			if (m_view != null) m_view.turnOffer();
		}
		protected virtual void onTurnOffer() {
		}
		public void turnOffer(LGMGamePlace place) {
			onTurnOffer(place);
			if (m_view != null) m_view.turnOffer(place);
		}
		protected virtual void onTurnOffer(LGMGamePlace place) {
		}
		public void turnOffers(ArrayList places) {
			onTurnOffers(places);
			if (m_view != null) m_view.turnOffers(places);
		}
		protected virtual void onTurnOffers(ArrayList places) {
		}
		public void turnMake(bool make) {
			onTurnMake(make);
			if (m_view != null) m_view.turnMake(make);

		}
		protected virtual void onTurnMake(bool make) {
		}
		public void turnMake(bool make, LGMGamePlace place) {
			onTurnMake(make, place);
			if (m_view != null) m_view.turnMake(make, place);
		}
		protected virtual void onTurnMake(bool make, LGMGamePlace place) {
		}
		
		// others
		public bool isOccupy() {
			// Occupied means both a place record and a user are attached; the state is not
			// consulted.
			return (m_place != null && m_user != null);
		}
		public bool isMyPlace() {
			return (m_place != null)?m_place.isMyPlace():false;
		}
		public bool isTurn() {
			// True only in Active, which timerUpdate sets while the place's timer is running.
			return (m_state == LGMGamePlaceState.LGMGamePlaceStateActive);
		}
		public void setScoreGame(int score) {
			m_scoreGame = score;
			if (m_view != null) m_view.setScoreGame(score);
		}
		public void setScoreRound(int score) {
			m_scoreRound = score;
			if (m_view != null) m_view.setScoreRound(score);
		}
		public int turnTime() {
			// These timing readers go straight to m_place and need it set.
			return m_place.m_currentTurnTime;
		}
		public int gameTime() {
			return m_place.m_currentGameTime;
		}
		public int initialTurnTime() {
			return m_place.m_turnTime;
		}
		public int initialGameTime() {
			return m_place.m_gameTime;
		}

		public void timerUpdate() {
			// Running gives Active, otherwise Light; the hook then picks the light colour, and the
			// view refreshes after both.
			m_state = (m_place.m_running)?LGMGamePlaceState.LGMGamePlaceStateActive:LGMGamePlaceState.LGMGamePlaceStateLight;
			onTimerUpdate();
			if (m_view != null) m_view.update();
		}
		protected virtual void onTimerUpdate() {
			// Default colouring is green while running and white otherwise; an override replaces
			// this unless it calls the base.
			if (m_place.m_running) { // active
				m_light = LGMGamePlaceLight.LGMGamePlaceLightGreen;
			} else { // clear
				m_light = LGMGamePlaceLight.LGMGamePlaceLightWhite;
			}
		}
		
		// special; useful in game ladder or tournament
		public bool canEnter() { // enable/disable from game
			// The game must allow entry and the seat must be empty; a null m_game throws here.
			return (m_game.canEnter() && m_user == null);
		}
		
		// general messaging
		public void receive(LGData data) {
			onReceive(data);
			if (m_view != null) m_view.receive(data);
		}
		protected virtual void onReceive(LGData data) {
		}
		
		// game
		public void turnTimeIsUpForPlace() {
			onTurnTimeIsUpForPlace();
			if (m_view != null) m_view.turnTimeIsUpForPlace();
		}
		protected virtual void onTurnTimeIsUpForPlace() {
		}
		
		public void gameTimeIsUpForPlace() {
			onGameTimeIsUpForPlace();
			if (m_view != null) m_view.gameTimeIsUpForPlace();
		}
		protected virtual void onGameTimeIsUpForPlace() {
		}
		
		// voting
		public void votingStarted(string subject) {
			onVotingStarted(subject);
			if (m_view != null) m_view.votingStarted(subject);
		}
		protected virtual void onVotingStarted(string subject) {
		}
		
		public void votingAccept(string subject) {
			onVotingAccept(subject);
			if (m_view != null) m_view.votingAccept(subject);
		}
		protected virtual void onVotingAccept(string subject) {
		}
		
		public void votingSuccessful(string subject) {
			onVotingSuccessful(subject);
			if (m_view != null) m_view.votingSuccessful(subject);
		}
		protected virtual void onVotingSuccessful(string subject) {
		}
		
		public void votingFailed(string subject) { // "draw", "leave", "surrender", ...
			onVotingFailed(subject);
			if (m_view != null) m_view.votingFailed(subject);
		}
		protected virtual void onVotingFailed(string subject) {
		}
		
		// recover
		public void loadRecoverData(LGData data, bool immediate) {
			onLoadRecoverData(data, immediate);
			if (m_view != null) m_view.loadRecoverData(data, immediate);
		}
		protected virtual void onLoadRecoverData(LGData data, bool immediate) {
		}
	} // LGMGamePlace

} // SELSALIO.Game.Common.Place
