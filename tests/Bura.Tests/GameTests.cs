// A Bura game through the server between two programs: the user here makes a table in the room (the creation form)
// and plays by tapping his cards on the Revolver view; the other user is a second process (Bura.Player) that joins the
// table from the lobby and plays the same way.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using Xunit;

/// <summary>
/// Games through the server against Bura.Player processes; Dispose kills the other.
/// </summary>
public class GameTests : IDisposable
{
	// the other program and the lines it says
	internal class Player : IDisposable
	{
		readonly Process m_process;
		public readonly BlockingCollection<string> lines = new BlockingCollection<string>();

		public Player(string device, object join)
		{
			// Run with dotnet from the test folder; join is the id of the user whose table it
			// joins.
			ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Bura.Player.dll") + " " + device + " " + join);
			info.RedirectStandardOutput = true;
			info.RedirectStandardInput = true;
			m_process = Process.Start(info);
			// Lines arrive on another thread, so they go into a thread-safe BlockingCollection.
			m_process.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
			m_process.BeginOutputReadLine();
		}

		public void Tell(string line)
		{
			m_process.StandardInput.WriteLine(line);
		}

		// the first line beginning so, while this program goes on
		public string Said(string start, double seconds = 30)
		{
			string found = null;
			// Driver.Play runs each pass, so this program keeps making its moves while waiting;
			// lines not matching start are taken and lost.
			Host.Run(() => { Driver.Play(); string l; while (found == null && lines.TryTake(out l)) if (l.StartsWith(start)) found = l; return found != null; }, seconds);
			Assert.True(found != null, "said " + start);
			return found;
		}

		public void Dispose()
		{
			m_process.Kill();
			m_process.WaitForExit();
		}
	}

	const long Start = 100000;		// a new user's balance

	Player m_other;

	public void Dispose()
	{
		if (m_other != null) m_other.Dispose();
	}

	// the user makes a table of two places in the room, played to 2 points for bets of 10, and the other joins it
	LGMBura Begin(string device)
	{
		Host.Start(device);
		Driver.RegisterRevolver();
		GameSceneTests.RegisterForm();
		Driver.Lobby();
		// The modal is gone once the room is entered.
		Assert.True(Host.Run(() => !MenuOnline.instance.modal.activeSelf), "room entered");
		RVQuick.instance.ShowRoom(true);
		LGVBKozelConvention form = null;
		Assert.True(Host.Run(() => (form = UnityEngine.Object.FindObjectOfType<LGVBKozelConvention>()) != null && form.bet.options.Count > 0), "form shown");
		// Two places, played to 2 points; bet option 0 is the bet of 10.
		form.playersNum.captionText.text = "2";
		form.penalty.captionText.text = "2";
		form.bet.value = 0;
		form.ButtonCreate();
		Assert.True(Host.Run(() => Driver.Game() != null && Driver.Game().placeMy() != null), "seated");

		m_other = new Player(device + "-other", Host.app.session().id());
		// The other takes place 2.
		Assert.Equal("seated 2", m_other.Said("seated"));
		Assert.True(Host.Run(() => Driver.Hand().Count > 0, 20), "dealt");
		return Driver.Game();
	}

	static int[] Ids(Transform t)
	{
		// Sorted, since the view and the model may hold the cards in different orders.
		return t.GetComponentsInChildren<CardController>().Select(c => c.m_model.m_id).OrderBy(i => i).ToArray();
	}

	static int[] Ids(LGMCardCollection c)
	{
		return c.cards().Select(x => x.m_id).OrderBy(i => i).ToArray();
	}

	// each seat shows its player, hand, pile and round score as the model has them, and the clock of the seat to play runs
	static bool Shown(LGMBura game)
	{
		foreach (RVGamePlace seat in GameRevolver.instance.r_places)
		{
			LGMBuraPlace place = (LGMBuraPlace)seat.m_model;
			if (seat.GetComponent<PlayerAvatar>().userName.text != "Guest" + place.m_user.m_user.m_id || !Ids(seat.player.transform).SequenceEqual(Ids(place.m_hand))
				|| !Ids(seat.cardTrick.transform).SequenceEqual(Ids(place.m_trick)) || seat.aScore.GetComponent<Text>().text != place.m_scoreRound.ToString()
				|| place.isTurn() && seat.timer.tTurn.text == "0")
				return false;
		}
		return true;
	}

	// the server's next shuffle: the deck's indices (suit by suit, 6 to A) from the bottom, the players' hands on top
	static void Shuffle(System.Collections.Generic.IEnumerable<int> array)
	{
		// The server must be up before the shuffle is set, and the shuffle before the deal.
		Host.StartServer();
		using (HttpClient http = new HttpClient())
		{
			string url = "http://127.0.0.1:" + Host.port + "/stand-in/shuffle?array=" + string.Join(",", array);
			Assert.True(http.Send(new HttpRequestMessage(HttpMethod.Get, url)).IsSuccessStatusCode);
		}
	}

	// the user gives up by the menu: the game ends
	internal static void GiveUp()
	{
		MenuScript.instance.ButtonSurrender();
		Assert.True(Host.Run(() => GameRevolver.instance.result.gameObject.activeSelf), "game end");
	}

	[Fact]
	public void TwoProgramsPlayAGameThroughTheServerToItsEnd()
	{
		LGMBura game = Begin("game-two");
		string dealt = m_other.Said("dealt");
		// "dealt " is 6 characters; the rest is the other's hand in the model's order at place 1.
		Assert.Equal(string.Join(",", ((LGMBuraPlace)game.placeAt(1)).m_hand.cards().Select(c => c.m_id)), dealt.Substring(6));
		Assert.True(Host.Run(() => Shown(game)), "the deal shown");
		Assert.StartsWith("Guest", GameRevolver.instance.r_places[1].GetComponent<PlayerAvatar>().userName.text);
		m_other.Said("trick");
		Assert.True(Host.Run(() => game.m_places.Sum(p => ((LGMBuraPlace)p).m_trick.cardCount()) > 0 && GameRevolver.instance.IsMyTurn() && Shown(game)), "a trick shown");

		Assert.True(Host.Run(() => { Driver.Play(); return GameRevolver.instance.result.gameObject.activeSelf && GameRevolver.instance.result.bAgain.activeSelf; }, 90), "game end");
		m_other.Said("game_end");
		// "balance " is 8 characters.
		long other = long.Parse(m_other.Said("balance ").Substring(8));
		Assert.True(Host.Run(() => Host.app.session().balance() != Start));
		// One game moves 1000 between the two, so the sum stays twice the start.
		Assert.Equal(1000, Math.Abs(Host.app.session().balance() - Start));
		Assert.Equal(2 * Start, Host.app.session().balance() + other);

		// Again at both programs: the next game at the table
		m_other.Tell("again");
		MenuScript.instance.ButtonAgain();
		Assert.True(Host.Run(() => !GameRevolver.instance.result.gameObject.activeSelf && Driver.Hand().Count > 0, 20), "game 2");
		m_other.Said("dealt");
		GiveUp();
	}

	[Fact]
	public void SurrenderEndsTheGameLostForTheOneWhoGaveUp()
	{
		Begin("game-surrender");
		GiveUp();
		m_other.Said("game_end");
		Assert.Equal(Start + 1000, long.Parse(m_other.Said("balance " + (Start + 1000)).Substring(8)));
		Assert.True(Host.Run(() => Host.app.session().balance() == Start - 1000));
	}

	[Fact]
	public void ReconnectedUserGetsTheRunningGameBack()
	{
		// the user leads the six of spades, the other takes it with the seven (hearts are trumps) and leads
		int[] hands = { 19, 18, 9, 1, 27, 21, 11, 10, 0 };
		// The rest of the deck goes first and the hands last, so the hands are on top.
		Shuffle(Enumerable.Range(0, 36).Except(hands).Concat(hands));
		LGMBura game = Begin("game-back");
		// A trick has cards on the table, a player is in the round and it is the user's turn: the
		// other has led.
		Func<bool> answer = () => game.m_places.Sum(p => ((LGMBuraPlace)p).m_trick.cardCount()) > 0 && game.playerInRound() > 0 && GameRevolver.instance.IsMyTurn();
		Assert.True(Host.Run(() => { if (!answer()) Driver.Play(); return answer(); }, 30), "the other's lead");
		Func<string> table = () => game.placeAt(0).m_scoreRound + "|" + game.placeAt(1).m_scoreRound + "|" + string.Join(",", Ids(((LGMBuraPlace)game.placeMy()).m_hand)) + "|" + string.Join(",", Ids(game.m_field));
		string before = table();

		// Pausing closes the session; resuming reconnects and builds a new game model.
		UnityHost.SendApplicationPause(true);
		Assert.True(Host.Run(() => !Host.app.session().isOpen()));
		UnityHost.SendApplicationPause(false);
		Assert.True(Host.Run(() => Driver.Game() != null && Driver.Game() != game && Driver.Hand().Count > 0, 20), "the game back");
		game = Driver.Game();
		Assert.Equal(before, table());
		Assert.True(Host.Run(() => Ids(GameRevolver.instance.r_places[0].player.transform).SequenceEqual(Ids(((LGMBuraPlace)game.placeMy()).m_hand))
			&& Ids(DeckController.instance.transform).SequenceEqual(Ids(game.m_field).Where(i => i > 0)) && !GameRevolver.instance.endRound), "shown again");

		// the user answers, and the game goes on to its end
		Assert.True(Host.Run(() => { Driver.Play(); return GameRevolver.instance.result.gameObject.activeSelf && GameRevolver.instance.result.bAgain.activeSelf; }, 90), "game end");
		m_other.Said("game_end");
	}

	// the deck in its order (the server's next shuffle): the user holds the four highest hearts, trumps, and leads; the view
	// offers the combination, the user lays it, the other answers it and both take the same trick
	[Fact]
	public void ACombinationLaidThroughTheViewIsPlayedAtBoth()
	{
		// The deck in index order.
		Shuffle(Enumerable.Range(0, 36));
		LGMBura game = Begin("game-combo");
		TouchScript touch = TouchScript.instance;
		Assert.True(Host.Run(() => GameRevolver.instance.IsMyTurn() && touch.bCombination.interactable), "the combination offered");
		touch.bCombination.onClick.Invoke();
		string trick = m_other.Said("trick");
		// Both programs must show the same scores after the trick.
		Assert.True(Host.Run(() => trick == "trick " + string.Join(",", game.m_places.Select(p => p.m_scoreRound))), trick);
		// Four cards laid and four answered: eight in the tricks.
		Assert.Equal(8, game.m_places.Sum(p => ((LGMBuraPlace)p).m_trick.cardCount()));
		GiveUp();
	}

	// the table is full: a third user who opens it from the lobby watches the game
	[Fact]
	public void AThirdUserWatchesTheFullTable()
	{
		LGMBura game = Begin("game-watch");
		Assert.True(Host.Run(() => Shown(game)), "the seats shown");
		using (Player watcher = new Player("game-watch-third", Host.app.session().id()))
		{
			// "user " is 5 characters.
			int third = int.Parse(watcher.Said("user ").Substring(5));
			// The watcher lists the players by place id.
			watcher.Said("watching " + string.Join(",", game.m_places.OrderBy(p => p.m_id).Select(p => "Guest" + p.m_user.m_user.m_id)));
			watcher.Said("trick");
			watcher.Said("trick");

			// the timers a player answers to the watcher's ask may be behind a move (here: the other to play); they are the
			// watcher's, and the players' turn stays as it is
			Assert.True(Host.Run(() => GameRevolver.instance.IsMyTurn() && !DeckController.instance.GetComponentsInChildren<CardController>().Any(c => Driver.Hand().Contains(c.m_model)), 30), "my turn");
			LGData timers = LGData.lgData("TimerSet");
			timers.attrAddInt("id", third);
			foreach (LGMGamePlace place in game.m_places)
			{
				LGData timer = LGData.lgData("timer");
				timer.attrAddInt("place", place.m_id);
				timer.attrAddInt("gt", 60);
				timer.attrAddInt("tt", 20);
				timer.attrAddInt("state", place == game.placeMy() ? 0 : 1);
				timers.nodeAdd(timer);
			}
			((LGABura)game.m_adapterHelper).gameSendAll(timers);
			// Gives the timers a second to reach everyone; the turn must still be the user's.
			Host.Run(() => false, 1);
			Assert.True(GameRevolver.instance.IsMyTurn());
			GiveUp();
			watcher.Said("game_end");
		}
	}

	// the menu's Exit: the game's model, seats and scene are gone and the room is back (the scene shows the lobby again: its
	// room_enter frees the place); the game ends for the other, who wins the bet of the one who left; the other and both
	// lobbies see him alone at the table, where the user sits again, and both are dealt the next game
	[Fact]
	public void ExitLeavesTheTableAndTheLobbyOpensItAgain()
	{
		LGMBura game = Begin("game-exit");
		int other = game.m_places.First(p => p != game.placeMy()).m_user.m_user.m_id;
		// The lobby is inactive during Exit and made active again afterwards.
		GameLobby.instance.gameObject.SetActive(false);
		MenuScript.instance.ButtonExit();
		// Checked at once: Exit removes the model's places, the seats and the scene before it
		// returns.
		Assert.True(game.m_places.Count == 0 && GameRevolver.instance.r_places.Count == 0 && !UnityEngine.SceneManagement.SceneManager.GetSceneByName("GameScene").isLoaded);
		GameLobby.instance.gameObject.SetActive(true);
		m_other.Said("players " + other);
		m_other.Said("game_end");
		Assert.Equal(Start + 1000, long.Parse(m_other.Said("balance " + (Start + 1000)).Substring(8)));
		Assert.True(Host.Run(() => Host.app.session().balance() == Start - 1000), "the bet lost");
		Assert.True(Host.Run(() => GameLobby.instance.GetComponent<RVQuickCollection>().m_presentedTables.Keys.Any(t => t.m_players.Count == 1 && t.m_players[0].m_id == other)), "one player listed");
		m_other.Tell("again");
		Assert.True(Host.Run(() => Driver.Join(other), 20), "the table listed");
		Assert.True(Host.Run(() => Driver.Game() != null && Driver.Game() != game && Driver.Hand().Count > 0, 20), "a new game");
		m_other.Said("dealt");
		GiveUp();
	}
}
