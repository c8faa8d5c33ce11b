/*
 * Runs one Bura table on the client. Creation builds the model, loads the game scene additively
 * and instantiates the revolver root view, and destruction tears these down again. Network
 * callbacks then apply convention timers to places and start the deck shuffle. Place 1 shuffles
 * directly, while other places go through a responsibles vote. TimerAsk and TimerSet messages let
 * a recovering client pull the place timers from its peers. The shared m_state phase gates
 * shuffling, timer exchange, recovery and verification of finish and round-end requests.
 */
using UnityEngine;
using System;


using UnityEngine.UI;

using UnityEngine.SceneManagement;

using SELSALIO.Common;

using SELSALIO.Game.Common.Place;

using SELSALIO.Game.Common.Convention;

using SELSALIO.Game.Common.Data;


using SELSALIO.Models;

namespace SELSALIO.Game.Bura
{
	using SELSALIO.Game.Bura.Convention;

	
	public class LGABura : LGGameDistributedBase
	{
		/// <summary>
		/// Holds the game phase as an int compared against LGABuraState values. It is written here
		/// only by recovery, and the TimerAsk check depends on the numeric order of the states.
		/// </summary>
		public int m_state;
		
		protected override sealed bool onCreate()
		{
			m_model = new LGMBura();
			if (GameGUI.isTournament)
			{
				SceneManager.LoadScene("GameTournament",LoadSceneMode.Additive);
			}	
			else
			{
				SceneManager.LoadScene("GameScene",LoadSceneMode.Additive);
			}
			// SceneManager.LoadScene completes on a later frame, so this search only sees a Root
			// left from before. It is destroyed so the new prefab does not sit beside it.
			GameObject rootGo = GameObject.FindGameObjectWithTag("Root");
			if (rootGo)
				UnityEngine.Object.Destroy (rootGo);
			
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefab/Revolver/Root")) as GameObject;
			// m_view is the GameRevolver component on the new prefab, and it is null if the prefab
			// lacks one.
			ILGVGame gameView = go.GetComponent<GameRevolver>();
			m_view = gameView;
			return true;
		}
		
		protected override sealed void onDestroy()
		{
			// Teardown runs after the base: model, then convention view, then game view. The scene
			// name to unload is chosen from GameGUI.isTournament the same way onCreate chose it.
			base.onDestroy();
			if(m_model != null)
			{
				m_model.destroy();
				m_model = null;
			}
			if(m_conventionView != null)
			{
				m_conventionView.hide();
				m_conventionView.destroy();
				m_conventionView = null;
			}
			if(m_view != null)
			{
				m_view.destroy();
				// Empties the place list on the revolver singleton so it does not carry places
				// into the next game.
				GameRevolver.instance.r_places.Clear();
				if (GameGUI.isTournament)
				{
					SceneManager.UnloadScene("GameTournament");
				}	
				else
				{
					SceneManager.UnloadScene("GameScene");
				}
				
				m_view = null;
			}
		}
		
		protected override sealed void onEnterAsCreator(LGMError error, LGMTable table, LGData data)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("onEnterAsCreator");
				
			}
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefab/Revolver/CreateGame")) as GameObject;

			MenuOnline.instance.ShowModal(false,false);
			
			// The creator gets the convention editor from the CreateGame prefab. It is given this
			// adapter so it can report its choices back.
			m_conventionView = go.GetComponentInChildren<LGVBKozelConvention>();
			m_conventionView.m_adapter = this;
		}		
		
		protected override sealed void onLeaveAsCreator(LGMError error)
		{
			// On error the editor is shown again so the creator can retry. On success it is hidden
			// and destroyed, and the field is cleared.
			if(error != null)
			{
				m_conventionView.show();
			}
			else
			{
				m_conventionView.hide();
				m_conventionView.destroy();
				m_conventionView = null;
			}
		}
		
		protected override sealed LGMGameConvention onConventionReceive(LGData data)
		{
			LGMBuraConvention convention = new LGMBuraConvention();
			
			// The adapter is set before loading so loadConvention can already reach this object.
			convention.m_adapter = this;

			convention.loadConvention(data);
			
			return convention;
		}
		
		protected override sealed LGMGameContext onContextReceive(LGData data)
		{
			LGMGameContext context = new LGMGameContext();
			return context;
		}		

		
		/// <summary>
		/// Game type and max score go into the model first. Then each place's turn and game time,
		/// both limits and current values, are reset to the convention values and its timers
		/// configured. Views are refreshed, and base processing runs last on the configured model.
		/// </summary>
		protected override sealed void onAnalyseTableData(LGData data)
		{
			(m_model as LGMBura).gameTypeSet((m_convention as LGMBuraConvention).m_gameType);
			(m_model as LGMBura).maxScoreSet((m_convention as LGMBuraConvention).m_maxScore);
			foreach (LGMGamePlace place in m_model.m_places)
			{
				place.m_place.m_turnTime = m_convention.m_timeTurn;
				place.m_place.m_gameTime = m_convention.m_timeGame;
				
				place.m_place.m_currentTurnTime = m_convention.m_timeTurn;
				place.m_place.m_currentGameTime = m_convention.m_timeGame;
				
				gameSetUpTurnTimerAndGameTimer(m_convention.m_timeTurn,m_convention.m_timeGame,place.m_place);
				
				if (place.m_view != null)
				{
					place.m_view.update();
				}
			}

			base.onAnalyseTableData(data);			
		}
		
		protected override sealed void onEnterAsWaiter(LGMError error, LGMTable table, LGData data)
		{
		}
		
		protected override sealed void onLeaveAsWaiter(LGMError error)
		{
		}
		
		protected override sealed void onEnterAsPlayer(LGMError error, LGMTable table, LGData data)
		{
			
		}
		
		protected override sealed void onLeaveAsPlayer(LGMError error)
		{
		}
		
		protected override sealed void onEnterAsWatcher(LGMError error, LGMTable table, LGData data)
		{
		}
		
		protected override sealed void onLeaveAsWatcher(LGMError error)
		{
		}
		
		protected override sealed void onWaiterEnter(LGMError error, LGMUser user)
		{
		}
		
		protected override sealed void onWaiterLeave(LGMError error, LGMUser user)
		{
		}
		
		protected override sealed void onPlayerEnter(LGMError error, LGMUser user, LGMPlace place)
		{
		}
		
		protected override sealed void onPlayerLeave(LGMError error, LGMUser user, LGMPlace place)
		{
		}
		
		protected override sealed void onWatcherEnter(LGMError error, LGMUser user)
		{
		}
		
		protected override sealed void onWatcherLeave(LGMError error, LGMUser user)
		{
		}
		
		protected override sealed void onGameBeginOffer(LGMError error)
		{
		}
				
		protected override sealed void onGameBeginVote(LGMError error, LGMPlace place, bool vote)
		{
		}
		
		protected override sealed void onGameBegin(LGMError error, LGData data)
		{
			if(error != null)
			{
				return;
			}

			// No shuffle is started while bidding is in progress.
			if (m_state == (int)LGABuraState.LGABuraStateBidding)
			{
				return;
			}

			// Place 1 shuffles at once. Any other place asks the responsibles to vote on
			// "shuffle", with doShuffle as the reaction. If m_responsibles is null, nothing
			// starts.
			if(m_myPlace == 1)
			{
				doShuffle();
			}
			else if(m_responsibles != null)
			{
				Action<object> action = delegate(object o){
					doShuffle();
				};
				
				LGCallback callback = LGCallback.lgCallback(this,action);
				m_responsibles.reaction = callback;
				m_responsibles.subject = "shuffle";
				m_responsibles.vote();				
			}			
		}
		
		public void doShuffle()
		{
			gameShuffle(36);	
		}		
		
		protected override sealed void onGameEnd(LGMError error, LGData data)
		{			
		}
		// Manual Data Transfer
		protected override sealed LGMGameContext onReceive(LGMError error, LGData data)
		{
			// A ShuffleDeck message means a shuffle has taken place, so any open vote is closed.
			if (data.name() == "ShuffleDeck")
			{
				if(m_responsibles != null)
				{
					m_responsibles.closeVoting();
				}			
			}
			else if (data.name() == "Combo")
			{
				// Watchers never get the combo flag.
				if(!GameController.isWatcher)
				{
					DeckController.instance.isCombo = true;
				}				
			}
			else if (data.name() == "TimerAsk")
			{
				// A client ignores its own TimerAsk. It also ignores asks while its state is
				// before bidding.
				if(data.attrInt("id") == m_myId)
				{
					return null;
				}
				if(m_state < (int)LGABuraState.LGABuraStateBidding)
				{
					return null;
				}
				// Only a client with the option join type answers. The reply carries the asker's
				// id and one timer node per place.
				if(m_joinType == (int)LGAJoinType.LGAJoinTypeOption)
				{
					LGData answer = LGData.lgData("TimerSet");
					answer.attrAddInt("id", data.attrInt("id"));
					
					foreach (LGMGamePlace lmPlace in m_model.m_places)
					{
						LGData node = LGData.lgData("timer");
						node.attrAddInt("place",lmPlace.m_id);
						node.attrAddInt("gt",gameCurrentGameTimeForPlace(m_model.placeById(lmPlace.m_id).m_place));
						// A stopped place reports the full convention turn time. A running place
						// reports its remaining turn time clamped at zero, so a remaining -3 is
						// sent as 0.
						if(!lmPlace.m_place.m_running)
						{
						    node.attrAddInt("tt",m_convention.m_timeTurn);
						}
						else
						{
						    node.attrAddInt("tt",gameCurrentTurnTimeForPlace(m_model.placeById(lmPlace.m_id).m_place) > 0 ? gameCurrentTurnTimeForPlace(m_model.placeById(lmPlace.m_id).m_place) : 0);    
						}
						node.attrAddInt("state",lmPlace.m_place.m_running ? 1 : 0);
						answer.nodeAdd(node);       
					}
					
					gameSendAll(answer);
				}
			}
			else if(data.name() == "TimerSet")
			{
				// A TimerSet is applied only by the client that asked, matched by id, and only
				// while bidding.
				if(m_state != (int)LGABuraState.LGABuraStateBidding || data.attrInt("id") != m_myId)
				{
					return null;
				}
				
				for(int i = 0; i < data.nodeCount() ; i ++)
				{
					LGData node = data.node(i);
					LGMGamePlace place = m_model.placeById(node.attrInt("place"));
					if (place == null)
					{
						// Nodes naming an unknown place are skipped.
						continue;
					}
							
					// A state above zero marks the place active with a green light and restarts
					// its timer. Otherwise the place gets a white light and its timer stops.
					// Either way, the current turn and game times from the node are applied
					// afterwards.
					if (node.attrInt("state") > 0)
					{
						place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
						place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
						gameStartTimerForPlace(m_model.placeById(place.m_id).m_place);
					}
					else
					{
						place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
						place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
						gameStopTimerForPlace(m_model.placeById(place.m_id).m_place);
					}
					gameSetUpCurrentTurnTimerAndGameTimer(node.attrInt("tt"),node.attrInt("gt"),m_model.placeById(place.m_id).m_place);
					
					if (place.m_view != null)
					{
						place.m_view.update();
					}
				}
			}
			return null;
		}
		
		
		protected override sealed void onLoadRecoverData(LGMError error, LGData data)
		{
			LGData recover = data.node("RecoverData");
			// Without a RecoverData node nothing is restored and no TimerAsk is sent.
			if (recover == null) 
			{
				return;
			}
			
			Debug.Log("RECOVERING AND ClearScene...");
			GameRevolver.instance.ClearScene();

			m_state = recover.attrInt("state");
			
			// From bidding on, only the player node for this client's place sets m_misser, true
			// for any non-zero value. Nodes with place 0 are skipped.
			if(m_state >= (int)LGABuraState.LGABuraStateBidding)
			{
				for(int i = 0 ; i < recover.nodeCount() ; i++)
				{
					if (recover.node(i).name() != "player")
					{
						continue;
					}
					int place = recover.node(i).attrInt("place");
					if (place == 0)
					{
						continue;
					}
					else if(place == m_myPlace)
					{
						m_misser = !(recover.node(i).attrInt("misser") == 0);
					}
				}
			}
			// Timers are then requested from all peers whatever the restored state, and the
			// replies arrive as TimerSet.
			LGData askData = LGData.lgData("TimerAsk");
			askData.attrAddInt("id", m_myId);
			gameSendAll(askData);			
		}
		// Manual Verification
		protected override bool onVerifyData(LGData newdata, LGData olddata)
		{
			return true;
		}
		
		protected override bool onVerifyFinishRequest(LGData data)
		{
			if(m_responsibles != null)
			{
				m_responsibles.closeVoting();
			}
			
			// In the finished state, each node's claimed win is compared with the model's win for
			// that user's place. The first mismatch logs the place table and rejects the request.
			// With no nodes the request is accepted.
			if(m_state == (int)LGABuraState.LGABuraStateFinished)
			{
				for(int i = 0 ; i < data.nodeCount() ; i ++)
				{
					
					LGData node = data.node(i);
					Debug.Log("<b>"+node.attrInt("win") +" | "+ (m_model as LGMBura).getWinForPlace(m_model.placeByUserId(node.attrInt("id"))));
					if(node.attrInt("win") != (m_model as LGMBura).getWinForPlace(m_model.placeByUserId(node.attrInt("id"))))
					{
						m_model.printPlacesAndUserIds();
						logMsg("User " + node.attrInt("id") + " wants " + node.attrInt("win") + " instead of " + (m_model as LGMBura).getWinForPlace(m_model.placeByUserId(node.attrInt("id"))));
						return false;
					}
				}
				return true;
			}
			logMsg("Game is not yet over");
			return false;
		}
		
		protected override bool onVerifyDrawRequest(LGData data)
		{
			return true;
		}
		
		protected override bool onVerifySurrenderRequest(LGData data)
		{
			logMsg("onVerifySurrenderRequest");
			
			// The model is adjusted for the surrendering place before the finish check and again
			// after it. The check therefore sees the post-surrender wins.
			LGMGamePlace place = m_model.placeById(data.attrInt("surrender")); 		
			(m_model as LGMBura).onSendSurrenderBefore(place);

			bool toRetBool = onVerifyFinishRequest(data);						
			
			(m_model as LGMBura).onSendSurrenderAfter(place);				

			return toRetBool;
		}
		
		protected override bool onVerifyPlayerDropRequest(LGData data)
		{
			return true;
		}
		
		protected override bool onVerifyMissRequest(LGData data)
		{			
			return false;
		}
		
		protected override bool onVerifyPlaceDropRequest(int data)
		{
			return true;
		}
		
		protected override bool onVerifyRoundEndRequest(LGData data)
		{
			if(m_responsibles != null)
			{
				m_responsibles.closeVoting();
			}
			// A round end is accepted only once the next round has begun. Any open vote is closed
			// first either way.
			if(m_state == (int)LGABuraState.LGABuraStateNextRoundBegun)
			{
				return true;
			}
			logMsg("Game is not yet over");
			return false;		
		}	
		
		protected override void onVotingSuccessful(string subject)
		{
			// Same shuffle start as onGameBegin, including the bidding early return. After it, the
			// model's round begins here.
			if(subject == "round_begin")
			{
				if(m_state == (int)LGABuraState.LGABuraStateBidding)
				{
					return;
				}
				if(m_myPlace == 1)
				{
					doShuffle();
				}
				else if(m_responsibles != null)
				{
					Action<object> action = delegate(object o){
						doShuffle();
					};
					
					LGCallback callback = LGCallback.lgCallback(this,action);
					m_responsibles.reaction = callback;
					m_responsibles.subject = "shuffle";
					m_responsibles.vote();				
				}				
				m_model.roundBegin(true);
			}
		}
		
		protected override bool onIsResponsible()
		{
			// current() is offset by one to compare with m_myPlace. For example, current() of 0
			// makes place 1 responsible.
			return m_myPlace == (m_model as LGMBura).current() + 1;
		}		
	}
}
