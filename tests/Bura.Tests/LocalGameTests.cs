// The local game against bots: the host builds the table objects the code looks up (a deck of 36 cards, the players,
// the slots, the piles, the GUI), time runs at a fixed 10 frames a second, and the human plays by clicking cards.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds a new table with Table and then steps frames through UnityHost until a
/// condition holds. The static accessors read the controllers' instance properties on every use.
/// </summary>
public class LocalGameTests : IDisposable
{
	/// <summary>
	/// Card objects are named "c_&lt;suit&gt;_&lt;rank&gt;". The order of Ranks is the strength
	/// order used by Rank and Beats, so the 10 ranks above the K and below the A. The same index
	/// also picks the value in Points.
	/// </summary>
	static readonly string[] Suits = { "Spade", "Club", "Diamond", "Heart" };
	static readonly string[] Ranks = { "6", "7", "8", "9", "J", "Q", "K", "10", "A" };

	static LocalGameController gc { get { return LocalGameController.instance; } }
	static TouchControls tc { get { return TouchControls.instance; } }
	static GameSlotController slots { get { return GameSlotController.instance; } }

	GUIController gui;
	Button next, combine;
	Transform piles;
	/// <summary>
	/// Holds the frame of the latest click. Human waits for a later frame before it acts again, so
	/// the game handles one click before the next one comes.
	/// </summary>
	int lastClick;

	/// <summary>
	/// Table turns RethrowExceptions on, and it is turned off again after every test.
	/// </summary>
	public void Dispose()
	{
		UnityHost.RethrowExceptions = false;
	}

	/// <summary>
	/// Builds the table for the given number of players from scratch, then steps one frame so the
	/// new components get a frame before the test acts.
	/// </summary>
	void Table(int players, GameGUI.Mode mode, int seed)
	{
		Host.Stop();
		// Logs are written to the console only when BURA_LOG is set.
		UnityHost.LogWriter = Environment.GetEnvironmentVariable("BURA_LOG") != null ? Console.Out : null;
		UnityHost.RethrowExceptions = true;
		// Each step advances game time by a tenth of a second. Timers therefore run the same way
		// on every run, and Run's default of 20000 frames covers 2000 seconds of game time.
		Time.captureFramerate = 10;
		// With a fixed seed the deal and the bots' choices repeat, which the tests rely on; for
		// example, seed 5 gives the Diamond trump asserted in
		// AnswerClickedStrongestFirstTakesTheTrick.
		UnityEngine.Random.InitState(seed);

		GameObject root = new GameObject("Root");
		root.AddComponent<GameGUI>().ButtonLocalGame((int)mode);
		next = Child(Child(Child(Child(new GameObject("GUI Camera"), "Canvas"), "GUI"), "BottomFrame"), "ButtonMakeTurn").AddComponent<Button>();
		GameObject button = new GameObject("ButtonCombine") { tag = "ButtonCombine" };
		combine = button.AddComponent<Button>();
		// The combination button starts disabled, and Human presses it only while the game has
		// made it interactable.
		combine.interactable = false;
		Child(button, "Text").AddComponent<Text>();

		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		TouchControls touch = cam.AddComponent<TouchControls>();

		GameObject deck = new GameObject("Deck");
		foreach (string suit in Suits)
			foreach (string rank in Ranks)
			{
				GameObject card = Child(deck, "c_" + suit + "_" + rank);
				card.tag = "Card";
				card.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
				card.AddComponent<BoxCollider>();
				card.AddComponent<GameCardController>();
			}
		deck.AddComponent<GameArrangeCards>();
		deck.AddComponent<GameMixCards>();

		GameObject table = new GameObject("Players");
		GameObject desk = new GameObject("Desktop");
		piles = new GameObject("Piles").transform;
		gui = root.AddComponent<GUIController>();
		gui.tPoints = new Text[players];
		gui.endPanel = Child(root, "End");
		gui.tResult = gui.endPanel.AddComponent<Text>();
		TimerController timer = root.AddComponent<TimerController>();
		timer.playerButtonNext = next;
		timer.tTimers = new Text[players];
		for (int i = 0; i < players; i++)
		{
			GameObject p = Child(table, "Player_" + (i + 1));
			// Seats are spread over the table. Player 0 is at x = -6, player 1 at (0, 0, 4) and
			// player 2 at x = 2 (2 * 4 - 6).
			p.transform.position = new Vector3(i == 1 ? 0 : i * 4 - 6, 0, i == 1 ? 4 : 0);
			// Only player 0 is local and gets the hand controller that takes the human's clicks.
			// The bots get GameAutoPosition instead.
			p.AddComponent<NetworkIdentity>().isLocalPlayer = i == 0;
			p.AddComponent<GameCombinationCheck>();
			p.AddComponent<GameTouchScript>();
			p.AddComponent<PlayerController>();
			if (i == 0)
				p.AddComponent<GameHandController>();
			else
				p.AddComponent<GameAutoPosition>();
			AvatarSetup avatar = p.AddComponent<AvatarSetup>();
			avatar.avatar = new GameObject("Avatar");
			avatar.tName = avatar.avatar.AddComponent<Text>();
			avatar.iIcon = avatar.avatar.AddComponent<Image>();
			// Four desktop slots are added per player, so Desk returns 4 * players entries, and
			// Winner and Human read them in blocks of four.
			for (int k = 0; k < 4; k++)
				Child(desk, "Slot");
			// One pile per player. piles.GetChild(i) is where the cards won by player i are
			// checked.
			Child(piles.gameObject, "Pile");
			gui.tPoints[i] = Child(root, "Points").AddComponent<Text>();
			timer.tTimers[i] = Child(root, "Timer").AddComponent<Text>();
		}
		touch.targets = desk.transform;
		desk.AddComponent<GameSlotController>();
		GameDeckController dc = desk.AddComponent<GameDeckController>();
		dc.players = table.transform;
		dc.endTargets = piles;
		dc.guiController = gui;
		root.AddComponent<GameLogic>().deckController = dc;
		BotController bots = root.AddComponent<BotController>();
		bots.players = table.transform;
		bots.desktop = desk.transform;
		root.AddComponent<BotNames>();
		SetTrumpCard trump = root.AddComponent<SetTrumpCard>();
		trump.suitImage = root.AddComponent<Image>();
		trump.suits = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };

		LocalGameController lgc = root.AddComponent<LocalGameController>();
		lgc.deck = deck;
		lgc.players = table.transform;
		lgc.targetTrumpCard = Child(root, "Trump").transform;
		lgc.stc = trump;
		lgc.toggle2d3d = root.AddComponent<Toggle>();
		UnityHost.Step();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	/// <summary>
	/// Steps frames until done holds and checks done once more after the last step, so a condition
	/// reached on the final frame still counts. It returns false when the frames run out, and
	/// callers assert on that.
	/// </summary>
	static bool Run(Func<bool> done, int frames = 20000)
	{
		for (int i = 0; i < frames; i++)
		{
			if (done())
				return true;
			UnityHost.Step();
		}
		return done();
	}

	static Transform Hand(int player)
	{
		return gc.players.GetChild(player);
	}

	/// <summary>
	/// Takes the middle part of the name, so "c_Heart_7" gives "Heart".
	/// </summary>
	static string Suit(string card)
	{
		return card.Split('_')[1];
	}

	/// <summary>
	/// Gives the index in Ranks: "6" gives 0, "10" gives 7, "A" gives 8.
	/// </summary>
	static int Rank(string card)
	{
		return Array.IndexOf(Ranks, card.Split('_')[2]);
	}

	/// <summary>
	/// A card of the same suit beats only with a higher rank, and a card of another suit beats only
	/// if it is a trump. With Diamond trump, Club_A beats Club_10 (8 &gt; 7), Diamond_6 beats
	/// Club_A, and Spade_A does not beat Club_6.
	/// </summary>
	static bool Beats(string card, string target)
	{
		return Suit(card) == Suit(target) ? Rank(card) > Rank(target) : Suit(card) == gc.trumpCard;
	}

	/// <summary>
	/// J 2, Q 3, K 4, 10 10 and A 11, with 6 to 9 worth nothing. Four suits of 2 + 3 + 4 + 10 + 11
	/// make the 120 points the full-game test expects.
	/// </summary>
	static int Points(string card)
	{
		return new[] { 0, 0, 0, 0, 2, 3, 4, 10, 11 }[Rank(card)];
	}

	/// <summary>
	/// One entry per slot under the touch targets (the Desktop), holding the name of the card on it
	/// or null when the slot is empty.
	/// </summary>
	static string[] Desk()
	{
		return tc.targets.Cast<Transform>().Select(s => s.childCount > 0 ? s.GetChild(0).name : null).ToArray();
	}

	void Click(Transform card)
	{
		UnityHost.Click(card.GetComponent<Collider>());
		lastClick = Time.frameCount;
	}

	// the human's part: lead with the lit combination button or one card (and Next), answer with cards that beat
	void Human()
	{
		// Acts only while the game runs, on the human's turn (nextPlayer 0) and on a frame after
		// the last click.
		if (!gc.startGame || tc.nextPlayer != 0 || Time.frameCount <= lastClick)
			return;
		int mine = slots.CardsOnSlots(0);
		// Leading with nothing yet on the human's slots: press the combination if one is offered,
		// otherwise play the first card of the hand.
		if (gc.newTurn && tc.firstTurn && mine == 0)
		{
			if (combine.interactable)
				combine.onClick.Invoke();
			else
				Click(Hand(0).GetChild(0));
		}
		else if (gc.newTurn && mine > 0 && tc.turnCardsCount == mine)
		{
			// Once the number of cards on the human's slots equals turnCardsCount, the lead is
			// closed with Next.
			next.onClick.Invoke();
		}
		else if (!gc.newTurn && tc.startPlayer != 0 && tc.cardCountOtherPlayer < slots.cardCount)
		{
			string[] desk = Desk();
			int first = slots.FirstSlot(0), target = slots.FirstSlot(gc.winner);
			Transform card = Hand(0).Cast<Transform>().FirstOrDefault(c => Enumerable.Range(0, slots.cardCount)
				.Any(k => desk[first + k] == null && Beats(c.name, desk[target + k])));
			// If no card beats an open position, the first card of the hand is played anyway.
			Click(card ?? Hand(0).GetChild(0));
		}
	}

	// every answer has as many cards as the lead; the last player to beat all the cards of the best so far takes them
	static int Winner(string[] desk, int start, int players)
	{
		// The lead is block 0, and count is the number of cards in it.
		int count = desk.Take(4).Count(c => c != null);
		int best = 0;
		for (int g = 1; g < players; g++)
		{
			Assert.Equal(count, desk.Skip(g * 4).Take(4).Count(c => c != null));
			// Block g replaces the best so far only if each of its cards beats the card at the
			// same position of the best block.
			if (Enumerable.Range(0, count).All(k => Beats(desk[g * 4 + k], desk[best * 4 + k])))
				best = g;
		}
		// Blocks are counted from the starting player. With 3 players, start 2 and best block 1,
		// the winner is (2 + 1) % 3 = 0.
		return (start + best) % players;
	}

	/// <summary>
	/// In EASY three players play with seed 19, and in HARD two players with seed 1. The last check
	/// expects bots to lead two or three cards of one suit only in HARD.
	/// </summary>
	[Theory]
	[InlineData(GameGUI.Mode.EASY, 3, 19)]
	[InlineData(GameGUI.Mode.HARD, 2, 1)]
	public void HumanAndBotsPlayAGameToItsEndAndRestart(GameGUI.Mode mode, int players, int seed)
	{
		Table(players, mode, seed);
		gc.ButtonStart(players);
		Assert.True(Run(() => gc.startGame));
		Assert.Contains(gc.trumpCard, Suits);
		// Right after the start each player holds four cards, counting those a bot may already
		// have laid on the desk.
		Assert.Equal(4 * players, Enumerable.Range(0, players).Sum(p => Hand(p).childCount) + Desk().Count(c => c != null));
		// The rest stays in the deck: 28 cards for 2 players and 24 for 3.
		Assert.Equal(36 - 4 * players, gc.deck.transform.childCount);

		string[] trick = new string[0];
		int start = 0, tricks = 0, botSuitLeads = 0;
		Assert.True(Run(() =>
		{
			string[] desk = Desk();
			int onDesk = desk.Count(c => c != null);
			// Keeps the fullest desk seen since it was last empty, together with the starting
			// player at that moment. The >= lets a later view with as many cards replace it.
			if (onDesk > 0 && onDesk >= trick.Count(c => c != null))
			{
				trick = desk;
				start = tc.startPlayer;
			}
			else if (onDesk == 0 && trick.Length > 0)
			{
				int winner = Winner(trick, start, players);
				Assert.All(trick.Where(c => c != null), c => Assert.Same(piles.GetChild(winner), FindCard(c).parent));
				string[] lead = trick.Take(4).Where(c => c != null).ToArray();
				// A lead of one or two cards must be all of one suit; a lead of three or four may
				// mix suits only if it has more than two cards.
				Assert.True(lead.Length > 2 || lead.All(c => Suit(c) == Suit(lead[0])));
				// Counts the bots' leads of two or three cards of one suit.
				if (start != 0 && lead.Length > 1 && lead.Length < 4 && lead.All(c => Suit(c) == Suit(lead[0])))
					botSuitLeads++;
				trick = new string[0];
				tricks++;
			}
			Human();
			return GUIController.endGame;
		}));

		// With integer division, 36 / 4 / players gives at least 4 tricks for 2 players and 3 for
		// 3 players.
		Assert.True(tricks >= 36 / 4 / players);
		Assert.Equal(0, gc.deck.transform.childCount);
		Assert.All(Enumerable.Range(0, players), p => Assert.Equal(0, Hand(p).childCount));
		// The points counted from each pile must match the GUI and add up to the 120 of the whole
		// deck.
		int[] points = Enumerable.Range(0, players).Select(p => piles.GetChild(p).Cast<Transform>().Sum(c => Points(c.name))).ToArray();
		Assert.Equal(points, gui.points.Take(players));
		Assert.Equal(120, points.Sum());
		Assert.True(gui.endPanel.activeSelf);
		// A tie for the most points still shows "You won".
		Assert.Equal(points[0] == points.Max() ? "You won" : "You lost", gui.tResult.text);
		Assert.Equal(mode == GameGUI.Mode.HARD, botSuitLeads > 0);

		// At 10 frames a second, 20 frames are two seconds of game time.
		Run(() => false, 20);		// the player looks at the result
		gc.ButtonRestart();
		Assert.True(Run(() => gc.startGame));
		Assert.False(GUIController.endGame);
		Assert.False(gui.endPanel.activeSelf);
		Assert.All(gui.points, p => Assert.Equal(0, p));
		// The restart deals anew, and the same counts as after the first start must hold.
		Assert.Equal(4 * players, Enumerable.Range(0, players).Sum(p => Hand(p).childCount) + Desk().Count(c => c != null));
		Assert.Equal(36 - 4 * players, gc.deck.transform.childCount);
	}

	/// <summary>
	/// Searches every card controller by name. First throws if no card has that name.
	/// </summary>
	static Transform FindCard(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<GameCardController>().First(c => c.name == name).transform;
	}

	// while the trump is shown: the player gets these cards in place of others of his hand
	static void Give(int player, params string[] cards)
	{
		foreach (string name in cards)
		{
			Transform card = FindCard(name), from = card.parent;
			// The deck's first child is never taken.
			Assert.NotSame(gc.deck.transform.GetChild(0), card);
			// A card already in the hand is left alone. Otherwise a hand card that was not asked
			// for goes to the place the wanted card came from, so every hand and the deck keep
			// their counts.
			if (from != Hand(player))
			{
				Hand(player).Cast<Transform>().First(c => !cards.Contains(c.name)).SetParent(from);
				card.SetParent(Hand(player));
			}
		}
	}

	/// <summary>
	/// Cards("A", "Heart", "Club") gives c_Heart_A and c_Club_A.
	/// </summary>
	static string[] Cards(string rank, params string[] suits)
	{
		return suits.Select(s => "c_" + s + "_" + rank).ToArray();
	}

	[Fact]
	public void CombinationTakesTheLeadAndABotBeatsIt()
	{
		Table(2, GameGUI.Mode.EASY, 1);
		gc.ButtonStart(2);
		Assert.True(Run(() => gc.trumpCard != null));
		// The human gets the four tens and the bot the four aces, swapped in before the game
		// starts.
		Give(0, Cards("10", Suits));
		Give(1, Cards("A", Suits));
		// The hand is sorted again after the swap.
		Hand(0).GetComponent<GameHandController>().SortCards();
		Assert.True(Run(() => gc.startGame));

		Assert.Equal("4 ends", combine.GetComponentInChildren<Text>().text);
		combine.onClick.Invoke();
		Assert.Equal(4, Desk().Take(4).Count(c => c != null));
		// Each ace beats its ten, so the bot takes all 8 cards and leads the next trick.
		Assert.True(Run(() => tc.startPlayer == 1 && gc.newTurn && tc.firstTurn));
		Assert.Equal(8, piles.GetChild(1).childCount);
		// Four tens (40) and four aces (44) all go to the bot.
		Assert.Equal(new[] { 0, 40 + 44 }, gui.points.Take(2));
		// Both hands are refilled to four cards.
		Assert.Equal(4, Hand(0).childCount);
		Assert.Equal(4, Hand(1).childCount);
	}

	[Fact]
	public void AnswerClickedStrongestFirstTakesTheTrick()
	{
		// Seed 5 gives the Diamond trump, which the dealt cards below depend on.
		Table(2, GameGUI.Mode.HARD, 5);
		gc.ButtonStart(2);
		Assert.True(Run(() => gc.trumpCard != null));
		Assert.Equal("Diamond", gc.trumpCard);
		Give(0, "c_Diamond_10", "c_Club_10", "c_Spade_6", "c_Heart_7");
		Give(1, "c_Club_A", "c_Club_J", "c_Spade_7", "c_Heart_8");
		Assert.True(Run(() => gc.startGame));

		Click(FindCard("c_Spade_6"));
		Assert.True(Run(() => tc.turnCardsCount == 1));
		next.onClick.Invoke();
		// The bot's spade 7 takes the human's spade 6, and the bot then leads its club jack and
		// club ace.
		Assert.True(Run(() => tc.startPlayer == 1 && !gc.newTurn && tc.nextPlayer == 0));
		Assert.Equal(new[] { "c_Club_J", "c_Club_A" }, Desk().Take(2));
		// The Diamond ten beats the ace as a trump, and the club ten beats the jack (rank 7 > 4).
		// A step between the clicks lets the game handle the first click.
		Click(FindCard("c_Diamond_10"));
		UnityHost.Step();
		Click(FindCard("c_Club_10"));
		Assert.True(Run(() => tc.startPlayer == 0 && gc.newTurn));
		// Player 0's pile holds the four cards of the second trick; the first trick went to the
		// bot.
		Assert.Equal(4, piles.GetChild(0).childCount);
	}

	[Fact]
	public void CombinationOfAnEarlierDealIsNotReportedAgain()
	{
		Table(2, GameGUI.Mode.EASY, 1);
		gc.ButtonStart(2);
		Assert.True(Run(() => gc.trumpCard != null));
		string[] other = Suits.Where(s => s != gc.trumpCard).ToArray();
		GameCombinationCheck bot = Hand(1).GetComponent<GameCombinationCheck>();
		// The bot's hand becomes the 6, 7, 8 and 9 of a non-trump suit, which counts as one
		// combination.
		Give(1, new[] { "6", "7", "8", "9" }.SelectMany(r => Cards(r, other[0])).ToArray());
		Assert.Equal(1, bot.CheckForCombinations());
		gc.CallRpcResetPlayersCombination();
		// After the reset the hand is the aces of the three non-trump suits plus the 6 kept from
		// before, and no combination is counted.
		Give(1, Cards("A", other).Concat(Cards("6", other[0])).ToArray());
		Assert.Equal(0, bot.CheckForCombinations());
	}
}
