/*
 * Builds the tournament screens out of bare Unity objects and drives them against the server: the
 * Sit & Go list with a ticket bought, refunded and bought again, the weekly tournament joined and
 * left with its ticket, and a tournament game played against a second program. Each screen is kept
 * inactive while its fields are set and activated last, and each state the server sends back is
 * awaited with Host.Run.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TournamentTests
{
	/// <summary>
	/// Creates an object with the component under the given parent, or at the root when none is
	/// given.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		return go.AddComponent<T>();
	}

	// a panel whose parent scrolls
	static Transform Scrolled(string name)
	{
		// The Text sits under a ScrollRect object, so its parent is the scrolling one.
		return Add<Text>(name, Add<ScrollRect>(name + "Scroll").transform).transform;
	}

	static Button TicketButton()
	{
		Button button = Add<Button>("ButtonTicket");
		Add<Text>("Label", button.transform);
		return button;
	}

	static string Label(Button button)
	{
		// Reads the Text of the button's first child, the Label added by TicketButton.
		return button.transform.GetChild(0).GetComponent<Text>().text;
	}

	static TournamentTicketChanger TicketPanel()
	{
		TournamentTicketChanger panel = Add<TournamentTicketChanger>("TicketPanel");
		panel.modes = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			panel.modes[i] = new GameObject("Mode" + i);
		}
		panel.tPoints = Add<Text>("Points");
		panel.tName = Add<Text>("Name");
		return panel;
	}

	static GameObject PlayerPrefab()
	{
		TournamentPlayer player = Add<TournamentPlayer>("Player");
		player.userName = player.gameObject.AddComponent<Text>();
		return player.gameObject;
	}

	[Fact]
	public void ListArrivesTicketIsBoughtRefundedAndWantsPoints()
	{
		Host.Start("tour-list");
		MenuOnline.instance.modal = new GameObject("Modal");
		GameObject screen = new GameObject("Tournaments");
		// Kept inactive while its fields are filled, so the screen starts up only once everything
		// is wired.
		screen.SetActive(false);
		RVTournament rv = screen.AddComponent<RVTournament>();
		TournamentTable cell = Add<TournamentTable>("Table");
		cell.gameObject.AddComponent<RectTransform>();
		cell.gameObject.AddComponent<Button>();
		cell.tCount = Add<Text>("Count", cell.transform);
		cell.tDate = Add<Text>("Date", cell.transform);
		cell.tTime = Add<Text>("Time", cell.transform);
		rv.table = cell.gameObject;
		rv.places = new Transform[6];
		for (int i = 0; i < 6; i++)
		{
			rv.places[i] = new GameObject("Place" + i).transform;
		}
		rv.highlight = new GameObject("Highlight");
		rv.playerInfo = PlayerPrefab();
		Button ticket = TicketButton();
		rv.buttonTicket = ticket.gameObject;
		rv.buttonWatch = new GameObject("Watch");
		rv.ticketPanel = TicketPanel();
		rv.playersPanel = Scrolled("Players");
		rv.tournamentName = Add<Text>("Name");
		rv.tournamentDesc = Scrolled("Desc").GetComponent<Text>();
		rv.resultTable = new GameObject("Results");
		rv.resultName = Add<Text>("ResultName");
		rv.resultTableContent = new GameObject("ResultRows").transform;
		TableCell row = Add<TableCell>("Row");
		row.background = new GameObject("Stripe");
		row.tPlace = Add<Text>("Place", row.transform);
		row.tPlayers = Add<Text>("Players", row.transform);
		row.tPoints = Add<Text>("Points", row.transform);
		row.tReward = Add<Text>("Reward", row.transform);
		rv.resultTableCell = row.gameObject;
		screen.SetActive(true);

		// the open Sit & Go first, with its price (500 points) once bank.xml is in: at once, or at the next refresh
		string Price() => rv.places[0].GetChild(rv.places[0].childCount - 1).GetComponent<TournamentTable>().tDate.text;
		// The list has arrived once places[3] holds one table.
		Assert.True(Host.Run(() => rv.places[3].childCount == 1), "list");
		Assert.Equal("Sit & Go на двоих", rv.tournamentName.text);
		if (!Price().Contains(">500<"))
		{
			rv.sendTournamentInfo();
			Assert.True(Host.Run(() => Price().Contains(">500<")), "price");
		}
		rv.ButtonShowTicket();
		Assert.True(rv.ticketPanel.modes[0].activeSelf);

		rv.ExchangeTicket();
		// Buying takes the balance from 100000 to 50000 and puts this player in the players panel.
		Assert.True(Host.Run(() => Host.app.session().balance() == 50000 && rv.playersPanel.childCount == 1 && Price().Contains("Участвую")), "bought");
		Assert.Equal("Покинуть турнир", Label(ticket));
		Transform bought = rv.places[0].GetChild(0);
		rv.sendTournamentInfo();
		// The refresh rebuilds the table cell, a new child replacing the bought one, yet the
		// joined state and the leave label are kept.
		Assert.True(Host.Run(() => rv.places[0].GetChild(rv.places[0].childCount - 1) != bought && Price().Contains("Участвую")
			&& Label(ticket) == "Покинуть турнир"), "kept at the refresh");

		ticket.onClick.Invoke();
		// Clicking the same button now leaves and refunds, back to 100000.
		Assert.True(Host.Run(() => Host.app.session().balance() == 100000 && Label(ticket) == "Билет на турнир" && Price().Contains(">500<")), "refunded");

		// bought again before the next refresh, and left again
		ticket.onClick.Invoke();
		Assert.True(Host.Run(() => Host.app.session().balance() == 50000 && Label(ticket) == "Покинуть турнир"), "bought again");
		ticket.onClick.Invoke();
		Assert.True(Host.Run(() => Host.app.session().balance() == 100000 && Label(ticket) == "Билет на турнир"), "refunded again");

		// the weekly tournament's ticket costs 5000 points: more than the balance
		rv.GetTableInfo("201");
		rv.ButtonShowTicket();
		// Mode 3 is shown with the weekly price of 5000.
		Assert.True(rv.ticketPanel.modes[3].activeSelf);
		Assert.Equal("5000", rv.ticketPanel.tPoints.text);

		// last week's results, by place
		rv.GetTableInfo("200");
		rv.GetTournamentResult();
		// Two result rows arrive; the second shows place 2 and its reward.
		Assert.True(Host.Run(() => rv.resultTableContent.childCount == 2), "results");
		TableCell second = rv.resultTableContent.GetChild(1).GetComponent<TableCell>();
		Assert.Equal("2", second.tPlace.text);
		Assert.Equal("100 000 очков", second.tReward.text);
	}

	[Fact]
	public void WeeklyTournamentIsJoinedAndLeftWithTheTicketHeld()
	{
		Host.Start("tour-week");
		MenuOnline.instance.modal = new GameObject("Modal");
		// Counters that the weekly controller updates as the ticket is held or spent.
		GameGUI.instance.tickets = Add<Text>("Tickets");
		GameGUI.instance.ticketsAnim = new GameObject("TicketsAnim").AddComponent<ParticleSystem>();
		GameObject screen = new GameObject("Weekly");
		screen.SetActive(false);
		TournamentController tc = screen.AddComponent<TournamentController>();
		Button ticket = TicketButton();
		tc.buttonTicket = ticket.gameObject;
		tc.buttonResult = new GameObject("Result");
		tc.playerInfo = PlayerPrefab();
		tc.playersPanel = Scrolled("Players");
		tc.ticketPanel = TicketPanel();
		tc.TournamentHighlightAnimator = Add<Animator>("Highlight");
		tc.tournamentName = Add<Text>("Name");
		tc.tournamentDesc = Add<Text>("Desc");
		tc.tournamentDate = Add<Text>("Date");
		screen.SetActive(true);

		Assert.True(Host.Run(() => tc.tournamentName.text == "Еженедельный турнир" && Label(ticket) == "Принять участие"), "week " + tc.tournamentName.text + "/" + Label(ticket) + "/" + GameGUI.instance.tickets.text);
		Assert.Equal("1", GameGUI.instance.tickets.text);
		// Showing the tournament has already scheduled reminder 1, due between 5400 and 6300.
		var reminder = LocalNotification.Pending(1);
		Assert.Equal("Турнир Еженедельный турнир", reminder.Value.title);
		Assert.InRange(reminder.Value.delay, 5400, 6300);

		ticket.onClick.Invoke();
		Assert.True(Host.Run(() => Label(ticket) == "Покинуть турнир" && tc.playersPanel.childCount == 1), "joined");
		// Joining spends the held ticket, leaving 0; leaving gives it back.
		Assert.Equal("0", GameGUI.instance.tickets.text);

		ticket.onClick.Invoke();
		Assert.True(Host.Run(() => Label(ticket) == "Принять участие" && tc.playersPanel.childCount == 0), "left");
		Assert.Equal("1", GameGUI.instance.tickets.text);
	}

	// both programs take a ticket to the two-player Sit & Go; the invitation is accepted here when its time runs out, the
	// game is played at the tournament's table, and the one who gives up loses it, the round, the tournament and the bet
	[Fact]
	public void TournamentGameIsPlayedAtItsTableAndItsResultsReachBoth()
	{
		Host.Start("tour-game");
		Driver.RegisterRevolver();
		Driver.Lobby();
		// With a capture framerate of 10, Time advances a tenth of a second per frame whatever the
		// real time, so the 30-second automatic acceptance is reached in frames and can be
		// measured.
		Time.captureFramerate = 10;
		LGTournament trn = Driver.Tournament();
		Host.Run(() => GameGUI.instance.tournament == trn);
		Driver.Ticket(204);
		using (GameTests.Player other = new GameTests.Player("tour-game-b", "tournament=204"))
		{
			// The other program reports its user id after the five-character prefix.
			int id = int.Parse(other.Said("user ").Substring(5));
			Assert.True(Host.Run(() => trn.tournamentOrder.activeSelf, 30), "invited");
			float invited = Time.time;
			Assert.True(Host.Run(() => trn.tTour.text == "1 из 1"), "its round");
			Assert.Equal("Быстрый Sit & Go", trn.tTournament.text);
			TournamentPlayerOrder me = trn.content.Find("Player_" + Host.app.session().id()).GetComponent<TournamentPlayerOrder>();
			Assert.True(me.loader.activeSelf);
			Assert.StartsWith("Согласиться (2", trn.acceptText.text);

			// 30 seconds on, the program accepts by itself (the other has accepted) and both are sent to the table
			Assert.True(Host.Run(() => !trn.bAccept.interactable), "accepted");
			// Acceptance came about 30 game seconds after the invitation, allowing for frame
			// steps.
			Assert.InRange(Time.time - invited, 28f, 31f);
			Assert.Equal("Согласиться", trn.acceptText.text);
			// Back to real frame timing once accepted, before the table is dealt.
			Time.captureFramerate = 0;
			Assert.True(Host.Run(() => me.ready.activeSelf && Driver.Hand().Count > 0, 20), "dealt");
			Assert.True(!trn.tournamentOrder.activeSelf && GameGUI.isTournament);
			// The tournament's table plays for a bet of 1000.
			Assert.Equal(1000, LGSGame.table.m_bet);
			other.Said("dealt");
			GameTests.GiveUp();

			string won = "Игроки <b>" + Host.app.storage().userFind(id).m_nick + "</b> выиграли турнир";
			Assert.True(Host.Run(() => trn.tournamentInfoDesc.text == won), "the tournament's result");
			other.Said("balance 51000");
			other.Said("info Результаты турнира: " + won);
			// The one who gave up ends at 49000 and the other at 51000, twice the 1000 bet apart.
			Assert.True(Host.Run(() => Host.app.session().balance() == 49000));
		}
		// Static, so reset here to keep later tests out of tournament mode.
		GameGUI.isTournament = false;
	}
}
