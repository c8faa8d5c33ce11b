using UnityEngine;
using UnityEngine.Networking;

public class GameLogic : NetworkBehaviour {

	public static GameLogic instance;
	public GameDeckController deckController;

	void Awake () {
		instance = this;
	}

	// same suit and higher, or a trump on another suit
	public bool Beats (string card, string target) {
		int a = LocalGameController.instance.CharToPoints(card);
		int b = LocalGameController.instance.CharToPoints(target);
		return (card.Split('_')[1] == target.Split('_')[1] && a > b) || (a > 100 && b < 100);
	}

	[ClientRpc]
	void RpcNextTurn () {
		LocalGameController gc = LocalGameController.instance;
		TouchControls tc = TouchControls.instance;
		GameSlotController gsc = GameSlotController.instance;
		int player = tc.nextPlayer;
		if (gc.newTurn) {
			gc.newTurn = false;
			tc.firstTurn = false;
			tc.suitCount = 1;
			gsc.cardCount = gsc.CardsOnSlots(player);
			gsc.MoveSlots(gsc.cardCount);
		} else if (player != tc.startPlayer && (!GameGUI.localGame || player == gc.playerNum)) {
			CheckCards(player);
		}
		int next = (player + 1) % gc.playerCount;
		if (next == tc.startPlayer) {
			deckController.DeliverCardsToSlot(gc.winner);
			return;
		}
		tc.nextPlayer = next;
		tc.turnCardsCount = 0;
		tc.cardCountOtherPlayer = 0;
		TimerController.instance.StartTimer(next);
		if (GameGUI.localGame && next != gc.playerNum) {
			BotController.instance.MakeTurn(next);
		}
	}

	// the answer takes the trick if each card beats the card of the winner so far; else the player passes
	void CheckCards (int player) {
		LocalGameController gc = LocalGameController.instance;
		TouchControls tc = TouchControls.instance;
		GameSlotController gsc = GameSlotController.instance;
		int first = gsc.FirstSlot(player);
		int target = gsc.FirstSlot(gc.winner);
		tc.pass = false;
		for (int k = 0; k < gsc.cardCount; k++) {
			if (!Beats(tc.targets.GetChild(first + k).GetChild(0).name, tc.targets.GetChild(target + k).GetChild(0).name)) {
				tc.pass = true;
			}
		}
		if (tc.pass) {
			for (int k = 0; k < gsc.cardCount; k++) {
				tc.targets.GetChild(first + k).GetChild(0).GetComponent<GameCardController>().DisableCard(true);
			}
		} else {
			gc.winner = player;
		}
		if (GameGUI.localGame) {
			BotController.instance.pass = (first - gsc.FirstSlot(gc.winner)) / 4;
		}
	}

	[ClientRpc]
	void RpcReassignTurn (int player, int cardCount) {
		LocalGameController gc = LocalGameController.instance;
		TouchControls tc = TouchControls.instance;
		gc.newTurn = false;
		gc.winner = player;
		tc.startPlayer = player;
		tc.nextPlayer = player;
		tc.firstTurn = false;
		tc.turnCardsCount = 0;
		tc.cardCountOtherPlayer = 0;
		GameSlotController.instance.cardCount = cardCount;
		TimerController.instance.StartTimer(player);
	}

	public void CallRpcNextTurn () {
		RpcNextTurn();
	}

	public void CallRpcReassignTurn (int player, int cardCount) {
		RpcReassignTurn(player, cardCount);
	}
}
