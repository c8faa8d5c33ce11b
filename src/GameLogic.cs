/*
 * Runs the tricks of the local game. RpcNextTurn passes the turn, checks an answer against the
 * cards that take the trick so far, and hands a finished trick to the deck controller.
 * RpcReassignTurn starts a trick for a given player. The shared state lives in
 * LocalGameController, TouchControls and GameSlotController. Card names carry the suit after '_',
 * and CharToPoints scores trumps above 100.
 */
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
		// On the first call of a trick, the lead's cards set how many slots each player uses.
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
		// Coming back to the leader means every player has answered, so the trick goes to the
		// winner.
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

	// the answer takes the trick if its cards pair one to one with the cards of the winner so far, each beating its own; else the player passes
	void CheckCards (int player) {
		LocalGameController gc = LocalGameController.instance;
		TouchControls tc = TouchControls.instance;
		GameSlotController gsc = GameSlotController.instance;
		int first = gsc.FirstSlot(player);
		int target = gsc.FirstSlot(gc.winner);
		tc.pass = !Pairs(first, target, 0, 0);
		if (tc.pass) {
			for (int k = 0; k < gsc.cardCount; k++) {
				tc.targets.GetChild(first + k).GetChild(0).GetComponent<GameCardController>().DisableCard(true);
			}
		} else {
			gc.winner = player;
		}
		if (GameGUI.localGame) {
			// The bot gets how many seats this answer lies after the winner's, which is 0 when the
			// answer took the trick.
			BotController.instance.pass = (first - gsc.FirstSlot(gc.winner)) / 4;
		}
	}

	// the cards from slot first + k on pair with the cards of the slots from target not yet used
	bool Pairs (int first, int target, int k, int used) {
		Transform slots = TouchControls.instance.targets;
		for (int t = 0; t < GameSlotController.instance.cardCount; t++) {
			// used is a bitmask of target slots already paired. With 2 cards, if card 0 takes slot
			// 1, card 1 may only try slot 0; on failure the next slot is tried.
			if ((used & 1 << t) == 0 && Beats(slots.GetChild(first + k).GetChild(0).name, slots.GetChild(target + t).GetChild(0).name)
				&& (k + 1 == GameSlotController.instance.cardCount || Pairs(first, target, k + 1, used | 1 << t))) {
				return true;
			}
		}
		return false;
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

	/// <summary>
	/// Lets other scripts raise the client RPCs.
	/// </summary>
	public void CallRpcNextTurn () {
		RpcNextTurn();
	}

	public void CallRpcReassignTurn (int player, int cardCount) {
		RpcReassignTurn(player, cardCount);
	}
}
