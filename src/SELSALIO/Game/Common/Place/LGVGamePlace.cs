/*
 * Shows one seat of a game table in the NGUI interface and keeps its lights, shine sprites and
 * countdown bars in step with an LGMGamePlace model. place() loads the prefab into the parent game
 * view. create() then finds the child sprites, builds the user view, paints the seat once and
 * registers onTimer as this instance's periodic event. Game notifications such as join and leave,
 * game and round stages, surrender, draw, turns, voting and recovery data arrive through public
 * methods. Some repaint through update(), and each then calls a protected virtual hook for
 * subclasses. destroy() removes the events, model link, user view and tweens before destroying the
 * game object.
 */
namespace SELSALIO.Game.Common.Place {
	using UnityEngine;
	using System.Collections;
	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	
	/// <summary>
	/// Place base
	/// </summary>
	public class LGVGamePlace : LGVGameObject, ILGVGamePlace {
		/// <summary>
		/// Game view that receives playerAdd, playerDel and seat-join requests from this place;
		/// place() does not set it.
		/// </summary>
		public LGVGame m_game; 				// game										
		/// <summary>
		/// Backing field for m_model; write through the property so the model's back-link to this
		/// view is kept.
		/// </summary>
		protected LGMGamePlace _m_model; 			// data model

		/// <summary>
		/// User view taken from this same game object in create() and handed the model's user on
		/// enter and null on leave.
		/// </summary>
		public LGVGameUser m_user;			// user
		public string m_align;

		/// <summary>
		/// Recomputed by setState: true only when the state is EmptyJoin. update() reads it to
		/// decide whether an empty seat shows the join button.
		/// </summary>
		public bool spectator = false;
		public bool m_straight;

		#region -- UI controls

		/// <summary>
		/// Child named "Play"; init() hides and disables it, and only update() on an empty joinable
		/// seat turns it back on.
		/// </summary>
		protected UIButton m_joinButton;

		/// <summary>
		/// Colour lamps whose alpha setState() sets to 0 or 1 from the model's state and light.
		/// </summary>
		protected UISprite m_indicatorRed;
		protected UISprite m_indicatorGreen;
		protected UISprite m_indicatorBlue;
		protected UISprite m_indicatorYellow;
		protected UISprite m_indicatorWhite;

		/// <summary>
		/// Glow sprites set to 0.5 by setState() when lit; onTimer() pulses the visible ones with
		/// TweenAlpha.
		/// </summary>
		protected UISprite m_shineRed;
		protected UISprite m_shineGreen;
		protected UISprite m_shineBlue;
		protected UISprite m_shineYellow;
		protected UISprite m_shineWhite;

		/// <summary>
		/// Countdown bars whose width onTimer() scales to the remaining share of time.
		/// </summary>
		protected UISprite m_timerTurn;
		protected UISprite m_timerGame;

		/// <summary>
		/// Back sprites whose width and position give the full-length bar; update(), playerLeave()
		/// and onTimer() read them without null checks.
		/// </summary>
		protected UISprite m_initialTimerTurn;
		protected UISprite m_initialTimerGame;

		/// <summary>
		/// Labels showing the remaining time as minutes:seconds, visible only while the place is
		/// running.
		/// </summary>
		protected UILabel m_timerTurnLabel;
		protected UILabel m_timerGameLabel;

		/// <summary>
		/// Latest tweens started on the shine sprites, kept so update(), onTimer() and destroy()
		/// can disable a pulse that is still playing.
		/// </summary>
		protected TweenAlpha m_shineRedAlpha;
		protected TweenAlpha m_shineGreenAlpha;
		protected TweenAlpha m_shineBlueAlpha;
		protected TweenAlpha m_shineYellowAlpha;
		protected TweenAlpha m_shineWhiteAlpha;

		protected UISprite m_avatarFrame;

		#endregion
		/// <summary>
		/// True while the model state is Active; set in update() and read by every onTimer() tick
		/// to pick its branch.
		/// </summary>
		protected bool m_running;

		/// <summary>
		/// Loads the named prefab and falls back to the default place prefab when Resources.Load
		/// returns null. The prefab must carry an LGVGamePlace component. m_game and m_model are
		/// left for the caller, and create() must follow.
		/// </summary>
		public static LGVGamePlace place(string prefabName, LGVGame parent, string align) {
			Object prefab = Resources.Load(LGApplication.getPathToPrefab(prefabName));
			if (prefab == null) {
				prefab = Resources.Load(LGApplication.getPathToPrefab("game/common/LGVGamePlaceDL"));
			}

			GameObject go = parent.addSubview(prefab);

			LGVGamePlace p = go.GetComponent<LGVGamePlace>(); p.m_align = align;
			
			return p;
		}

		/// <summary>
		/// The setter writes the model's m_view only when it differs, so a repeated assignment is
		/// harmless. Assigning null leaves the old model pointing here, which is why destroy()
		/// clears m_view itself first.
		/// </summary>
		public LGMGamePlace m_model {
			get {
				return _m_model;
			}
			set {
				_m_model = value;

				if (value != null && value.m_view != this) {
					value.m_view = this;
				}
			}
		}

		/// <summary>
		/// Create place.
		/// </summary>
		public void create() {
			// init() must run first, because update() and setState() read the sprites and labels
			// it finds.
			init();

			// Requires an LGVGameUser on the same game object, since create() on it is called
			// unguarded.
			m_user = GetComponent<LGVGameUser>();
			m_user.create(this, gameObject);

			// An occupied seat goes through playerEnter() so the game registers the player; an
			// empty one is only painted. Both paths read m_model, so the model must be assigned
			// before create().
			if (m_model != null && m_model.m_user != null) {
				playerEnter();
			} else {
				update();
			}

			// The event name joins the object name and m_uniqueId so several places never share a
			// schedule. This place is passed as owner, which lets destroy() remove the schedule by
			// owner.
			eventSign("LGVGamePlaceUpdate" + gameObject.name + m_uniqueId, onTimer);
			eventSchedule("LGVGamePlaceUpdate" + gameObject.name + m_uniqueId, 0, (long)(500), 500, this);

			onCreate();
		}
		
		/// <summary>
		/// Ons the create.
		/// </summary>
		protected virtual void onCreate() {
		}

		/// <summary>
		/// Destroy place.
		/// </summary>
		public void destroy() {
			// The subclass hook runs first, while the model, user view and tweens are still
			// attached.
			onDestroy();

			// Clearing onClick drops the join delegate added in init(), so a late click cannot
			// call join() on a destroyed place.
			if(m_joinButton)
			{
				// clear events
				m_joinButton.onClick.Clear();
			}

			// Timer callbacks are removed before the model is cleared; a tick after that point
			// would dereference a null m_model in onTimer().
			LGApplication.app().manager().eventUnsignAll(this);
			LGApplication.app().manager().eventUnscheduleAll(this);

			// clear model
			if (m_model != null) {
				// Breaks the model's back-link by hand, because the m_model setter does nothing to
				// the old model when given null.
				m_model.m_view = null;
				m_model = null;
			}

			// destroy user
			if (m_user != null) {
				m_user.destroy();
				m_user = null;
			}

			// Stops pulses that may still be running on shine sprites of an object about to be
			// destroyed.
			if (m_shineBlueAlpha) {
				m_shineBlueAlpha.enabled = false;
			}

			if (m_shineRedAlpha) {
				m_shineRedAlpha.enabled = false;
			}

			if (m_shineGreenAlpha) {
				m_shineGreenAlpha.enabled = false;
			}

			if (m_shineYellowAlpha) {
				m_shineYellowAlpha.enabled = false;
			}
			
			if (m_shineWhiteAlpha) {
				m_shineWhiteAlpha.enabled = false;
			}
			
			// destroy self
			NGUITools.Destroy(gameObject);
		}
		
		/// <summary>
		/// Ons the destroy.
		/// </summary>
		protected virtual void onDestroy() {
		}

		/// <summary>
		/// Clear place.
		/// </summary>
		public override void clear() {
			// Only the subclass hook runs here; no repaint and no model change.
			onClear();
		}

		/// <summary>
		/// Ons the clear.
		/// </summary>
		protected virtual void onClear() {
		}

		/// <summary>
		/// Enters as creator.
		/// </summary>
		public void enterAsCreator() {
			// The role enter and leave methods in this run forward straight to their hooks and do
			// not repaint the place.
			onEnterAsCreator();
		}
		
		/// <summary>
		/// Ons the enter as creator.
		/// </summary>
		protected virtual void onEnterAsCreator() {
		}
		
		/// <summary>
		/// Leaves as creator.
		/// </summary>
		public void leaveAsCreator() {
			onLeaveAsCreator();
		}
		
		/// <summary>
		/// Ons the leave as creator.
		/// </summary>
		protected virtual void onLeaveAsCreator() {
		}

		/// <summary>
		/// Enters as waiter.
		/// </summary>
		public void enterAsWaiter() {
			onEnterAsWaiter();
		}
		
		/// <summary>
		/// Ons the enter as waiter.
		/// </summary>
		protected virtual void onEnterAsWaiter() {
		}
		
		/// <summary>
		/// Leaves as waiter.
		/// </summary>
		public void leaveAsWaiter() {
			onLeaveAsWaiter();
		}
		
		/// <summary>
		/// Ons the leave as waiter.
		/// </summary>
		protected virtual void onLeaveAsWaiter() {
		}

		/// <summary>
		/// Enters as player.
		/// </summary>
		public void enterAsPlayer() {
			onEnterAsPlayer();
		}
		
		/// <summary>
		/// Ons the enter as player.
		/// </summary>
		protected virtual void onEnterAsPlayer() {
		}
		
		/// <summary>
		/// Leaves as player.
		/// </summary>
		public void leaveAsPlayer() {
			onLeaveAsPlayer();
		}
		
		/// <summary>
		/// Ons the leave as player.
		/// </summary>
		protected virtual void onLeaveAsPlayer() {
		}

		/// <summary>
		/// Enters as watcher.
		/// </summary>
		public void enterAsWatcher() {
			onEnterAsWatcher();
		}
		
		/// <summary>
		/// Ons the enter as watcher.
		/// </summary>
		protected virtual void onEnterAsWatcher() {
		}
		
		/// <summary>
		/// Leaves as watcher.
		/// </summary>
		public void leaveAsWatcher() {
			onLeaveAsWatcher();
		}
		
		/// <summary>
		/// Ons the leave as watcher.
		/// </summary>
		protected virtual void onLeaveAsWatcher() {
		}

		/// <summary>
		/// Players the enter
		/// </summary>
		public void playerEnter() {
			// Adds the model to the game's players, forces the whole widget opaque in case a Miss
			// state had dimmed it, hands the model's user to the user view, repaints, then calls
			// the hook. m_model and m_game must be set.
			m_game.playerAdd(m_model);
			// update user
			this.gameObject.GetComponent<UIWidget>().alpha = 1;

			m_user.setModel(m_model.m_user);

			// update
			update();
			
			// on enter
			onPlayerEnter();
		}
		
		/// <summary>
		/// Ons the player enter.
		/// </summary>
		protected virtual void onPlayerEnter() {
		}

		/// <summary>
		/// Players the leave.
		/// </summary>
		public void playerLeave() {
			// Removes the player by model id, clears the user view and repaints, then puts both
			// bars back to full length and hides the time labels.
			m_game.playerDel(m_model.m_id);

			// update user
			m_user.setModel(null);
			
			// update
			update();
			
			// update timer
			if(m_timerTurn)
			{
				m_timerTurn.width = m_initialTimerTurn.width;
				m_timerTurn.transform.localPosition = m_initialTimerTurn.transform.localPosition;
			}

			if(m_timerGame)
			{
				m_timerGame.width = m_initialTimerGame.width;
				m_timerGame.transform.localPosition = m_initialTimerGame.transform.localPosition;
			}

			m_timerTurnLabel.alpha = 0;
			m_timerGameLabel.alpha = 0;

			m_timerTurn.GetComponent<UIWidget>().width = m_initialTimerTurn.GetComponent<UIWidget>().width;
			m_timerTurn.transform.localPosition = m_initialTimerTurn.transform.localPosition;
			// The game bar is restored only while game time still equals its initial value, so a
			// game clock that has run keeps its shortened bar.
			if (m_model.gameTime() == m_model.initialGameTime()) {
				m_timerGame.GetComponent<UIWidget>().width = m_initialTimerGame.GetComponent<UIWidget>().width;
				m_timerGame.transform.localPosition = m_initialTimerGame.transform.localPosition;
			}


			// change back to white light
			m_indicatorWhite.alpha = 1;
			m_shineYellow.alpha = 0;

			// on leave
			onPlayerLeave();
		}
		
		/// <summary>
		/// Ons the player leave.
		/// </summary>
		protected virtual void onPlayerLeave() {
		}
		
		/// <summary>
		/// Games the begin offer.
		/// </summary>
		public void gameBeginOffer() {
			// Game and round stage notifications repaint from the model first, so the hooks see
			// the new lamp state.
			update();

			onGameBeginOffer();
		}
		
		/// <summary>
		/// Ons the game begin offer.
		/// </summary>
		protected virtual void onGameBeginOffer() {
		}

		/// <summary>
		/// Games the begin vote.
		/// </summary>
		public void gameBeginVote(bool vote) {
			update();
			
			onGameBeginVote(vote);
		}
		
		/// <summary>
		/// Ons the game begin vote.
		/// </summary>
		protected virtual void onGameBeginVote(bool vote) {
		}
		
		/// <summary>
		/// Games the begin.
		/// </summary>
		public void gameBegin(bool begin) {
			update();

			onGameBegin(begin);
		}
		
		/// <summary>
		/// Ons the game begin.
		/// </summary>
		protected virtual void onGameBegin(bool begin) {
		}
		
		/// <summary>
		/// Games the end.
		/// </summary>
		public void gameEnd() {
			update();

			onGameEnd();
		}
		
		/// <summary>
		/// Ons the game end.
		/// </summary>
		protected virtual void onGameEnd() {
		}

		/// <summary>
		/// Rounds the begin offer.
		/// </summary>
		public void roundBeginOffer() {
			update();

			onRoundBeginOffer();
		}
		
		/// <summary>
		/// Ons the round begin offer.
		/// </summary>
		protected virtual void onRoundBeginOffer() {
		}

		/// <summary>
		/// Rounds the begin vote.
		/// </summary>
		public void roundBeginVote(bool vote) {
			update();

			// After the repaint, the green lamp is forced off while a round-start vote runs,
			// overriding setState().
			if(m_indicatorGreen != null)
				m_indicatorGreen.alpha = 0;

			onRoundBeginVote(vote);
		}
		
		/// <summary>
		/// Ons the round begin vote.
		/// </summary>
		protected virtual void onRoundBeginVote(bool vote) {
		}
		
		/// <summary>
		/// Rounds the begin.
		/// </summary>
		public void roundBegin(bool begin) {
			update();

			onRoundBegin(begin);
		}
		
		/// <summary>
		/// Ons the round begin.
		/// </summary>
		protected virtual void onRoundBegin(bool begin) {
		}
		
		/// <summary>
		/// Rounds the end.
		/// </summary>
		public void roundEnd() {
			update();

			onRoundEnd();
		}
		
		/// <summary>
		/// Ons the round end.
		/// </summary>
		protected virtual void onRoundEnd() {
		}

		/// <summary>
		/// Surrenders the offer.
		/// </summary>
		public void surrenderOffer() {
			// Surrender, draw and turn notifications forward to their hooks without repainting.
			onSurrenderOffer();
		}
		
		/// <summary>
		/// Ons the surrender offer.
		/// </summary>
		protected virtual void onSurrenderOffer() {
		}
		
		/// <summary>
		/// Surrenders the vote.
		/// </summary>
		public void surrenderVote(bool vote) {
			onSurrenderVote(vote);
		}
		
		/// <summary>
		/// Ons the surrender vote.
		/// </summary>
		protected virtual void onSurrenderVote(bool vote) {
		}
		
		/// <summary>
		/// Surrender the specified vote.
		/// </summary>
		public void surrender(bool surrender) {
			onSurrender(surrender);
		}
		
		/// <summary>
		/// Ons the surrender.
		/// </summary>
		protected virtual void onSurrender(bool surrender) {
		}

		/// <summary>
		/// Draws the offer.
		/// </summary>
		public void drawOffer() {
			onDrawOffer();
		}
		
		/// <summary>
		/// Ons the draw offer.
		/// </summary>
		protected virtual void onDrawOffer() {
		}
		
		/// <summary>
		/// Draws the vote.
		/// </summary>
		public void drawVote(bool vote) {
			onDrawVote(vote);
		}
		
		/// <summary>
		/// Ons the draw vote.
		/// </summary>
		protected virtual void onDrawVote(bool vote) {
		}
		
		/// <summary>
		/// Draw the specified vote.
		/// </summary>
		public void draw(bool draw) {
			onDraw(draw);
		}
		
		/// <summary>
		/// Ons the draw.
		/// </summary>
		protected virtual void onDraw(bool draw) {
		}

		/// <summary>
		/// Turns the offer.
		/// </summary>
		public void turnOffer() {
			onTurnOffer();
		}

		/// <summary>
		/// Overload that also passes the place model; it reaches its own hook, not the
		/// parameterless one.
		/// </summary>
		public void turnOffer(LGMGamePlace place) {
			onTurnOffer(place);
		}
		
		/// <summary>
		/// Ons the turn offer.
		/// </summary>
		protected virtual void onTurnOffer() {
		}
		
		protected virtual void onTurnOffer(LGMGamePlace place) {
		}

		/// <summary>
		/// The list is passed on untyped; hooks must cast its items.
		/// </summary>
		public void turnOffers(ArrayList places) {
			onTurnOffers(places);
		}
		
		protected virtual void onTurnOffers(ArrayList places) {
		}

		/// <summary>
		/// Turns the make.
		/// </summary>
		public void turnMake(bool make) {
			onTurnMake(make);
		}

		public void turnMake(bool make, LGMGamePlace place) {
			onTurnMake(make, place);
		}
		
		/// <summary>
		/// Ons the turn make.
		/// </summary>
		protected virtual void onTurnMake(bool make) {
		}
		
		protected virtual void onTurnMake(bool make, LGMGamePlace place) {
		}

		/// <summary>
		/// Isns the my place.
		/// </summary>
		/// <returns><c>true</c>, if my place was ised, <c>false</c> otherwise.</returns>
		public bool isMyPlace() {
			// A place without a model is never treated as the local player's.
			return m_model != null ? m_model.isMyPlace() : false;
		}

		/// <summary>
		/// Sets the score game.
		/// </summary>
		/// <param name="score">Score.</param>
		public void setScoreGame(int score) {
			
		}

		/// <summary>
		/// Sets the score round.
		/// </summary>
		/// <param name="score">Score.</param>
		public void setScoreRound(int score) {
		}

		#region -- level 3

		#region -- init

		/// <summary>
		/// Init this instance.
		/// </summary>
		protected void init() {
			// Children are looked up by name; the join button is hidden and disabled until
			// update() decides otherwise.
			m_joinButton = find<UIButton>("Play");
			if (m_joinButton != null) {
				m_joinButton.GetComponent<UISprite>().alpha = 0;
				m_joinButton.enabled = false;

				// The delegate names the private join() method as a string, so renaming join()
				// breaks the click without a compile error.
				m_joinButton.onClick.Add(new EventDelegate(this, "join"));
			}

			m_indicatorRed = find<UISprite>("IndicatorRed");
			m_indicatorGreen = find<UISprite>("IndicatorGreen");
			m_indicatorBlue = find<UISprite>("IndicatorBlue");
			m_indicatorYellow = find<UISprite>("IndicatorYellow");
			m_indicatorWhite = find<UISprite>("IndicatorWhite");

			m_shineRed = find<UISprite>("RedShine");
			m_shineGreen = find<UISprite>("GreenShine");
			m_shineBlue = find<UISprite>("BlueShine");
			m_shineYellow = find<UISprite>("YellowShine");
			m_shineWhite = find<UISprite>("WhiteShine");

			m_timerTurn = find<UISprite>("TimerTurn");

			m_timerGame = find<UISprite>("TimerGame");

			// The back sprites are made fully visible so the empty part of each bar shows behind
			// the shrinking front sprite.
			m_initialTimerTurn = find<UISprite>("TimerTurnBack");

			if(m_initialTimerTurn != null)
			{
				m_initialTimerTurn.alpha = 1;
			}

			m_initialTimerGame = find<UISprite>("TimerGameBack");

			if(m_initialTimerGame != null)
			{
				m_initialTimerGame.alpha = 1;
			}

			m_timerTurnLabel = find<UILabel>("TimerTurnLabel");
			
			m_timerGameLabel = find<UILabel>("TimerGameLabel");

			m_avatarFrame = find<UISprite>("AvatarFrame");
		}

		#endregion

		/// <summary>
		/// Unlike isMyPlace(), this does not check for a null model.
		/// </summary>
		public bool isSelf() {
			return m_model.isMyPlace();
		}

		/// <summary>
		/// Join this instance.
		/// </summary>
		private void join() {
			// The seat number is read from the object name after its first five characters. For
			// example, a name like "Place3" gives "3", which LGCommon.stringToInt converts; a name
			// shorter than five characters makes Substring throw.
			m_game.gamePlayerEnterToPlace(LGCommon.stringToInt(gameObject.name.Substring(5)));
		}

		/// <summary>
		/// Repaints lamps and shines through setState() before anything else, which also refreshes
		/// spectator for the empty-seat branch below.
		/// </summary>
		public void update() {
			setState(m_model.m_state, m_model.m_light);

			// An initial time of 0 means that clock has no limit, so its bar is hidden.
			m_timerTurn.alpha = (m_model.initialTurnTime() == 0 ? 0 : 1);
			m_timerGame.alpha = (m_model.initialGameTime() == 0 ? 0 : 1);

			if (m_model.m_user != null) {
				if (m_joinButton != null) {
					m_joinButton.GetComponent<UISprite>().alpha = 0;
					m_joinButton.enabled = false;
				}

				// The avatar frame is shown only when the user view's own model also holds a user.
				if (m_user.m_model.m_user != null && m_avatarFrame != null) {
					m_avatarFrame.alpha = 1;
				}

				m_running = (m_model.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive);

				// When the seat is occupied but not Active, bars return to full length and running
				// pulses stop, so a finished turn leaves no half-drawn timer.
				if (!m_running) {
					m_timerTurnLabel.alpha = 0;
					m_timerGameLabel.alpha = 0;
					
					m_timerTurn.GetComponent<UIWidget>().width = m_initialTimerTurn.GetComponent<UIWidget>().width;
					m_timerTurn.transform.localPosition = m_initialTimerTurn.transform.localPosition;
					if (m_model.gameTime() == m_model.initialGameTime()) {
						m_timerGame.GetComponent<UIWidget>().width = m_initialTimerGame.GetComponent<UIWidget>().width;
						m_timerGame.transform.localPosition = m_initialTimerGame.transform.localPosition;
					}
					if (m_shineBlueAlpha) {
						m_shineBlueAlpha.enabled = false;
					}
					
					if (m_shineRedAlpha) {
						m_shineRedAlpha.enabled = false;
					}
					
					if (m_shineGreenAlpha) {
						m_shineGreenAlpha.enabled = false;
					}
					
					if (m_shineYellowAlpha) {
						m_shineYellowAlpha.enabled = false;
					}
					
					if (m_shineWhiteAlpha) {
						m_shineWhiteAlpha.enabled = false;
					}
				}
			} else {
				// Empty seat: no avatar frame, no time labels, and the join button only when
				// setState() just marked the seat joinable. The join button must exist on this
				// path.
				m_avatarFrame.alpha = 0;
				
				m_timerTurnLabel.alpha = 0;
				m_timerGameLabel.alpha = 0;
				
				if (spectator) {
					gameObject.GetComponent<UIWidget>().alpha = 1;
					
					m_joinButton.GetComponent<UISprite>().alpha = 1;
					m_joinButton.enabled = true;
				} else {
					m_joinButton.GetComponent<UISprite>().alpha = 0;
					m_joinButton.enabled = false;
				}
			}

			if (!isSelf() && !m_straight) {
			}
		}
		
		/// <summary>
		/// Lamps are on only for the matching light, and red, green and blue stay off in Occupy.
		/// Yellow also lights for OccupyVote. White lights for Occupy, Empty, EmptyJoin, Miss and
		/// MissEmpty, and for Light, Shine or Active with a white light. For example, Active with a
		/// green light gives green 1, white 0 and green shine 0.5.
		/// </summary>
		public void setState(LGMGamePlace.LGMGamePlaceState state, LGMGamePlace.LGMGamePlaceLight light) {
			m_indicatorRed.alpha = (light != LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupy ? 0 : 1);
			m_indicatorGreen.alpha = (light != LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupy ? 0 : 1);
			m_indicatorBlue.alpha = (light != LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightBlue || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupy ? 0 : 1);
			m_indicatorYellow.alpha = (light != LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow && state != LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupyVote ? 0 : 1);
			m_indicatorWhite.alpha = (state != LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupy 
			                          && state != LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmpty 
			                          && state != LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmptyJoin 
			                          && ((state != LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight 
			     && state != LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine 
			     && state != LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive) 
			    || light != LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite) 
			                          && (state != LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss 
			    && state != LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMissEmpty) ? 0 : 1);
			
			// A shine is at half alpha only while its light matches and the state is Active or
			// Shine. Yellow also glows during OccupyVote.
			m_shineRed.alpha = (light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed && (state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine) ? 0.5f : 0);
			m_shineGreen.alpha = (light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen && (state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine) ? 0.5f : 0);
			m_shineBlue.alpha = (light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightBlue && (state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine) ? 0.5f : 0);
			m_shineYellow.alpha = ((light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow && (state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine)) || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupyVote ? 0.5f : 0);
			m_shineWhite.alpha = (light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite && (state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine) ? 0.5f : 0);
			
			// Miss and MissEmpty dim the widget returned by find<UIWidget>() to half alpha; every
			// other state restores full alpha.
			this.find<UIWidget>().alpha = (state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss || state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMissEmpty ? 0.5f : 1);
			
			spectator = state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
		}

		/// <summary>
		/// Completion callbacks for the dimming tweens: each tweens the same sprite back up to 0.65
		/// over 0.25 s and stores the new tween so later code disables the one actually playing.
		/// </summary>
		protected void onTweenAlphaGreenEnd() {			
			m_shineGreenAlpha = TweenAlpha.Begin(UITweener.current.gameObject, 0.25f, 0.65f);
		}

		protected void onTweenAlphaYellowEnd() {			
			m_shineYellowAlpha = TweenAlpha.Begin(UITweener.current.gameObject, 0.25f, 0.65f);
		}
		
		protected void onTweenAlphaRedEnd() {			
			m_shineRedAlpha = TweenAlpha.Begin(UITweener.current.gameObject, 0.25f, 0.65f);
		}
		
		protected void onTweenAlphaBlueEnd() {			
			m_shineBlueAlpha = TweenAlpha.Begin(UITweener.current.gameObject, 0.25f, 0.65f);
		}

		protected void onTweenAlphaWhiteEnd() {			
			m_shineWhiteAlpha = TweenAlpha.Begin(UITweener.current.gameObject, 0.25f, 0.65f);
		}

		/// <summary>
		/// Three branches: a running place pulses its shines and redraws both clocks; a place in
		/// OccupyVote pulses only yellow; any other place stops all pulses and settles shines at a
		/// steady alpha.
		/// </summary>
		public void onTimer(LGEvent e) {
			if (m_running) {
				m_timerTurnLabel.alpha = 1;
				m_timerGameLabel.alpha = 1;
				
				// Only shines that setState() left visible pulse. Setting from after Begin makes
				// each pulse fall from 0.65 to 0.2 in 0.25 s, then the callback raises it again.
				if (m_shineGreen.alpha > 0) {
					m_shineGreenAlpha = TweenAlpha.Begin(m_shineGreen.gameObject, 0.25f, 0.2f);
					m_shineGreenAlpha.from = 0.65f;

					m_shineGreenAlpha.SetOnFinished(onTweenAlphaGreenEnd);
				}
				
				if (m_shineYellow.alpha > 0) {
					m_shineYellowAlpha = TweenAlpha.Begin(m_shineYellow.gameObject, 0.25f, 0.2f);
					m_shineYellowAlpha.from = 0.65f;
					
					m_shineYellowAlpha.SetOnFinished(onTweenAlphaYellowEnd);
				}
				
				if (m_shineRed.alpha > 0) {
					m_shineRedAlpha = TweenAlpha.Begin(m_shineRed.gameObject, 0.25f, 0.2f);
					m_shineRedAlpha.from = 0.65f;
					
					m_shineRedAlpha.SetOnFinished(onTweenAlphaRedEnd);
				}
				
				if (m_shineBlue.alpha > 0) {
					m_shineBlueAlpha = TweenAlpha.Begin(m_shineBlue.gameObject, 0.25f, 0.2f);
					m_shineBlueAlpha.from = 0.65f;
					
					m_shineBlueAlpha.SetOnFinished(onTweenAlphaBlueEnd);
				}

				if (m_shineWhite.alpha > 0) {
					m_shineWhiteAlpha = TweenAlpha.Begin(m_shineWhite.gameObject, 0.25f, 0.2f);
					m_shineWhiteAlpha.from = 0.65f;
					
					m_shineWhiteAlpha.SetOnFinished(onTweenAlphaWhiteEnd);
				}
				
				// The width follows the remaining share of time. With an initial width of 200, an
				// initial time of 60 and 15 left, the width is 50 and the bar moves left by
				// (200-50)/2 = 75 from the back sprite's x. With integer times, 65 left is
				// labelled 65/60 = 1 and 65%60 = "05", giving "1:05".
				if (m_model.turnTime() >= 0 && m_model.initialTurnTime() > 0) {
					Vector3 v = m_timerTurn.transform.localPosition;
					
					m_timerTurn.width = (int)(m_initialTimerTurn.width * ((float)m_model.turnTime() / (float)m_model.initialTurnTime()));
					v.x = m_initialTimerTurn.transform.localPosition.x - ((m_initialTimerTurn.width - m_timerTurn.width) / 2);
					
					m_timerTurn.transform.localPosition = v;
					
					m_timerTurnLabel.text = (m_model.turnTime() / 60).ToString()+":"+(m_model.turnTime() % 60).ToString("00");
				}

				// At zero or below, the bar and its label are hidden even if the width branch
				// above was skipped.
				m_timerTurn.alpha = (m_model.turnTime() <= 0 ? 0 : 1);
				m_timerTurnLabel.alpha = (m_model.turnTime() <= 0 ? 0 : 1);
				
				// Same proportional width, shift and minutes:seconds label as the turn clock,
				// computed from the game clock.
				if (m_model.gameTime() >= 0 && m_model.initialGameTime() > 0) {
					Vector3 v = m_timerGame.transform.localPosition;
					
					m_timerGame.width = (int)(m_initialTimerGame.width * ((float)m_model.gameTime() / (float)m_model.initialGameTime()));
					v.x = m_initialTimerGame.transform.localPosition.x - ((m_initialTimerGame.width - m_timerGame.width) / 2);
					
					m_timerGame.transform.localPosition = v;

					m_timerGameLabel.text = (m_model.gameTime() / 60).ToString()+":"+(m_model.gameTime() % 60).ToString("00");
				}

				m_timerGame.alpha = (m_model.gameTime() <= 0 ? 0 : 1);
				m_timerGameLabel.alpha = (m_model.gameTime() <= 0 ? 0 : 1);
			} else if (m_model.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupyVote) {
				if (m_shineBlueAlpha) {
					m_shineBlueAlpha.enabled = false;
				}
				
				if (m_shineRedAlpha) {
					m_shineRedAlpha.enabled = false;
				}
				
				if (m_shineGreenAlpha) {
					m_shineGreenAlpha.enabled = false;
				}
				
				if (m_shineWhiteAlpha) {
					m_shineWhiteAlpha.enabled = false;
				}

				m_shineGreen.alpha = 0;
				m_timerTurnLabel.alpha = 0;
				m_timerGameLabel.alpha = 0;

				m_shineYellow.alpha = 1;
				m_indicatorYellow.alpha = 1;
				
				m_shineYellowAlpha = TweenAlpha.Begin(m_shineYellow.gameObject, 0.25f, 0.2f);
				m_shineYellowAlpha.from = 0.65f;
				
				m_shineYellowAlpha.SetOnFinished(onTweenAlphaYellowEnd);
			} else {
				// Without a user, the yellow glow is cleared so an empty seat does not keep the
				// vote highlight.
				if (m_model.m_user == null) {
					m_shineYellow.alpha = 0;
				}
								
				if (m_shineBlueAlpha) {
					m_shineBlueAlpha.enabled = false;
				}
				
				if (m_shineRedAlpha) {
					m_shineRedAlpha.enabled = false;
				}
				
				if (m_shineGreenAlpha) {
					m_shineGreenAlpha.enabled = false;
				}

				if (m_shineYellowAlpha) {
					m_shineYellowAlpha.enabled = false;
				}

				if (m_shineWhiteAlpha) {
					m_shineWhiteAlpha.enabled = false;
				}
				
				m_timerTurnLabel.alpha = 0;
				m_timerGameLabel.alpha = 0;

				// Any shine still visible is set back to a steady 0.5, so a pulse stopped midway
				// does not leave it at an arbitrary alpha.
				m_shineRed.alpha = (m_shineRed.alpha == 0 ? 0 : 0.5f);
				m_shineGreen.alpha = (m_shineGreen.alpha == 0 ? 0 : 0.5f);
				m_shineBlue.alpha = (m_shineBlue.alpha == 0 ? 0 : 0.5f);
				m_shineYellow.alpha = (m_shineYellow.alpha == 0 ? 0 : 0.5f);
				m_shineWhite.alpha = (m_shineWhite.alpha == 0 ? 0 : 0.5f);
			}
		}
		
		#endregion

		/// <summary>
		/// Incoming data goes to the subclass hook unchanged; the base class does not read it.
		/// </summary>
		public void receive(LGData data) {
			onReceive(data);
		}

		/// <summary>
		/// Ons the receive.
		/// </summary>
		/// <param name="data">Data.</param>
		protected virtual void onReceive(LGData data) {
		}

		/// <summary>
		/// Timeout and voting notifications forward their subject or event to hooks without
		/// touching the display.
		/// </summary>
		public void turnTimeIsUpForPlace() {
			onTurnTimeIsUpForPlace();
		}
		
		protected virtual void onTurnTimeIsUpForPlace() {
		}

		public void gameTimeIsUpForPlace() {
			onGameTimeIsUpForPlace();
		}
		
		protected virtual void onGameTimeIsUpForPlace() {
		}

		public void votingStarted(string subject) {
			onVotingStarted(subject);
		}
		
		protected virtual void onVotingStarted(string subject) {
		}

		public void votingAccept(string subject) {
			onVotingAccept(subject);
		}
		
		protected virtual void onVotingAccept(string subject) {
		}

		public void votingSuccessful(string subject) {
			onVotingSuccessful(subject);
		}
		
		protected virtual void onVotingSuccessful(string subject) {
		}
		
		public void votingFailed(string subject) {
			onVotingFailed(subject);
		}
		
		protected virtual void onVotingFailed(string subject) {
		}

		/// <summary>
		/// Loads the recover data.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="immediate">If set to <c>true</c> immediate.</param>
		public void loadRecoverData(LGData data, bool immediate) {
			onLoadRecoverData(data, immediate);
		}

		/// <summary>
		/// Ons the load recover data.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="immediate">If set to <c>true</c> immediate.</param>
		protected virtual void onLoadRecoverData(LGData data, bool immediate) {
		}
	}
}
