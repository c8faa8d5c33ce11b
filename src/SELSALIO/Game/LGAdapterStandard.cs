/*
 * Connects one game object (m_game) with the server session for one table (m_table). The game
 * calls the public game* methods, which check guards and then add or enter states in
 * m_adapterMachine. Handlers bound to those states send the server requests. Replies come back
 * through the receiveMsg* methods and pushed table events through the receiveCmd* methods, and
 * both end in the game's root* callbacks. A second machine, m_connectionMachine, records the local
 * user's role (waiter with creator, non-creator and chooser sub-states, player, watcher), and most
 * calls are gated on it. createGame or wakeGame must run first: they start the timer behind
 * onTimer and add client_ready, which begins the handshake client_ready, intention, convention,
 * context; games implementing ILGGameDistributed1 then get save, load, random, shuffle, packet and
 * voting traffic, the others round and turn traffic through ILGGameCentralized1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Session;

namespace SELSALIO.Game
{
	/// <summary>
	/// One class serves both game kinds; isDistributedGame decides at runtime, from the type of
	/// m_game, which states are registered and which pushed server commands are subscribed.
	/// </summary>
	public class LGAdapterStandard : LGObject, ILGAdapter, ILGAdapterStandardCentralized, ILGAdapterStandardDistributed
	{
		private static string state_adapter_default			               = "state_adapter_default";						// Start adapter's state.
		private static string state_adapter_game_loaded			           = "state_adapter_game_loaded";					
		private static string state_adapter_client_ready		               = "state_adapter_client_ready";	
		private static string state_adapter_intention						   = "state_adapter_intention";						
		/// <summary>
		/// receiveMsgClientReady adds exactly one of these two convention states, depending on
		/// whether the server reply holds a convention node, and the one present decides whether
		/// the creator or the non-creator state follows.
		/// </summary>
		private static string state_adapter_there_is_no_convention             = "state_adapter_there_is_no_convention";
		private static string state_adapter_creator				               = "state_adapter_creator";
		private static string state_adapter_apply_convention	               = "state_adapter_apply_convention";
		private static string state_adapter_convention_has_already_been_applied = "state_adapter_convention_has_already_been_applied";
		private static string state_adapter_non_creator			               = "state_adapter_non_creator";
		private static string state_adapter_context				               = "state_adapter_context";
		/// <summary>
		/// Role-change states: each carries a handler that sends the matching server request. The
		/// two *_to_player handlers cast their argument to int as the wanted place id, so goToState
		/// must pass an int for them.
		/// </summary>
		private static string state_adapter_waiter_to_player	               = "state_adapter_waiter_to_player";
		private static string state_adapter_waiter_to_watcher	               = "state_adapter_waiter_to_watcher";
		private static string state_adapter_watcher_to_player	               = "state_adapter_watcher_to_player";
		private static string state_adapter_player_to_watcher	               = "state_adapter_player_to_watcher";
		private static string state_adapter_game_ready			               = "state_adapter_game_ready";
		/// <summary>
		/// Added by receiveCmdGameOffer; gameAccept only acts while it is present, and playerDel
		/// turns a pending offer back into game_ready.
		/// </summary>
		private static string state_adapter_game_offer			               = "state_adapter_game_offer";
		private static string state_adapter_game_accept			               = "state_adapter_game_accept";
		private static string state_adapter_game_run			               = "state_adapter_game_run";
		/// <summary>
		/// The round and turn states are registered only for centralized games; distributed games
		/// get the save, load, random, shuffle and packet states instead.
		/// </summary>
		private static string state_adapter_round_offer			               = "state_adapter_round_offer";
		private static string state_adapter_round_accept		               = "state_adapter_round_accept";
		private static string state_adapter_round_decline		               = "state_adapter_round_decline";
		private static string state_adapter_round_run			               = "state_adapter_round_run";
		private static string state_adapter_round_end			               = "state_adapter_round_end";
		private static string state_adapter_save_recover_data	               = "state_adapter_save_recover_data";
		private static string state_adapter_load_recover_data	               = "state_adapter_load_recover_data";
		private static string state_adapter_game_packet			               = "state_adapter_game_packet";
		private static string state_adapter_random				               = "state_adapter_random";
		private static string state_adapter_shuffle				               = "state_adapter_shuffle";
		private static string state_adapter_voting				               = "state_adapter_voting";
		/// <summary>
		/// Added when a voting request is approved, when a voting_request command arrives, or when
		/// a rejoined table reports a voting state; accept, decline and drop calls require it.
		/// </summary>
		private static string state_adapter_voting_in_progress	               = "state_adapter_voting_in_progress";
		private static string state_adapter_turn_offer			               = "state_adapter_turn_offer";
		private static string state_adapter_turn_make			               = "state_adapter_turn_make";
		private static string state_adapter_game_end			               = "state_adapter_game_end";						// Final adapter's state.
		/// <summary>
		/// Once the adapter is in game_drop, nearly every public call returns early and isDestroyed
		/// reports true.
		/// </summary>
		private static string state_adapter_game_drop			               = "state_adapter_game_drop";
		private static string state_adapter_error				               = "state_adapter_error";						// Error adapter's state.

		// Start user's state.
		private static string state_user_default                   = "state_user_default";
		// Group of states of waiters:
		private static string state_user_waiter                    = "state_user_waiter";
		/// <summary>
		/// These sub-states are added next to state_user_waiter rather than replacing it; destroy
		/// and receiveMsgContext read them to choose which leave callback the game receives.
		/// </summary>
		private static string state_user_creator_enter		       = "state_user_creator_enter";
		private static string state_user_creator_leave		       = "state_user_creator_leave";
		private static string state_user_non_creator_enter         = "state_user_non_creator_enter";
		private static string state_user_non_creator_leave         = "state_user_non_creator_leave";
		private static string state_user_chooser_enter		       = "state_user_chooser_enter";
		private static string state_user_chooser_leave		       = "state_user_chooser_leave";
		// Group of states of players:
		private static string state_user_player_enter		       = "state_user_player_enter";
		private static string state_user_player_leave		       = "state_user_player_leave";
		// Group of states of watchers:
		private static string state_user_watcher_enter		       = "state_user_watcher_enter";
		private static string state_user_watcher_leave		       = "state_user_watcher_leave";

		/// <summary>
		/// The server sends 1 (player) or 2 (watcher). gameIntention lets the game turn a server 1
		/// into 1 (choose a place) or 3 (placed automatically) and only confirms a server 2 as 2.
		/// Because playerServerIntention and playerPlaceDefaultSelectIntention are both 1, an
		/// intention the game never refines counts as choose a place in receiveMsgContext.
		/// </summary>
		private static int playerServerIntention       = 1;
		private static int watcherServerIntention      = 2;
		private static int playerPlaceDefaultSelectIntention   = 1;
		/// <summary>
		/// With 3, receiveMsgContext calls gamePlayerEnterToPlace() straight away with place -1,
		/// skipping the chooser step.
		/// </summary>
		private static int playerPlaceAutoSelectIntention      = 3;
		private static int watcherIntention            = 2;

		/// <summary>
		/// Static, so every adapter instance shares it. onTimer measures the time since the
		/// previous tick against it in LGCommon.now() units. createGame and wakeGame reset it, so
		/// the first tick does not count time spent before the timer was scheduled.
		/// </summary>
		public static long g_time;

		/// <summary>
		/// With this constructor both state machines stay null, so createGame and
		/// emulateCreationGame return true without creating a game.
		/// </summary>
		public LGAdapterStandard() : base()
		{
		}
		/// <summary>
		/// The handle is only logged; the table and the game are supplied later by createGame.
		/// </summary>
		public LGAdapterStandard(string handle) : base()
		{
			logMsg(MethodBase.GetCurrentMethod().Name + " for handle " + handle);

			m_game = null;
			m_gameId = 0;
			m_table = null;
			m_view = null;

			m_adapterMachine = new LGStateMachine("Adapter StateMachine");
			m_connectionMachine = new LGStateMachine("Connection StateMachine");
			m_intention = 0;
			m_selfId = 0;
			// Stays true until receiveMsgClientReady reads the server's game_version. It changes
			// where receiveCmdVotingRequest looks for the voting data.
			m_isTheLatestServer = true;
			m_shouldChangeOrder = false;
		}

		/// <summary>
		/// Returns false when the table handle names no supported game or the factory returns null,
		/// and true once the game exists and the handshake has started.
		/// </summary>
		public bool createGame(LGMTable table, LGSGame view)
		{
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");

			if (m_adapterMachine == null)
			{
				return true;
			}
			if (m_connectionMachine == null)
			{
				return true;
			}

			if (!LGGames.isSupportedGame(table.m_handle))
			{
				return false;
			}

			m_game = LGGames.createGame(table.m_handle);
			if (m_game == null)
			{
				return false;
			}
			m_game.rootView(view);

			// Drops every event subscription and schedule held by this adapter, so a repeated
			// createGame leaves no second timer and no stale table command handlers behind.
			LGApplication.app().manager().eventUnsignAll(this);
			LGApplication.app().manager().eventUnscheduleAll(this);

			// m_table must be set before clearAllTimers, which does nothing without a table.
			// m_game must be set before createStateLibrary, which asks isDistributedGame.
			m_table = table;
			m_view = view;
			createStateLibrary();
			clearAllTimers();
			eventSign("adapter_game_timer", onTimer);
			// onTimer works out its own elapsed time from g_time, so it does not rely on the
			// scheduled interval being exact.
			eventSchedule("adapter_game_timer", 0, 250, 250, this);
			g_time = LGCommon.now();
			m_game.rootCreate(this);

			// Added last, after the game's rootCreate. The handler bound to client_ready in
			// createStateLibrary sends the client_ready request, and its reply drives the rest of
			// the handshake.
			m_adapterMachine.addState(state_adapter_client_ready);
			return true;
		}

		/// <summary>
		/// Suspends the game without discarding it. Event handlers and the timer are removed, both
		/// machines restart from their default states, and m_game and m_table are kept so wakeGame
		/// can resume.
		/// </summary>
		public void sleepGame()
		{
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");

			// This unsubscribe runs before the checks below, so it happens even for a game that
			// was never created.
			LGApplication.app().manager().eventUnsignAll(this);
			LGApplication.app().manager().eventUnscheduleAll(this);

			// If the adapter is still in the default state the handshake never progressed, so
			// there is nothing to reset.
			if (m_adapterMachine.checkState(state_adapter_default))
			{
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> <color=red><b>Uncreated game!</b></color>");
				return;
			}

			if ((m_table == null) || (m_game == null))
			{
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> <color=red><b>Uncreated game!</b></color>");
				return;
			}

			m_adapterMachine.restartMachine();
			m_adapterMachine.startState(state_adapter_default);
			m_connectionMachine.restartMachine();
			m_connectionMachine.startState(state_user_default);

			clearAllTimers();
			m_game.rootSleep();
		}

		/// <summary>
		/// Resumes after sleepGame with the state library built by createGame. It re-subscribes the
		/// timer, lets the game recreate itself and adds client_ready again, so the whole handshake
		/// is repeated with the server.
		/// </summary>
		public bool wakeGame()
		{
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");

			if ((m_table == null) || (m_game == null))
			{
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> <color=red><b>Uncreated game!</b></color>");
				// Without a table or game the adapter moves to game_drop, so isDestroyed reports
				// true and later calls are ignored.
				m_adapterMachine.goToState(state_adapter_game_drop);
				return false;
			}

			eventSign("adapter_game_timer", onTimer);
			eventSchedule("adapter_game_timer", 0, 250, 250, this);
			g_time = LGCommon.now();
			m_game.rootCreate(this);

			m_adapterMachine.addState(state_adapter_client_ready);
			return true;
		}

		public void hardButtonPress()
		{
			if (m_game != null)
			{
				m_game.rootHardButton();
			}
		}

		/// <summary>
		/// Same setup as createGame but with no timer and no client_ready. The user is made a
		/// waiter with intention 1, and the adapter jumps straight to the creator state, whose
		/// handler calls creatorEnter. m_gameId and m_selfId are not read from the server on this
		/// path.
		/// </summary>
		public bool emulateCreationGame(LGMTable table, LGSGame view)
		{
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");

			if (m_adapterMachine == null)
			{
				return true;
			}
			if (m_connectionMachine == null)
			{
				return true;
			}

			if (!LGGames.isSupportedGame(table.m_handle))
			{
				return false;
			}

			m_game = LGGames.createGame(table.m_handle);
			if (m_game == null)
			{
				return false;
			}

			m_game.rootView(view);

			LGApplication.app().manager().eventUnsignAll(this);
			LGApplication.app().manager().eventUnscheduleAll(this);

			m_table = table;
			m_view = view;
			createStateLibrary();
			clearAllTimers();

			m_game.rootCreate(this);

			// Intention 1 is the value receiveMsgContext treats as choose a place if the handshake
			// later reaches context.
			m_intention = playerPlaceDefaultSelectIntention;
			m_connectionMachine.goToState(state_user_waiter);
			m_adapterMachine.goToState(state_adapter_creator);
			return true;
		}

		public bool isCreated()
		{
			return (m_game != null);
		}

		public void showGame()
		{
			if (m_game != null)
			{
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
				m_game.rootShow();
			}
		}

		public void hideGame()
		{
			if (m_game != null)
			{
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
				m_game.rootHide();
			}
		}

		/// <summary>
		/// Repeated calls do nothing: a null machine or an adapter already in game_drop returns at
		/// once. down is passed unchanged to the game's rootDestroy.
		/// </summary>
		public void destroy(bool down)
		{
			if (m_adapterMachine == null)
			{
				return;
			}
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");

			clearAllTimers();
			LGApplication.app().manager().eventUnsignAll(this);
			LGApplication.app().manager().eventUnscheduleAll(this);

			// Entering game_drop before calling into the game means that any game* call the game
			// makes from its leave callbacks hits the game_drop guards and returns.
			m_adapterMachine.goToState(state_adapter_game_drop);

			if (m_game == null)
			{
				return;
			}

			// The leave callback depends on the role: a creator gets rootCreatorLeave, a chooser
			// rootWaiterLeave, a player rootPlayerLeave and a watcher rootWatcherLeave. A
			// non-creator waiter or a user with no role gets none. delState here both tests for
			// creator_enter and removes it.
			if (m_connectionMachine.findState(state_user_waiter))
			{
				if (m_connectionMachine.delState(state_user_creator_enter))
				{
					m_game.rootCreatorLeave(null);
				}
				else if (m_connectionMachine.findState(state_user_non_creator_enter))
				{
				}
				else if (m_connectionMachine.findState(state_user_chooser_enter))
				{
					m_game.rootWaiterLeave(null);
				}
			}
			else if (m_connectionMachine.checkState(state_user_player_enter))
			{
				m_game.rootPlayerLeave(null);
			}
			else if (m_connectionMachine.checkState(state_user_watcher_enter))
			{
				m_game.rootWatcherLeave(null);
			}

			m_game.rootDestroy(down);

			// Every field returns to its constructor value except the machines, which become null.
			// From then on isDestroyed is true and createGame on this instance returns true
			// without creating a game.
			m_game = null;
			m_gameId = 0;
			m_table = null;
			m_view = null;
			m_adapterMachine = null;
			m_connectionMachine = null;
			m_intention = 0;
			m_selfId = 0;
			m_isTheLatestServer = true;
			m_shouldChangeOrder = false;
		}

		/// <summary>
		/// True after destroy, because the machines are null, and after any move to game_drop, such
		/// as wakeGame without a table.
		/// </summary>
		public bool isDestroyed()
		{
			return (m_adapterMachine == null) || m_adapterMachine.checkState(state_adapter_game_drop);
		}

		/// <summary>
		/// Resets the timers of every place through LGMPlace. Before createGame or after destroy
		/// there is no table, and it does nothing.
		/// </summary>
		private void clearAllTimers()
		{
			if (m_table == null)
			{
				return;
			}

			foreach (LGMPlace p in m_table.m_places)
			{
				p.clearAllTimers();
			}
		}

		/// <summary>
		/// Same loop as clearAllTimers but calls each place's clearCurrentTimers; receiveCmdGameEnd
		/// uses it.
		/// </summary>
		private void clearCurrentTimers()
		{
			if (m_table == null)
			{
				return;
			}

			foreach (LGMPlace p in m_table.m_places)
			{
				p.clearCurrentTimers();
			}
		}

		/// <summary>
		/// Every distributed-versus-centralized branch in the class goes through this test; with no
		/// game it returns false.
		/// </summary>
		private bool isDistributedGame()
		{
			return (m_game is ILGGameDistributed1);
		}

		/// <summary>
		/// Rebuilds both machines' state libraries from scratch and leaves each machine in its
		/// default state. It must run after m_game is set, because the distributed test decides
		/// which states are registered. Stable states take an optional LGCallback handler; the
		/// handler's argument is the object passed to addState or goToState for that state, as
		/// gameApplyConvention passing the convention shows.
		/// </summary>
		private void createStateLibrary()
		{
			m_adapterMachine.clear();

			LGStableState stable;
			System.Action<object> handler;
			
			stable = m_adapterMachine.addStableStateToLibrary(state_adapter_default);
			LGStableState game_loaded = m_adapterMachine.addStableStateToLibrary(state_adapter_game_loaded);

			handler = delegate (object o)
			{
				sendClientReady();
			};
			// This handler sends the first request of the handshake when createGame or wakeGame
			// adds client_ready.
			LGStableState client_ready = m_adapterMachine.addStableStateToLibrary(state_adapter_client_ready, LGCallback.lgCallback(this, handler), 2);

			LGStableState intention = m_adapterMachine.addStableStateToLibrary(state_adapter_intention, 2);
			LGStableState there_is_no_convention = m_adapterMachine.addStableStateToLibrary(state_adapter_there_is_no_convention);

			handler = delegate (object o)
			{
				creatorEnter();
			};
			LGStableState creator = m_adapterMachine.addStableStateToLibrary(state_adapter_creator, LGCallback.lgCallback(this, handler));

			// creator is registered against the states default, game_loaded, client_ready,
			// intention and there_is_no_convention. createGame, gameLoaded and
			// receiveMsgClientReady supply them, so the creator path needs the game to report
			// loading and the server to report no convention.
			List<LGStableState> forward = new List<LGStableState>{ stable, game_loaded, client_ready, intention, there_is_no_convention };
			m_adapterMachine.addUnstableStateToLibrary(forward, creator);

			handler = delegate (object o)
			{
				sendApplyConvention(o as LGData);
			};
			m_adapterMachine.addStableStateToLibrary(state_adapter_apply_convention, LGCallback.lgCallback(this, handler), 2);

			LGStableState convention_has_already_been_applied = m_adapterMachine.addStableStateToLibrary(state_adapter_convention_has_already_been_applied);

			handler = delegate (object o)
			{
				nonCreatorEnter();
			};
			LGStableState non_creator = m_adapterMachine.addStableStateToLibrary(state_adapter_non_creator, LGCallback.lgCallback(this, handler));

			// The non-creator path uses the same list with convention_has_already_been_applied in
			// place of there_is_no_convention. Its handler skips the convention step and goes
			// straight to context.
			forward = new List<LGStableState>{ stable, game_loaded, client_ready, intention, convention_has_already_been_applied };
			m_adapterMachine.addUnstableStateToLibrary(forward, non_creator);

			handler = delegate (object o)
			{
				sendContext();
			};
			m_adapterMachine.addStableStateToLibrary(state_adapter_context, LGCallback.lgCallback(this, handler), 2);
			handler = delegate (object o)
			{
				sendWaiterToPlayer((int)o);
			};
			m_adapterMachine.addStableStateToLibrary(state_adapter_waiter_to_player, LGCallback.lgCallback(this, handler), 2);
			handler = delegate (object o)
			{
				sendWaiterToWatcher();
			};
			m_adapterMachine.addStableStateToLibrary(state_adapter_waiter_to_watcher, LGCallback.lgCallback(this, handler), 2);
			handler = delegate (object o)
			{
				sendWatcherToPlayer((int)o);
			};
			m_adapterMachine.addStableStateToLibrary(state_adapter_watcher_to_player, LGCallback.lgCallback(this, handler), 2);
			handler = delegate (object o)
			{
				sendPlayerToWatcher();
			};
			m_adapterMachine.addStableStateToLibrary(state_adapter_player_to_watcher, LGCallback.lgCallback(this, handler), 2);

			handler = delegate (object o)
			{
				sendGameReady();
			};
			m_adapterMachine.addStableStateToLibrary(state_adapter_game_ready, LGCallback.lgCallback(this, handler), 2);
			m_adapterMachine.addStableStateToLibrary(state_adapter_game_offer);
			handler = delegate (object o)
			{
				sendGameAccept();
			};
			m_adapterMachine.addStableStateToLibrary(state_adapter_game_accept, LGCallback.lgCallback(this, handler), 2);
			m_adapterMachine.addStableStateToLibrary(state_adapter_game_run);

			// Distributed-only states. Their handlers are triggered from gameSaveRecoverData,
			// gameLoadRecoverData, gameRandom, gameShuffle, gameSend and gameSendAll.
			if (isDistributedGame())
			{
				handler = delegate (object o)
				{
					sendSaveRecoverData(o as LGData);
				};
				m_adapterMachine.addStableStateToLibrary(state_adapter_save_recover_data, LGCallback.lgCallback(this, handler));
				handler = delegate (object e)
				{
					sendLoadRecoverData();
				};
				m_adapterMachine.addStableStateToLibrary(state_adapter_load_recover_data, LGCallback.lgCallback(this, handler), 2);
				handler = delegate (object o)
				{
					sendRandom(o as List<int>);
				};
				m_adapterMachine.addStableStateToLibrary(state_adapter_random, LGCallback.lgCallback(this, handler), 2);
				handler = delegate (object o)
				{
					sendShuffle((int)o);
				};
				m_adapterMachine.addStableStateToLibrary(state_adapter_shuffle, LGCallback.lgCallback(this, handler), 2);
				handler = delegate (object o)
				{
					sendGamePacket(o as List<object>);
				};
				m_adapterMachine.addStableStateToLibrary(state_adapter_game_packet, LGCallback.lgCallback(this, handler));
			}
			else
			{
				// Centralized-only states. round_offer, round_run, round_end and turn_offer carry
				// no handler and are added by pushed server commands.
				m_adapterMachine.addStableStateToLibrary(state_adapter_round_offer);
				handler = delegate (object o)
				{
					sendRoundAccept();
				};
				m_adapterMachine.addStableStateToLibrary(state_adapter_round_accept, LGCallback.lgCallback(this, handler), 2);
				handler = delegate (object o)
				{
					sendRoundDecline();
				};
				m_adapterMachine.addStableStateToLibrary(state_adapter_round_decline, LGCallback.lgCallback(this, handler), 2);
				m_adapterMachine.addStableStateToLibrary(state_adapter_round_run);
				m_adapterMachine.addStableStateToLibrary(state_adapter_round_end);

				m_adapterMachine.addStableStateToLibrary(state_adapter_turn_offer);
				handler = delegate (object o)
				{
					sendTurnMake(o as LGData);
				};
				m_adapterMachine.addStableStateToLibrary(state_adapter_turn_make, LGCallback.lgCallback(this, handler));
			}

			// Shared by both kinds. voting is present while a voting request or answer awaits its
			// reply, and the reply handler removes it.
			m_adapterMachine.addStableStateToLibrary(state_adapter_voting, 2);
			m_adapterMachine.addStableStateToLibrary(state_adapter_voting_in_progress);
			m_adapterMachine.addStableStateToLibrary(state_adapter_game_end);
			m_adapterMachine.addStableStateToLibrary(state_adapter_game_drop);
			m_adapterMachine.addStableStateToLibrary(state_adapter_error);

			// The connection machine has no handlers; it only records the user's role for the
			// guards in this class.
			m_connectionMachine.clear();
			m_connectionMachine.addStableStateToLibrary(state_user_default);
			m_connectionMachine.addStableStateToLibrary(state_user_waiter);
			m_connectionMachine.addStableStateToLibrary(state_user_creator_enter);
			m_connectionMachine.addStableStateToLibrary(state_user_creator_leave);
			m_connectionMachine.addStableStateToLibrary(state_user_non_creator_enter);
			m_connectionMachine.addStableStateToLibrary(state_user_non_creator_leave);
			m_connectionMachine.addStableStateToLibrary(state_user_chooser_enter);
			m_connectionMachine.addStableStateToLibrary(state_user_chooser_leave);
			m_connectionMachine.addStableStateToLibrary(state_user_player_enter);
			m_connectionMachine.addStableStateToLibrary(state_user_player_leave);
			m_connectionMachine.addStableStateToLibrary(state_user_watcher_enter);
			m_connectionMachine.addStableStateToLibrary(state_user_watcher_leave);

			m_adapterMachine.startState(state_adapter_default);
			m_connectionMachine.startState(state_user_default);
		}

		/// <summary>
		/// Decides whether places are renumbered locally, so players fill places 1, 2, 3 in order
		/// instead of keeping the server's place ids. The result is false for distributed games and
		/// for the two game ids named by the constants below, and true for any other centralized
		/// game; for example, a centralized game with id 5 gets true. It must run after m_gameId is
		/// known, as receiveMsgClientReady ensures.
		/// </summary>
		private void setShouldChangeOrder()
		{
			m_shouldChangeOrder = false;

			if (isDistributedGame())
			{
				return;
			}

			const int glossyGameId = 16;
			if (m_gameId == glossyGameId)
			{
				return;
			}

			const int buraGameId = 80;
			if (m_gameId == buraGameId)
			{
				return;
			}

			m_shouldChangeOrder = true;
		}

		/// <summary>
		/// Unlike the getters that follow, this one has no null check, so it needs a table set by
		/// createGame or emulateCreationGame.
		/// </summary>
		public string handle()
		{
			return m_table.m_handle;
		}
		/// <summary>
		/// Room, table, bet and fee read as 0 while no table is set.
		/// </summary>
		public int roomId()
		{
			if (m_table == null)
			{
				return 0;
			}
			return m_table.m_room;
		}
		public int tableId()
		{
			if (m_table == null)
			{
				return 0;
			}
			return m_table.m_id;
		}
		public int gameId()
		{
			return m_gameId;
		}
		public int gameBet()
		{
			if (m_table == null)
			{
				return 0;
			}
			return m_table.m_bet;
		}
		public int gameFee()
		{
			if (m_table == null)
			{
				return 0;
			}
			return m_table.m_fee;
		}
		public bool isTheLatestServer()
		{
			return m_isTheLatestServer;
		}
		/// <summary>
		/// A dropped adapter reports false whatever other states are present.
		/// </summary>
		public bool isGameRun()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return false;
			}
			return m_adapterMachine.findState(state_adapter_game_run);
		}
		/// <summary>
		/// Requires game_run as well as round_run. round_run is only ever added for centralized
		/// games, so this is always false for distributed ones.
		/// </summary>
		public bool isRoundRun()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return false;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return false;
			}
			return m_adapterMachine.findState(state_adapter_round_run);
		}
		/// <summary>
		/// The place accessors read m_table directly and need it set.
		/// </summary>
		public LGMPlace place(int pid)
		{
			return m_table.placeById(pid);
		}
		public int placeCount()
		{
			return m_table.m_places.Count;
		}
		public int placeOccupiedCount()
		{
			return m_table.m_placeOccupied;
		}
		public int placeFreeCount()
		{
			return m_table.m_placeFree;
		}

		/// <summary>
		/// Accepted only while default is present. It adds game_loaded, which both the creator and
		/// the non-creator transitions are registered against.
		/// </summary>
		public void gameLoaded()
		{
			if (!m_adapterMachine.findState(state_adapter_default))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");

			m_adapterMachine.addState(state_adapter_game_loaded);
		}

		/// <summary>
		/// Lets the game confirm or refine the server's intention, only during the intention stage
		/// and while the user is still a waiter. Allowed pairs, with m_intention holding the server
		/// value: server 1 with argument 1 or 3, server 2 with argument 2. Example: the server sent
		/// 1 and the game passes 3, so m_intention becomes 3 and receiveMsgContext later seats the
		/// user automatically. A second call passing 1 is then refused because m_intention is no
		/// longer 1. Refusals are only logged and no step is taken.
		/// </summary>
		public void gameIntention(int intention)
		{
			if (!m_adapterMachine.findState(state_adapter_intention))
			{
				return;
			}
			if (!m_connectionMachine.findState(state_user_waiter))
			{
				return;
			}

			if (intention == playerPlaceDefaultSelectIntention)
			{
				if (m_intention != playerServerIntention)
				{
					logMsg(MethodBase.GetCurrentMethod().Name + " invalid intention!");
					return;
				}
				m_intention = playerPlaceDefaultSelectIntention;
			}
			else if (intention == playerPlaceAutoSelectIntention)
			{
				if (m_intention != playerServerIntention)
				{
					logMsg(MethodBase.GetCurrentMethod().Name + " invalid intention!");
					return;
				}
				m_intention = playerPlaceAutoSelectIntention;
			}
			else if (intention == watcherIntention)
			{
				if (m_intention != watcherServerIntention)
				{
					logMsg(MethodBase.GetCurrentMethod().Name + " invalid intention!");
					return;
				}
				m_intention = watcherIntention;
			}
			else
			{
				logMsg(MethodBase.GetCurrentMethod().Name + " invalid intention!");
				return;
			}

			// The intention state advances only after a valid answer.
			m_adapterMachine.doStepForState(state_adapter_intention);
		}

		/// <summary>
		/// Only the creator may submit a convention. It becomes the argument of the
		/// apply_convention handler, which sends it to the server.
		/// </summary>
		public void gameApplyConvention(LGData convention)
		{
			if (!m_adapterMachine.findState(state_adapter_creator))
			{
				return;
			}

			m_adapterMachine.goToState(state_adapter_apply_convention, convention);
		}

		/// <summary>
		/// -1 is the same place id that the renumbering path sends.
		/// </summary>
		public void gamePlayerEnterToPlace()
		{
			gamePlayerEnterToPlace(-1);
		}

		/// <summary>
		/// Requests a seat for either role that may take one: a waiter whose intention is 1 or 3,
		/// or a watcher. A current player, a dropped adapter, or a waiter whose intention has been
		/// reset to 0 sends nothing.
		/// </summary>
		public void gamePlayerEnterToPlace(int pid)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			// With local renumbering the client's place ids do not match the server's, so the
			// wanted place is replaced; for example, a request for place 2 is sent as -1.
			if (m_shouldChangeOrder)
			{
				logMsg(MethodBase.GetCurrentMethod().Name + " CHANGED user - " + m_selfId + ", wanted place from - " + pid + " to - -1");
				pid = -1;
			}

			if (m_connectionMachine.findState(state_user_waiter))
			{
				if ((m_intention == playerPlaceDefaultSelectIntention) || (m_intention == playerPlaceAutoSelectIntention))
				{
					m_adapterMachine.goToState(state_adapter_waiter_to_player, pid);
				}
			}
			else if (m_connectionMachine.checkState(state_user_watcher_enter))
			{
				m_adapterMachine.goToState(state_adapter_watcher_to_player, pid);
			}
		}

		/// <summary>
		/// Counterpart of gamePlayerEnterToPlace for watching. A waiter with intention 2 or a
		/// current player may switch; an existing watcher or a dropped adapter does nothing.
		/// </summary>
		public void gameWatcherEnter()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (m_connectionMachine.checkState(state_user_watcher_enter))
			{
				return;
			}

			if (m_connectionMachine.findState(state_user_waiter))
			{
				if (m_intention == watcherIntention)
				{
					m_adapterMachine.goToState(state_adapter_waiter_to_watcher);
				}
			}
			else if (m_connectionMachine.checkState(state_user_player_enter))
			{
				m_adapterMachine.goToState(state_adapter_player_to_watcher);
			}
		}

		/// <summary>
		/// Accepting needs a pending game offer and a seated player; the game_accept handler sends
		/// the request.
		/// </summary>
		public void gameAccept()
		{
			if (!m_adapterMachine.findState(state_adapter_game_offer))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_game_accept);
		}

		/// <summary>
		/// Only a player in a running game may save. The data reaches the save_recover_data handler
		/// as its argument.
		/// </summary>
		public void gameSaveRecoverData(LGData data)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			// The state is added and removed at once, so its handler runs for this call and
			// nothing stays behind; the next save adds the state afresh. gameSend, gameSendAll and
			// gameTurnMake use the same pair.
			m_adapterMachine.addState(state_adapter_save_recover_data, data);
			m_adapterMachine.delState(state_adapter_save_recover_data);
		}

		/// <summary>
		/// Unlike saving, any role may load in a running game. The state stays until
		/// receiveMsgLoadRecoverData removes it.
		/// </summary>
		public void gameLoadRecoverData()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_load_recover_data);
		}

		/// <summary>
		/// Sends data addressed to one user, and only players may do so. The two-item list tells
		/// sendGamePacket to add the target user's id.
		/// </summary>
		public void gameSend(LGData data, LGMUser u)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			List<object> array = new List<object>{ data, u };
			m_adapterMachine.addState(state_adapter_game_packet, array);
			m_adapterMachine.delState(state_adapter_game_packet);
		}

		/// <summary>
		/// Broadcast variant with no role check. The one-item list makes sendGamePacket leave out
		/// the target id.
		/// </summary>
		public void gameSendAll(LGData data)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_game_packet, new List<object>{data});
			m_adapterMachine.delState(state_adapter_game_packet);
		}

		/// <summary>
		/// Asks the server for random numbers; sendRandom reads the list in this order, size first,
		/// then max. The random state is removed only when the reply arrives.
		/// </summary>
		public void gameRandom(int size, int max)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			List<int> array = new List<int>{ size, max };
			m_adapterMachine.addState(state_adapter_random, array);
		}

		/// <summary>
		/// The shuffle state, like random, stays until receiveMsgShuffle clears it.
		/// </summary>
		public void gameShuffle(int size)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_shuffle, size);
		}

		/// <summary>
		/// Starts a vote on a subject. The request is a data root whose child data node carries the
		/// subject attribute and the results node; for example, gameVotingDraw(results) sends the
		/// subject draw. voting is added first; receiveMsgVotingRequest clears it and adds
		/// voting_in_progress on success.
		/// </summary>
		public void gameVoting(LGData results, string subject)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_voting);
			LGData request = new LGData("data");
			request.nodeAdd("data");
			request.attrAddStr("data.subject", subject);
			request.nodeAdd(results, "data");
			sendVotingRequest(request);
		}

		/// <summary>
		/// This wrapper and the ones after it only fix the subject string passed to gameVoting.
		/// </summary>
		public void gameVotingMiss(LGData results)
		{
			gameVoting(results, "voting_miss");
		}

		public void gameVotingPlayerDrop(LGData results)
		{
			gameVoting(results, "player_drop");
		}

		/// <summary>
		/// Asks to drop a place of this table; a place from another table is ignored. The request
		/// carries the place id under data.place instead of a results node.
		/// </summary>
		public void gameVotingPlaceDrop(LGMPlace place)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}
			if (!m_table.m_places.Contains(place))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_voting);
			LGData request = new LGData("data");
			request.nodeAdd("data");
			request.attrAddStr("data.subject", "place_drop");
			request.nodeAdd("data.place");
			request.attrAddInt("data.place.id", place.m_id);
			sendVotingRequest(request);
		}

		public void gameVotingDraw(LGData results)
		{
			gameVoting(results, "draw");
		}

		public void gameVotingSurrender(LGData results)
		{
			gameVoting(results, "surrender");
		}

		public void gameVotingEnd(LGData results)
		{
			gameVoting(results, "finish");
		}

		public void gameVotingRoundEnd(LGData results)
		{
			gameVoting(results, "round_end");
		}

		public void gameVotingCustom(LGData data, string subject)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			logMsg(MethodBase.GetCurrentMethod().Name + " not implemented!");
		}

		/// <summary>
		/// Answers a vote already in progress, and voting marks the answer as awaiting its reply.
		/// Distributed games send back the subject stored by receiveCmdVotingRequest. Centralized
		/// games choose a sender from that subject, and any other subject sends nothing.
		/// </summary>
		public void gameVotingAccept()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_voting_in_progress))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_voting);

			if (isDistributedGame())
			{
				sendVotingAccept();
			}
			else if (m_votingSubject.Equals("draw"))
			{
				sendDrawAccept();
			}
			else if (m_votingSubject.Equals("finish"))
			{
				sendFinishAccept();
			}
		}

		/// <summary>
		/// Same guards and dispatch as gameVotingAccept, for a decline.
		/// </summary>
		public void gameVotingDecline()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_voting_in_progress))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_voting);

			if (isDistributedGame())
			{
				sendVotingDecline();
			}
			else if (m_votingSubject.Equals("draw"))
			{
				sendDrawDecline();
			}
			else if (m_votingSubject.Equals("finish"))
			{
				sendFinishDecline();
			}
		}

		/// <summary>
		/// Withdraws from the vote; receiveMsgVotingDrop clears voting_in_progress whether or not
		/// the server reports an error.
		/// </summary>
		public void gameVotingDrop()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_voting_in_progress))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_voting);
			sendVotingDrop();
		}

		/// <summary>
		/// Answer to a round offer, allowed only while round_offer is pending. round_accept is
		/// added next to the offer, and its handler sends the request.
		/// </summary>
		public void gameRoundAccept()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_round_offer))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_round_accept);
		}

		/// <summary>
		/// Declining enters round_decline with goToState instead of adding a state next to the
		/// offer; the state's handler sends the request.
		/// </summary>
		public void gameRoundDecline()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_round_offer))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.goToState(state_adapter_round_decline);
		}

		/// <summary>
		/// Cancels a turn offer on any place during a running round; turnOfferCancel stops that
		/// place's clock.
		/// </summary>
		public void gameTurnOfferCancel(LGMPlace place)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_round_run))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			turnOfferCancel(place);
		}

		/// <summary>
		/// Only the player holding turn_offer may make a turn, and only inside a running round. The
		/// turn goes to the turn_make handler as its argument.
		/// </summary>
		public void gameTurnMake(LGData data)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_round_run))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_turn_offer))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}
			if (!data.isName("turn"))
			{
				logMsg(MethodBase.GetCurrentMethod().Name + " only data with 'turn' name is allowed!");
			}

			m_adapterMachine.addState(state_adapter_turn_make, data);
			m_adapterMachine.delState(state_adapter_turn_make);
		}

		public void gameVotingSurrender()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_voting);
			sendSurrenderRequest();
		}

		public void gameVotingDraw()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_voting);
			sendDrawRequest();
		}

		public void gameVotingEnd()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				return;
			}

			m_adapterMachine.addState(state_adapter_voting);
			sendFinishRequest();
		}

		public void gameTop()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}

			logMsg(MethodBase.GetCurrentMethod().Name + " not implemented!");
		}

		/// <summary>
		/// Same as destroy(false).
		/// </summary>
		public void gameDrop()
		{
			destroy(false);
		}

		/// <summary>
		/// Sets the full turn and game times of one place of this table. Returns false for a
		/// dropped adapter or a place of another table. The logged values are the place's current
		/// times after the call.
		/// </summary>
		public bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return false;
			}
			if (!m_table.m_places.Contains(place))
			{
				return false;
			}

			place.setUpTurnTimerAndGameTimer(turnTime, gameTime);
			logMsg(MethodBase.GetCurrentMethod().Name + " place - " + place.m_id + " turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);
			return true;
		}

		/// <summary>
		/// Same checks, but sets the current, remaining times through
		/// setUpCurrentTurnTimerAndGameTimer.
		/// </summary>
		public bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return false;
			}
			if (!m_table.m_places.Contains(place))
			{
				return false;
			}

			place.setUpCurrentTurnTimerAndGameTimer(turnTime, gameTime);
			logMsg(MethodBase.GetCurrentMethod().Name + " place - " + place.m_id + " turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);
			return true;
		}

		/// <summary>
		/// Restarts the place's turn clock from its full turn time and lets onTimer count it down;
		/// this is allowed only in a running game. The game clock is not reset.
		/// </summary>
		public bool gameStartTimerForPlace(LGMPlace place)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return false;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return false;
			}
			if (!m_table.m_places.Contains(place))
			{
				return false;
			}

			place.m_currentTurnTime = place.m_turnTime;
			place.m_running = true;
			logMsg(MethodBase.GetCurrentMethod().Name + " place - " + place.m_id + " turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);
			return true;
		}

		/// <summary>
		/// Pauses the place's clocks and keeps the remaining times. There is no drop check; only
		/// membership of the table is tested.
		/// </summary>
		public void gameStopTimerForPlace(LGMPlace place)
		{
			if (!m_table.m_places.Contains(place))
			{
				return;
			}

			place.m_running = false;
			logMsg(MethodBase.GetCurrentMethod().Name + " place - " + place.m_id + " turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);
		}

		/// <summary>
		/// Runs on each adapter_game_timer event. d is the time since the previous tick. g_time is
		/// updated before the state checks, so time spent outside a running game is never charged
		/// later. For each running place the turn clock is reduced by d, and the game clock drains
		/// only while the turn clock reads exactly 0. Example with turn 1000, game 3000 and ticks
		/// of 250: if the fourth tick lands the turn clock on 0, that tick also takes 250 from the
		/// game clock, leaving 2750.
		/// </summary>
		private void onTimer(LGEvent data)
		{
			int d = (int)(LGCommon.now() - g_time);
			g_time = LGCommon.now();

			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}
			if (!m_adapterMachine.findState(state_adapter_game_run))
			{
				return;
			}

			foreach (LGMPlace p in m_table.m_places)
			{
				if (p.m_running)
				{
					p.reduceCurrentTurnTimer(d);

					// Distributed games run their clocks on the client. While a turn clock stays
					// at 0, rootTurnTimeIsUpForPlace is called on every tick. When the game clock
					// reaches 0, the place stops and rootGameTimeIsUpForPlace is called, once
					// only, because the place no longer runs.
					if (isDistributedGame())
					{
						ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
						if (p.m_currentTurnTime == 0)
						{
							if (distGame != null)
							{
								distGame.rootTurnTimeIsUpForPlace(p);
							}
							p.reduceCurrentGameTimer(d);
						}
						if (p.m_currentGameTime == 0)
						{
							p.m_running = false;
							distGame.rootGameTimeIsUpForPlace(p);
						}
					}
					else
					{
						// Centralized games only drain the game clock here and call nothing; the
						// server's turn_make, round and game_end commands stop and reset the
						// places.
						if (p.m_currentTurnTime == 0)
						{
							p.reduceCurrentGameTimer(d);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false for a place of another table.
		/// </summary>
		public bool gameIsTimerRunningForPlace(LGMPlace place)
		{
			if (!m_table.m_places.Contains(place))
			{
				return false;
			}

			return place.m_running;
		}

		/// <summary>
		/// -1 marks a place of another table, which keeps it apart from a turn clock at 0.
		/// </summary>
		public int gameCurrentTurnTimeForPlace(LGMPlace place)
		{
			if (!m_table.m_places.Contains(place))
			{
				return -1;
			}

			return place.m_currentTurnTime;
		}

		public int gameCurrentGameTimeForPlace(LGMPlace place)
		{
			if (!m_table.m_places.Contains(place))
			{
				return -1;
			}

			return place.m_currentGameTime;
		}

		/// <summary>
		/// Roster changes reach the game only once the user is a chooser, a player or a watcher.
		/// Before that (handshake, creator or non-creator stage) they only update m_table.
		/// </summary>
		private bool gameNotification()
		{
			bool notify = m_connectionMachine.findState(state_user_chooser_enter) || m_connectionMachine.checkState(state_user_player_enter) || m_connectionMachine.checkState(state_user_watcher_enter);
			if (!notify)
			{
				logMsg(MethodBase.GetCurrentMethod().Name + "We will not notify the game about this event!");
			}
			return notify;
		}

		//
		// Methods:
		//
		private void sendClientReady()
		{
			// First handshake request, sent with no body to the table path; receiveMsgClientReady
			// handles the reply.
			string eventPath = m_table.m_path + "/client_ready";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
			LGApplication.app().session().sendServer(eventPath, null, this, receiveMsgClientReady);
		}

		/// <summary>
		/// Reads the user's identity and intention from the reply and picks the convention branch.
		/// The m_game check drops replies that arrive after destroy. A reply without a user node is
		/// ignored, and the handshake stops there.
		/// </summary>
		private void receiveMsgClientReady(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootError(new LGMError(result.error()));
				return;
			}

			LGData user = result.msg().node("user");
			if (user == null)
			{
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_client_ready);

			m_gameId = user.attrInt("game_id");
			// false unless the server reports game_version exactly 1.2; a missing attribute or any
			// other string leaves it false.
			m_isTheLatestServer = false;
			if (user.isAttr("game_version") && user.attrStr("game_version").Equals("1.2"))
			{
				m_isTheLatestServer = true;
			}
			// Must follow the game_id read, because the renumbering decision depends on m_gameId.
			setShouldChangeOrder();

			m_selfId = user.attrInt("id");
			// This is the server's intention, 1 or 2. rootIntention lets the game answer through
			// gameIntention.
			m_intention = user.attrInt("intention");
			m_connectionMachine.goToState(state_user_waiter);
			m_adapterMachine.addState(state_adapter_intention);
			m_game.rootIntention(m_intention);

			LGData convention = result.msg().node("convention");
			// Stored even when null, so a convention left from an earlier handshake is cleared.
			m_table.m_convention.m_xml = convention;
			if (convention != null)
			{
				m_adapterMachine.addState(state_adapter_convention_has_already_been_applied);
			}
			else
			{
				m_adapterMachine.addState(state_adapter_there_is_no_convention);
			}
		}

		/// <summary>
		/// Handler of the creator state. It marks the user as creator and opens the game's creator
		/// view; gameApplyConvention is accepted only while the creator state is present.
		/// </summary>
		private void creatorEnter()
		{
			logMsg(MethodBase.GetCurrentMethod().Name);

			m_connectionMachine.addState(state_user_creator_enter);
			m_game.rootCreatorEnter(m_table);
		}

		/// <summary>
		/// Handler of the non-creator state: a convention already exists, so the context request
		/// follows at once.
		/// </summary>
		private void nonCreatorEnter()
		{
			logMsg(MethodBase.GetCurrentMethod().Name);

			m_connectionMachine.addState(state_user_non_creator_enter);
			m_adapterMachine.goToState(state_adapter_context);
		}

		/// <summary>
		/// Wraps the game's convention under a data root and sends it to apply_convention.
		/// </summary>
		private void sendApplyConvention(LGData convention)
		{
			LGData request = new LGData("data");
			request.nodeAdd(convention);

			string eventPath = m_table.m_path + "/apply_convention";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgApplyConvention);
		}

		/// <summary>
		/// On error the adapter goes back to the creator state, so gameApplyConvention can be
		/// called again, and also adds error. On success the convention returned by the server
		/// replaces the table's; a success without a convention node stops here and never reaches
		/// context.
		/// </summary>
		private void receiveMsgApplyConvention(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToStateWithoutAction(state_adapter_creator);
				m_adapterMachine.addState(state_adapter_error);
				m_game.rootCreatorLeave(new LGMError(result.error()));
				return;
			}

			LGData convention = result.msg().node("convention");
			m_table.m_convention.m_xml = convention;
			if (convention == null)
			{
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_apply_convention);
			m_adapterMachine.goToState(state_adapter_context);
		}

		/// <summary>
		/// Handler of the context state; receiveMsgContext sets up everything that follows.
		/// </summary>
		private void sendContext()
		{
			string eventPath = m_table.m_path + "/context";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
			LGApplication.app().session().sendServer(eventPath, null, this, receiveMsgContext);
		}

		/// <summary>
		/// The table's pushed commands are subscribed only after the context reply, so commands
		/// pushed earlier are not handled. The subscriptions differ by game kind, and game_end is
		/// common to both.
		/// </summary>
		private void receiveMsgContext(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootError(new LGMError(result.error()));
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_context);

			LGApplication.app().manager().eventSign(this, m_table.m_path + "/table_update", receiveCmdTableUpdate);
			LGApplication.app().manager().eventSign(this, m_table.m_path + "/game_accept", receiveCmdGameAccept);
			LGApplication.app().manager().eventSign(this, m_table.m_path + "/game_offer", receiveCmdGameOffer);
			LGApplication.app().manager().eventSign(this, m_table.m_path + "/game_begin", receiveCmdGameBegin);
			LGApplication.app().manager().eventSign(this, m_table.m_path + "/player_to_watcher", receiveCmdPlayerToWatcher);
			if (isDistributedGame())
			{
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/save", receiveCmdSaveRecoverData);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/game", receiveCmdGame);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/voting_request", receiveCmdVotingRequest);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/voting_accept", receiveCmdVotingAccept);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/voting_decline", receiveCmdVotingDecline);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/voting_close", receiveCmdVotingClose);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/voting_drop", receiveCmdVotingDrop);
			}
			else
			{
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/round_offer", receiveCmdRoundOffer);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/round_accept", receiveCmdRoundAccept);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/round_decline", receiveCmdRoundDecline);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/round_begin", receiveCmdRoundBegin);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/round_end", receiveCmdRoundEnd);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/turn_offer", receiveCmdTurnOffer);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/turn_make", receiveCmdTurnMake);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/draw_request", receiveCmdDrawRequest);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/draw_accept", receiveCmdDrawAccept);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/draw_decline", receiveCmdDrawDecline);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/finish_request", receiveCmdFinishRequest);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/finish_accept", receiveCmdFinishAccept);
				LGApplication.app().manager().eventSign(this, m_table.m_path + "/finish_decline", receiveCmdFinishDecline);
			}
			LGApplication.app().manager().eventSign(this, m_table.m_path + "/game_end", receiveCmdGameEnd);

			// parseTableData returns false when the table node carries replace, the rejoin case.
			// The game is then told directly, as player or watcher, and the join flow below is
			// skipped; a user who is neither gets no call.
			bool allow = parseTableData(result.msg());
			if (!allow)
			{
				m_intention = 0;
				if (m_connectionMachine.checkState(state_user_player_enter))
				{
					LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
					m_game.rootPlayerEnter(null, m_table, place, tableData());
				}
				else if (m_connectionMachine.checkState(state_user_watcher_enter))
				{
					m_game.rootWatcherEnter(null, m_table, tableData());
				}
				return;
			}

			if (!m_connectionMachine.findState(state_user_waiter))
			{
				logMsg(MethodBase.GetCurrentMethod().Name + "  We have to be a waiters!");
			}

			// The creator or non-creator stage ends here, and the leave state records which one it
			// was.
			if (m_connectionMachine.delState(state_user_creator_enter))
			{
				m_connectionMachine.addState(state_user_creator_leave);
				m_game.rootCreatorLeave(null);
			}
			else if (m_connectionMachine.delState(state_user_non_creator_enter))
			{
				m_connectionMachine.addState(state_user_non_creator_leave);
			}

			// The intention now decides the role. 1 makes the user a chooser, who picks a place in
			// the game's waiter view. 3 requests a seat with place -1. 2 requests watching. 0 does
			// nothing.
			if (m_intention == playerPlaceDefaultSelectIntention)
			{
				m_connectionMachine.delState(state_user_creator_leave);
				m_connectionMachine.delState(state_user_non_creator_leave);
				m_connectionMachine.addState(state_user_chooser_enter);
				m_game.rootWaiterEnter(null, m_table, tableData());
			}
			else if (m_intention == playerPlaceAutoSelectIntention)
			{
				gamePlayerEnterToPlace();
			}
			else if (m_intention == watcherIntention)
			{
				gameWatcherEnter();
			}
		}

		/// <summary>
		/// Updates m_table from the table node of a server message and returns whether the normal
		/// join flow should continue. With renumbering, each user's places attribute is overwritten
		/// with its 1-based position in the users list before the model sees it; for example, users
		/// with places 4 and 2,7 become 1 and 2. Only the last comma-separated entry is the current
		/// place, and it is used for the log only.
		/// </summary>
		private bool parseTableData(LGData data)
		{
			LGData table = data.node("table");
			LGData users = table.node("users");
			if (users != null)
			{
				if (m_shouldChangeOrder)
				{
					for (int i = 0; i < users.nodeCount(); i++)
					{
						LGData user = users.node(i);
						int _i = i + 1;
						int uid = user.attrInt("id");
						string pids = user.attrStr("places");
						int pid = LGCommon.stringToInt(pids.Split(',').Last());
						logMsg(MethodBase.GetCurrentMethod().Name + "  CHANGED user - " + uid + ", place from - " + pid + " to - " + _i);
						user.attrSet("places", _i);
					}
				}
			}
			m_table.updateTableModelByXmlData(table);
			if (users != null)
			{
				// A time update is requested only for centralized games, whose clocks are then
				// reset to the table's turn and game times.
				m_table.updateUsersDataByXmlDataWithTimeUpdate(users, !isDistributedGame());
			}

			if (!isDistributedGame())
			{
				clearAllTimers();
				foreach (LGMPlace p in m_table.m_places)
				{
					p.setUpTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
				}
			}

			// On replace, the user's role comes from the table's player and watcher lists, and the
			// game node's state string, a list separated by ';', is replayed onto the adapter.
			// Example: round_run;voting gives game_run and voting_in_progress in a distributed
			// game, and game_run and round_run in a centralized one.
			bool replace = table.attrBool("replace");
			if (replace)
			{
				if (m_table.playerById(m_selfId) != null)
				{
					m_connectionMachine.goToState(state_user_player_enter);
				}
				else if (m_table.watcherById(m_selfId) != null)
				{
					m_connectionMachine.goToState(state_user_watcher_enter);
				}

				LGData game = table.node("game");
				string[] states = game.attrStr("state").Split(';');
				foreach (string state in states)
				{
					if (state.Equals("user_wait"))
					{
						if (m_connectionMachine.checkState(state_user_player_enter))
						{
							// user_wait and game_wait put a player back in game_ready through
							// goToStateWithoutAction; a watcher's adapter state is left as it is.
							m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
						}
					}
					if (state.Equals("game_wait"))
					{
						if (m_connectionMachine.checkState(state_user_player_enter))
						{
							m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
						}
					}
					if (state.Equals("round_wait"))
					{
						m_adapterMachine.goToState(state_adapter_game_run);
					}
					if (state.Equals("round_run"))
					{
						m_adapterMachine.goToState(state_adapter_game_run);
						if (!isDistributedGame())
						{
							m_adapterMachine.addState(state_adapter_round_run);
						}
					}
					if (isDistributedGame() && state.Equals("voting"))
					{
						m_adapterMachine.addState(state_adapter_voting_in_progress);
					}
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the table_data node handed to the game. It holds the convention when one is set,
		/// then, for distributed games, the data loaded by receiveMsgLoadRecoverData, but only
		/// while the game runs; for centralized games it holds the full table XML.
		/// </summary>
		private LGData tableData()
		{
			LGData tableData = new LGData("table_data");

			if (m_table.m_convention.m_xml != null)
			{
				tableData.nodeAdd(m_table.m_convention.m_xml);
			}
			// DISTRIBUTED
			if (isDistributedGame())
			{
				if (m_adapterMachine.findState(state_adapter_game_run) && (m_table.m_data != null))
				{
					tableData.nodeAdd(m_table.m_data);
				}
			}
			else
			{
				tableData.nodeAdd(m_table.toXmlFull());
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + tableData.toPrettyString());
			return tableData;
		}

		/// <summary>
		/// pid may be -1, from automatic placement or renumbering; it is sent as place.pid.
		/// </summary>
		private void sendWaiterToPlayer(int pid)
		{
			LGData request = new LGData("data");
			request.nodeAdd("place");
			request.attrAddInt("place.pid", pid);

			string eventPath = m_table.m_path + "/waiter_to_player";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgWaiterToPlayer);
		}

		/// <summary>
		/// The user's own place is looked up before the reply updates the table. On error the game
		/// hears of it through rootWaiterLeave if the user was choosing, and otherwise (automatic
		/// placement) through rootPlayerEnter with the error.
		/// </summary>
		private void receiveMsgWaiterToPlayer(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId); 
			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToState(state_adapter_error);
				if (m_connectionMachine.findState(state_user_chooser_enter))
				{
					m_game.rootWaiterLeave(new LGMError(result.error()));
				}
				else
				{
					m_game.rootPlayerEnter(new LGMError(result.error()), m_table, place, null);
				}
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_waiter_to_player);
			if (m_connectionMachine.delState(state_user_chooser_enter))
			{
				m_game.rootWaiterLeave(null);
			}
			m_connectionMachine.goToState(state_user_player_enter);
			// Intention 0 stops further waiter role requests from gamePlayerEnterToPlace and
			// gameWatcherEnter.
			m_intention = 0;

			LGData user = result.msg().node("user");
			m_table.updateUserDataByXmlDataWithTimeUpdate(user, !isDistributedGame());
			if (!isDistributedGame())
			{
				// Centralized clocks stay stopped until the server offers a turn.
				place.m_running = false;
			}
			m_game.rootPlayerEnter(null, m_table, place, tableData());
			// Entering game_ready runs its handler, which sends game_ready, so a new player
			// reports readiness right after sitting down.
			m_adapterMachine.goToState(state_adapter_game_ready);
		}

		private void sendWaiterToWatcher()
		{
			LGData request = new LGData("data");

			string eventPath = m_table.m_path + "/waiter_to_watcher";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgWaiterToWatcher);
		}

		/// <summary>
		/// Watcher counterpart of receiveMsgWaiterToPlayer. The table is refreshed from the reply,
		/// and the return value of parseTableData is not used here.
		/// </summary>
		private void receiveMsgWaiterToWatcher(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToState(state_adapter_error);
				if (m_connectionMachine.findState(state_user_chooser_enter))
				{
					m_game.rootWaiterLeave(new LGMError(result.error()));
				}
				else
				{
					m_game.rootWatcherEnter(new LGMError(result.error()), m_table, null);
				}
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_waiter_to_watcher);
			if (m_connectionMachine.delState(state_user_chooser_enter))
			{
				m_game.rootWaiterLeave(null);
			}
			m_connectionMachine.goToState(state_user_watcher_enter);
			m_intention = 0;

			parseTableData(result.msg());

			m_game.rootWatcherEnter(null, m_table, tableData());
		}

		private void sendWatcherToPlayer(int pid)
		{
			LGData request = new LGData("data");
			request.nodeAdd("place");
			request.attrAddInt("place.pid", pid);

			string eventPath = m_table.m_path + "/watcher_to_player";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgWatcherToPlayer);
		}

		/// <summary>
		/// The table is refreshed before the place lookup, so the place is the newly taken seat;
		/// game_ready is then entered as for a new player.
		/// </summary>
		private void receiveMsgWatcherToPlayer(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootWatcherLeave(new LGMError(result.error()));
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_watcher_to_player);
			m_game.rootWatcherLeave(null);
			m_connectionMachine.goToState(state_user_player_enter);
			m_intention = 0;

			parseTableData(result.msg());

			LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
			m_game.rootPlayerEnter(null, m_table, place, tableData());
			m_adapterMachine.goToState(state_adapter_game_ready);
		}

		private void sendPlayerToWatcher()
		{
			LGData request = new LGData("data");

			string eventPath = m_table.m_path + "/player_to_watcher";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgPlayerToWatcher);
		}

		/// <summary>
		/// The player's leave callback carries any error. On success the table is refreshed and the
		/// game enters as watcher.
		/// </summary>
		private void receiveMsgPlayerToWatcher(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootPlayerLeave(new LGMError(result.error()));
				return;
			}

			m_adapterMachine.doStepForState(state_adapter_player_to_watcher);
			m_game.rootPlayerLeave(null);
			m_connectionMachine.goToState(state_user_watcher_enter);
			m_intention = 0;
			
			parseTableData(result.msg());

			m_game.rootWatcherEnter(null, m_table, tableData());
		}

		/// <summary>
		/// Server-initiated move of this user from player to watcher. Only the connection machine
		/// changes, and the game gets the leave and enter callbacks.
		/// </summary>
		private void receiveCmdPlayerToWatcher(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());
			if (!m_connectionMachine.checkState(state_user_player_enter))
			{
				logMsg(MethodBase.GetCurrentMethod().Name + "  I'am not a player!");
			}
			m_game.rootPlayerLeave(null);
			m_connectionMachine.goToState(state_user_watcher_enter);
			m_intention = 0;

			parseTableData(cmd);

			m_game.rootWatcherEnter(null, m_table, tableData());
		}

		/// <summary>
		/// The four waiter and watcher handlers share one pattern: m_table is always updated, and
		/// the game is told only when gameNotification allows it and the change is not the user's
		/// own.
		/// </summary>
		private void waiterAdd(LGData user)
		{
			int uid = user.attrInt("id");
			logMsg(MethodBase.GetCurrentMethod().Name + " WAITER_ADD user - " + uid);
			LGMUser u = m_table.waiterAdd(uid);
			bool notify = gameNotification() && (uid != m_selfId);
			if (notify)
			{
				m_game.rootWaiterAdd(u);
			}
		}

		private void waiterDel(LGData user)
		{
			int uid = user.attrInt("id");
			logMsg(MethodBase.GetCurrentMethod().Name + " WAITER_DEL user - " + uid);
			LGMUser u = m_table.waiterDel(uid);
			bool notify = gameNotification() && (uid != m_selfId);
			if (notify)
			{
				m_game.rootWaiterDel(u);
			}
		}

		private void watcherAdd(LGData user)
		{
			int uid = user.attrInt("id");
			logMsg(MethodBase.GetCurrentMethod().Name + " WATCHER_ADD user - " + uid);
			LGMUser u = m_table.watcherAdd(uid);
			bool notify = gameNotification() && (uid != m_selfId);
			if (notify)
			{
				m_game.rootWatcherAdd(u);
			}
		}

		private void watcherDel(LGData user)
		{
			int uid = user.attrInt("id");
			logMsg(MethodBase.GetCurrentMethod().Name + " WATCHER_DEL user - " + uid);
			LGMUser u = m_table.watcherDel(uid);
			bool notify = gameNotification() && (uid != m_selfId);
			if (notify)
			{
				m_game.rootWatcherDel(u);
			}
		}

		/// <summary>
		/// Seats a user from a player_add update. The place id is the last entry of the places
		/// attribute. With renumbering, the server's place is ignored and the first place without a
		/// user is taken; for example, with places 1, 2, 3 and only place 1 occupied, a server
		/// place 3 becomes 2.
		/// </summary>
		private void playerAdd(LGData user)
		{
			int uid = user.attrInt("id");
			string pids = user.attrStr("places");
			int pid = LGCommon.stringToInt(pids.Split(',').Last());
			LGMPlace place = m_table.placeById(pid);
			logMsg(MethodBase.GetCurrentMethod().Name + " PLAYER_ADD user - " + uid + ", to place - " + pid);

			if (m_shouldChangeOrder)
			{
				foreach (LGMPlace p in m_table.m_places)
				{
					if (p.m_user == null)
					{
						place = p;
						break;
					}
				}
				logMsg(MethodBase.GetCurrentMethod().Name + " CHANGED user - " + uid + ", place from - " + pid + ", place to - " + place.m_id);
				pid = place.m_id;
			}

			if (!isDistributedGame())
			{
				place.m_running = false;
			}
			// The user data update here asks for no time update.
			m_table.playerAdd(uid, pid);
			m_table.updateUserDataByXmlDataWithTimeUpdate(user, false);
			bool notify = gameNotification() && (uid != m_selfId);
			if (notify)
			{
				m_game.rootPlayerAddToPlace(place, null);
			}
		}

		/// <summary>
		/// Removes a player from that user's last place, found before removal. With renumbering, it
		/// builds a map from old to new place ids that moves the leaving place to the end and
		/// closes the gap. For places 1, 2, 3 with the player leaving place 2, the map is 1 to 1, 3
		/// to 2 and 2 to 3.
		/// </summary>
		private void playerDel(LGData user)
		{
			int uid = user.attrInt("id");
			LGMPlace place = m_table.lastPlaceForPlayerWithId(uid);
			int pid = place.m_id;
			logMsg(MethodBase.GetCurrentMethod().Name + " PLAYER_DEL user - " + uid + ", from place - " + pid);

			Dictionary<int, int> changes = null;
			if (m_shouldChangeOrder)
			{
				bool _ok = true;
				// The map is built only when pid is below the place count and m_table.place(pid)
				// has a user; otherwise changes stays null.
				_ok = (pid < m_table.m_places.Count);
				if (_ok)
				{
					_ok = (m_table.place(pid).m_user != null);
				}
				if (_ok)
				{
					changes = new Dictionary<int, int>();
					int i = 0;
					foreach (LGMPlace p in m_table.m_places)
					{
						if (p != place)
						{
							changes[p.m_id] = (++i);
						}
						else
						{
							changes[p.m_id] = m_table.m_places.Count;
						}
					}
				}
			}

			if (!isDistributedGame())
			{
				place.m_running = false;
			}
			bool notify = gameNotification() && (uid != m_selfId);
			// The game sees the removal, with the map, before the model changes;
			// playerDelFromPlace and changeOrder then apply it.
			if (notify)
			{
				m_game.rootPlayerDelFromPlace(place, changes);
			}
			m_table.playerDelFromPlace(uid, place);
			if (m_shouldChangeOrder)
			{
				m_table.changeOrder(changes);
			}

			// A departure cancels a pending game offer: the adapter returns to game_ready and the
			// game gets errorGameCantBeginGame. A pending centralized round offer is withdrawn in
			// the same way with errorGameCantBeginRound.
			if (m_adapterMachine.findState(state_adapter_game_offer))
			{
				m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
				m_game.rootGameBegin(new LGMError(LGMError.errorGameCantBeginGame), null);
			}
			if (!isDistributedGame() && m_adapterMachine.findState(state_adapter_round_offer))
			{
				m_adapterMachine.delState(state_adapter_round_offer);
				m_adapterMachine.delState(state_adapter_round_accept);
				ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
				if (centGame != null)
				{
					centGame.rootRoundBegin(new LGMError(LGMError.errorGameCantBeginRound), null);
				}
			}
			GameRevolver.instance.UpdateResult();
		}

		/// <summary>
		/// Applies a batch of roster changes in order. Each child is named after its change and
		/// holds a user node, and children with other names are skipped.
		/// </summary>
		private void receiveCmdTableUpdate(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			LGData data = null;
			for (int i = 0; i < cmd.nodeCount(); i++)
			{
				data = cmd.node(i);
				LGData user = data.node("user");
				if (data.isName("waiter_add"))
				{
					waiterAdd(user);
				}
				else if (data.isName("waiter_del"))
				{
					waiterDel(user);
				}
				else if (data.isName("watcher_add"))
				{
					watcherAdd(user);
				}
				else if (data.isName("watcher_del"))
				{
					watcherDel(user);
				}
				else if (data.isName("player_add"))
				{
					playerAdd(user);
				}
				else if (data.isName("player_del"))
				{
					playerDel(user);
				}
			}
		}

		/// <summary>
		/// Handler of the game_ready state. Its reply is checked only for errors, which go to
		/// rootGameOffer.
		/// </summary>
		private void sendGameReady()
		{
			string eventPath = m_table.m_path + "/game_ready";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
			LGApplication.app().session().sendServer(eventPath, null, this, receiveMsgGameReady);
		}

		private void receiveMsgGameReady(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootGameOffer(new LGMError(result.error()));
				return;
			}
			m_adapterMachine.doStepForState(state_adapter_game_ready);
		}

		/// <summary>
		/// Adding game_offer enables gameAccept, and the game is notified without an error.
		/// </summary>
		private void receiveCmdGameOffer(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			m_adapterMachine.addState(state_adapter_game_offer);
			m_game.rootGameOffer(null);
		}

		private void sendGameAccept()
		{
			string eventPath = m_table.m_path + "/game_accept";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
			LGApplication.app().session().sendServer(eventPath, null, this, receiveMsgGameAccept);
		}

		/// <summary>
		/// On error the adapter goes back to game_ready through goToStateWithoutAction and reports
		/// the failure with the user's own place.
		/// </summary>
		private void receiveMsgGameAccept(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
				LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
				m_game.rootGameAccept(new LGMError(result.error()), place);
				return;
			}
			m_adapterMachine.doStepForState(state_adapter_game_accept);
		}

		/// <summary>
		/// Pushed when a player accepts, possibly the local user; the place is found from the user
		/// id.
		/// </summary>
		private void receiveCmdGameAccept(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			LGData user = cmd.node("user");
			int uid = user.attrInt("id");
			LGMPlace place = m_table.lastPlaceForPlayerWithId(uid);
			m_game.rootGameAccept(null, place);
		}

		/// <summary>
		/// game_run enables the in-game calls and lets onTimer count place clocks.
		/// </summary>
		private void receiveCmdGameBegin(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			m_adapterMachine.goToState(state_adapter_game_run);
			m_game.rootGameBegin(null, null);
		}

		/// <summary>
		/// The saved payload is nested as data, then data, then the payload.
		/// </summary>
		private void sendSaveRecoverData(LGData data)
		{
			LGData request = new LGData("data");
			LGData data2 = request.nodeAdd("data");
			data2.nodeAdd(data);

			string eventPath = m_table.m_path + "/save";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());

			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgSaveRecoverData);
		}

		/// <summary>
		/// Only failures are reported here, with id 0; the saved id reaches the game through
		/// receiveCmdSaveRecoverData.
		/// </summary>
		private void receiveMsgSaveRecoverData(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
				if (distGame != null)
				{
					distGame.rootSaveRecoverData(new LGMError(result.error()), 0);
				}
				return;
			}
		}

		/// <summary>
		/// Passes the id attribute of the data node as the saved id.
		/// </summary>
		private void receiveCmdSaveRecoverData(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			LGData data = cmd.node("data");
			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (distGame != null)
			{
				distGame.rootSaveRecoverData(null, data.attrInt("id"));
			}
		}

		/// <summary>
		/// Loads the saved data of another table path but shares receiveMsgLoadRecoverData, so the
		/// result is stored in this table's m_data.
		/// </summary>
		public void sendLoadTournamentData(string tablePath)
		{
			string eventPath = tablePath + "/load";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
			LGApplication.app().session().sendServer(eventPath, null, this, receiveMsgLoadRecoverData);
		}

		private void sendLoadRecoverData()
		{
			string eventPath = m_table.m_path + "/load";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
			LGApplication.app().session().sendServer(eventPath, null, this, receiveMsgLoadRecoverData);
		}

		/// <summary>
		/// The load state is stepped and removed before the error check, so a new load can follow
		/// either outcome. The reply's first child becomes m_table.m_data, which tableData passes
		/// to the game while it runs.
		/// </summary>
		private void receiveMsgLoadRecoverData(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			m_adapterMachine.doStepForState(state_adapter_load_recover_data);
			m_adapterMachine.delState(state_adapter_load_recover_data);

			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				if (distGame != null)
				{
					distGame.rootLoadRecoverData(new LGMError(result.error()), null);
				}
				return;
			}

			m_table.m_data = result.msg().node(0);
			if (distGame != null)
			{
				distGame.rootLoadRecoverData(null, tableData());
			}
		}

		/// <summary>
		/// array[0] is the payload; an optional second item is the target user, whose id goes on
		/// the request root. The payload is nested data, then data, as in saving.
		/// </summary>
		private void sendGamePacket(List<object> array)
		{
			LGData data = array[0] as LGData;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());

			LGMUser u = null;
			if (array.Count > 1)
			{
				u = array[1] as LGMUser;
			}

			LGData request = new LGData("data");
			LGData data2 = request.nodeAdd("data");
			data2.nodeAdd(data);
			if (array.Count > 1)
			{
				request.attrAddInt("id", u.m_id);
			}

			string eventPath = m_table.m_path + "/game";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgGame);
		}

		/// <summary>
		/// Only errors are reported here; delivered packets come back through receiveCmdGame.
		/// </summary>
		private void receiveMsgGame(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
				if (distGame != null)
				{
					distGame.rootReceive(new LGMError(result.error()), null);
				}
				return;
			}
		}

		/// <summary>
		/// Passes the first child of the data node to the game.
		/// </summary>
		private void receiveCmdGame(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			LGData data = cmd.node("data");
			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (distGame != null)
			{
				distGame.rootReceive(null, data.node(0));
			}
		}

		/// <summary>
		/// Reads the size and max in the order gameRandom stored them.
		/// </summary>
		private void sendRandom(List<int> array)
		{
			LGData request = new LGData("data");
			request.nodeAdd("data");
			request.attrAddInt("data.size", array[0]);
			request.attrAddInt("data.max", array[1]);

			string eventPath = m_table.m_path + "/random";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgRandom);
		}

		/// <summary>
		/// As with loading, the state is cleared before the error check. The array attribute is
		/// passed to the game without parsing.
		/// </summary>
		private void receiveMsgRandom(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			m_adapterMachine.doStepForState(state_adapter_random);
			m_adapterMachine.delState(state_adapter_random);

			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				if (distGame != null)
				{
					distGame.rootRandom(new LGMError(result.error()), null);
				}
				return;
			}

			LGData data = result.msg().node("data");
			if ((data != null) && (distGame != null))
			{
				distGame.rootRandom(null, data.attr("array"));
			}
		}

		/// <summary>
		/// Sends only the size; receiveMsgShuffle returns the server's array.
		/// </summary>
		private void sendShuffle(int size)
		{
			LGData request = new LGData("data");
			request.nodeAdd("data");
			request.attrAddInt("data.size", size);

			string eventPath = m_table.m_path + "/shuffle";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgShuffle);
		}

		private void receiveMsgShuffle(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			m_adapterMachine.doStepForState(state_adapter_shuffle);
			m_adapterMachine.delState(state_adapter_shuffle);

			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				if (distGame != null)
				{
					distGame.rootShuffle(new LGMError(result.error()), null);
				}
				return;
			}

			LGData data = result.msg().node("data");
			if ((data != null) && (distGame != null))
			{
				distGame.rootShuffle(null, data.attr("array"));
			}
		}

		/// <summary>
		/// The request is built by the caller (gameVoting or gameVotingPlaceDrop) and sent
		/// unchanged.
		/// </summary>
		private void sendVotingRequest(LGData data)
		{
			string eventPath = m_table.m_path + "/voting_request";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, data, this, receiveMsgVotingRequest);
		}

		/// <summary>
		/// voting is cleared whatever the outcome; on success voting_in_progress is added, enabling
		/// accept, decline and drop.
		/// </summary>
		private void receiveMsgVotingRequest(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			m_adapterMachine.doStepForState(state_adapter_voting);
			m_adapterMachine.delState(state_adapter_voting);

			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				if (distGame != null)
				{
					distGame.rootVotingRequestApproved(new LGMError(result.error()));
				}
				return;
			}

			m_adapterMachine.addState(state_adapter_voting_in_progress);
			if (distGame != null)
			{
				distGame.rootVotingRequestApproved(null);
			}
		}

		/// <summary>
		/// Pushed vote. On the latest server the data sits under a user node, or under a server
		/// node when there is no user node, and that node also lists votes; if the local user's id
		/// is among the voters the command is ignored. On other servers data sits directly under
		/// the command. voting_in_progress is set before the subject is checked, so an unknown
		/// subject still leaves it set.
		/// </summary>
		private void receiveCmdVotingRequest(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString() + " m_isTheLatestServer = " + (m_isTheLatestServer ? "YES" : "NO"));

			LGData user = null;
			LGData data = null;
			if (m_isTheLatestServer)
			{
				if (cmd.isNode("user"))
				{
					user = cmd.node("user");
				}
				else
				{
					user = cmd.node("server");
				}
				data = user.node("data");
			}
			else
			{
				data = cmd.node("data");
			}
			
			if (data == null)
			{
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> data = null");
				return;
			}

			if (m_isTheLatestServer)
			{
				LGData votes = user.node("votes");
				if(votes != null)
				{
					for (int j = 0; j < votes.nodeCount(); j++)
					{
						LGData node = votes.node(j);
						int uid = node.attrInt("id");
						if (uid == m_selfId)
						{
							logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> already voted!");
							return;
						}
					}
				}
			}

			m_adapterMachine.addState(state_adapter_voting_in_progress);
			// Stored in lowercase, because the later accept, decline and drop requests send it
			// back.
			m_votingSubject = data.attrStr("subject").ToLower();
			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (distGame == null)
			{
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> game == null");
				return;
			}
			// Each subject passes the first child of data to the game, except place_drop, which
			// passes the place named by that child's id, and round_begin, which passes nothing.
			if (m_votingSubject.Equals("voting_miss"))
			{
				distGame.rootVotingMiss(data.node(0));
			}
			else if (m_votingSubject.Equals("player_drop"))
			{
				distGame.rootVotingPlayerDrop(data.node(0));
			}
			else if (m_votingSubject.Equals("place_drop"))
			{
				LGMPlace place = m_table.placeById(data.node(0).attrInt("id"));
				distGame.rootVotingPlaceDrop(place);
			}
			else if (m_votingSubject.Equals("draw"))
			{
				distGame.rootVotingDraw(data.node(0));
			}
			else if (m_votingSubject.Equals("surrender"))
			{
				distGame.rootVotingSurrender(data.node(0));
			}
			else if (m_votingSubject.Equals("finish"))
			{
				distGame.rootVotingFinish(data.node(0));
			}
			else if (m_votingSubject.Equals("round_end"))
			{
				distGame.rootVotingRoundEnd(data.node(0));
			}
			else if (m_votingSubject.Equals("round_begin"))
			{
				distGame.rootVotingRoundBegin();
			}
			else
			{
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>  invalid voting subject!");
				return;
			}
		}

		/// <summary>
		/// Sends back the subject stored by receiveCmdVotingRequest.
		/// </summary>
		private void sendVotingAccept()
		{
			LGData request = new LGData("data");
			request.nodeAdd("data");
			request.attrAddStr("data.subject", m_votingSubject);
			string eventPath = m_table.m_path + "/voting_accept";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgVotingAccept);
		}

		/// <summary>
		/// voting is cleared before the error check, and the game learns the result together with
		/// the local user's place.
		/// </summary>
		private void receiveMsgVotingAccept(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			m_adapterMachine.doStepForState(state_adapter_voting);
			m_adapterMachine.delState(state_adapter_voting);

			LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				if (distGame != null)
				{
					distGame.rootVotingAccept(new LGMError(result.error()), place);
				}
				return;
			}

			if (distGame != null)
			{
				distGame.rootVotingAccept(null, place);
			}
		}

		/// <summary>
		/// Pushed accept from a voter, whose place is found by user id.
		/// </summary>
		private void receiveCmdVotingAccept(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			LGData data = cmd.node("user");
			int uid = data.attrInt("id");
			LGMPlace place = m_table.lastPlaceForPlayerWithId(uid);
			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (distGame != null)
			{
				distGame.rootVotingAccept(null, place);
			}
		}

		/// <summary>
		/// Decline counterpart of sendVotingAccept, with the same stored subject.
		/// </summary>
		private void sendVotingDecline()
		{
			LGData request = new LGData("data");
			request.nodeAdd("data");
			request.attrAddStr("data.subject", m_votingSubject);
			string eventPath = m_table.m_path + "/voting_decline";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgVotingDecline);
		}

		/// <summary>
		/// Same flow as receiveMsgVotingAccept, ending in rootVotingDecline.
		/// </summary>
		private void receiveMsgVotingDecline(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			m_adapterMachine.doStepForState(state_adapter_voting);
			m_adapterMachine.delState(state_adapter_voting);

			LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				if (distGame != null)
				{
					distGame.rootVotingDecline(new LGMError(result.error()), place);
				}
				return;
			}

			if (distGame != null)
			{
				distGame.rootVotingDecline(null, place);
			}
		}

		/// <summary>
		/// Pushed decline from a voter, whose place is found by user id.
		/// </summary>
		private void receiveCmdVotingDecline(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			LGData data = cmd.node("user");
			int uid = data.attrInt("id");
			LGMPlace place = m_table.lastPlaceForPlayerWithId(uid);
			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (distGame != null)
			{
				distGame.rootVotingDecline(null, place);
			}
		}

		/// <summary>
		/// Ends the vote: voting_in_progress is removed and the game gets the integer result
		/// attribute, or 0 when the command has no data node.
		/// </summary>
		private void receiveCmdVotingClose(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			LGData data = cmd.node("data");
			m_adapterMachine.delState(state_adapter_voting_in_progress);
			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if ((data == null) || (distGame == null))
			{
				distGame.rootVotingClose(0);
				return;
			}

			int result = data.attrInt("result");
			if (distGame != null)
			{
				distGame.rootVotingClose(result);
			}
		}

		/// <summary>
		/// Sends the stored subject to voting_drop.
		/// </summary>
		private void sendVotingDrop()
		{
			LGData request = new LGData("data");
			request.nodeAdd("data");
			request.attrAddStr("data.subject", m_votingSubject);
			string eventPath = m_table.m_path + "/voting_drop";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgVotingDrop);
		}

		/// <summary>
		/// voting_in_progress is cleared whatever the reply says.
		/// </summary>
		private void receiveMsgVotingDrop(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			m_adapterMachine.delState(state_adapter_voting_in_progress);

			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				if (distGame != null)
				{
					distGame.rootVotingDrop(new LGMError(result.error()));
				}
				return;
			}

			if (distGame != null)
			{
				distGame.rootVotingDrop(null);
			}
		}

		/// <summary>
		/// Another participant dropped the vote, and the game is told without an error.
		/// </summary>
		private void receiveCmdVotingDrop(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			m_adapterMachine.delState(state_adapter_voting_in_progress);
			
			ILGGameDistributed1 distGame = m_game as ILGGameDistributed1;
			if (distGame != null)
			{
				distGame.rootVotingDrop(null);
			}
		}

		/// <summary>
		/// round_end is removed and round_offer added, which enables gameRoundAccept and
		/// gameRoundDecline.
		/// </summary>
		private void receiveCmdRoundOffer(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			m_adapterMachine.delState(state_adapter_round_end);
			m_adapterMachine.addState(state_adapter_round_offer);
			ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
			if (centGame != null)
			{
				centGame.rootRoundOffer();
			}
		}

		/// <summary>
		/// Handler of round_accept, sent with no body.
		/// </summary>
		private void sendRoundAccept()
		{
			string eventPath = m_table.m_path + "/round_accept";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
			LGApplication.app().session().sendServer(eventPath, null, this, receiveMsgRoundAccept);
		}

		/// <summary>
		/// On error, and only while the offer is still pending, the offer and the own accept are
		/// cleared and the game is told. If the offer has already gone, for example withdrawn by
		/// playerDel, the error is only logged.
		/// </summary>
		private void receiveMsgRoundAccept(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				if (m_adapterMachine.findState(state_adapter_round_offer))
				{
					m_adapterMachine.delState(state_adapter_round_offer);
					m_adapterMachine.delState(state_adapter_round_accept);
					LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
					ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
					if (centGame != null)
					{
						centGame.rootRoundAccept(new LGMError(result.error()), place);
					}
				}
				return;
			}
			m_adapterMachine.doStepForState(state_adapter_round_accept);
		}

		/// <summary>
		/// Pushed accept from a player, whose place is found by user id.
		/// </summary>
		private void receiveCmdRoundAccept(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			LGData data = cmd.node("user");
			int uid = data.attrInt("id");
			LGMPlace place = m_table.lastPlaceForPlayerWithId(uid);
			ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
			if (centGame != null)
			{
				centGame.rootRoundAccept(null, place);
			}
		}

		/// <summary>
		/// Handler of round_decline, sent with no body.
		/// </summary>
		private void sendRoundDecline()
		{
			string eventPath = m_table.m_path + "/round_decline";

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
			LGApplication.app().session().sendServer(eventPath, null, this, receiveMsgRoundDecline);
		}

		private void receiveMsgRoundDecline(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				m_adapterMachine.goToState(state_adapter_error);

				LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
				ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
				if (centGame != null)
				{
					centGame.rootRoundDecline(new LGMError(result.error()), place);
				}
				return;
			}
			m_adapterMachine.doStepForState(state_adapter_round_decline);
		}

		/// <summary>
		/// Any player's decline, the local user's included, moves the adapter to round_decline
		/// through goToStateWithoutAction.
		/// </summary>
		private void receiveCmdRoundDecline(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			LGData data = cmd.node("user");
			int uid = data.attrInt("id");
			LGMPlace place = m_table.lastPlaceForPlayerWithId(uid);

			m_adapterMachine.goToStateWithoutAction(state_adapter_round_decline);
			ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
			if (centGame != null)
			{
				centGame.rootRoundDecline(null, place);
			}
		}

		/// <summary>
		/// Starts a round. The offer and accepts are cleared, round_run is added (which enables
		/// turns) and users are refreshed with a time update. Every place clock stops until the
		/// server offers a turn, and the server's game node is kept on the table before the full
		/// table XML goes to the game.
		/// </summary>
		private void receiveCmdRoundBegin(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			m_adapterMachine.delState(state_adapter_round_offer);
			m_adapterMachine.delState(state_adapter_round_accept);
			m_adapterMachine.addState(state_adapter_round_run);

			LGData users = cmd.node("users");
			m_table.updateUsersDataByXmlDataWithTimeUpdate(users, true);
			foreach (LGMPlace p in m_table.m_places)
			{
				p.m_running = false;
			}
			m_table.m_gameNode = cmd.node("game");

			ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
			if (centGame != null)
			{
				centGame.rootRoundBegin(null, m_table.toXmlFull());
			}
		}

		/// <summary>
		/// Ends a round. round_run is replaced by round_end, users are refreshed, all clocks stop,
		/// and the game gets the table XML wrapped in a data root.
		/// </summary>
		private void receiveCmdRoundEnd(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			m_adapterMachine.delState(state_adapter_round_run);
			m_adapterMachine.addState(state_adapter_round_end);

			LGData users = cmd.node("users");
			m_table.updateUsersDataByXmlDataWithTimeUpdate(users, true);

			foreach (LGMPlace p in m_table.m_places)
			{
				p.m_running = false;
			}

			LGData data = new LGData("data");
			data.nodeAdd(m_table.toXml());

			ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
			if (centGame != null)
			{
				centGame.rootRoundEnd(data);
			}
		}

		/// <summary>
		/// A turn offer names one user, or several under users. Each offered place starts its
		/// clock, and an offer to the local user adds turn_offer, which allows gameTurnMake.
		/// Several places are logged as a comma-separated id list such as 1, 3.
		/// </summary>
		private void receiveCmdTurnOffer(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			if (cmd.isNode("user"))
			{
				LGData user = cmd.node("user");
				LGMPlace place = turnOfferForUserWithData(user);
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> place = " + place.m_id);
				ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
				if (centGame != null)
				{
					centGame.rootTurnOffer(cmd, place);
				}
			}
			else if (cmd.isNode("users"))
			{
				LGData users = cmd.node("users");
				List<LGMPlace> places = new List<LGMPlace>();
				for (int i = 0; i < users.nodeCount(); i++)
				{
					LGData user = users.node(i);
					LGMPlace place = turnOfferForUserWithData(user);
					places.Add(place);
				}
				string s = string.Empty;
				foreach (LGMPlace p in places)
				{
					if (s.Length > 0)
					{
						s += ", ";
					}
					s += p.m_id;
				}
				logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> places = " + s);

				ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
				if (centGame != null)
				{
					centGame.rootTurnOffers(cmd, places);
				}
			}
			else
			{
				logMsg(MethodBase.GetCurrentMethod().Name + " empty turn_offer packet!");
			}
		}

		/// <summary>
		/// The user's data, times included, is refreshed before the place clock starts, so counting
		/// begins from the server's values.
		/// </summary>
		private LGMPlace turnOfferForUserWithData(LGData user)
		{
			m_table.updateUserDataByXmlDataWithTimeUpdate(user, true);

			int uid = user.attrInt("id");
			LGMPlace place = m_table.lastPlaceForPlayerWithId(uid);
			place.m_running = true;
			logMsg(MethodBase.GetCurrentMethod().Name + " place = " + place.m_id);
			if (uid == m_selfId)
			{
				m_adapterMachine.addState(state_adapter_turn_offer);
			}
			return place;
		}

		/// <summary>
		/// turn_offer is cleared only when the place belongs to the local user.
		/// </summary>
		private void turnOfferCancel(LGMPlace place)
		{
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> place = " + place.m_id);
			place.m_running = false;
			if (place.m_user.m_id == m_selfId)
			{
				m_adapterMachine.delState(state_adapter_turn_offer);
			}

			ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
			if (centGame != null)
			{
				centGame.rootTurnOfferCancel(null, place);
			}
		}

		/// <summary>
		/// The turn is wrapped under a data root.
		/// </summary>
		private void sendTurnMake(LGData turn)
		{
			LGData request = new LGData("data");
			request.nodeAdd(turn);
			string eventPath = m_table.m_path + "/turn_make";
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + request.toPrettyString());
			LGApplication.app().session().sendServer(eventPath, request, this, receiveMsgTurnMake);
		}

		/// <summary>
		/// Success only clears turn_offer, so a second turn cannot be sent; on error turn_offer
		/// stays and the game gets the error with the user's own place.
		/// </summary>
		private void receiveMsgTurnMake(LGEvent e)
		{
			if (m_game == null)
			{
				return;
			}
			LGSessionRequest result = (LGSessionRequest)e.m_data;
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + result.msg().toPrettyString());

			if (result.isError())
			{
				logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> ERROR - " + result.error());
				LGMPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

				ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
				if (centGame != null)
				{
					centGame.rootTurnMake(new LGMError(result.error()), null, place);
				}
				return;
			}
			m_adapterMachine.delState(state_adapter_turn_offer);
		}

		/// <summary>
		/// The command's children are users; the one carrying a turn node is the player who moved,
		/// and that place's clock stops. If several children carry one, the last wins. The table
		/// XML, renamed data, goes to the game.
		/// </summary>
		private void receiveCmdTurnMake(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			m_table.updateUsersDataByXmlDataWithTimeUpdate(cmd, true);

			LGMPlace place = null;
			for (int i = 0; i < cmd.nodeCount(); i++)
			{
				LGData user = cmd.node(i);
				int uid = user.attrInt("id");
				if (user.isNode("turn"))
				{
					place = m_table.lastPlaceForPlayerWithId(uid);
					place.m_running = false;
				}
			}

			LGData data = m_table.toXml();
			data.nameSet("data");
			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> place = " + place.m_id);

			ILGGameCentralized1 centGame = m_game as ILGGameCentralized1;
			if (centGame != null)
			{
				centGame.rootTurnMake(null, data, place);
			}
		}

		private void sendSurrenderRequest()
		{
		}

		private void receiveMsgSurrenderRequest(LGEvent e)
		{
		}

		private void sendDrawRequest()
		{
		}

		private void receiveMsgDrawRequest(LGEvent e)
		{
		}

		private void receiveCmdDrawRequest(LGEvent e)
		{
		}

		private void sendDrawAccept()
		{
		}

		private void receiveMsgDrawAccept(LGEvent e)
		{
		}

		private void receiveCmdDrawAccept(LGEvent e)
		{
		}

		private void sendDrawDecline()
		{
		}

		private void receiveMsgDrawDecline(LGEvent e)
		{
		}

		private void receiveCmdDrawDecline(LGEvent e)
		{
		}

		private void sendFinishRequest()
		{
		}

		private void receiveMsgFinishRequest(LGEvent e)
		{
		}

		private void receiveCmdFinishRequest(LGEvent e)
		{
		}

		private void sendFinishAccept()
		{
		}

		private void receiveMsgFinishAccept(LGEvent e)
		{
		}

		private void receiveCmdFinishAccept(LGEvent e)
		{
		}

		private void sendFinishDecline()
		{
		}

		private void receiveMsgFinishDecline(LGEvent e)
		{
		}

		private void receiveCmdFinishDecline(LGEvent e)
		{
		}

		/// <summary>
		/// Ends the game. Current timers are cleared, game_end is entered, users are refreshed
		/// without a time update, and each place's current clocks are reset to the table's turn and
		/// game times. For every user who is a player, rate_after from the result node becomes the
		/// rating in that user's stat for this game id and eventStat is sent; other users are
		/// skipped. The game finally gets the table XML.
		/// </summary>
		private void receiveCmdGameEnd(LGEvent e)
		{
			LGSessionRequest msg = (LGSessionRequest)e.m_data;
			LGData cmd = msg.cmd();
			if (!cmd.isName("cmd_stc"))
			{
				return;
			}

			logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + cmd.toPrettyString());

			clearCurrentTimers();
			m_adapterMachine.goToState(state_adapter_game_end);
			LGData users = cmd.node("users");
			m_table.updateUsersDataByXmlDataWithTimeUpdate(users, false);
			foreach (LGMPlace p in m_table.m_places)
			{
				p.setUpCurrentTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
			}
			for (int i = 0; i < users.nodeCount(); i++)
			{
				LGData user = users.node(i);
				int uid = user.attrInt("id");
				LGData result = user.node("result");
				LGMUser u = m_table.playerById(uid);
				if (u != null)
				{
					LGMUserStat stat = u.stat(m_gameId);
					stat.m_rate = result.attrInt("rate_after");
					eventSend(u.eventStat, u, 0);
				}
			}

			m_game.rootGameEnd(m_table.toXml());
		}

		//
		// Attributes:
		//
		protected LGGameBase m_game;
		/// <summary>
		/// Server game_id from the client_ready reply; 0 before that and after destroy. It selects
		/// the rating stat in receiveCmdGameEnd and feeds setShouldChangeOrder.
		/// </summary>
		protected int m_gameId;
		/// <summary>
		/// Null before createGame and after destroy; most private methods use it without a check.
		/// </summary>
		protected LGMTable m_table;
		/// <summary>
		/// In this class it is only assigned and cleared.
		/// </summary>
		protected LGSGame m_view;

		/// <summary>
		/// Null after destroy, which isDestroyed treats the same as game_drop.
		/// </summary>
		private LGStateMachine m_adapterMachine;
		private LGStateMachine m_connectionMachine;

		/// <summary>
		/// Holds 0, 1, 2 or 3. It is reset to 0 once a role change completes or a rejoin is
		/// detected.
		/// </summary>
		protected int m_intention;
		/// <summary>
		/// The local user's id from client_ready. Pushed commands are compared with it to skip the
		/// user's own roster changes and to find the user's own place and turn.
		/// </summary>
		protected int m_selfId;
		/// <summary>
		/// Lowercased subject of the current vote; only receiveCmdVotingRequest sets it.
		/// </summary>
		protected string m_votingSubject;
		protected bool m_isTheLatestServer;
		/// <summary>
		/// Set by setShouldChangeOrder; parseTableData, playerAdd, playerDel and
		/// gamePlayerEnterToPlace renumber places when it is true.
		/// </summary>
		protected bool m_shouldChangeOrder;
	}
}
