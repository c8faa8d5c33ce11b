/*
 * Each frame it writes turn and player state into text fields 1 to 8; element 0 is never written,
 * so the array needs at least nine entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugInfo : MonoBehaviour
{
	public Text[] t;

	private void Update()
	{
		t[1].text = "StartPlayer: " + TouchControls.instance.startPlayer;
		t[2].text = "NextPlayer: " + TouchControls.instance.nextPlayer;
		t[3].text = "CardCountOtherPlayer: " + TouchControls.instance.cardCountOtherPlayer;
		t[4].text = "CardCount: " + GameSlotController.instance.cardCount;
		t[5].text = "Winner: " + LocalGameController.instance.winner;
		t[6].text = "NewTurn: " + LocalGameController.instance.newTurn;
		t[7].text = "playerNum: " + LocalGameController.instance.playerNum;
		t[8].text = "playerCount: " + LocalGameController.instance.playerCount;
	}
}
