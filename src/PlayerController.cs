/*
 * Networked player: the local one takes its seat from its name and starts combination checks.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerController : NetworkBehaviour {

	void Start () {
		if (isLocalPlayer) {
			// A name like "Player_2" gives seat 1.
			LocalGameController.instance.playerNum = int.Parse(name.Split('_')[1]) - 1;
			GetComponent<GameCombinationCheck>().Init();
		}
	}

	[Command]
	public void CmdSetPlayerReady () {
		LocalGameController.instance.NetworkreadyPlayers = LocalGameController.instance.readyPlayers + 1;
	}
}
