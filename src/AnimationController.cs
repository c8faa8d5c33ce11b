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

	// the empty avatar that ends the animation is hidden
	public void UpdateView (Transform view) {
		view.gameObject.SetActive(false);
	}

	// the part of the GUI so named is shown
	public void ShowGUI (string name) {
		transform.Find(name).gameObject.SetActive(true);
	}
}
