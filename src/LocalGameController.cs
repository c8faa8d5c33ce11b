/*
 * Deals and runs rounds of a card game, played either locally against bots or over the network.
 * Starting or restarting rearranges and reshuffles the deck. A client RPC then runs a coroutine
 * that moves cards one at a time from the top of the deck to each player's hand, shows the trump
 * card and hands the turn to the start player with a timer. Later rounds deal a given number of
 * cards per player, starting from a given player. The coroutines reset turn state kept in the
 * shared TouchControls, GameSlotController and TimerController instances, and in local games they
 * also check bots for combinations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LocalGameController : NetworkBehaviour {
	/// <summary>
	/// Set in Awake, so it refers to whichever instance awoke last.
	/// </summary>
	public static LocalGameController instance;
	public GameObject deck;
	public Transform players;
	public Transform mainPlayer;
	public Transform targetTrumpCard;
  public GameObject startPanel;
	public SetTrumpCard stc;
	public Toggle toggle2d3d;
	[SyncVar]	[HideInInspector]	public int playerCount;
	[HideInInspector]	public string trumpCard;
	[SyncVar]	[HideInInspector]	public int cardsCount;
	[SyncVar]	[HideInInspector]	public bool startGame;
	[SyncVar]	[HideInInspector]	public int winner;
	[HideInInspector]	public int prevWinner;	[SyncVar]	[HideInInspector]	public bool newTurn;
	[SyncVar(hook="OnPlayerReady")]	public int readyPlayers;
	public int playerNum;
	/// <summary>
	/// cardNum is the number of cards each player gets in the first deal. deckCount counts the
	/// cards left, e.g. 3 players × 4 cards takes 24 down to 12.
	/// </summary>
	int cardNum = 4;
	int deckCount = 24;
	bool[] slots;
	float counter;
	int cardCount;
	int cardCnt;
	
	public delegate void ResetCombinations ();
	public static event ResetCombinations Reset;
	public delegate void Initialization ();
	public static event Initialization InitAll;
	public bool Authenticated {
		get {
			return Social.Active.localUser.authenticated;
		}
	}
	
	void Awake () {
		instance = this;
    }
	/// <summary>
	/// cardsCount is read after Arrange and the shuffle reset, so it reflects the rebuilt deck.
	/// </summary>
	void Init () {
		newTurn = true;
		deckCount = 24;
		TouchControls.instance.startPlayer = 0;
		deck.GetComponent <GameArrangeCards>().Arrange();
		GameMixCards.instance.Reset();
		cardsCount = deck.transform.childCount;
    readyPlayers = 0;
	}
  /// <summary>
  /// Sync hook: on the server, once the ready count reaches playerCount, every client restarts and
  /// the count goes back to zero.
  /// </summary>
  void OnPlayerReady (int value) {
    readyPlayers = value;
    if (value == playerCount && isServer) {
      RpcRestartGame();
      readyPlayers = 0;
    }
  }
	[Command]	public void CmdResetPlayersCombination () {
		RpcResetPlayersCombination();
	}
	[ClientRpc]	public void RpcResetPlayersCombination () {
		if (Reset != null) {
			Reset();
		}
	}
  /// <summary>
  /// Locally the restart happens at once. Online, this client only marks its own player ready, and
  /// the restart comes later through OnPlayerReady.
  /// </summary>
  public void ButtonRestart () {
		if (GameGUI.localGame) {
			startGame = false;
			GameSlotController.instance.ResetSlot();
			if (InitAll != null) {
				InitAll();
			}
			deck.GetComponent <GameArrangeCards>().Arrange();
			ButtonStart(playerCount);
		} else {
			players.GetChild(playerNum).GetComponent <PlayerController>().CmdSetPlayerReady();
		}
  }
  [ClientRpc]
  public void RpcPlayerReady () {
    readyPlayers++;
  }
  public void ButtonStart (int numPlayers) {
		Init();
		RpcStartGame(numPlayers);
  }
	[ClientRpc]	void RpcRestartGame () {
		Init();
		GameSlotController.instance.ResetSlot();
		if (InitAll != null) {
			InitAll();
		}
		StartCoroutine(StartMovingCard(playerCount));
		if (GameGUI.localGame) {
			BotController.instance.SetupTargets(playerCount);
		}
		GUIController.endGame = false;
    readyPlayers = 0;
	}
	[ClientRpc]	void RpcStartGame (int numPlayers) {
		TouchControls.instance.Init();
		playerCount = numPlayers;
		StartCoroutine(StartMovingCard(numPlayers));
		if (GameGUI.localGame) {
			BotController.instance.SetupTargets(numPlayers);
		}
		GUIController.endGame = false;
	}
	[ClientRpc]	public void RpcNextRound (int exPlayer, int cardDeal, int numPlayers) {
		if (!GUIController.endGame) {
			StartCoroutine(StartMovingCard(exPlayer, cardDeal, numPlayers));
		}
	}
	/// <summary>
	/// Deals cardDeal rounds, starting each round at exPlayer and wrapping around. With exPlayer 2
	/// and 3 players, each round deals to 2, 0, 1. Each card waits for the previous card's
	/// animation to finish.
	/// </summary>
	IEnumerator StartMovingCard (int exPlayer, int cardDeal, int numPlayers) {
		toggle2d3d.interactable = false;
		for (int j = 0; j < cardDeal; j++) {
			int player = exPlayer;
			for (int i = 0; i < numPlayers; i++) {
				yield return StartCoroutine(DealTheCards(player));
				player++;
				if (player >= numPlayers) {
					player = 0;
				}
				deckCount--;
			}
		}
		for (int i = 0; i < numPlayers; i++) {
			players.GetChild(i).GetComponent <ICards>().RepositionAllCards();
		}
		GameHandController ghc = players.GetChild(playerNum).GetComponent <GameHandController>();
		ghc.SortCards();
		newTurn = true;
		// Only the client whose player won the last round runs CheckMAX.
		if (winner == playerNum) {
			players.GetChild(winner).GetComponent <GameCombinationCheck>().CheckMAX();
		} 
		// Combinations are only looked for when the local hand holds at least four cards.
		if (players.GetChild(playerNum).childCount >= 4) {
			players.GetChild(playerNum).GetComponent <GameCombinationCheck>().CheckForCombinations();
		}
		// Turn state is reset only after this short pause, so nothing accepts input while the
		// hands settle.
		yield return new WaitForSeconds(0.3f);
		toggle2d3d.interactable = true;
		TouchControls.instance.turnCardsCount = 0;
		GameSlotController.instance.ResetSlot();
		TouchControls.instance.startPlayer = winner;
		TouchControls.instance.firstTurn = true;
		TouchControls.instance.pass = false;
		prevWinner = winner;
		if (GameGUI.localGame) {
			BotController.instance.pass = 0;
		}
		GameSlotController.instance.cardCount = 1;
		TimerController.instance.StartTimer(winner);
		TouchControls.instance.nextPlayer = winner;
		if (GameGUI.localGame) {
			CheckBotCombination(winner);
		}
		startGame = true;
	}
	/// <summary>
	/// Skips index 0 and checks the bots in order. The first bot with a combination drops it, then
	/// the method returns without scheduling a bot turn. In EASY mode the drop happens with only a
	/// 50% chance; otherwise the loop breaks and falls through to the scheduling below.
	/// </summary>
	void CheckBotCombination (int exPlayer) {
		GameCombinationCheck[] gcc = players.GetComponentsInChildren <GameCombinationCheck>();
		for (int i = 1; i < playerCount; i++) {
			if (gcc[i].CheckForCombinations() > 0) {
				if (GameGUI.instance.currentMode == GameGUI.Mode.EASY) {
					if (Random.value > 0.5f) {
						gcc[i].DropCombination();
					} else {
						break;
					}
				} else {
					gcc[i].DropCombination();
				}
				return;
			}
		}
		// A delayed bot turn is queued only when the round starts with a player other than 0.
		if (exPlayer != 0) {
			Invoke("MakeBotTurn", 2f);
		}
	}
	void MakeBotTurn () {
		BotController.instance.MakeTurn(TouchControls.instance.nextPlayer);
	}
	/// <summary>
	/// Stops a MakeBotTurn call that is still waiting on the two-second delay.
	/// </summary>
	public void CancelBotTurn () {
		CancelInvoke("MakeBotTurn");
	}

	/// <summary>
	/// First deal: cards go round-robin from player 0. deckCount is decremented before each card,
	/// and once it goes negative the deal stops without showing a trump card.
	/// </summary>
	IEnumerator StartMovingCard (int numPlayers) {					//for dealer
		toggle2d3d.interactable = false;
		for (int j = 0; j < cardNum; j++) {
			for (int i = 0; i < numPlayers; i++) {
				deckCount--;
				if (deckCount < 0) {
					yield break;
				}
				yield return StartCoroutine(DealTheCards(i));
			}
		}
		for (int i = 0; i < numPlayers; i++) {
			// The local player's hand is skipped here because ShowTrumpCard sorts it instead.
			if (i == playerNum) continue;
			players.GetChild(i).GetComponent <ICards>().RepositionAllCards();
		}
		StartCoroutine(ShowTrumpCard());
	}
	/// <summary>
	/// Always takes child 0, the top of the deck. Once the deck is empty nothing is dealt.
	/// </summary>
	IEnumerator DealTheCards (int numPlayer) {
		if (deck.transform.childCount == 0) yield break;
		cardCount++;
		ICards ac = players.GetChild(numPlayer).GetComponent <ICards>();
		yield return StartCoroutine(ac.AddCard(deck.transform.GetChild(0)));
	}
	/// <summary>
	/// The card left on top after dealing becomes the trump. It moves to the trump marker in 0.1
	/// steps, one step per frame, stays for two seconds, then moves back.
	/// </summary>
	IEnumerator ShowTrumpCard () {				//for dealer
		counter = 0;
		newTurn = true;
		TouchControls.instance.firstTurn = true;
		Transform trumpCard = deck.transform.GetChild(0);
		Vector3 startPos = trumpCard.position;
		Vector3 targetPos = targetTrumpCard.position;
		Quaternion startRot = trumpCard.rotation;
		Quaternion targetRot = targetTrumpCard.rotation;
		while (counter < 1f) {
			counter += 0.1f;
			trumpCard.position = Vector3.Lerp(startPos, targetPos, counter);
			trumpCard.rotation = Quaternion.Lerp(startRot, targetRot, counter);
			yield return null;
		}
		string [] words = trumpCard.name.Split('_');
		// The suit is the second '_'-separated part of the card name, so a name like "x_s_A" gives
		// "s".
		this.trumpCard = words[1];
		stc.SetCard(this.trumpCard);
		GameHandController ghc = players.GetChild(playerNum).GetComponent <GameHandController>();
		ghc.SortCards();
		yield return new WaitForSeconds(2f);
		toggle2d3d.interactable = true;
		counter = 0;
		while (counter < 1f) {
			counter += 0.1f;
			trumpCard.position = Vector3.Lerp(targetPos, startPos, counter);
			trumpCard.rotation = Quaternion.Lerp(targetRot, startRot, counter);
			yield return null;
		}
		
		// Play is unlocked only after the trump card has returned to the deck.
		startGame = true;
		if (playerNum == 0) {
			players.GetChild(0).GetComponent <GameCombinationCheck>().CheckMAX();
		}
		GameSlotController.instance.cardCount = 1;
		TouchControls.instance.nextPlayer = TouchControls.instance.startPlayer;
		winner = TouchControls.instance.startPlayer;
		TimerController.instance.StartTimer(TouchControls.instance.startPlayer);
		players.GetChild(playerNum).GetComponent <GameCombinationCheck>().CheckForCombinations();
		if (GameGUI.localGame) {
			CheckBotCombination(TouchControls.instance.startPlayer);
		}
	}

	public void UnlockAchievement (string achId) {
		// Progress is reported only for a signed-in user. The callback ignores whether it
		// succeeded.
		if (!Authenticated) return;
		Social.ReportProgress(achId, 100, (bool success) => {
		});
		
	}
	/// <summary>
	/// Adds a 100-point trump bonus to the rank value, in which 10 is worth 20 and A is worth 21. A
	/// trump ace scores 121 and a non-trump 10 scores 20; an unknown rank counts 0. The name needs
	/// at least three '_'-separated parts.
	/// </summary>
	public int CharToPoints (string cardName) {
    int points = 0;
    int tempValue = -1;
    string [] words = cardName.Split('_');
    if (words[1] == trumpCard) {
      points = 100;
    }
    switch (words[2]) {
      case "6":
        tempValue = 6;
        break;
      case "7":
        tempValue = 7;
        break;
      case "8":
        tempValue = 8;
        break;
      case "9":
        tempValue = 9;
        break;
      case "10":
        tempValue = 20;
        break;
      case "J":
        tempValue = 12;
        break;
      case "Q":
        tempValue = 13;
        break;
      case "K":
        tempValue = 14;
        break;
      case "A":
        tempValue = 21;
        break;
      default:
        tempValue = 0;
        break;
    }
    return tempValue + points;
	}

	/// <summary>
	/// Public wrappers so other classes can trigger these network calls.
	/// </summary>
	public void CallCmdResetPlayersCombination () {
		CmdResetPlayersCombination();
	}
	public void CallRpcResetPlayersCombination () {
		RpcResetPlayersCombination();
	}
	public void CallRpcNextRound (int exPlayer, int cardDeal, int numPlayers) {
		RpcNextRound(exPlayer, cardDeal, numPlayers);
	}
	public bool NetworknewTurn {
		get { return newTurn; }
		set { newTurn = value; }
	}
	public int Networkwinner {
		get { return winner; }
		set { winner = value; }
	}
	/// <summary>
	/// The setter runs the ready hook before storing the new value.
	/// </summary>
	public int NetworkreadyPlayers {
		get { return readyPlayers; }
		set {
			OnPlayerReady(value);
			readyPlayers = value;
		}
	}
}
