// Unity's part for the program, shared by the tests and the second player: the root objects, the Revolver game's prefab
// (Prefab/Revolver/Root: the game view, two seats with their hands and piles, the table slots, the trump, the menus)
// and scene (GameScene: the 36 cards; GameTournament at a tournament's table), the room lobby, the tournament
// invitation, and a user who joins a table from the lobby or a tournament and plays by tapping the cards of a legal move.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Models;

public static class Driver
{
	static readonly string[] Suits = { "Spade", "Club", "Diamond", "Heart" };
	static readonly string[] Ranks = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

	static Queue<int> s_taps;
	static float s_turn = -1;			// when the user's turn came

	// the program as Unity starts it for the device: a root GameObject with the uGUI GameGUI, MenuOnline and LGRoot
	public static GameObject Start(string device)
	{
		UnityHost.LogWriter = Environment.GetEnvironmentVariable("BURA_LOG") != null ? Console.Out : null;
		UnityHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "bura-tests", device);
		if (Directory.Exists(UnityHost.PersistentDataPath))
		{
			Directory.Delete(UnityHost.PersistentDataPath, true);
		}
		UnityHost.DeviceUniqueIdentifier = device;

		GameObject root = new GameObject("Root");
		root.AddComponent<GameGUI>();
		root.AddComponent<MenuOnline>();
		root.AddComponent<LGRoot>();
		return root;
	}

	// steps frames until done() or the time is out
	public static bool Run(Func<bool> done, double seconds = 10)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
			{
				return false;
			}
			UnityHost.Step();
			Thread.Sleep(2);
		}
		return true;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	public static void RegisterRevolver()
	{
		UnityHost.RegisterResource("Prefab/Revolver/Root", Root());
		UnityHost.RegisterScene("GameScene", () => Deck());
		UnityHost.RegisterScene("GameTournament", () => Deck());
		UnityHost.RegisterResource("Skins/phone/sd/img/flags/c0", new Texture2D(16, 11));
	}

	// built inactive, so that the components wake with their fields set, as a prefab's do
	public static GameObject Root()
	{
		GameObject root = new GameObject("Root") { tag = "Root" };
		root.SetActive(false);
		GameObject table = Child(root, "Table");
		for (int i = 0; i < 8; i++)
			Child(table, "Slot");
		table.AddComponent<DeckController>();
		root.AddComponent<SlotController>();
		TouchScript touch = root.AddComponent<TouchScript>();
		touch.bTurn = Add<Button>(root, "Turn");
		touch.bCombination = Add<Button>(root, "Combination");
		touch.bTurn.interactable = touch.bCombination.interactable = false;
		MenuScript menu = root.AddComponent<MenuScript>();
		menu.bSurrender = Add<Button>(root, "Surrender");
		menu.confirmPanel = Child(root, "Confirm");

		GameRevolver revolver = root.AddComponent<GameRevolver>();
		revolver.tCard = Add<TrumpCard>(root, "Trump");
		GameObject panel = Child(root, "Result");
		RVGameResult result = panel.AddComponent<RVGameResult>();
		result.bExit = Child(panel, "Exit");
		result.bClose = Child(panel, "Close");
		result.bAgain = Child(panel, "Again");
		result.bJoin = Child(panel, "Join");
		result.bWatch = Child(panel, "Watch");
		result.bBank = Child(panel, "Bank");
		panel.SetActive(false);
		revolver.result = result;

		revolver.r_places = new List<RVGamePlace>();
		for (int i = 1; i <= 2; i++)
		{
			GameObject seat = Child(root, "Place_" + i);
			if (i == 1)
				seat.tag = "Player";
			PlayerAvatar avatar = seat.AddComponent<PlayerAvatar>();
			avatar.userName = Add<Text>(seat, "Name");
			RVGamePlace place = seat.AddComponent<RVGamePlace>();
			place.glow = seat.AddComponent<Animator>();
			place.timer = Add<RoundTimer>(seat, "Timer");
			place.timer.tTurn = Add<Text>(seat, "Turn");
			place.timer.tGame = Add<Text>(seat, "Game");
			GameObject score = Child(seat, "Score");
			score.AddComponent<Text>();
			place.aScore = score.AddComponent<RVScore>();
			place.aScore.roundScore = Add<Text>(seat, "RoundScore");
			place.player = Child(root, "Player_" + i);
			place.player.AddComponent<HandController>();
			place.cardTrick = Add<RVCardTrick>(root, "Pile_" + i);
			revolver.r_places.Add(place);
		}
		root.SetActive(true);
		revolver.r_places[1].gameObject.SetActive(true);
		return root;
	}

	// the cards, named <id>_<suit>_<rank> as the game's card ids: (suit-1)*13 + value-1
	public static GameObject Deck()
	{
		GameObject deck = new GameObject("Deck");
		for (int suit = 0; suit < 4; suit++)
			for (int value = 6; value <= 14; value++)
			{
				GameObject card = Child(deck, (suit * 13 + value - 1) + "_" + Suits[suit] + "_" + Ranks[value - 2]);
				card.tag = "Card";
				card.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
				card.AddComponent<BoxCollider>();
				card.AddComponent<CardController>();
			}
		deck.AddComponent<ArrangeCards>();
		deck.AddComponent<MixCards>();
		deck.AddComponent<RVCardDeck>();
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		return deck;
	}

	// the room screen as the scene has it: the lobby object with its table places, filter labels and drum
	public static RVQuickCollection Lobby()
	{
		MenuOnline menu = MenuOnline.instance;
		menu.guiCamera = new GameObject("GUI Camera");
		menu.mainMenu = new GameObject("MainMenu");
		menu.modal = new GameObject("Modal");

		GameObject cell = new GameObject("TableCell");
		cell.AddComponent<RectTransform>();
		OnlineTable table = cell.AddComponent<OnlineTable>();
		table.shine = cell.AddComponent<Animator>();
		table.tCash = Add<Text>(cell, "Cash");
		table.tPoints = Add<Text>(cell, "Points");
		table.deleteIcon = Child(cell, "Delete");
		table.deleteIcon.SetActive(false);
		table.iLock = Child(cell, "Lock");
		table.iLock.SetActive(false);
		table.players = Enumerable.Range(0, 4).Select(i => Add<Toggle>(cell, "Player" + i)).ToArray();
		UnityHost.RegisterResource("Prefab/Revolver/TableCell", cell);

		GameObject lobby = new GameObject("Lobby");
		lobby.SetActive(false);
		GameLobby gameLobby = lobby.AddComponent<GameLobby>();
		gameLobby.buttonJoin = Child(lobby, "Join");
		gameLobby.filters = Enumerable.Range(0, 3).Select(i => Add<Text>(lobby, "Filter" + i)).ToArray();
		RVQuickCollection collection = lobby.AddComponent<RVQuickCollection>();
		collection.tablePrefab = cell;
		collection.highlight = Child(lobby, "Highlight");
		collection.places = Enumerable.Range(0, 6).Select(i => Child(lobby, "Place" + i).transform).ToArray();
		for (int i = 0; i < 6; i++)
		{
			collection.places[i].localPosition = new Vector3(i * 100, 0, 0);
		}
		DrumBlur drum = lobby.AddComponent<DrumBlur>();
		drum.collection = collection;
		drum.upArrow = Child(lobby, "Up");
		drum.downArrow = Child(lobby, "Down");
		drum.blur = Child(lobby, "Blur");
		lobby.AddComponent<AnimationController>().users = new Text[0];
		lobby.AddComponent<RVQuick>();
		lobby.SetActive(true);
		return collection;
	}

	// the tournament's invitation and info panels as the scene has them (hidden), with the prefab of a player invited
	public static LGTournament Tournament()
	{
		GameObject root = new GameObject("Tournament");
		LGTournament trn = root.AddComponent<LGTournament>();
		trn.tournamentOrder = Child(root, "Order");
		trn.tournamentOrder.SetActive(false);
		trn.tournamentInfo = Child(root, "Info");
		trn.tournamentInfo.SetActive(false);
		trn.tournamentInfoTitle = Add<Text>(root, "InfoTitle");
		trn.tournamentInfoDesc = Add<Text>(root, "InfoDesc");
		trn.acceptText = Add<Text>(root, "Accept");
		trn.bAccept = Add<Button>(root, "ButtonAccept");
		trn.bDecine = Add<Button>(root, "ButtonDecline");
		trn.tTournament = Add<Text>(root, "Name");
		trn.tTour = Add<Text>(root, "Round");
		trn.tInfoTour = Add<Text>(root, "Descr");
		trn.content = Child(root, "Players").transform;
		TournamentPlayerOrder player = Add<TournamentPlayerOrder>(root, "Player");
		player.userName = player.gameObject.AddComponent<Text>();
		player.ready = Child(player.gameObject, "Ready");
		player.loader = Child(player.gameObject, "Loader");
		trn.playerPrefab = player.gameObject;
		return trn;
	}

	// the user buys a ticket of 500 points to the tournament, as the tournaments screen does
	public static void Ticket(int tournament)
	{
		LGData data = LGData.lgData("data");
		data.nodeAdd("user");
		data.attrAdd("user.key", LGApplication.app().session().key());
		data.attrAdd("user.cm", "exchange");
		data.attrAdd("user.service", "ticket-500");
		data.attrAdd("user.tournament_id", tournament);
		LGApplication.app().session().urlSend("https://cgi.cardhub.example/tools/v3_exchange.php", data, e => { });
	}

	// the user chooses the table of the player in the lobby and joins it; false while the table is not shown
	public static bool Join(int player)
	{
		RVQuickCollection collection = GameLobby.instance.GetComponent<RVQuickCollection>();
		foreach (KeyValuePair<LGMTable, int> shown in collection.m_presentedTables)
		{
			if (shown.Key.m_players.Any(u => u.m_id == player))
			{
				collection.places[shown.Value].GetComponentInChildren<OnlineTable>().ButtonClick();
				GameLobby.instance.ButtonJoin();
				return true;
			}
		}
		return false;
	}

	public static LGMBura Game()
	{
		GameRevolver view = GameRevolver.instance;
		return view == null ? null : view.m_model as LGMBura;
	}

	public static List<LGMCard> Hand()
	{
		LGMBura game = Game();
		return game == null || game.placeMy() == null ? new List<LGMCard>() : (game.placeMy() as LGMBuraPlace).m_hand.cards();
	}

	// one frame of the user: a moment after his turn comes, a tap on the next card of the shortest legal move, then the
	// Turn button if the move is still open
	public static void Play()
	{
		LGMBura game = Game();
		TouchScript touch = TouchScript.instance;
		if (game == null || game.placeMy() == null || !GameRevolver.instance.IsMyTurn() || !touch.touchEnabled || touch.waitTime > 0)
		{
			s_taps = null;
			s_turn = -1;
			return;
		}
		if (s_turn < 0)
		{
			s_turn = Time.time;
		}
		if (Time.time - s_turn < 0.6f)
		{
			return;
		}
		List<LGMCard> hand = Hand();
		bool laid = DeckController.instance.GetComponentsInChildren<CardController>().Any(c => hand.Contains(c.m_model));
		if (s_taps == null || (s_taps.Count == 0 && !laid))
		{
			List<int> move = game.getAvail().Where(a => a.All(id => hand.Exists(c => c.m_id == id))).OrderBy(a => a.Count).FirstOrDefault();
			if (move == null)
			{
				return;
			}
			s_taps = new Queue<int>(move);
		}
		if (s_taps.Count > 0)
		{
			UnityHost.Click(MixCards.instance.cards[s_taps.Dequeue()].GetComponent<Collider>());
		}
		else if (touch.bTurn.interactable)
		{
			touch.bTurn.onClick.Invoke();
		}
	}
}
