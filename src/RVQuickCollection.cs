/*
 * Shows a room's tables in UI slots, six per page. m_tablesBefore and m_tablesAfter hold the
 * tables on earlier and later pages. A full rebuild filters the room's tables, orders them with
 * sortPresentationModel, slices them into pages and creates a prefab cell for each visible table;
 * m_presentedTables maps each visible table to its slot index. Single server changes come in
 * through update(bool,bool,LGMTable), which chooses add, delete or in-place update against the
 * active filters. Filter states are saved per user and room handle and read back in setRoom.
 * Paging moves models between the three lists and rebuilds the slot cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Models;

public class RVQuickCollection : MonoBehaviour {
	public GameObject tablePrefab;
	public GameObject highlight;
	/// <summary>
	/// Slot transforms; a slot's index is the value stored in m_presentedTables, and each slot is
	/// expected to hold at most one cell.
	/// </summary>
	public Transform[] places;
	
	protected bool isAnim = false;
	
	/// <summary>
	/// The three lists split the filtered, sorted tables into earlier pages, the visible page and
	/// later pages.
	/// </summary>
	public List<LGMTable> m_tablesBefore = new List<LGMTable>();
	public List<LGMTable> m_tables = new List<LGMTable>();
	public List<LGMTable> m_tablesAfter = new List<LGMTable>();

	/// <summary>
	/// Table-to-slot map; findFreePositionForTable treats a slot as free when no value equals its
	/// index, independent of the slot's children.
	/// </summary>
	public Dictionary<LGMTable, int> m_presentedTables = new Dictionary<LGMTable, int>();
	
	public Hashtable m_idSelectedTableForRoom = new Hashtable();
	public string m_sortColumn = string.Empty;
	public bool m_sortAscendingOrder = true;
	/// <summary>
	/// Null until setRoom runs, so every filtering or saving method needs setRoom first.
	/// </summary>
	public List<LGVFilter> m_filters;
	
	
	protected RVQuickCollection () {
		m_filters  = null;
	}
	
		
	private LGMRoom m_room;

	/// <summary>
	/// Zero-based page index, reset on enable and clamped in update.
	/// </summary>
	private int currentPage = 0;

	
	private void OnEnable () {
		currentPage = 0;
	}
	
	
	public void setRoom (LGMRoom room) {
		m_room = room;

		// List order is the index used in each filter's file name, so reordering would load
		// another filter's saved state.
		m_filters = new List<LGVFilter>();
		m_filters.Add(new LGVFilterPlaces(m_room.m_places));
		m_filters.Add(new LGVFilterSuitable());
		m_filters.Add(new LGVFilterBets(m_room.m_bets));
		
		readFilter();
		GameLobby.instance.Init();
	}

	/// <summary>
	/// Reads "userData/user&lt;session id&gt;/&lt;room handle&gt;filter&lt;i&gt;" for each filter;
	/// a missing or empty file leaves the state at 0. If a Mars filter is present, its state is
	/// then passed to the first bet filter through changeBetContent.
	/// </summary>
	public void readFilter () {
		for(int i = 0; i < m_filters.Count; ++i) {
			LGVFilter filter = m_filters[i];
			string sFileName = "userData/user" + LGApplication.app().session().id().ToString() + "/" + m_room.m_handle + "filter" + i.ToString (); 
			LGFileString file = new LGFileString();
			file.load(sFileName);
			string sStateOfTheContent = file.contentString();
			filter.m_currentStateOfTheContent = 0;
			if ((sStateOfTheContent != null) && (sStateOfTheContent.Length > 0)) {
				filter.m_currentStateOfTheContent = LGCommon.stringToInt(sStateOfTheContent);
			}
		}
		
		int nFindType = 0;
		foreach (LGVFilter filter in m_filters) {
			if (filter.GetType() == typeof(LGVFilterNardidMars)) {
				nFindType = filter.m_currentStateOfTheContent;
				break;
			}
		}
		foreach (LGVFilter filter in m_filters) {
			if (filter.GetType() == typeof(LGVFilterNardidBets)) {
				((LGVFilterNardidBets)filter).changeBetContent(nFindType);
				break;
			}
		}
	}
	
	/// <summary>
	/// Writes each filter's state as a decimal string to the same path readFilter uses.
	/// </summary>
	public void saveFilter () {
		for(int i = 0; i < m_filters.Count; ++i) {
			LGVFilter filter = m_filters[i];
			string sFileName = "userData/user" + LGApplication.app().session().id().ToString() + "/" + m_room.m_handle + "filter" + i.ToString (); 
			LGFileString file = new LGFileString();
			file.contentStringSet (filter.m_currentStateOfTheContent.ToString());
			file.save(sFileName);
		}
	}
	
	
	public bool isFilter () {
		foreach( LGVFilter f in m_filters){
			if (f.isFilter()){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// All filters must accept the table; once one rejects it, the &amp;&amp; skips the later
	/// isSatisfy calls. With no filters every table passes.
	/// </summary>
	public bool isSatisfyFilteringCriteriaWithTable (LGMTable table) {
		bool isSatisfy = true;
		foreach (LGVFilter f in m_filters) {
			isSatisfy = isSatisfy && f.isSatisfy(table);
		}
		
		return isSatisfy;
	}
	
	/// <summary>
	/// Output order follows dictionary enumeration; sortPresentationModel sets the display order
	/// afterwards.
	/// </summary>
	public List<LGMTable> filter (Dictionary<int, LGMTable> tables) {
		List<LGMTable> sortedTables = new List<LGMTable> ();
		foreach (LGMTable modelTable in tables.Values) {
			if (isSatisfyFilteringCriteriaWithTable (modelTable)){
				sortedTables.Add (modelTable);
			}
		}
		return sortedTables;
	}
	
	public void changeFilter ( int fIndex ) {
		LGVFilter f = m_filters [fIndex];
		f.m_currentStateOfTheContent++;
		// Cycles through the filter's options: with 3 options, state 2 becomes 3 % 3 = 0. The view
		// is rebuilt and all states are saved.
		f.m_currentStateOfTheContent = f.m_currentStateOfTheContent % f.m_content.Count;
		update();
		saveFilter();
	}
	
	public void resetFilters () {
		long balance = LGApplication.app().session().balance();
		// Only a balance below the room's first bet resets the Suitable filter to state 0; for
		// example, bets[0] = 100 and balance 50 resets it, while 100 leaves it as it is.
		if ( balance >= m_room.m_bets[0]) {
			return;
		}
		foreach (LGVFilter f in m_filters) {
			if (f.GetType () == typeof(LGVFilterSuitable)) {
				f.m_currentStateOfTheContent = 0;
				return;
			}
		}
	}

    private int[] bets = new int[] {
        10,
        25,
        100,
        200,
        500,
        1000,
        5000,
        25000,
        50000,
        100000,
        250000,
        500000
    };

	/// <summary>
	/// Full tables (no free seat) always come after open ones. With fewer than 6 open tables, open
	/// ones are sorted by bet descending and full ones by bet descending as well (ascending, then
	/// reversed). With exactly 6, input order is kept. With more, open tables are ordered
	/// descending and then rearranged around a bet of 0.5% of the balance.
	/// </summary>
	public List<LGMTable> sortPresentationModel (List<LGMTable> tables) {
		long balance = LGApplication.app().session().balance();
		List<LGMTable> sortedTables = new List<LGMTable> ();

		// открытых столов в комнате
		var free_count = 0;
		foreach (LGMTable table in tables)
		{
			if (table.m_placeFree > 0) {
				free_count++;
			}
		}

		List<LGMTable> fullOnes = new List<LGMTable> ();

		// если этой страницы меньше 6 столов, то просто сортируем по ставке
		if (free_count < 6) {
			foreach (LGMTable table in tables) {
				if (table.m_placeFree > 0) {
					sortedTables.Add (table);
				} else {
					fullOnes.Add(table);
				}

			}
			sortedTables.Sort((LGMTable x, LGMTable y) => {
				return y.m_bet.CompareTo(x.m_bet);
			});
			fullOnes.Sort((LGMTable x, LGMTable y) => {
				return x.m_bet.CompareTo(y.m_bet);
			});
			fullOnes.Reverse();
			foreach(LGMTable t in fullOnes) {
				sortedTables.Add(t);
			}
			return sortedTables;
		}

		// если этой страницы 6 столов, то проводим сортировку ниже
		if (free_count == 6) {
			foreach (LGMTable table in tables) {
				if (table.m_placeFree > 0) {
					sortedTables.Add (table);
				} else {
					fullOnes.Add(table);
				}
				
			}
			foreach(LGMTable t in fullOnes) {
					sortedTables.Add(t);
			}
			return sortedTables;
		}
		// если этой страницы 7+ столов, то сортируем и ниже и выше
		List<LGMTable> emptyOnes = new List<LGMTable> ();
		foreach (LGMTable table in tables) {
			if (table.m_placeFree > 0) {
				sortedTables.Add (table);
			} else {
				fullOnes.Add(table);
			}
			
		}
		sortedTables.Sort((LGMTable x, LGMTable y) => {
			return x.m_bet.CompareTo(y.m_bet);
		});
		sortedTables.Reverse();
		int recIndex = 1;

		// узнаем как выглядит баланс игрока: норма/выше/ниже
		float propBets = LGApplication.app().session().balance() * 0.005f;
		for(int i = 1; i < sortedTables.Count - 1; i++) {
			if (propBets < sortedTables[i].m_bet && propBets > sortedTables[i+1].m_bet) {
				int middle = (sortedTables[i].m_bet + sortedTables[i+1].m_bet) / 2;
				if (propBets > middle) {
					recIndex = i;
				} else {
					recIndex = i+1;
				}
				break;
			}
		}
		if (recIndex != 1) {
			LGMTable t = sortedTables[1];
			sortedTables[1] = sortedTables[recIndex];
			sortedTables[recIndex] = t;
		}
		// сортируем снизу от рекомендованной ставки
		int secRecIndex = 0;
		// Packs the tables whose bet is below the reference into consecutive slots from index 2,
		// keeping their encounter order. Continuing the example: 25 at index 4 swaps with index 2,
		// giving [500,50,25,250,200] with one packed.
		for(int i = 2; i < sortedTables.Count; i++) {
			if (sortedTables[i].m_bet < propBets) {
				if (i == 2 + secRecIndex) {
					secRecIndex++;
				} else {
					LGMTable t = sortedTables[2 + secRecIndex];
					sortedTables[2 + secRecIndex] = sortedTables[i];
					sortedTables[i] = t;
					secRecIndex++;
				}
			}
		}

		// сортируем сверху от рекомендованной ставки
		int prevLocalSortedTablesIndex = secRecIndex;
		secRecIndex = 0;
		// Then packs the tables above the reference right after the lower group; in the example
		// 250 and 200 are already in place. Tables whose bet equals the reference end up after
		// both groups.
		for(int i = 2 + prevLocalSortedTablesIndex; i < sortedTables.Count; i++) {
			if (sortedTables[i].m_bet > propBets) {
				if (i == 2 + prevLocalSortedTablesIndex + secRecIndex) {
					secRecIndex++;
				} else {
					LGMTable t = sortedTables[2 + prevLocalSortedTablesIndex + secRecIndex];
					sortedTables[2 + prevLocalSortedTablesIndex + secRecIndex] = sortedTables[i];
					sortedTables[i] = t;
					secRecIndex++;
				}
			}
		}

		foreach(LGMTable t in fullOnes) {
			sortedTables.Add(t);
		}

		return sortedTables;
	}

	public void update () {
		List<LGMTable> tables = filter (m_room.m_tables);
		tables = sortPresentationModel (tables);
		// Example: 13 tables give ceil(13/6) = 3 pages. A currentPage of 5 clamps to 2, which
		// shows only index 12, with indices 0–11 in m_tablesBefore. Zero tables give 0 pages and
		// page 0.
		int pageCount = (int)Mathf.Ceil (tables.Count * 1f / 6f);
		if (currentPage >= pageCount) {
			currentPage = Mathf.Max(pageCount - 1, 0);
		}
		
		// Old cells and all lists are cleared first, so the page is always rebuilt from scratch.
		removeAllTables ();
		
		if (currentPage > 0) {
			for (int i = 0; i < 6 * currentPage; ++ i) {
				if (i >= tables.Count) {
					break;
				}
				m_tablesBefore.Add (tables[i]);
			}
		}
		
		for (int i = 0; i < 6; ++ i) {
			int index = 6 * currentPage + i;
			if (index >= tables.Count) {
				break;
			}
			LGMTable table = tables[index];
			m_tables.Add (table);
			insertTableToPositionWithOffset (table, i, 0);
		}
		
		int afterStart = 6 * (currentPage + 1);
		if (tables.Count > afterStart) {
			// Fills the after-list from the next page to the end; the break stops it at the real
			// count.
			for (int i = afterStart; i < 6 * pageCount; ++ i) {
				if (i >= tables.Count) {
					break;
				}
				m_tablesAfter.Add (tables[i]);
			}
		}
		
		GameLobby.instance.UpdateFilter ();
		// Moves the highlight far off-screen to hide it after a rebuild.
		highlight.transform.position = new Vector3 (-10000f, -10000f, -10000f);
		ArrowCheck ();
	}

	public int placeCount
	{
		get { return (places == null) ? 0 : places.Length; }
	}

	/// <summary>
	/// Returns the lowest slot index not in the map, or -1 when every slot is mapped.
	/// </summary>
	public int findFreePositionForTable () {
		for(int i = 0; i < places.Length; ++ i) {
			if (!m_presentedTables.ContainsValue(i)) {
				return i;
			}
		}
		return -1;
	}

	public void insertTableToPositionWithOffset (LGMTable tbl, int pos, int offset) {
		// A table that is already mapped is rejected, so the same model never gets two cells.
		if (m_presentedTables.ContainsKey(tbl)){
			Debug.Log("ERROR!!!! TRY TO ADD TO OCCUPIED POSITION");
			return;
		}
		
		m_presentedTables.Add (tbl, pos);
		
		GameObject cell = Instantiate (tablePrefab) as GameObject;
		
		cell.transform.SetParent (places[pos]);
		
		RectTransform rt = cell.GetComponent<RectTransform>();
		rt.sizeDelta = Vector3.zero;
		// After parenting, the local transform is reset so the cell sits at the slot's origin at
		// unit scale with no rotation.
		cell.transform.localPosition = Vector3.zero;
		cell.transform.localScale = Vector3.one;
		cell.transform.localEulerAngles = Vector3.zero;
		cell.GetComponent<OnlineTable>().Init(tbl, highlight);
	}
	
	public void removeTableFromPosition(int pos){
		if ( !m_presentedTables.ContainsValue(pos)){
			Debug.Log("ERROR!!!! TRY TO REMOVE FROM NON-OCCUPIED POSITION");
			return;
		}
		
		LGMTable tbl = null;
		// Reverse lookup by scanning the keys; the map entry is removed even when the slot has no
		// child.
		foreach (LGMTable t in m_presentedTables.Keys){
			if (m_presentedTables[t] == pos){
				tbl = t;
			}
		}
		m_presentedTables.Remove(tbl);
		
		if (places[pos].transform.childCount == 0){
			Debug.Log("ERROR!!!! TRY TO REMOVE FROM NON-OCCUPIED CELL");
			return;
		}
		
		OnlineTable o = places[pos].GetComponentInChildren<OnlineTable>();
		
		if (o != null){
			o.Destroy();
		}
	}
	
	/// <summary>
	/// Only finds a slot and does not insert. It returns the first slot that is empty or whose cell
	/// is marked deleted, or -1 if there is none.
	/// </summary>
	public int insertTable (LGMTable tbl, int offset) {
		if (Debug.isDebugBuild){
			Debug.Log ("<B>insertTable</B>" + tbl.m_id + " offset: " + offset);
		}
		for (int i = 0; i < places.Length; ++ i) {
			if (places [i].childCount == 0) {
				return i;
			}
			
			OnlineTable cell = places[i].GetComponentInChildren<OnlineTable>();
			 
			//overlapped
			if (cell.deleted) {
				return i;
			}
		}
		return -1;
	}
	
	public void removePresentedTables () {
		for (int i = 0; i < places.Length; ++ i) {
			if (places[i].transform.childCount > 0){
				NGUITools.Destroy(places[i].transform.GetChild(0).gameObject);
			}
		}	
	}

	public void removeAllTables () {
		if (places != null) {
			for (int i = 0; i < places.Length; ++ i) {
				if (places[i] == null){return;}
				if (places[i].transform.childCount > 0){
					NGUITools.Destroy(places[i].transform.GetChild(0).gameObject);
				}
			}
		}
		

		
		m_tablesBefore.Clear();
		m_tables.Clear();
		m_tablesAfter.Clear();
		m_presentedTables.Clear();
	}

	public void destroy () {
		removeAllTables ();

		m_tablesBefore.Clear ();
		m_tables.Clear ();
		m_tablesAfter.Clear ();
	}

	/// <summary>
	/// Visible tables move to the end of m_tablesBefore in display order and their map entries are
	/// dropped. GameObject.Destroy is deferred to the end of the frame, but free slots come from
	/// the map rather than the children, so the refill is not blocked. Later tables then fill slots
	/// 0, 1, … from the front of m_tablesAfter.
	/// </summary>
	public void nextPage () {

		GameLobby.instance.CheckForDestroy();
		while (m_tables.Count > 0) {
				m_tablesBefore.Add (m_tables [0]);
				m_presentedTables.Remove (m_tables [0]);
				m_tables.RemoveAt(0);
		}

		for (int i = 0; i < places.Length; ++ i) {
			if (places[i].childCount > 0){
				GameObject.Destroy (places [i].GetChild (0).gameObject);
			}
		}

		while (m_tablesAfter.Count > 0) {
			LGMTable table = m_tablesAfter[0];
			int pos = findFreePositionForTable();
			if (pos >= 0) {
				insertTableToPositionWithOffset(table, pos, LGApplication.app().width());
				m_tables.Add(table);
				m_tablesAfter.Remove(table);
			} else {
				break;
			}
		}

		currentPage ++;


	}


	public void prevPage () {
		GameLobby.instance.CheckForDestroy();
		// Taking from the end and inserting at index 0 puts the visible tables back at the front
		// of m_tablesAfter in their original order.
		while (m_tables.Count > 0) {
			m_tablesAfter.Insert(0, m_tables [m_tables.Count - 1]);
			m_presentedTables.Remove (m_tables [m_tables.Count - 1]);
			m_tables.RemoveAt(m_tables.Count - 1);
		}

		for (int i = 0; i < places.Length; ++ i) {
			if (places[i].childCount > 0){
				GameObject.Destroy (places [i].GetChild (0).gameObject);
			}
		}

		// With fewer earlier tables than slots, they all come back and the remaining slots are
		// topped up from m_tablesAfter.
		if (m_tablesBefore.Count < places.Length) {
			while (findFreePositionForTable() >= 0) {
				int pos = findFreePositionForTable();
				if (m_tablesBefore.Count > 0) {
					LGMTable table = m_tablesBefore[0];
					insertTableToPositionWithOffset(table, pos, -LGApplication.app().width());
					m_tables.Add(table);
					m_tablesBefore.Remove(table);
				} else if (m_tablesAfter.Count > 0) {
					LGMTable table = m_tablesAfter[0];
					insertTableToPositionWithOffset(table, pos, -LGApplication.app().width());
					m_tables.Add(table);
					m_tablesAfter.Remove(table);
				} else {
					break;
				}

			}
		} else {
			// Otherwise the last slot-count tables are taken: with 12 earlier tables and 6 slots,
			// start is 6, and removing index 6 each time shifts the next one into it, so tables
			// 6–11 are shown and 0–5 remain.
			int start = m_tablesBefore.Count - places.Length;
			if (start < 0) {return;}
			while (findFreePositionForTable() >= 0) {
				int pos = findFreePositionForTable();
				LGMTable table = m_tablesBefore[start];
				insertTableToPositionWithOffset(table, pos, -LGApplication.app().width());
				m_tables.Add(table);
				m_tablesBefore.Remove(table);
			}
		}

		currentPage --;
	}

	/// <summary>
	/// A new table that fails the filters is ignored, and one that passes triggers a full rebuild.
	/// Deleting a table that is in none of the lists does nothing. While a filter is active, list
	/// membership and the filter result turn the change into an add or a delete. For example, a
	/// listed table whose bet no longer passes the bet filter is deleted.
	/// </summary>
	public void update (bool isAddToModels, bool isDelFromModels, LGMTable modelTable) {
		string sPath = m_room.m_path;
		
		
		bool isSatisfyFilteringCriteriaWithTable = this.isSatisfyFilteringCriteriaWithTable (modelTable);
		bool isActualAddToModels = isAddToModels;
		bool isActualDelFromModels = isDelFromModels;
		
		if (isAddToModels) {
			if (! isSatisfyFilteringCriteriaWithTable){
				return;
			}
			update ();
			return;
		}
		
		bool isPresentedInCollectionNow = (m_tables.Contains(modelTable) || m_tablesAfter.Contains(modelTable) || m_tablesBefore.Contains(modelTable));
		if (isDelFromModels && (! isPresentedInCollectionNow)){
			return;
		}
		
		//filter checking
		if (isFilter()) {
			if ((! isPresentedInCollectionNow) && (! isSatisfyFilteringCriteriaWithTable)) {
				return;
			}
			if ((!isPresentedInCollectionNow) && (isSatisfyFilteringCriteriaWithTable)) {
				isActualAddToModels = true;
			} else if ((isPresentedInCollectionNow) && (!isSatisfyFilteringCriteriaWithTable)) {
				isActualDelFromModels = true;
			}
		}
		
		if (isActualAddToModels && isActualDelFromModels) {
			if (Debug.isDebugBuild) {
				Debug.Log("REALLY UPDATE DEL &&& ADD FUCK!!!");
			}
		}
		
		if (isActualDelFromModels){
			deleteItem(modelTable);
		} else if (isActualAddToModels){
			addItem(modelTable);
		} else {
			updateItem(modelTable);
		}
		
		ArrowCheck();
	}
	
	
	public void addItem (LGMTable table) {
		int pos = findFreePositionForTable();
		// When every slot is mapped, the table goes to the later pages instead.
		if (pos == -1) {
			m_tablesAfter.Add (table);
		} else {
			
			if (m_presentedTables.ContainsKey(table)){
				Debug.Log ("ERROR!!!! ADD PRESENTED TABLE");
				return;
			}
			
			m_tables.Add(table);
			insertTableToPositionWithOffset(table, pos, 0);
		}
	}
	
	public void deleteItem (LGMTable table) {
		if (m_tables.Contains (table)){
			if (!m_presentedTables.ContainsKey(table)){
				Debug.Log ("ERROR!!!! DEL NOT PRESENTED TABLE");
				return;
			}
			int pos = m_presentedTables [table];
			OnlineTable to = places[pos].GetComponentInChildren<OnlineTable>();
			if (to == null)
				return;

			// A deleted table that the lobby has selected keeps its cell, list entry and map
			// entry, shown with a delete icon and with the join button hidden. Any other table
			// loses its cell and slot at once.
			to.deleted = true;
			if (GameLobby.instance.selectedTable == table)
			{

				GameLobby.instance.buttonJoin.SetActive(false);

				GameLobby.instance.selectedTableOnline = to;
				to.deleteIcon.SetActive(true);
			}
			else
			{
				to.Destroy();
				m_tables.Remove (table);
				removeTableFromPosition (pos);
			}

		} else if (m_tablesAfter.Contains (table)){
			m_tablesAfter.Remove (table);
		} else if (m_tablesBefore.Contains (table)){
			m_tablesBefore.Remove (table);
		}
	}

	/// <summary>
	/// Same removal as deleteItem for a visible table, but without keeping a selected table on
	/// screen; off-page tables are left alone.
	/// </summary>
	public void deleteOldItem (LGMTable table) {

		if (m_tables.Contains (table)){
			if (!m_presentedTables.ContainsKey(table)){
				Debug.Log ("ERROR!!!! DEL NOT PRESENTED TABLE");
				return;
			}
			int pos = m_presentedTables [table];
			OnlineTable to = places[pos].GetComponentInChildren<OnlineTable>();
			if (to == null)
				return;

			to.Destroy();
			m_tables.Remove (table);
			removeTableFromPosition (pos);
		} 
	}
	
	public void updateItem (LGMTable table) {
		if (m_tables.Contains(table)) {
			if (!m_presentedTables.ContainsKey(table)){
				return;
			}
			int pos = m_presentedTables[table];
			OnlineTable to = places[pos].GetComponentInChildren<OnlineTable>();
			to.update(table);
		} else if (m_tablesBefore.Contains(table)) {
			m_tablesBefore.Remove (table);
			m_tablesAfter.Add(table);
		}
	}
	
	private void ArrowCheck()
	{
		// The up arrow stands for later pages and the down arrow for earlier ones.
		if (m_tablesAfter.Count > 0)
		{
			DrumBlur.instance.ShowUpArrow(true);
		} else
		{
			DrumBlur.instance.ShowUpArrow(false);
		}
		
		if (m_tablesBefore.Count > 0)
		{
			DrumBlur.instance.ShowDownArrow(true);
		} else
		{
			DrumBlur.instance.ShowDownArrow(false);
		}
	}
	
	
	public static RVQuickCollection quickCollection (UIWidget parent, RVQuick q) {
		Debug.Log ("***********RVQuickCollection************");

		// Instantiates the table-room prefab from Resources, without a parent, and returns its
		// collection component.
		RVQuickCollection handle = (Instantiate(Resources.Load("Prefab/Revolver/TableRoom")) as GameObject).GetComponent<RVQuickCollection>();
		
		return handle;
	}
}
