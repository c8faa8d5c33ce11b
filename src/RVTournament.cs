/*
 * Drives a tournament lobby screen. It polls a tournament list and a ticket price table over HTTP,
 * lays the tournaments out as cells in pages of six, and tracks the user's tickets. Each list
 * response rebuilds tournamentList, tournamentTables and tickets, then the cells, then requests
 * the tickets, whose reply marks joined tournaments. selectedTournament is a copy of one list
 * entry: GetTableInfo sets it and loads its players, and the exchange and refund callbacks change
 * the list entry first and then call GetTableInfo so the copy picks the change up.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.Networking;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using System;

public class RVTournament : MonoBehaviour 
{
	private string tournamentURL = "https://tournament.cardhub.example/tools/tournament.php";
	private string url = "http://tournament.cardhub.example/static/tournament/bkozel2/bkozel2_";
	private string exchangeURL = "https://cgi.cardhub.example/tools/v3_exchange.php";

	/// <summary>
	/// Shown instead of a price when no price is known, and compared by value to block buying.
	/// </summary>
	private const string UNAVAILABLE = "Недоступно";
	/// <summary>
	/// Status value that, together with the sit-and-go flag, puts a tournament at the front in
	/// Sort.
	/// </summary>
	private const string ACTIVE = "1";

	/// <summary>
	/// Set in Awake to the component that survives there.
	/// </summary>
	public static RVTournament instance;
	public GameObject table;
	public GameObject highlight;
	public GameObject playerInfo;
	public GameObject buttonTicket;
	public GameObject buttonWatch;

	public GameObject resultTable;
	public GameObject resultTableCell;
	public Transform resultTableContent;
	public UnityEngine.UI.Text resultName;

	public Transform playersPanel;
	public TournamentDrum drum;
	public TournamentTicketChanger ticketPanel;
	public Transform[] places;

	/// <summary>
	/// While true, Update postpones the periodic refresh instead of rebuilding the cells.
	/// </summary>
	[HideInInspector]
	public bool isRotate = false;

	[Header("Tournament Info")]
	public UnityEngine.UI.Text tournamentName;
	public UnityEngine.UI.Text tournamentDesc;


	/// <summary>
	/// Ticket type id to price in points, filled by onPointsInfo; it stays null until that reply
	/// arrives.
	/// </summary>
	private Dictionary<string, string> pointsInfo;

	private List<TournamentInfo> tournamentList;

	/// <summary>
	/// Tournament id to the cell component that CreateCell made for it.
	/// </summary>
	private Dictionary<string, TournamentTable> tournamentTables;

	/// <summary>
	/// Cells grouped into pages of up to six, in tournamentList order.
	/// </summary>
	private List<List<GameObject>> page;

	/// <summary>
	/// Tournament id to the user's ticket id, filled from the tickets reply and from successful
	/// exchanges.
	/// </summary>
	private Dictionary<string, string> tickets;
	private int currentPage;

	struct ResultsList
	{
		public int place;
		public string uids;
		public string points;
		public string rewards;
	}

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
		public string date_start;
		public string date_end;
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
		//own params
		public string points;
	}
	/// <summary>
	/// Name "NULL" means nothing is chosen yet, which makes the next list reply pick the first
	/// tournament.
	/// </summary>
	TournamentInfo selectedTournament;
	private void Awake()
	{
		Debug.LogWarning("OPAPAPAPPA");
		// With more than one GameGUI in the scene, this component removes itself before it
		// registers as instance.
		if(FindObjectsOfType<GameGUI>().Length > 1) 
		{
			Destroy(this);
			return;
		}

		Debug.LogWarning("OPAPAPAPPA");
		if(MenuOnline.testServer && MenuOnline.testServer)
		{

			// With the test server flag set, all three endpoints point at the test host.
			tournamentURL = "http://tournament.test.cardhub.example/tools/tournament.php";
			url = "http://tournament.test.cardhub.example/static/tournament/bkozel2/bkozel2_";

			exchangeURL = "http://cgi.test.cardhub.example/tools/v3_exchange.php";

		}

		string project = SELSALIO.Models.LGMRoom.lgRoom().m_handle;
		selectedTournament.name = "NULL";
		Debug.LogWarning("OPAPAPAPPA");
		instance = this;
	}
		

	private float t = 0;
	/// <summary>
	/// Refreshes the list about every 30 seconds. While isRotate is set, t restarts at 20, so the
	/// next try comes about 10 seconds later.
	/// </summary>
	void Update()
	{
		t += Time.deltaTime;
		if(t > 30)
		{
			t = 0;
			if(!isRotate) 
			{
				GetTournamentsInfo();
			}
			else
			{
				t = 20;
			}
		}
	}

	public void sendTournamentInfo()
	{
		GetTournamentsInfo();
	}

	private void OnEnable()
	{
		updateInfo();
	}

	public void updateInfo()
	{
		// Resetting the timer makes the automatic refresh wait a full 30 seconds after this call.
		t = 0;
		GetPoints();
		GetTournamentsInfo();
	}

	private void GetTournamentsInfo() 
	{
		// The time query changes the list URL from second to second.
		SELSALIO.Common.LGApplication.app().session().urlSend( url + "list_ru.xml?time=" + DateTime.Now.ToString("HH:mm:ss"), onTournamentsInfo);
	}

	public void onTournamentsInfo(LGEvent e )
	{
		// On a transport error the previous list, cells and tickets stay as they were.
		MenuOnline.instance.ShowModal(false, false);
		if( e.m_error > 0 )
			return;

		// New collections each time, so cells and tickets from the previous refresh are no longer
		// referenced.
		tournamentList = new List<TournamentInfo>();
		tournamentTables = new Dictionary<string, TournamentTable>();
		tickets = new Dictionary<string, string>();

		LGHttpData data = e.m_data as LGHttpData;
		SELSALIO.Common.LGData root = data.responseData();

		SELSALIO.Common.LGData tournaments = root.node("tournaments");
		// One struct is reused for every entry; each Add stores a copy, so later iterations do not
		// change entries already in the list.
		TournamentInfo ti;
		ti = new TournamentInfo();

		for (int i = 0; i < tournaments.nodeCount(); i++)
		{
			SELSALIO.Common.LGData tourney = tournaments.node(i);

			ti.name = WWW.UnEscapeURL(tourney.attrStr("name"));
			ti.descr = WWW.UnEscapeURL(tourney.attrStr("descr"));
			ti.id = tourney.attrStr("id");
			ti.tournament_type_id = tourney.attrStr("tournament_type_id");
			ti.id_status = tourney.attrStr("id_status");
			ti.date_start = WWW.UnEscapeURL(tourney.attrStr("date_start"));
			ti.date_end = WWW.UnEscapeURL(tourney.attrStr("date_end"));
			ti.num_players = tourney.attrStr("num_players");
			ti.sitandgo_flag = tourney.attrStr("sitandgo_flag");
			ti.ticket_type_id = tourney.attrStr("ticket_type_id");
			ti.seconds_left = tourney.attrStr("seconds_left");
			ti.places_used = tourney.attrStr("places_used");
			// Holds the price from pointsInfo, or UNAVAILABLE if prices have not arrived yet or
			// the type has no price.
			ti.points = GetPointsInfo(tourney.attrStr("ticket_type_id"));

			tournamentList.Add(ti);
		}

		Sort();

		// The first reply selects the first tournament. Later replies keep the selection, reload
		// its details and destroy the old cells before CreateCell adds new ones.
		if(selectedTournament.name == "NULL")
		{
			GetFirstTournamentInfo();
		}
		else
		{
			GetTableInfo(selectedTournament.id);
			// Destroy takes effect at the end of the frame, so the old cells are still children
			// while the new ones are added.
			ClearAll();
		}

		// tickets is empty at this point, so cells show prices and onGetTickets marks the joined
		// ones afterwards.
		CreateCell();
		GetTickets();
	}

	private string GetPointsInfo(string points_id)
	{
		if(pointsInfo != null && pointsInfo.ContainsKey(points_id))
		{
			return pointsInfo[points_id];
		}
		return UNAVAILABLE;
	}
	/// <summary>
	/// Orders by id_status as strings, then moves active sit-and-go tournaments to the front while
	/// keeping the order within each group. For example, statuses 2, 1 and a sit-and-go with status
	/// 1 end up as the sit-and-go, then 1, then 2.
	/// </summary>
	private void Sort()
	{
		List<TournamentInfo> belong = new List<TournamentInfo>();
		List<TournamentInfo> others = new List<TournamentInfo>();

		tournamentList.Sort((TournamentInfo x, TournamentInfo y) => x.id_status.CompareTo(y.id_status));

		foreach(TournamentInfo ti in tournamentList)
		{

			if(ti.id_status == ACTIVE && ti.sitandgo_flag == "1")
				belong.Add(ti);
			else

				others.Add(ti);
		}

		foreach(TournamentInfo ti in others)
		{
			belong.Add(ti);
		}

		tournamentList = new List<TournamentInfo>(belong);
	}

	private void ClearAll()
	{
		// Iterating by index while destroying works because Destroy does not detach the children
		// at once.
		for(int i = 0; i < places.Length; i++)
		{
			for(int j = 0; j < places[i].childCount; j++)
			{
				Destroy(places[i].GetChild(j).gameObject);
			}
		}
	}

	private void GetFirstTournamentInfo()
	{
		// Expects the list to hold at least one tournament.
		tournamentName.text = tournamentList[0].name;
		tournamentDesc.text = tournamentList[0].descr;

		GetTableInfo(tournamentList[0].id);
	}

	private void GetPoints()
	{
		string url = "http://www.cardhub.example/flash3/xml/bank/bank.xml";
		if(MenuOnline.testServer)
		{
			url = "http://www.test.cardhub.example/flash3/xml/bank/bank.xml";
		}

		SELSALIO.Common.LGApplication.app().session().urlSend(url, onPointsInfo);
	}

	private void onPointsInfo(LGEvent e)
	{
		// When a ticket type appears more than once in the bank XML, the first price is kept.
		pointsInfo = new Dictionary<string, string>();

		LGHttpData data = e.m_data as LGHttpData;

		XMLParser parser = new XMLParser();

		XMLNode node = parser.Parse(data.responseString());

		XMLNodeList nL = node.GetNodeList("bank>0>tickets>0>exchange>0>ticket");
		for(int i = 0; i < nL.Count; i++)
		{
			string type = node.GetValue("bank>0>tickets>0>exchange>0>ticket>" + i + ">@type");
			string points = node.GetValue("bank>0>tickets>0>exchange>0>ticket>" + i + ">@points");

			if(pointsInfo.ContainsKey(type))
				continue;

			pointsInfo.Add(type, points);
		}

	}

	//получение списка билетов юзера
	private void GetTickets()
	{
		// The reply goes to onGetTickets, which depends on tickets and tournamentTables from the
		// latest list reply.
		SELSALIO.Common.LGData param = SELSALIO.Common.LGData.lgData("data");
		param.nodeAdd("user");
		param.attrAdd("user.key", SELSALIO.Common.LGApplication.app().session().key());
		param.attrAdd("user.cm", "tickets");
		param.attrAdd("user.lang", SELSALIO.Common.LGApplication.app().language()); 

		SELSALIO.Common.LGApplication.app().session().urlSend(this.tournamentURL, param, onGetTickets);

	}

	private void onGetTickets(LGEvent e)
	{
		if (e.m_error > 0)
			return;

		LGHttpData data = e.m_data as LGHttpData;
		SELSALIO.Common.LGData param = data.responseData();
		SELSALIO.Common.LGData tournament = param.node( "tickets" );

		Debug.Log(param.toPrettyString());

		//разбираем полученные данные, 
		//заполняем список всех билетов юзера 
		for (int i = 0; i < tournament.nodeCount (); i++)
		{
			SELSALIO.Common.LGData node = tournament.node(i);
			// A tournament_id that is already a key makes Add throw.
			tickets.Add(node.attrStr("tournament_id"), node.attrStr("id"));
		}


		//обновляем таблици на экране
		foreach(KeyValuePair<string, string> tick in tickets)
		{
			//если первый турнир
			if(tick.Key == "0")
				continue;

			//обновляем табличку
			TournamentTable tTable;
			// Tickets for tournaments that are not in the current list are skipped.
			if(!tournamentTables.TryGetValue(tick.Key, out tTable))
				continue;

			tTable.update("Участвую");

			//если выбран данный турнир, то меняем кнопку "Билет на турнир" на отказ от участия
			if(selectedTournament.id == tick.Key)
			{
				// The button's first child holds its label. Its handler is swapped to
				// RefundTicket, so the next press leaves the tournament.
				buttonTicket.transform.GetChild(0).GetComponent<Text>().text = ("Покинуть турнир");
				buttonTicket.GetComponent<Button>().onClick.RemoveAllListeners();
				buttonTicket.GetComponent<Button>().onClick.AddListener(RefundTicket);
			}

			//update local collection
			for(int i = 0; i < tournamentList.Count; i++)
			{

				// The list entry gets the joined marker, so the next GetTableInfo copies it into
				// selectedTournament.
				if(tournamentList[i].id == tick.Key)
				{
					TournamentInfo newT = tournamentList[i];
					newT.points = "Участвую";
					tournamentList[i] = newT;
				}
			}
		}
	}

	//отображение панели подтверждения участия в турнире
	public void ButtonShowTicket( )
	{
		ticketPanel.gameObject.SetActive(true);
		//если уже учавствует
		if(selectedTournament.points == "Участвую")
		{
			ticketPanel.SetMode(2);
		}
		else
		{
			//текущий баланс юзера
			long balance = SELSALIO.Common.LGApplication.app().session().balance();
			// Parsing is safe only for a numeric price; GetTableInfo makes the ticket button
			// non-interactable when the price is UNAVAILABLE.
			int need = int.Parse(selectedTournament.points);
			//если денег не хватает
			if( balance / 100 < need ) 
			{
				// Balance is divided by 100 before the comparison: 4550 gives 45, so a price of 50
				// selects mode 3 and a price of 45 mode 0.
				ticketPanel.SetMode(3);
				ticketPanel.SetInfo(selectedTournament.points, selectedTournament.name);
			}
			else
			{
				//если денег достаточно
				ticketPanel.SetMode(0);
				ticketPanel.SetInfo(selectedTournament.points, selectedTournament.name);
			}
		}
	}

	//обменять деньги на билет
	public void ExchangeTicket( )
	{
		// The modal stays up until onExchangeTicket hides it on error or after success.
		MenuOnline.instance.ShowModal(true, false);
		SELSALIO.Common.LGData param = SELSALIO.Common.LGData.lgData("data");
		param.nodeAdd("user");
		param.attrAdd("user.key", SELSALIO.Common.LGApplication.app().session().key());
		param.attrAdd("user.cm", "exchange");
		param.attrAdd("user.service", selectedTournament.ticket_type_id);
		param.attrAdd("user.system", "funchips");
		param.attrAdd("user.tournament_id", selectedTournament.id); 
		param.attrAdd("user.game_id", SELSALIO.Common.LGApplication.app().project()); //очень важно, хьендл игры, для дешифрации на сервере, чтобы отделить билеты к разным играм

		SELSALIO.Common.LGApplication.app().session().urlSend(this.exchangeURL, param, onExchangeTicket);
	}

	private void onExchangeTicket(LGEvent e)
	{
		// Mode 1 is set first and replaced by mode 4 on a transport error or an error node in the
		// reply.
		ticketPanel.SetMode(1);

		if( e.m_error > 0 )
		{
			ticketPanel.SetMode(4);
			MenuOnline.instance.ShowModal(false, false);
			return;
		}

		Debug.Log("############# onExchangeTicket ###############");
		LGHttpData data = e.m_data as LGHttpData;
		SELSALIO.Common.LGData param = data.responseData();

		Debug.Log(param.toPrettyString());

		//если есть ошибка
		SELSALIO.Common.LGData error = param.node( "error" );
		if(error != null)
		{
			int errorCode = error.attrInt("code");
			Debug.Log("ERROR: " + errorCode);
			MenuOnline.instance.ShowModal(false, false);
			ticketPanel.SetMode(4);
			return;
		}


		SELSALIO.Common.LGData userdata = param.node( "ticket" );

		//добавляем новый билет в список
		tickets[selectedTournament.id] = userdata.attrStr("id");
		// The indexer expects a cell for the selected id, which CreateCell made for every listed
		// tournament.
		TournamentTable tTable = tournamentTables[selectedTournament.id];
		
		tTable.update("Участвую");
		
		buttonTicket.transform.GetChild(0).GetComponent<Text>().text = ("Покинуть турнир");
		buttonTicket.GetComponent<Button>().onClick.RemoveAllListeners();
		buttonTicket.GetComponent<Button>().onClick.AddListener(RefundTicket);
		
		//update
		for(int i = 0; i < tournamentList.Count; i++)
		{
			
			if(tournamentList[i].id == selectedTournament.id)
			{
				TournamentInfo newT = tournamentList[i];
				newT.points = "Участвую";
				tournamentList[i] = newT;
			}
		}
		MenuOnline.instance.ShowModal(false, false);

		// Runs after the list update, so the fresh copy in selectedTournament carries the joined
		// marker.
		GetTableInfo (selectedTournament.id);


		Debug.Log("############################: ");

	}

	//отказ от участия
	public void RefundTicket()
	{
		MenuOnline.instance.ShowModal(true, false);
		SELSALIO.Common.LGData param = SELSALIO.Common.LGData.lgData("data");
		param.nodeAdd("user");
		param.attrAdd("user.key", SELSALIO.Common.LGApplication.app().session().key());
		param.attrAdd("user.cm", "refund");
		param.attrAdd("user.type", "ticket"); 
		// Needs a stored ticket for the selected tournament; the indexer throws otherwise.
		param.attrAdd("user.ticket_id", tickets[selectedTournament.id]);


		SELSALIO.Common.LGApplication.app().session().urlSend(this.exchangeURL, param, onRefundTicket);
	}

	private void onRefundTicket(LGEvent e)
	{
		Debug.Log("############# onRefundTicket ###############");
		Debug.LogWarning("void onRefundTicket(LGEvent e) 10");

		// The modal and the ticket panel are hidden whatever the outcome.
		MenuOnline.instance.ShowModal(false, false);
		CloseTicketPanel();
		Debug.LogWarning("void onRefundTicket(LGEvent e) 11");

		if( e.m_error > 0 )
		{
			ticketPanel.SetMode(4);
			return;
		}
		Debug.LogWarning("void onRefundTicket(LGEvent e) 20");

		LGHttpData data = e.m_data as LGHttpData;
		SELSALIO.Common.LGData param = data.responseData();
		Debug.Log(param.toPrettyString());

		if(param.node( "error" ) != null)
		{
			ticketPanel.SetMode(4);
			return;
		}

		ticketPanel.SetMode(0);

		TournamentTable tTable = tournamentTables[selectedTournament.id];

		// On success the cell is restored and the list entry gets back the price the cell kept in
		// tournamentPoints.
		tTable.restore();

		buttonTicket.transform.GetChild(0).GetComponent<Text>().text = ("Билет на турнир");
		buttonTicket.GetComponent<Button>().onClick.RemoveAllListeners();
		buttonTicket.GetComponent<Button>().onClick.AddListener(ExchangeTicket);

		Debug.LogWarning("void onRefundTicket(LGEvent e) 30");
		//update
		for(int i = 0; i < tournamentList.Count; i++)
		{
			
			if(tournamentList[i].id == selectedTournament.id)
			{
				TournamentInfo newT = tournamentList[i];
				newT.points = tTable.tournamentPoints;
				tournamentList[i] = newT;
			}
		}

		// Copies the updated entry into selectedTournament and reloads the player list.
		GetTableInfo (selectedTournament.id);
		Debug.LogWarning("void onRefundTicket(LGEvent e) 40");
		Debug.Log("############################: ");
	}

	private void CloseTicketPanel()
	{
		ticketPanel.gameObject.SetActive(false);
	}

	private void CreateCell()
	{
		// Each cell goes into places[counter], where counter runs from 0 to 5 and restarts with
		// each new page, so places needs at least six slots. Only the first six cells start
		// active; for 14 tournaments the pages hold 6, 6 and 2 cells.
		this.page = new List<List<GameObject>>();

		int counter = 0;

		List<GameObject> p = new List<GameObject>();

		for(int i = 0; i < tournamentList.Count; i++)
		{
			
			GameObject go = Instantiate(table);

			if(counter == 6) 
			{
				this.page.Add(p);
				p = new List<GameObject>();
				counter = 0;
			}

			if(i > 5)
			{
				go.SetActive(false);
			}

			go.transform.SetParent(places[counter]);
			go.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.transform.localEulerAngles = Vector3.zero;


			p.Add(go);

			TournamentTable tTable = go.GetComponent<TournamentTable>();

			// Dictionary.Add throws if the list holds the same id twice.
			tournamentTables.Add(tournamentList[i].id, tTable);

			// Status 2 shows its running label in green; other statuses show the price in yellow.
			string color = tournamentList[i].id_status == "2" ? "#17C600FF" : "#FFE200FF";


			string price = string.Empty;

			if(tournamentList[i].id_status == "2")
			{
				price = "Идёт";
			}
			else
			{
				price = tournamentList[i].points;
			}

			if(tickets.ContainsKey(tournamentList[i].id))
			{
				price = "Участвую";
			}

			bool pression = false;

			// Tells the cell that no price is known for its ticket type.
			bool notAvailable = tournamentList[i].points == UNAVAILABLE ? true : false;

			tTable.Init(tournamentList[i].id, highlight, tournamentList[i].id_status, tournamentList[i].points, notAvailable);

			string count = tournamentList[i].places_used + "/" + tournamentList[i].num_players;

			string date = "<color=" + color + ">" + price + "</color>";

			// Start time shifted to local time; its date part decides below whether a countdown
			// applies.
			string time = GetUtcTime(tournamentList[i].date_start);

			// The default text puts the date and the time on separate lines.
			string timeText = time.Replace(" ", "\n");

			string[] s = time.Split(' ');
			string curTime = DateTime.Now.ToString("HH:mm:ss");
			string curDate = DateTime.Now.ToString("yyyy-MM-dd");

			if(s[0] == curDate )
			{
				if(tournamentList[i].id_status == "1") 
				{


					string[] cur = s[1].Split(':');
					int hourC = int.Parse(cur[0]);
					int minC = int.Parse(cur[1]);

					// An open tournament starting today, with a start hour at most three above the
					// current hour, shows a countdown instead.
					if(hourC - DateTime.Now.Hour <= 3) 
					{
						string[] date1 = s[0].Split('-');
						int year = int.Parse(date1[0]);
						int mon = int.Parse(date1[1]);
						int day = int.Parse(date1[2]);
						DateTime start_time = new DateTime(year, mon, day, hourC, minC, 0);

						TimeSpan lastTime = start_time - DateTime.Now;

						// TimeSpan text under a day reads hours:minutes:seconds, and only the
						// second digit of the hours is used. A start at 15:40 seen at 13:10:20
						// gives 02:29:40, shown as 2 hours and 29 minutes; a span under an hour
						// shows minutes only.
						string[] resTime = lastTime.ToString().Split(':');


						if(resTime[0] == "00") 
						{
							timeText = "Старт через " + resTime[1] + "м.";
						}
						else 
						{
							timeText = "Старт через " + resTime[0][1] + "ч." + resTime[1] + "м.";
						}
					}


				}
		}

			// Open tournaments whose name contains Sit & Go show a red label instead of a time.
			if(tournamentList[i].name.Contains("Sit & Go"))
			{
				if(tournamentList[i].id_status == "1") 
				{
					timeText = "<color=red>Sit & Go</color>";
				}
			}

			tTable.update(count, date, timeText);
			
			counter++;

		}




		this.page.Add(p);

		// More than one page turns on the drum's up arrow.
		if(page.Count > 1)
		{
			drum.ShowUpArrow(true);
		}
		// Shows the page that was current before the rebuild, clamped to the new page count.
		SetCurrentPage();
	}



	private string GetUtcTime(string time)
	{
		// Parses yyyy-MM-dd HH:mm text, adds the whole hours of the device's current UTC offset
		// and formats it back. For example, 10:00 with a +3 hour offset becomes 13:00, and the
		// date rolls over past midnight. The minutes of the offset and the source seconds are
		// dropped.
		TimeSpan u = DateTimeOffset.Now.Offset;

		Debug.LogWarning(u);

		string[] res = time.Split(' ');
		string[] date = res[0].Split('-');
		string[] curTime = res[1].Split(':');

		int year = int.Parse(date[0]);
		int mon = int.Parse(date[1]);
		int day = int.Parse(date[2]);
		int hourC = int.Parse(curTime[0]);
		int minC = int.Parse(curTime[1]);

		DateTime cur_time = new DateTime(year, mon, day, hourC, minC, 0);

		DateTime da = cur_time.AddHours(u.Hours);

		return  da.ToString("yyyy-MM-dd HH:mm:ss"); 
	}




	public void GetTableInfo(string id)
	{
		//отчищаем панель с юзерами
		for(int i = 0; i < playersPanel.childCount; i++)
		{
			Destroy(playersPanel.GetChild(i).gameObject);
		}


		foreach(TournamentInfo ti in tournamentList)
		{
			if(ti.id == id)
			{
				selectedTournament = ti;

				tournamentName.text = ti.name;
				tournamentDesc.text = ti.descr;

				tournamentDesc.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

				playersPanel.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;


				// No known price disables the ticket button, which keeps ButtonShowTicket from
				// parsing UNAVAILABLE.
				buttonTicket.GetComponent<Button>().interactable = ti.points == UNAVAILABLE ? false : true;

				// Status 1 offers a ticket; any other status offers watching.
				if(ti.id_status == "1")
				{
					buttonTicket.SetActive(true);
					buttonWatch.SetActive(false);
				}
				else
				{
					buttonTicket.SetActive(false);
					buttonWatch.SetActive(true);
				}

				// A type 1 tournament with every place taken switches to watching as well.
				if(ti.tournament_type_id == "1" && ti.num_players == ti.places_used) 
				{
					buttonTicket.SetActive(false);
					buttonWatch.SetActive(true);
				}

				// Only the label follows the joined marker here; the click handler is set by
				// onGetTickets, onExchangeTicket and onRefundTicket.
				string point = ti.points == "Участвую" ? "Покинуть турнир" : "Билет на турнир";
				buttonTicket.transform.GetChild(0).GetComponent<Text>().text = point;

					break;
			}
		}

		SELSALIO.Common.LGData param = SELSALIO.Common.LGData.lgData("data");
		param.nodeAdd("user");
		param.attrAdd("user.key", SELSALIO.Common.LGApplication.app().session().key());
		param.attrAdd("user.tournament_id", id);
		param.attrAdd("user.cm", "details");
		param.attrAdd("user.lang", SELSALIO.Common.LGApplication.app().language()); 

		SELSALIO.Common.LGApplication.app().session().urlSend(this.tournamentURL, param, onGetTableData);
	}

	//получаем таблицу результатов
	private void onGetTableData(LGEvent e)
	{
		// Updates the player count of the cell for whatever tournament is selected when the reply
		// arrives, then adds one player entry per id in the comma-separated uids. For example,
		// "12,34" gives two entries and an empty value gives none.
		Debug.Log("############# onGetTableData ############### : " + selectedTournament.id);
		if(e.m_error > 0) 
			return;

		LGHttpData data = e.m_data as LGHttpData;
		SELSALIO.Common.LGData root = data.responseData();

		Debug.Log(root.toPrettyString());

		SELSALIO.Common.LGData t = root.node("tournament");

		string count = t.attrStr("places_used") + "/" + t.attrStr("num_players");

		TournamentTable tTable;
		if(tournamentTables.TryGetValue(selectedTournament.id, out tTable))
		{
			tTable.updatePlayers(count);
		}

		string id = t.attrStr("id");

		SELSALIO.Common.LGData u = t.node("users");

		string users = u.attrStr("uids");
		if(users.Length == 0)
			return;
		
		string[] userId = users.Split(',');

		for(int i = 0; i < userId.Length; i++)
		{
			GameObject go = Instantiate(playerInfo);
			go.GetComponent<TournamentPlayer>().Init(userId[i]);
			go.transform.SetParent(playersPanel);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
		}
	}

	public void GetTournamentResult()
	{
		MenuOnline.instance.ShowModal(true, false);
		// The time query changes the URL of this static results file from second to second.
		SELSALIO.Common.LGApplication.app().session().urlSend( url  + selectedTournament.id + "_details_ru.xml" + "?time=" + System.DateTime.Now.ToString("HH:mm:ss"), onTournamentResult);
	}

	private void onTournamentResult(LGEvent e)
	{
		// The panel opens with the name before the error check, so a failed load shows it with its
		// previous rows.
		resultTable.SetActive(true);
		resultName.text = selectedTournament.name;

		MenuOnline.instance.ShowModal(false, false);

		if( e.m_error > 0 )
			return;

		List<ResultsList> resultsList = new List<ResultsList>();

		LGHttpData data = e.m_data as LGHttpData;
		SELSALIO.Common.LGData r = data.responseData();
		SELSALIO.Common.LGData root = r.node("tournament");
		SELSALIO.Common.LGData results = root.node("results");

		Debug.Log(results.toPrettyString());

		for(int i = 0; i < results.nodeCount(); i++)
		{
			ResultsList rl;
			rl = new ResultsList();

			SELSALIO.Common.LGData node = results.node(i);
			string place = node.attrStr("place");
			rl.place = int.Parse(place);
			rl.uids = node.attrStr("uids");
			rl.points = node.attrStr("points");
			rl.rewards = WWW.UnEscapeURL(node.attrStr("reward"));

			resultsList.Add(rl);
		}

		// Rows are ordered by the numeric place from the reply.
		resultsList.Sort((ResultsList x, ResultsList y) => x.place.CompareTo(y.place));

		//удаляем текущий список результатов 
		for(int i = 0; i < resultTableContent.childCount; i++)
		{
			Destroy(resultTableContent.GetChild(i).gameObject);
		}

		// p numbers the rows from 1 in sorted order and is passed to the cell beside the place
		// from the reply.
		int p = 0;
		foreach(ResultsList result in resultsList)
		{
			p++;
			GameObject go = Instantiate(resultTableCell);
			go.transform.SetParent(resultTableContent);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			TableCell tCell = go.GetComponent<TableCell>();

			tCell.Init(p, result.place, result.uids, result.points, result.rewards);
		}


	}

	public bool NextPage()
	{
		// Moves the highlight to a fixed far position; SelectCheck lets the selected cell on the
		// new page call Select. Returns whether another page follows, and must not be called on
		// the last page, where the index would run past page.
		this.highlight.transform.position = new Vector3(12000, 10000, 0);

		foreach(GameObject go in page[currentPage])
		{
			go.SetActive(false);
		}

		currentPage++;

		foreach(GameObject go in page[currentPage])
		{
			SelectCheck(go);
			go.SetActive(true);
		}

		drum.ShowDownArrow(true);

		if(currentPage < page.Count - 1)
		{
			return true;
		}
		return false;
	}

	public bool PrevPage()
	{
		// Mirror of NextPage: returns false once the first page is reached and expects currentPage
		// to be above 0.
		this.highlight.transform.position = new Vector3(12000, 10000, 0);
		foreach(GameObject go in page[currentPage])
		{
			go.SetActive(false);
		}

		currentPage--;

		foreach(GameObject go in page[currentPage])
		{
			SelectCheck(go);
			go.SetActive(true);
		}

		drum.ShowUpArrow(true);

		if(currentPage == 0)
		{
			return false;
		}

		return true;
	}

	private void SetCurrentPage()
	{
		// Going from three pages to two while on page 2 shows page 1.
		if(currentPage >= page.Count)
			currentPage = page.Count - 1;

		// Page 0 is hidden first because its cells start active in CreateCell, and then the
		// current page is shown.
		foreach(GameObject go in page[0])
		{
			go.SetActive(false);
		}

		this.highlight.transform.position = new Vector3(12000, 10000, 0);


		foreach(GameObject go in page[currentPage])
		{
			SelectCheck(go);
			go.SetActive(true);
		}
	}

	private void SelectCheck(GameObject go)
	{
		// Only the cell of selectedTournament calls Select.
		TournamentTable tTable = go.GetComponent<TournamentTable>();
		if(selectedTournament.id == tTable.id)
		{
			tTable.Select();
		}
	}

	void OnDestroy()
	{
		// Removes every event subscription the app manager holds for this object.
		SELSALIO.Common.LGApplication.app().manager().eventUnsignAll(this);
	}
}
