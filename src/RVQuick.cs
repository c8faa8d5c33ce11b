/*
 * Runs a lobby room on the client: on enable it gives the room model to the table collection and
 * lobby, then asks the server to enter the room or for room info, depending on
 * m_segueWithServerNotification. The server reply fills the room's table models and triggers a
 * full collection rebuild. After that, room_update events patch single tables through
 * onRoomUpdate. m_isInRoom keeps incremental updates out until a reply has been handled.
 * m_isInRoomYet records a successful room_enter so a leave request goes out only after one.
 * Disabling unsubscribes from events, and destruction sends the leave and tears down the room and
 * collection.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Models;
using SELSALIO.Session;

public class RVQuick : MonoBehaviour {
	
	/// <summary>
	/// Static access point, set in Awake; the last component to wake overwrites it.
	/// </summary>
	public static RVQuick instance;
	
	[HideInInspector]
	public LGSGame lgsGame;
	
	private const int maxTables = 6;
	
	private bool[] tables;
	private int iMaxPlayers, iPlayers, iCash, iParam, tablesNum;
	
	private RVQuickCollection m_collection;
	private GameLobby gLobby;
	
	
	public Dictionary<int, Texture2D> users = new Dictionary<int, Texture2D>();
	
	private LGMRoom m_room;
	/// <summary>
	/// Set true once an enter or info reply has been handled; onRoomUpdate drops events while it is
	/// false, and afterEnter, onLeave and OnDestroy clear it.
	/// </summary>
	private bool m_isInRoom;

	/// <summary>
	/// True only after a successful room_enter reply; sendRoomLeave does nothing while it is false
	/// and clears it after sending.
	/// </summary>
	private bool m_isInRoomYet;
	
	/// <summary>
	/// 1 selects the room_enter path in afterEnter and the leave request in onLeave; any other
	/// value selects room_info. afterEnter sets it back to 1 after each use.
	/// </summary>
	private int m_segueWithServerNotification = 1;
	
	
	private void Awake () { 
		instance = this;
		// Both components must be on the same GameObject, because afterEnter dereferences them
		// without a null check.
		m_collection = GetComponent<RVQuickCollection>();
		gLobby = GetComponent<GameLobby>();
		
		if (m_segueWithServerNotification == 0){
			m_segueWithServerNotification = 1;	
		}
		
		
		m_isInRoom = false;
		m_isInRoomYet = false;
		
		
		// LoadRoom swaps in a new model; the lobby and collection receive the current instance
		// only in afterEnter.
		m_room = new LGMRoom("bkozel2.1");
	}
	
	
	private void OnEnable () {
		// In offline mode no room request is sent and the GUI camera is left as it is.
		if (GameGUI.offline)
            return;
		
		afterEnter();
		MenuOnline.instance.guiCamera.SetActive(true);
	}
	
	public void LoadRoom(){
		Debug.Log("<B>LOAD ROOM</B>");
		m_room = new LGMRoom("bkozel2.1");
		
		m_segueWithServerNotification = 1;
	}
	
	public void sendRoomEnter () {
		Debug.Log("sendRoomEnter - start");
		LGData d = new LGData("data");
		Debug.Log("sendRoomEnter - new data");
		d.nodeAdd("room");
		Debug.Log("sendRoomEnter - room");
		d.attrAddInt("room.id", m_room.m_id);
		d.attrAdd("room.handle", m_room.m_handle);
		d.attrAdd("room.update", "on");
		Debug.Log("sendRoomEnter - end");
		string str = "1.0";
		d.attrAdd("room.version", str);
		Debug.Log("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + d.toPrettyString());
		// The reply is routed to onRoomEnter, which fills the tables and marks the room as
		// entered.
		LGApplication.app().session().sendServer("/lobby/room_enter", d, this, onRoomEnter);
	}
	
	public void afterEnter(){
		if (Debug.isDebugBuild){
			Debug.Log("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
		}
		// The same model instance is shared so that server replies written into m_room are what
		// the collection filters and shows; setRoom also rebuilds the filters from saved state.
		gLobby.m_room = m_room;
		m_collection.setRoom (m_room);
		
		// Cleared before the request so room_update events that arrive before the reply are
		// ignored.
		m_isInRoom = false;
		
		// Only the enter path wipes the table models; the info path keeps them and lets the reply
		// update them in place.
		if (m_segueWithServerNotification == 1){
			m_room.clean();
		}
		
		if (m_segueWithServerNotification == 1)
		{	
			Debug.Log("<B>ROOM ENTER</B>");
			sendRoomEnter();
		} else 
		{
			Debug.Log("<B>ROOM INFO</B>");
			sendRoomInfo();
		}
		
		LGApplication.app().contact().notifyRequest();
		
		
		MenuOnline.instance.mainMenu.SetActive (false);

		// Reset so the next enable defaults to a full room_enter.
		m_segueWithServerNotification = 1;

		// Subscribes to this room's update channel; OnDisable removes it through eventUnsignAll.
		LGApplication.app().manager().eventSign(this, m_room.m_path + "/room_update", onRoomUpdate);

	}

	private void sendRoomInfo (){
		LGData d = new LGData("data");
		d.nodeAdd("room");
		d.attrAddInt ("room.id", m_room.m_id);
		d.attrAdd("room.handle", m_room.m_handle);
		if (Debug.isDebugBuild){
			Debug.Log("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + d.toPrettyString());
		}
		LGApplication.app().session().sendServer("/lobby/room_info2", d, this, onRoomInfo);
	}
			
	
	/// <summary>
	/// The command's first child names the operation and its first child holds the table data with
	/// an "id". An id not in m_room.m_tables counts as an addition, and a table_del for such an id
	/// is ignored. For example, table_del for a known id 42 removes it from the models and calls
	/// the collection with (false, true, model); any other operation refreshes or creates the model
	/// and passes the returned instance on.
	/// </summary>
	private void onRoomUpdate (object o){
		if (!m_isInRoom){
			return;
		}
		LGEvent e = (LGEvent)o;
		LGSessionRequest r = (LGSessionRequest)e.m_data;
		LGData d = r.cmd() as LGData;
		d = d.node(0);
		string n = d.name();
		// table_add is not handled here; new tables reach the collection only through other
		// operations for unknown ids.
		if (n == "table_add"){
			return;
		}
		d = d.node(0);
		int modelTableId = d.attrInt("id");
		LGMTable modelTable = null;
		m_room.m_tables.TryGetValue(modelTableId, out modelTable);
		
		bool isAddToModels = (modelTable == null);
		bool isDelFromModels = false;
		
		if (n == "table_del"){
			isDelFromModels = true;
		}		
		
		if (isAddToModels && isDelFromModels){
			return;
		}
		
		if (isDelFromModels){
			m_room.m_tables.Remove(modelTableId);
		} else {
			modelTable = m_room.updateTableModelByData (d);
		}
		
		m_collection.update (isAddToModels, isDelFromModels, modelTable);
	}
	
	
	private void onRoomEnter (object o){
		LGEvent e = (LGEvent)o;
		LGSessionRequest r = (LGSessionRequest)e.m_data;
		if (Debug.isDebugBuild){
			Debug.Log("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + r.msg().toPrettyString());
		}
		
		float ff = LGApplication.app().session().balance();
		// The store is opened on a balance under 5000 before the error check, so it also happens
		// when the reply is an error.
		if(ff<5000)
		GameGUI.instance.bank.GetStore();
		
		MenuOnline.instance.ShowModal(false, false);
		// An error can come as a failed request or as an "error" node in the message; in both
		// cases the flags stay false and room updates stay ignored.
		if (r.isError() || r.msg().isNode("error")){
			int errorId = r.msg().attrInt ("error.code");
			if (Debug.isDebugBuild){
				Debug.Log("<color=red><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> " + "errorHasOccured - " + errorId);
			}
			return;
		}
		// The enter reply carries the tables directly under "tables".
		LGData d = r.msg().node("tables");
		m_room.updateTableModelsByData (d);
		m_isInRoom = true;
		m_isInRoomYet = true;
		update(true);
	}
	
	private void onRoomInfo (object o){
		LGEvent e = (LGEvent)o;
		LGSessionRequest r = (LGSessionRequest)e.m_data;
		
		
		
		if (Debug.isDebugBuild){
			Debug.Log("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + r.msg().toPrettyString());
		}
		
		
		if (r.isError()){
			if (Debug.isDebugBuild){
				Debug.Log("<color=red><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + "</b></color> " + "errorHasOccured - " + r.error());
			}
			return;
		}
		
		
		// The info reply nests the tables under "room.tables"; m_isInRoomYet is not set on this
		// path, so no leave request follows it.
		LGData d = r.msg().node("room.tables");
		if (Debug.isDebugBuild){
			Debug.Log(d.toString());
		}		
		m_room.updateTableModelsByData (d);
		m_isInRoom = true;
		update(true);
	}
	
	
	public void ShowRoom(bool state)
	{
		if (Debug.isDebugBuild){
			Debug.Log("<color=purple><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
		}
		
		long bal = LGApplication.app().session().balance();
		// A balance under 2500 returns without creating a game or setting the static table.
		if ( bal < 2500) {
			return;
		}
		
		lgsGame = new LGSGame();
		
		LGSGame.table = new LGMTable (m_room.m_handle, m_room.m_id, 0);
	} 
	
	
	/// <summary>
	/// Destroys the first child of each child of the object tagged "UserTargets".
	/// </summary>
	private void ClearOldUsers() {
		GameObject userTargets = GameObject.FindGameObjectWithTag ("UserTargets");
		
		for (int i=0; i < userTargets.transform.childCount ; ++i) {
		    if (userTargets.transform.GetChild(i).childCount > 0 )
		       Destroy (userTargets.transform.GetChild(i).GetChild(0).gameObject );
		}
	}
	
	private void onLeave () {
		if (Debug.isDebugBuild){
			Debug.Log("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
		}
		m_isInRoom = false;
		// The server is told about the leave only on the notifying path.
		if (m_segueWithServerNotification == 1){
			sendRoomLeave();
		}
	}
	
	public void sendRoomLeave () {
		if (! m_isInRoomYet){
			return;
		}
		LGData d = new LGData("data");
		d.nodeAdd("room");
		d.attrAddInt("room.id", m_room.m_id);
		d.attrAdd("room.handle", m_room.m_handle);
		d.attrAdd("room.return", "1");
		Debug.Log("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color> " + d.toPrettyString());
		// Sent without a callback; the flag below is cleared whether or not the server answers.
		LGApplication.app().session().sendServer("/lobby/room_leave", d, null, null);
		m_isInRoomYet = false;
	}
	
	
	private void update (bool force) {
		// The Suitable filter may be reset for a low balance before the full rebuild.
		m_collection.resetFilters();
		m_collection.update();
	}	
	
	
	private void OnDisable () {
		LGApplication.app().manager().eventUnsignAll(this);
	}
	
	private void OnDestroy () {
		Debug.Log("<color=green><b>" + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + this.GetType().ToString() + "</b></color>");
		// The leave goes out first, while m_room still holds the id and handle it sends.
		sendRoomLeave();
		m_room.clean();
		m_collection.destroy();
		m_collection = null;
		m_isInRoom = false;
		m_isInRoomYet = false;
		m_segueWithServerNotification = 0;
	}
}
