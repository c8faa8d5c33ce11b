using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;

public class AnimationController : MonoBehaviour {

	public static AnimationController instance;

	public Text[] users;


	private void Awake () {
		instance = this;
	}

	// the players of the selected table
	public void UpdateUsersInfo (List<LGMUser> players) {
		for (int i = 0; i < users.Length; ++i) {
			users[i].text = (i < players.Count) ? players[i].m_nick : string.Empty;
		}
	}
}
