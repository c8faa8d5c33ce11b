/*
 * Drives a tournament lobby screen: it fetches the tournament list, the player's tickets and the
 * ticket-to-points table from servers, picks one tournament to show, and lets the player join or
 * leave it with a ticket. OnEnable fires three independent requests, and a scheduled event
 * re-requests the list periodically. Each list reply rebuilds tournamentList and reselects a
 * tournament through GetWeekTournament and GetTableInfo, which fill the texts, the buttons and the
 * player roster. The shared state is selectedTournament, a struct copy of the chosen entry, and
 * ticketsA, the filtered ticket list. Join and refund replies update ticketsA locally, then
 * refresh the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;

public class TournamentController : LGVObject
{
	/// <summary>
	/// Only tickets of this type are kept from the ticket reply, and only tournaments using it are
	/// picked automatically.
	/// </summary>
	private const string rightTicketType = "ticket-5000"; // FUNC-600
	/// <summary>
	/// Shown as a tournament's points when pointsInfo has no entry for its ticket type.
	/// GetTableInfo disables the ticket button for this value.
	/// </summary>
	private const string UNAVAILABLE = "Недоступно";
	private const string ACTIVE = "1";

	public static TournamentController instance;
	public GameObject table, highlight, playerInfo, buttonTicket, buttonResult, buttonWatch;
	public GameObject resultTable, resultTableCell;
	public Transform resultTableContent;
	public Text resultName;
	public Transform playersPanel;
	public TournamentDrum drum;
	public TournamentTicketChanger ticketPanel;
	public Transform[] places;

	[HideInInspector]
	public bool isRotate;
	public Animator TournamentHighlightAnimator;

	[Header("Tournament Info")]
	public Text tournamentName, tournamentDesc, tournamentDate;

	/// <summary>
	/// Every parsed tournament gets this same text as its description.
	/// </summary>
	public static string StaticDescr =
		@"- Швейцарская система
- Число игроков: не менее 16
- Количество раундов: не менее 3
- Награды: Победитель 500.000 очков
Билеты для участия в турнире можно получить в играх со ставкой более <color=red><b>1000</b></color> очков за комбинации <color=red><b>Москва</b></color> и <color=red><b>4 конца</b></color>";

	/// <summary>
	/// Endpoint for the command requests (tickets, join, return_ticket, details). The command is
	/// chosen by the user.cm attribute.
	/// </summary>
	string tournamentURL = "https://tournament.galvira.example/tools/tournament.php";
	/// <summary>
	/// Prefix for the static XML files: the list file and per-tournament detail files are built by
	/// appending to it.
	/// </summary>
	string url = "http://tournament.galvira.example/static/tournament/bkozel2/bkozel2_";
	string exchangeURL = "https://cgi.galvira.example/tools/v3_exchange.php";

	/// <summary>
	/// Ticket type to points string, filled from the bank XML. It stays null until that reply
	/// arrives.
	/// </summary>
	Dictionary<string, string> pointsInfo;
	List<TournamentInfo> tournamentList;
	Dictionary<string, TournamentTable> tournamentTables;

	struct TournamentInfo
	{
		public string name;
		public string descr;
		public string id;
		public string tournament_type_id;
		public string game_id;
		public string handle;
		public string sitandgo_flag;
		public string id_status;
		public DateTime date_start;
		public DateTime date_end;
		public string num_players;
		public string url_rules;
		public string count_games_in_round;
		public string count_wins_in_round;
		public string ticket_type_id;
		public string seconds_left;
		public string places_used;
		public string start_game_delay;
		public string buy_tickets_delay;
		public string room;
		public string points;
	}

	List<List<GameObject>> page;
	int currentPage = 0;
	/// <summary>
	/// Holds only tickets of rightTicketType for this game that had more than one second left when
	/// received. A tournament_id of "0" means the ticket is not bound to any tournament.
	/// </summary>
	List<TicketInfo> ticketsA = null;
	/// <summary>
	/// A copy of a tournamentList entry. Because TournamentInfo is a struct, later edits to the
	/// list do not reach it until GetTableInfo copies the entry again.
	/// </summary>
	TournamentInfo selectedTournament;

	float t = 0;

	void Awake()
	{
		// One instance
		if (FindObjectsOfType<GameGUI>().Length > 1)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}

		string roomName = LGMRoom.lgRoom().m_handle;

		// On the test server all three endpoint fields are replaced before any request uses them.
		if(MenuOnline.testServer)
		{
			tournamentURL	= "http://tournament.test.galvira.example/tools/tournament.php";
			url				= "http://tournament.test.galvira.example/static/tournament/bkozel2/bkozel2_";
			exchangeURL		= "http://cgi.test.galvira.example/tools/v3_exchange.php";
		}

		// Until a tournament is selected, id and id_status stay null, so GetWeekTournament skips
		// its reselect branch on the first load.
		selectedTournament.name = "NULL";
		instance = this;
	}

	public void sendTournamentInfo(LGEvent e)
	{
		GetTournamentsInfo();
	}

	void OnEnable()
	{
		// The three requests run independently. A list reply that arrives before the bank reply
		// gets UNAVAILABLE points for every tournament until a later refresh.
		t = 0;
		ticketsA = new List<TicketInfo>();
		GetTickets();
		GetPoints();
		GetTournamentsInfo();
		// Subscribes first, then schedules the event, so each scheduled tick re-requests the list.
		// OnDestroy removes the subscriptions.
		eventSign("UpdateTournamentInfo", sendTournamentInfo);
		eventSchedule("UpdateTournamentInfo", 0, 30*1000, 30*1000, this);
	}

	void GetTournamentsInfo()
	{
		// The time query value changes every second, so repeated requests use different URLs.
		LGApplication.app().session().urlSend(url + "list_ru.xml?time=" + System.DateTime.Now.ToString("HH:mm:ss"), onTournamentsInfo);
	}

	DateTime stringToDateTime(string dt)
	{
		// Expects a space between the date and time parts, '-' between date fields and ':' between
		// time fields. Missing parts make the indexing or int.Parse throw.
		string[] temp = dt.Split(new char[]{' '});
		string[] date = temp[0].Split(new char[]{'-'});
		string[] time = temp[1].Split(new char[]{':'});
		// These three fields are raised to at least 1. Hour and minute are used as parsed, seconds
		// are always 0, and the kind is UTC.
		int day		= Math.Max(int.Parse(date[0]),1);
		int month	= Math.Max(int.Parse(date[1]),1);
		int year	= Math.Max(int.Parse(date[2]),1);
		int hour	= int.Parse(time[0]);
		int minute	= int.Parse(time[1]);

		return new System.DateTime(day, month, year, hour, minute, 0, DateTimeKind.Utc);
	}


	public void onTournamentsInfo(LGEvent e)
	{
		MenuOnline.instance.ShowModal(false);
		// On a transport error, the previous tournamentList and the current view are left as they
		// were.
		if (e.m_error > 0)
			return;

		tournamentList = new List<TournamentInfo>();
		// Recreated empty on each list reply. onGetTableData only updates a table that is found in
		// it.
		tournamentTables = new Dictionary<string, TournamentTable>();

		LGHttpData data = e.m_data as LGHttpData;
		LGData root = data.responseData();
		LGData tList = root.node("tournaments");

		for(int i=0; i < tList.nodeCount(); i++)
		{
			TournamentInfo tInfo;
			tInfo = new TournamentInfo();

			LGData node = tList.node(i);
			tInfo.name					= WWW.UnEscapeURL(node.attrStr("name"));
			tInfo.descr					= StaticDescr;
			tInfo.id					= node.attrStr("id");
			tInfo.tournament_type_id	= node.attrStr("tournament_type_id");
			tInfo.id_status				= node.attrStr("id_status");
			tInfo.date_start			= stringToDateTime(WWW.UnEscapeURL(node.attrStr("date_start")));
			tInfo.date_end				= stringToDateTime(WWW.UnEscapeURL(node.attrStr("date_end")));
			tInfo.num_players			= node.attrStr("num_players");
			tInfo.sitandgo_flag			= node.attrStr("sitandgo_flag");
			tInfo.ticket_type_id		= node.attrStr("ticket_type_id");
			tInfo.seconds_left			= node.attrStr("seconds_left");
			tInfo.places_used			= node.attrStr("places_used");
			// Points are looked up by the tournament's ticket type, so they depend on pointsInfo
			// having arrived already.
			tInfo.points				= GetPointsInfo(node.attrStr("ticket_type_id"));

			tournamentList.Add(tInfo);
		}

		GetWeekTournament();
	}

	void GetWeekTournament()
	{
		// Keeps the current choice across refreshes when its status is 0, 1 or 2 and a ticket is
		// bound to it. The status is read from the old copy, but GetTableInfo reloads the entry by
		// id from the new list.
		if(selectedTournament.id_status == "0" || selectedTournament.id_status == "1" || selectedTournament.id_status == "2")
		{
			// Если у нас билет для этого турнира, то он на теперь наш
			if(isTicketForTournament(selectedTournament.id))
			{
				GetTableInfo(selectedTournament.id);
				return;
			}
		}

		// Otherwise picks the first tournament in list order that uses rightTicketType.
		foreach (TournamentInfo tInfo in tournamentList)
		{
			if (tInfo.ticket_type_id == rightTicketType) {
				GetTableInfo(tInfo.id);
				return;
			}
		}

		// Reached when nothing matches: the screen shows the empty state, and joining is disabled.
		tournamentName.text = "Нет доступных турниров";
		tournamentDesc.text = "Нет доступных турниров, попробуйте зайти позже";
		tournamentDate.text = "Нет доступных турниров";
		playersPanel.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
		buttonResult.SetActive(false);
		buttonTicket.GetComponent<Button>().interactable = false;
	}

	string GetPointsInfo(string points_id)
	{
		if (pointsInfo != null && pointsInfo.ContainsKey(points_id))
		{
			return pointsInfo[points_id];
		}
		else
		{
			return UNAVAILABLE;
		}
	}

	// Сортировка. Если нет открытого, то самый старый в начало. Если есть... то в начало открытый.
	void Sort()
	{
		List<TournamentInfo> openedTournaments = new List<TournamentInfo>();
		List<TournamentInfo> otherTournaments = new List<TournamentInfo>();
		// string.CompareTo orders by text, so "0" comes before "1" before "2". List.Sort is not
		// stable, so entries with equal status may swap.
		tournamentList.Sort((TournamentInfo x, TournamentInfo y) => { return x.id_status.CompareTo(y.id_status); });
		foreach (TournamentInfo tInfo in tournamentList)
		{
			// Moves active sit-and-go entries to the front while keeping the sorted order inside
			// each group. For example, statuses 2,1(sit-and-go),0 become 1,0,2.
			if(tInfo.id_status == ACTIVE && tInfo.sitandgo_flag == "1")
				openedTournaments.Add(tInfo);
			else
				otherTournaments.Add(tInfo);
		}

		foreach (TournamentInfo tInfo in otherTournaments)
		{
			openedTournaments.Add(tInfo);
		}
		tournamentList = new List<TournamentInfo>(openedTournaments);
	}

	void ClearAll()
	{
		for(int i=0;i<places.Length;i++)
		{
			// Destroy takes effect at the end of the frame, so childCount does not shrink during
			// the loop and forward indexing reaches every child.
			for(int j=0; j<places[i].childCount;j++)
			{
				UnityEngine.Object.Destroy(places[i].GetChild(j).gameObject);
			}
		}
	}
		
	void GetPoints()
	{
		// This local variable hides the url field, so the list prefix is not affected.
		string url = "http://www.galvira.example/flash3/xml/bank/bank.xml";

		if (MenuOnline.testServer)
		{
			url = "http://test.galvira.example/flash3/xml/bank/bank.xml";
		}

		LGApplication.app().session().urlSend(url, onPointsInfo);
	}

	void onPointsInfo(LGEvent e)
	{
		pointsInfo = new Dictionary<string, string>();

		LGHttpData data = e.m_data as LGHttpData;

		XMLParser xmlParser = new XMLParser();
		XMLNode xml = xmlParser.Parse(data.responseString());
	
		XMLNodeList ticketElements = xml.GetNodeList("bank>0>tickets>0>exchange>0>ticket");

		for(int i=0; i < ticketElements.Count; i++)
		{
			string ticketType = xml.GetValue("bank>0>tickets>0>exchange>0>ticket>" + i + ">@type"); 
			string ticketPoints = xml.GetValue("bank>0>tickets>0>exchange>0>ticket>" + i + ">@points");
			// If a ticket type repeats in the XML, the first occurrence wins.
			if (pointsInfo.ContainsKey(ticketType))
				continue;
			pointsInfo.Add(ticketType, ticketPoints);
		}
	}

	public void GetTickets()
	{
		LGData root = LGData.lgData("data");

		root.nodeAdd("user");
		root.attrAdd("user.key", LGApplication.app().session().key());
		root.attrAdd("user.cm", "tickets");
		root.attrAdd("user.lang", LGApplication.app().language());

		LGApplication.app().session().urlSend(tournamentURL, root, onGetTickets);
	}

	protected int TickCount = 0;
	void showBiletsCount()
	{
		List<TicketInfo> ticketsT = new List<TicketInfo>();
		// Walks backward so that RemoveAt does not shift entries that are still unvisited. Tickets
		// with under one second left are dropped from ticketsA for good.
		for(int i=ticketsA.Count-1;i >= 0;i--)
		{
			if( (ticketsA[i].date_expire-DateTime.UtcNow).TotalSeconds < 1)
			{
				ticketsA.RemoveAt(i);
				continue;
			}
			// Only status "1" tickets are counted. A joined ticket gets status "2" and drops out
			// of the count.
			if(ticketsA[i].status == "1")
				ticketsT.Add(ticketsA[i]);
		}

		// The animation plays only when the count grows. TickCount starts at 0, so the first
		// non-empty count plays it: 2 to 3 plays, 3 to 2 does not.
		if(TickCount < ticketsT.Count)
		{
			GameGUI.instance.ticketsAnim.playOnAwake = false;
			GameGUI.instance.ticketsAnim.Play();
		}
		TickCount = ticketsT.Count;

		GameGUI.instance.tickets.text = ticketsT.Count.ToString(); 
	}

	TicketInfo getTicketByTournamentID(string t_id)
	{
		// Returns the first ticket bound to the given tournament, or null when none is.
		for(int i=0; i < ticketsA.Count; i++)
		{
			if(ticketsA[i].tournament_id == t_id)
			{
				return ticketsA[i];
			}
		}
		return null;
	}

	TicketInfo getOldestAvailableTicket()
	{
		TicketInfo ticketInfo = null;
		var date = DateTime.MinValue;

		for(int i=0; i < ticketsA.Count; i ++)
		{
			// Considers only unbound tickets and keeps the one with the latest expiry that still
			// has over one second left. With unbound tickets expiring in 1h and 5h, it returns the
			// 5h one. It returns null when none qualify.
			if(ticketsA [i].tournament_id == "0")
			{
				if (ticketsA [i].date_expire > date)  // Иначе ошибка
				{
					if ((ticketsA [i].date_expire - DateTime.UtcNow).TotalSeconds > 1) {
						ticketInfo = ticketsA [i];
						date = ticketsA [i].date_expire;
					}
				}
			}
		}

		return ticketInfo;
	}

	void changeButtonState(bool join)
	{
		var button = buttonTicket.GetComponent ("Button") as Button;
		// Clearing first keeps clicks from piling up several handlers, since this runs on every
		// refresh. GetTableInfo calls it last, so the interactable value set here replaces the
		// points-based one.
		button.onClick.RemoveAllListeners ();
		button.interactable = true;

		if(join)
		{
			TicketInfo ticketInfo = getOldestAvailableTicket();
			// Ids shorter than two characters count as no ticket: the button is disabled but still
			// gets the ExchangeTicket listener.
			if (ticketInfo == null || ticketInfo.id == null || ticketInfo.id.Length <= 1) {
				button.interactable = false;
				buttonTicket.transform.GetChild (0).GetComponent<Text>().text = "Необходим билет";
			} else {
				buttonTicket.transform.GetChild (0).GetComponent<Text>().text = "Принять участие";
			}
			button.onClick.AddListener (() => ExchangeTicket());
		}

		else
		{
			buttonTicket.transform.GetChild (0).GetComponent<Text>().text = "Покинуть турнир";
			button.onClick.AddListener (() => RefundTicket());
		}
	}


	private void onGetTickets(LGEvent e)
	{
		if (e.isError())
			return;

		LGHttpData data = e.m_data as LGHttpData;

		LGData root = data.responseData();
		if (root.isError())
			return;

		ticketsA = new List<TicketInfo>();
		LGData ticketEntries = root.node("tickets");

		for (int i=0; i < ticketEntries.nodeCount(); i++)
		{
			LGData node = ticketEntries.node(i);
			TicketInfo ticketInfo = new TicketInfo();
			ticketInfo.id = node.attrStr("id");
			ticketInfo.tournament_id = node.attrStr("tournament_id");
			ticketInfo.game_id = node.attrStr("game_id");
			ticketInfo.user_id = node.attrStr("user_id");
			ticketInfo.date = stringToDateTime(WWW.UnEscapeURL(node.attrStr("date")));
			ticketInfo.ps_order_id = node.attrStr("ps_order_id");
			ticketInfo.ps_order_fun_id = node.attrStr("ps_order_fun_id");
			ticketInfo.ticket_type = node.attrStr("ticket_type");
			ticketInfo.status = node.attrStr("status");
			ticketInfo.date_last_change = stringToDateTime(WWW.UnEscapeURL(node.attrStr("date_last_change")));
			ticketInfo.date_expire = stringToDateTime(WWW.UnEscapeURL(node.attrStr("date_expire")));
			ticketInfo.amount = node.attrStr("amount");
			ticketInfo.amount_points = node.attrStr("amount_points");
			ticketInfo.prize_ticket = node.attrStr("prize_ticket");
			ticketInfo.handle = node.attrStr("handle");
			var utc = System.DateTime.UtcNow;
			var span = ticketInfo.date_expire - utc;
			// Filters to this game, rightTicketType and tickets not yet expired. Any other ticket
			// is invisible to the rest of the class.
			if( ticketInfo.game_id == LGCommon.gameId("bkozel2").ToString() && ticketInfo.ticket_type == rightTicketType && span.TotalSeconds > 1)
				ticketsA.Add(ticketInfo);
		}

		showBiletsCount();
		// If any kept ticket is bound to the selected tournament, the button becomes a leave
		// button. Otherwise it becomes a join button.
		foreach (TicketInfo ticket in ticketsA)
		{
			if (selectedTournament.id == ticket.tournament_id)
			{
				Debug.LogWarning("void onGetTickets(LGEvent e) 1");
				changeButtonState (false);
				return;
			}
		}
		changeButtonState (true);
	}

	public void ButtonShowTicket()
	{
		ticketPanel.gameObject.SetActive(true);
		// This marker is written into points by onExchangeTicket after a successful join.
		if (selectedTournament.points == "Участвую")
		{
			ticketPanel.SetMode(2);
		}
		else
		{
			long money = LGApplication.app().session().balance();
			// points must hold an integer here, as the bank XML supplies. The balance is divided
			// by 100 before comparing: a balance of 150000 gives 1500, which passes a need of 1000
			// and selects mode 0.
			int needMoney = int.Parse(selectedTournament.points);
			if (money/100 < needMoney)
			{
				ticketPanel.SetMode(3);
				ticketPanel.SetInfo(selectedTournament.points, selectedTournament.name);
			}
			else
			{
				ticketPanel.SetMode(0);
				ticketPanel.SetInfo(selectedTournament.points, selectedTournament.name);
			}
		}
	}

	public void ExchangeTicket()
	{
		Debug.LogWarning ("ExchangeTicket");
		MenuOnline.instance.ShowModal(true);
		LGData root = LGData.lgData("data");
		root.nodeAdd("user");
		root.attrAdd("user.key", LGApplication.app().session().key());
		root.attrAdd("user.cm", "join");
		root.attrAdd("user.service", selectedTournament.ticket_type_id);		
		root.attrAdd("user.handle", "bkozel2");
		root.attrAdd("user.tournament_id", selectedTournament.id);
		// Sends the same ticket that changeButtonState checked, chosen again at click time by
		// latest expiry.
		root.attrAdd("user.ticket_id", getOldestAvailableTicket().id);
		LGApplication.app().session().urlSend(tournamentURL, root, onExchangeTicket);
	}


	private void onExchangeTicket(LGEvent e)
	{
		// Mode 1 is set first, then replaced by mode 4 on either a transport error or a server
		// error reply.
		ticketPanel.SetMode(1);
		if (e.m_error > 0)
		{
			ticketPanel.SetMode(4);
			MenuOnline.instance.ShowModal(false);
			return;
		}
		Debug.Log ("############# onExchangeTicket ###############");
		LGHttpData data = e.m_data as LGHttpData;
		LGData root = data.responseData();
		Debug.Log(root.toPrettyString());

		if (root.isError())
		{
			int code = root.attrInt("code");
			Debug.Log("ERROR: " + code);
			MenuOnline.instance.ShowModal(false);
			ticketPanel.SetMode(4);
			return;
		}


		string ticket_id = root.attrStr("ticket_id");
		for (int i=0; i < ticketsA.Count; i++)
		{
			if(ticketsA[i].id == ticket_id)
			{
				// Binds the ticket the server names, and status "2" removes it from the
				// showBiletsCount total.
				ticketsA[i].tournament_id = selectedTournament.id;
				ticketsA[i].status = "2";
			}
		}
		Debug.LogWarning ("void onExchangeTicket(LGEvent e) 7");
		changeButtonState (false);
		for(int i = 0; i < tournamentList.Count; i++)
		{
			if (tournamentList [i].id == selectedTournament.id)
			{
				// TournamentInfo is a struct, so the entry is copied, changed and stored back.
				// Changing tournamentList[i].points directly would not compile.
				TournamentInfo temp = tournamentList [i];
				temp.points = "Участвую";
				tournamentList [i] = temp;
			}
		}
		MenuOnline.instance.ShowModal(false);
		// Reselecting copies the updated entry into selectedTournament and requests fresh details,
		// so the roster includes the new player.
		GetTableInfo(selectedTournament.id);
		showBiletsCount();
		Debug.Log("############################: ");
	}

	public void RefundTicket()
	{
		Debug.LogWarning ("RefundTicket");
		MenuOnline.instance.ShowModal(true);
		LGData root = LGData.lgData("data");
		root.nodeAdd("user");
		root.attrAdd("user.key", LGApplication.app().session().key());
		root.attrAdd("user.cm", "return_ticket");
		root.attrAdd("user.type", "ticket");
		// Requires a ticket bound to the selected tournament. The button is in leave mode only
		// when onGetTickets, GetTableInfo or onExchangeTicket found or made one.
		root.attrAdd("user.ticket_id", getTicketByTournamentID(selectedTournament.id).id);
		LGApplication.app().session().urlSend(tournamentURL, root, onRefundTicket);
	}

	private void onRefundTicket(LGEvent e)
	{
		Debug.Log ("############# onRefundTicket ###############");
		Debug.LogWarning ("void onRefundTicket(LGEvent e) 1");
		MenuOnline.instance.ShowModal(false);
		// The panel closes before the error checks. A server error reply then returns with no
		// further change.
		CloseTicketPanel();
		Debug.LogWarning ("void onRefundTicket(LGEvent e) 2");
		if (e.m_error > 0) 
		{
			ticketPanel.SetMode(4);
			return;
		}
		Debug.LogWarning ("void onRefundTicket(LGEvent e) 3");
		LGHttpData data = e.m_data as LGHttpData;
		LGData root = data.responseData();
		if (root.isError())
		{
			int code = root.attrInt("code");
			Debug.Log("ERROR: " + code);
			return;
		}
			
		string ticket_id = root.attrStr("ticket_id");
		for (int i=0; i < ticketsA.Count; i++)
		{
			if(ticketsA[i].id == ticket_id)
			{
				// Unbinding with status "1" makes the ticket countable and selectable again for
				// joining.
				ticketsA[i].tournament_id = "0";
				ticketsA[i].status = "1";
			}
		}

		Debug.Log(root.toPrettyString());

		ticketPanel.SetMode(0);
		Debug.LogWarning ("void onRefundTicket(LGEvent e) 4");
		Debug.LogWarning ("void onRefundTicket(LGEvent e) 5");
		changeButtonState (true);
		Debug.LogWarning ("void onRefundTicket(LGEvent e) 6");
		GetTableInfo(selectedTournament.id);
		showBiletsCount();
		Debug.Log("############################: ");
	}

	void CloseTicketPanel()
	{
		ticketPanel.gameObject.SetActive(false);
	}

	private string GetUtcTime(DateTime time)
	{
		// Only the whole hours of the local offset are added, and minutes are ignored. With
		// +03:00, 12:00 becomes 15:00; with +05:30 only 5 hours are added.
		var offset = DateTimeOffset.Now.Offset;
		DateTime today = time;
		var localTime = today.AddHours (offset.Hours);
		return localTime.ToString ("yyyy-MM-dd HH:mm:ss");
	}

	protected bool isTicketForTournament(string tournamentID)
	{
		for(int i=0;i<ticketsA.Count;i++)
		{
			TicketInfo info = ticketsA[i];
			if(info.tournament_id == tournamentID)
			{
				return true;
			}
		}
		return false;
	}

	public void GetTableInfo(string id)
	{
		// Clears the roster before the new details arrive. The deferred Destroy lets the forward
		// loop reach every child.
		for(int i=0; i<playersPanel.childCount; i++)
		{
			UnityEngine.Object.Destroy(playersPanel.GetChild(i).gameObject);
		}

		foreach(TournamentInfo tInfo in tournamentList)
		{
			if (tInfo.id == id)
			{
				selectedTournament = tInfo;
				tournamentName.text = tInfo.name;	
				tournamentDesc.text = tInfo.descr;	
				// A negative value means the start has passed. Between 0 and 15 the text shows a
				// rounded countdown, for example 7.6 gives "8".
				var min = (tInfo.date_start - (System.DateTime.UtcNow)).TotalMinutes;
				if (min < 15 && min >= 0)
					tournamentDate.text = "Старт через " + System.Math.Round(min).ToString() + " минут";
				else
					tournamentDate.text =  "Начало: " + GetUtcTime(tInfo.date_start);

				// Schedules a notification 900 seconds before the start. A start 60 minutes away
				// gives 3600 - 900 = 2700 seconds.
				if (min > 15) 
					LocalNotification.SendNotification(1, Convert.ToInt64((tInfo.date_start - System.DateTime.UtcNow).TotalSeconds) - 900, "Турнир " + tInfo.name, "Начало через 15 минут", new Color32(172, 24, 24, 255), true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.Inexact); 

				var utc = DateTime.UtcNow;
				var span = tInfo.date_start - utc;

				int dd = ((TimeSpan)span).Days;
				int hh = ((TimeSpan)span).Hours;
				int mm = ((TimeSpan)span).Minutes;
					
				// State 2 applies when the start has passed, the player holds a ticket for this
				// tournament and the numeric status is below 3. State 1 covers the last 15
				// minutes, and state 0 covers everything else.
				if (span.TotalMinutes < 0 && isTicketForTournament(selectedTournament.id) && LGCommon.stringToInt(tInfo.id_status) < 3)
					TournamentHighlightAnimator.SetInteger("State", 2);
				else
					if (span.TotalMinutes < 15 && span.TotalMinutes >= 0)
						TournamentHighlightAnimator.SetInteger("State", 1);
					else
						TournamentHighlightAnimator.SetInteger("State", 0);

				playersPanel.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

				buttonTicket.GetComponent<Button>().interactable = tInfo.points == UNAVAILABLE ? false : true;

				if (tInfo.id_status == ACTIVE)
				{
					buttonTicket.SetActive(true);
					buttonResult.SetActive(false);
				}
				else
				{
					buttonTicket.SetActive(false);
					buttonResult.SetActive(true);
				}

				// A type "1" tournament whose used places equal its player count as strings shows
				// results instead of the ticket button.
				if (tInfo.tournament_type_id == "1" && tInfo.num_players == tInfo.places_used)
				{
					buttonTicket.SetActive(false);
					buttonResult.SetActive(true);
				}

				changeButtonState(!isTicketForTournament(selectedTournament.id));
				break;
			}
		}

		// The details request is sent even when the id matched nothing, in which case the texts
		// keep their previous values.
		LGData root = LGData.lgData("data");
		root.nodeAdd("user");
		root.attrAdd("user.key", LGApplication.app().session().key());
		root.attrAdd("user.tournament_id", id);
		root.attrAdd("user.cm", "details");
		root.attrAdd("user.lang",LGApplication.app().language());
		LGApplication.app().session().urlSend(tournamentURL, root, onGetTableData);
	}

	private void onGetTableData(LGEvent e)
	{
		Debug.Log ("############# onGetTableData ############### : " + selectedTournament.id);
		if (e.m_error > 0)
			return;

		LGHttpData data = e.m_data as LGHttpData;

		LGData root = data.responseData();

		Debug.Log(root.toPrettyString());
		LGData tournament = root.node("tournament");
		string playersNumber = tournament.attrStr("places_used") + "/" + tournament.attrStr("num_players");
		TournamentTable table;
		if (tournamentTables.TryGetValue(selectedTournament.id, out table))
		{
			table.updatePlayers(playersNumber);
		}
		string id = tournament.attrStr("id");
		LGData users = tournament.node("users");
		string userList = users.attrStr("uids");
		// Returns early because Split on an empty string would yield one empty uid and create a
		// blank player row.
		if (userList.Length == 0)
			return;
		string[] userListSplit = userList.Split(new char[]{','});
		for(int i = 0; i < userListSplit.Length; i++)
		{
			// Creates one roster row per comma-separated uid, in server order, under playersPanel.
			GameObject go = UnityEngine.Object.Instantiate(playerInfo);
			var p = go.GetComponent<TournamentPlayer>();
			p.Init(userListSplit[i]);
			go.transform.SetParent(playersPanel);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
		}
	}

	struct ResultsList
	{
		public int place;
		public string uids;
		public string points;
		public string rewards;
	}


	public void GetTournamentResult()
	{
		MenuOnline.instance.ShowModal(true);
		LGApplication.app().session().urlSend(url + selectedTournament.id + "_details_ru.xml?time=" + System.DateTime.Now.ToString("HH:mm:ss"), onTournamentResult);
	}

	private void onTournamentResult(LGEvent e)
	{
		// The result panel opens before the error check, so a failed request shows whatever rows
		// it held before.
		resultTable.SetActive(true);
		MenuOnline.instance.ShowModal(false);
		if (e.m_error > 0)
			return;

		var table = new List<ResultsList>();

		LGHttpData data = e.m_data as LGHttpData;

		LGData root = data.responseData();
		LGData tournament = root.node("tournament");
		LGData results = tournament.node("results");
		Debug.Log(results.toPrettyString());
		for(int i = 0; i < results.nodeCount(); i++)
		{
			ResultsList resultsList;
			resultsList = new ResultsList();

			LGData node = results.node(i);
			string place				= node.attrStr("place");
			// A missing or non-numeric place makes int.Parse throw and stops the table from being
			// built.
			resultsList.place			= int.Parse(place);
			resultsList.uids			= node.attrStr("uids");
			resultsList.points			= node.attrStr("points");
			resultsList.rewards			= WWW.UnEscapeURL(node.attrStr("reward"));

			table.Add(resultsList);
		}

		table.Sort((ResultsList x, ResultsList y) => { return x.place.CompareTo(y.place); });

		for(int i=0;i < resultTableContent.childCount; i++)
		{
			UnityEngine.Object.Destroy(resultTableContent.GetChild(i).gameObject);
		}
		int num = 0;
		foreach (ResultsList resultsList in table)
		{
			// num is the 1-based row position, separate from place. Places 1, 2, 2 get rows 1, 2,
			// 3.
			num++;
			GameObject go = Instantiate(resultTableCell);
			go.transform.SetParent(resultTableContent);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			TableCell cell = go.GetComponent<TableCell>();
			cell.Init(num, resultsList.place, resultsList.uids, resultsList.points, resultsList.rewards);
		}
	}

	public bool NextPage()
	{
		// Moves the highlight off-screen before the new page's tables can reselect it through
		// SelectCheck.
		highlight.transform.position = new Vector3(12000, 10000, 0);
		foreach(GameObject go in page[currentPage])
		{
			go.SetActive(false);
		}
		// The index is not bounds-checked, so callers must stop calling when the previous call
		// returned false (last page reached).
		currentPage++;
		foreach(GameObject go in page[currentPage])
		{
			SelectCheck(go);
			go.SetActive(true);
		}
		drum.ShowDownArrow(true);
		if (currentPage < (page.Count - 1))
			return true;
		else
			return false;
	}

	public bool PrevPage()
	{
		highlight.transform.position = new Vector3(12000, 10000, 0);
		foreach(GameObject go in page[currentPage])
		{
			go.SetActive(false);
		}
		// The same holds here: PrevPage must not run on page 0, and a false return marks the first
		// page.
		currentPage--;
		foreach(GameObject go in page[currentPage])
		{
			SelectCheck(go);
			go.SetActive(true);
		}
		drum.ShowUpArrow(true);
		if (currentPage == 0)
			return false;
		else
			return true;
	}

	void SetCurrentPage()
	{
		// Hides page 0 rather than the previous page, then shows currentPage. This matches a fresh
		// start where page 0 is the one visible.
		foreach(GameObject go in page[0])
		{
			go.SetActive(false);
		}
		highlight.transform.position = new Vector3(12000, 10000, 0);
		foreach(GameObject go in page[currentPage])
		{
			SelectCheck(go);
			go.SetActive(true);
		}
	}

	void SelectCheck(GameObject go)
	{
		var table = go.GetComponent<TournamentTable>();
		// Each item on a page must carry a TournamentTable component. Only the one matching the
		// selected id is selected.
		if(selectedTournament.id == table.id)
		{
			table.Select();
		}
	}

	// Release
	void OnDestroy()
	{
		// Removes every subscription made for this object, including the periodic
		// UpdateTournamentInfo handler.
		LGApplication.app().manager().eventUnsignAll (this);
	}

}
