/*
 * Holds the lobby's table selection. Picking a table shows its players and the join button.
 * Joining makes a new LGSGame whose static table is the selection, and Init clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;

public class GameLobby : MonoBehaviour {

	public static GameLobby instance;

	public GameObject buttonJoin;
	public Text[] filters;

	[HideInInspector]
	public LGMRoom m_room;
	[HideInInspector]
	public LGMTable selectedTable;
	[HideInInspector]
	public OnlineTable selectedTableOnline;

	private RVQuickCollection m_collection;


	private void Awake () {
		instance = this;
		m_collection = GetComponent<RVQuickCollection>();
	}

	public void Init () {
		selectedTable = null;
		selectedTableOnline = null;
		buttonJoin.SetActive(false);
	}

	/// <summary>
	/// Captions are matched by index, so there must be no more texts than the collection has
	/// filters.
	/// </summary>
	public void UpdateFilter () {
		for (int i = 0; i < filters.Length; ++i) {
			filters[i].text = m_collection.m_filters[i].getName();
		}
	}

	// the selected table was deleted while it was shown: its cell goes now
	public void CheckForDestroy () {
		// Nothing happens unless an online table was kept with the selection.
		if (selectedTableOnline == null) {
			return;
		}
		m_collection.deleteOldItem(selectedTable);
		selectedTableOnline = null;
		selectedTable = null;
	}

	public void GetTableInfo (LGMTable table) {
		// A previous selection marked this way is removed before the new table replaces it.
		CheckForDestroy();
		selectedTable = table;
		buttonJoin.SetActive(true);
		AnimationController.instance.UpdateUsersInfo(table.m_players);
	}

	public void ButtonJoin () {
		RVQuick.instance.lgsGame = new LGSGame();
		LGSGame.table = selectedTable;
	}

	public GameObject tableRoom;
}
