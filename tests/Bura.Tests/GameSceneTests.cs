// The game scene as the uGUI lobby opens it: a new LGSGame, then its table. A table of the user's own (id 0) has no
// rules yet, so the game shows the table creation form, and Create sends the rules chosen there; at another's table
// the user takes a free place and is ready to play.
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using Xunit;

public class GameSceneTests
{
	static Dropdown Choice(GameObject form, string name)
	{
		// Each dropdown is a child of the form with a Text caption, so the tests can set the
		// caption text that Create reads.
		GameObject go = new GameObject(name);
		go.transform.SetParent(form.transform);
		Dropdown d = go.AddComponent<Dropdown>();
		d.captionText = go.AddComponent<Text>();
		return d;
	}

	// the table creation form of Prefab/Revolver/CreateGame
	internal static void RegisterForm()
	{
		GameObject form = new GameObject("CreateGame");
		LGVBKozelConvention rules = form.AddComponent<LGVBKozelConvention>();
		rules.playersNum = Choice(form, "Players");
		rules.penalty = Choice(form, "Penalty");
		rules.bet = Choice(form, "Bet");
		rules.bCreate = form.AddComponent<Button>();
		// Registered under the prefab path, so the game loads this built form in its place.
		UnityHost.RegisterResource("Prefab/Revolver/CreateGame", form);
	}

	[Fact]
	public void QuickPlayCreatesATableWithTheChosenRules()
	{
		Host.Start("game-create");
		MenuOnline.instance.modal = new GameObject("Modal");
		UnityHost.RegisterResource("Prefab/Revolver/Root", new GameObject("Root"));
		RegisterForm();

		new LGSGame();
		LGSGame.table = new LGMTable("bura", 1, 0);
		LGVBKozelConvention shown = null;
		// Waits until the form is shown and its bet options are filled, before any choice is made.
		Assert.True(Host.Run(() => (shown = Object.FindObjectOfType<LGVBKozelConvention>()) != null && shown.bet.options.Count > 0), "form shown");

		shown.playersNum.captionText.text = "3";
		shown.penalty.captionText.text = "12";
		// The bet is chosen by option index, while players and penalty are set by caption text.
		shown.bet.value = 2;
		shown.ButtonCreate();
		Assert.True(Host.Run(() => LGSGame.table.m_convention.m_xml != null), "rules applied");
		LGData applied = LGSGame.table.m_convention.m_xml;
		// The players caption becomes places 3 and the penalty caption maxscore 12; bet option 2
		// gives a bet of 10000 and gametype 2.
		Assert.Equal(new[] { 3, 10000, 12, 2 }, new[] { applied.attrInt("places"), applied.attrInt("bet"), applied.attrInt("maxscore"), applied.attrInt("gametype") });
	}

	[Fact]
	public void JoiningATableSeatsTheUserReadyToPlay()
	{
		Host.Start("game-join");
		UnityHost.RegisterResource("Prefab/Revolver/Root", new GameObject("Root"));
		RawUser other = new RawUser("game-join-other");
		// The other user enters room 5, makes a two-place table and sits with pid -1, which takes
		// a free place.
		other.send("/lobby/room_enter", new XElement("room", new XAttribute("id", 5), new XAttribute("handle", "bura")));
		other.send("/bura/5/0/client_ready", null);
		other.send("/bura/5/0/apply_convention", new XElement("convention", new XAttribute("places", 2), new XAttribute("chpr", 100),
			new XAttribute("chcn", 1), new XAttribute("ttm", 20), new XAttribute("rtm", 60), new XAttribute("maxscore", 12)));
		other.send("/bura/5/0/context", null);
		other.send("/bura/5/0/waiter_to_player", new XElement("place", new XAttribute("pid", -1)));

		new LGSGame();
		// The table id is taken from the table_add of the other's first room update.
		LGSGame.table = new LGMTable("bura", 5, (int)other.pushed("/bura/5/room_update")[0].Element("table_add").Element("table").Attribute("id"));
		int me = Host.app.session().id();
		Assert.True(Host.Run(() => other.pushed("/bura/5/0/table_update").Any(p => (string)p.Element("player_add")?.Element("user").Attribute("id") == me.ToString())), "seated");
		// The program's user ends up at place 2.
		Assert.True(Host.Run(() => LGSGame.table.playerByPlaceId(2) != null && LGSGame.table.playerByPlaceId(2).m_id == me), "seated here");
		other.send("/bura/5/0/game_ready", null);
		// Once the other is ready too, the server offers the game.
		Assert.True(Host.Run(() => other.pushed("/bura/5/0/game_offer").Any()), "game offered");
	}
}
