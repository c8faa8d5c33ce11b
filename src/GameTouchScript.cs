/*
 * Turns the local player's mouse clicks on cards into networked card plays. After a two-second
 * delay, Start caches the combination checker and wires the make-turn button. Update then raycasts
 * each left click and reads a player number from the last character of the card's parent name. It
 * acts only when that number matches the player whose turn it is. A click that opens a fresh turn
 * goes through NewTurn, which resets suit and combination state before moving the card; other
 * clicks pass NextTurn's suit and count checks first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameTouchScript : NetworkBehaviour {

	public delegate void ShiftCard(string n);
	public static event ShiftCard Shifted;

	[HideInInspector]
	public int selectedCardsCount = 0;

	public GameObject nextButton;

	bool init;

	GameCombinationCheck comb;

	// MOVE
	bool selected;
	GameObject selectedCard;
	float oldY;
	float mouseSpeedY;
	int playerNum;

	bool inProccess;

	IEnumerator Start() {
		// Update does nothing until init is set here.
		yield return new WaitForSeconds(2.0f);
		init = true;
		comb = GetComponent<GameCombinationCheck>();
		// Replaces any inspector value with the button found by its scene path; only the local
		// player's object adds a listener, so one click triggers one ButtonNextTurn.
		nextButton = GameObject.Find("/GUI Camera/Canvas/GUI/BottomFrame/ButtonMakeTurn");
		if (isLocalPlayer) {
			Button b = nextButton.GetComponent<Button>();
			b.onClick.AddListener(() => {ButtonNextTurn();});
		}
	}

	void Update () {

		if (!init) return;
		if (!isLocalPlayer) return; 
		// While the game is not running, a held selection is dropped once and Shifted is raised
		// with an empty string.
		if (!LocalGameController.instance.startGame) {
			if (selectedCard != null) {
				if (Shifted != null) Shifted(string.Empty);
				selectedCard = null;
			}
			return;
		}

		if (Input.GetMouseButtonDown(0)){

			RaycastHit raycastHit;
			// If the ray hits nothing, raycastHit keeps a null collider and the check below skips
			// the click.
			Physics.Raycast(Camera.main.ScreenPointToRay (Input.mousePosition), out raycastHit);
			Collider collider = raycastHit.collider;
			if ( collider != null && collider.tag == "Card") {
				string h = collider.transform.parent.name;
				// For a parent named "Player2" this keeps "2", so val is 2 and is compared with a
				// nextPlayer of 1.
				h = h.Substring(h.Length - 1, 1);
				int val = 1;
				Debug.Log(h);
				if (!int.TryParse(h, out val)) {
					Debug.Log("PARSE ERROR: " + h + ", " + collider.name);
					return;
				}
				Debug.Log(val + " , " + TouchControls.instance.nextPlayer);
				if (val - 1 != TouchControls.instance.nextPlayer) return;
				// NewTurn clears firstTurn, so further clicks in the same turn go to NextTurn.
				if (LocalGameController.instance.newTurn && TouchControls.instance.firstTurn) NewTurn(collider.gameObject);
				else NextTurn(collider.gameObject); 
			}
		}
			
	}

	public void NewTurn(GameObject card) {
		
		print("NewTurn");
		selectedCardsCount = 0;
		TouchControls.instance.firstTurn = false;
		TouchControls.instance.mainPlayer.selectedSuit = string.Empty;
		if (TouchControls.instance.mainPlayer.CheckPlayerCards(card.transform.name) > 1) TimerController.instance.playerButtonNext.interactable = true;
		comb.ResetCombination(false);

		// Combination and new-turn resets are sent before the move so they come first.
		CallCmdResetCombinations();
		CallCmdResetNewTurn(TouchControls.instance.mainPlayer.selectedSuitCount);
		CallCmdCardMove(card);

	}

	public void NextTurn(GameObject card) {
		
		print("NEXT TURN: " + card.name);
		if (GameSlotController.instance.cardCount == 4) comb.ResetCombination(false);
		if (LocalGameController.instance.newTurn) {
			// The field after the first underscore in the card name is compared with the suit
			// already chosen this turn.
			string[] n = card.name.Split('_');
			if (TouchControls.instance.mainPlayer.selectedSuit != string.Empty) {
				if (TouchControls.instance.mainPlayer.selectedSuit != n[1]) return;
			}
		}else {
			// Outside a new turn, clicks are ignored once the other player's count reaches the
			// slot's card count.
			if (TouchControls.instance.cardCountOtherPlayer >= GameSlotController.instance.cardCount) return;
		}
		// A non-starting player with more than one card on the slot sends FindCard instead of a
		// plain move.
		if (TouchControls.instance.startPlayer != LocalGameController.instance.playerNum && GameSlotController.instance.cardCount > 1) CallCmdFindCard(card);
		else CallCmdCardMove(card);
	}

	public void ButtonNextTurn() {
		TouchControls.instance.ButtonNextTurn();
	}

	public void DropButton() {
		comb.buttonCommand = new GameCombinationCheck.DropButton(comb.FastDrop);
		comb.SetButtonText("Скинуть карты");
		comb.combination = 5;
	}


	// CMD!!!
	[Command]
	void CmdCardMove(GameObject card) {
		TouchControls.instance.CallRpcCardMove(card);
	}
	[Command]
	void CmdFindCard(GameObject card) {
		TouchControls.instance.CallRpcFindCards(card);
	}


	[Command]
	public void CmdResetNewTurn(int c) {
		TouchControls.instance.CallRpcResetNewTurn(c);
	}

	[Command]
	public void CmdNextButton() {	
		GameLogic.instance.CallRpcNextTurn();
	}
	/// <summary>
	/// Without a Command attribute this runs where it is called and acts only on the server.
	/// </summary>
	public void CmdNextTurn() {
		if (!isServer) return;
		GameLogic.instance.CallRpcNextTurn();
	}

	[Command]
	public void CmdSetPlayerSuitCount(int c) {
		TouchControls.instance.NetworksuitCount = c;
	}

	[Command]
	void CmdResetCombinations() {
		LocalGameController.instance.CallRpcResetPlayersCombination();
	}

	/// <summary>
	/// These public wrappers let other scripts send the private commands.
	/// </summary>
	public void CallCmdCardMove(GameObject card) {
		CmdCardMove(card);
	}

	public void CallCmdFindCard(GameObject card) {
		CmdFindCard(card);
	}

	public void CallCmdResetNewTurn(int c) {
		CmdResetNewTurn(c);
	}

	public void CallCmdNextButton() {
		CmdNextButton();
	}

	public void CallCmdResetCombinations() {
		CmdResetCombinations();
	}
}
