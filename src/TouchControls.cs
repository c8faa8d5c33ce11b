/*
 * Tracks the laying of a turn's cards on the table slots on each client: who started, who plays
 * next, how many cards the lead has (suitCount) and how many of this turn's cards have landed.
 * Cards reach a slot through MoveToSlot, either a free slot or, for an answer, the slot opposite a
 * card it beats. CheckForNextTurn counts one landed card per call and asks for the next turn once
 * the count is complete. Init needs LocalGameController's players in place so that mainPlayer
 * resolves.
 */
using UnityEngine;
using UnityEngine.Networking;

public class TouchControls : NetworkBehaviour {

	public static TouchControls instance;
	public Transform targets;										// table slots
	[HideInInspector]	public GameCombinationCheck mainPlayer;
	/// <summary>
	/// The hook also makes the synced starting player the next one to play.
	/// </summary>
	[SyncVar(hook="OnStartPlayer")]	[HideInInspector]	public int startPlayer;
	[HideInInspector]	public int nextPlayer;
	[HideInInspector]	public bool firstTurn;
	[HideInInspector]	public bool pass;
	[HideInInspector]	public int turnCardsCount;						// cards of this turn landed on their slots
	[HideInInspector]	public int cardCountOtherPlayer;				// cards given by the player who answers
	[SyncVar]	[HideInInspector]	public int suitCount = 1;				// cards of the lead

	void Awake () {
		instance = this;
	}

	public void Init () {
		LocalGameController gc = LocalGameController.instance;
		mainPlayer = gc.players.GetChild(gc.playerNum).GetComponent<GameCombinationCheck>();
		turnCardsCount = 0;
		cardCountOtherPlayer = 0;
		suitCount = 1;
		pass = false;
	}

	void OnStartPlayer (int value) {
		startPlayer = value;
		nextPlayer = value;
	}

	public void ButtonNextTurn () {
		LocalGameController gc = LocalGameController.instance;
		int count = GameSlotController.instance.CardsOnSlots(nextPlayer);
		// Acts only on a new turn, when the local player is next and has at least one card on the
		// slots.
		if (!gc.newTurn || nextPlayer != gc.playerNum || count == 0) return;
		TimerController.instance.playerButtonNext.interactable = false;
		NetworksuitCount = count;
		// If every laid card has already landed, the turn goes on now; otherwise the last landing
		// is handled in CheckForNextTurn.
		if (turnCardsCount == count) {
			mainPlayer.GetComponent<GameTouchScript>().CallCmdNextButton();
		}
	}

	public void CheckForNextTurn () {
		turnCardsCount++;
		int count = GameSlotController.instance.CardsOnSlots(nextPlayer);
		if (turnCardsCount < count) return;
		// A lead needs at least suitCount cards and an answer needs cardCount cards; for example,
		// with cardCount 2 an answer goes on when its second card lands.
		if (LocalGameController.instance.newTurn ? count >= suitCount : count >= GameSlotController.instance.cardCount) {
			mainPlayer.GetComponent<GameTouchScript>().CmdNextTurn();
		}
	}

	[Command]
	public void CmdSetPlayerSuitCount (int c) {
		NetworksuitCount = c;
	}

	[ClientRpc]
	void RpcResetNewTurn (int c) {
		suitCount = c;
		turnCardsCount = 0;
		cardCountOtherPlayer = 0;
	}

	[ClientRpc]
	void RpcCardMove (GameObject card) {
		MoveToSlot(card, GameSlotController.instance.GetFreeSlot());
	}

	// an answer goes against the card of the trick's winner it beats
	[ClientRpc]
	void RpcFindCards (GameObject card) {
		GameSlotController gsc = GameSlotController.instance;
		int first = gsc.FirstSlot(nextPlayer);
		int target = gsc.FirstSlot(LocalGameController.instance.winner);
		int slot = gsc.GetFreeSlot();
		for (int k = 0; k < gsc.cardCount; k++) {
			// Slot k of the answerer faces slot k of the winner. The first empty slot whose
			// opposite card this card beats is taken; otherwise the card goes to the free slot
			// found above.
			if (targets.GetChild(first + k).childCount == 0 && GameLogic.instance.Beats(card.name, targets.GetChild(target + k).GetChild(0).name)) {
				slot = first + k;
				break;
			}
		}
		MoveToSlot(card, slot);
	}

	void MoveToSlot (GameObject card, int slot) {
		// The hand is read before reparenting so that it can close the gap the card leaves.
		Transform hand = card.transform.parent;
		Transform target = targets.GetChild(slot);
		card.transform.SetParent(target);
		hand.GetComponent<ICards>().RepositionAllCards();
		if (!LocalGameController.instance.newTurn) {
			cardCountOtherPlayer++;
		}
		card.GetComponent<GameCardController>().MoveCard(target);
	}

	public int NetworkstartPlayer {
		get { return startPlayer; }
		set {
			OnStartPlayer(value);
			startPlayer = value;
		}
	}

	public int NetworksuitCount {
		get { return suitCount; }
		set { suitCount = value; }
	}

	public void CallRpcResetNewTurn (int c) {
		RpcResetNewTurn(c);
	}

	public void CallRpcCardMove (GameObject card) {
		RpcCardMove(card);
	}

	public void CallRpcFindCards (GameObject card) {
		RpcFindCards(card);
	}
}
