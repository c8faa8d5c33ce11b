using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

using Xunit;

// The server's part at a Bura table, played by two raw users: seating, the game's start, shuffle, relay, saves, votes
// and the game's end.
public class TableServerTests
{
	// a user at the table, on the path it knows the table by (/bura/4/0 for its creator)
	sealed class Seat
	{
		public RawUser u;
		public string path;

		public XElement send(string name, XElement item = null, long error = 0)
		{
			return u.send(path + "/" + name, item, error);
		}

		// the pushes of that name once there are count of them
		public List<XElement> wait(string name, int count = 1)
		{
			Assert.True(SpinWait.SpinUntil(() => u.pushed(path + "/" + name).Count >= count, 5000), name);
			return u.pushed(path + "/" + name);
		}
	}

	static XElement place(int pid)
	{
		return new XElement("place", new XAttribute("pid", pid));
	}

	static XElement data(string subject, params XElement[] items)
	{
		return new XElement("data", new XAttribute("subject", subject), items);
	}

	static int id(XElement push, string child)
	{
		return (int)push.Element(child).Element("user").Attribute("id");
	}

	// a makes a 2-place table in /bura/4 with the bet and sits, b sits by the table's id
	static Seat[] seat(string device, int bet)
	{
		Host.StartServer();
		Seat a = new Seat { u = new RawUser(device + "-a"), path = "/bura/4/0" };
		Assert.Null(a.send("client_ready").Element("convention"));
		a.send("apply_convention", new XElement("convention", new XAttribute("places", 2), new XAttribute("chpr", bet),
			new XAttribute("chcn", 1), new XAttribute("maxscore", 12), new XAttribute("gametype", 3)));
		Assert.Equal("0", (string)a.send("context").Element("table").Attribute("replace"));
		a.send("waiter_to_player", place(-1));
		XElement update = a.u.pushes.Single(p => (string)p.Attribute("path") == a.path + "/table_update");
		Assert.Equal(new[] { "waiter_del", "player_add" }, update.Elements().Select(e => e.Name.LocalName));
		Assert.Equal("1", (string)update.Element("player_add").Element("user").Attribute("places"));

		RawUser ub = new RawUser(device + "-b");
		XElement tables = ub.send("/lobby/room_enter", new XElement("room", new XAttribute("id", 4), new XAttribute("handle", "bura")));
		Seat b = new Seat { u = ub, path = "/bura/4/" + tables.Element("tables").Elements().Max(t => (int)t.Attribute("id")) };
		Assert.Equal("12", (string)b.send("client_ready").Element("convention").Attribute("maxscore"));
		Assert.Equal(b.u.id, id(a.wait("table_update", 2)[1], "waiter_add"));
		XElement table = b.send("context").Element("table");
		Assert.Equal(a.u.id + ":1", string.Join(",", table.Element("users").Elements().Select(e => e.Attribute("id").Value + ":" + e.Attribute("places").Value)));
		Assert.Equal("user_wait", (string)table.Element("game").Attribute("state"));
		b.send("waiter_to_player", place(-1));
		Assert.Equal("2", (string)b.u.pushes.Single(p => (string)p.Attribute("path") == b.path + "/table_update").Element("player_add").Element("user").Attribute("places"));
		Assert.Equal(b.u.id, id(a.wait("table_update", 3)[2], "player_add"));
		return new[] { a, b };
	}

	static Seat[] begin(string device, int bet)
	{
		Seat[] s = seat(device, bet);
		s[0].send("game_ready");
		Assert.Empty(s[0].u.pushed(s[0].path + "/game_offer"));
		s[1].send("game_ready");
		s[0].wait("game_offer");
		s[1].wait("game_offer");
		s[0].send("game_accept");
		s[1].send("game_accept");
		foreach (Seat x in s)
		{
			Assert.Equal(new[] { s[0].u.id, s[1].u.id }, x.wait("game_accept", 2).Select(p => (int)p.Element("user").Attribute("id")));
			x.wait("game_begin");
		}
		return s;
	}

	[Fact]
	public void PlayersAreSeatedAndChangeRolesWithTheTableUpdates()
	{
		Seat[] s = seat("table-seat", 100);
		XElement table = s[1].send("player_to_watcher").Element("table");
		Assert.Equal(s[1].u.id.ToString(), table.Element("watchers").Element("user").Attribute("id").Value);
		Assert.Single(table.Element("users").Elements());
		XElement update = s[0].wait("table_update", 4)[3];
		Assert.Equal(new[] { "player_del", "watcher_add" }, update.Elements().Select(e => e.Name.LocalName));

		table = s[1].send("watcher_to_player", place(2)).Element("table");
		Assert.Equal("2", table.Element("users").Elements().Last().Attribute("places").Value);
		update = s[0].wait("table_update", 5)[4];
		Assert.Equal(new[] { "watcher_del", "player_add" }, update.Elements().Select(e => e.Name.LocalName));
		s[1].send("waiter_to_watcher", null, 9001022);
	}

	[Fact]
	public void AGameBeginsIsShuffledRelayedToAllAndSaved()
	{
		Seat[] s = begin("table-game", 100);
		string array = (string)s[0].send("shuffle", new XElement("data", new XAttribute("size", 36))).Element("data").Attribute("array");
		Assert.Equal(Enumerable.Range(0, 36), array.Split(',').Select(int.Parse).OrderBy(i => i));

		s[1].send("game", new XElement("data", new XElement("Turn", new XAttribute("cards", "5"), new XAttribute("player", 1))));
		foreach (Seat x in s)
		{
			Assert.Equal("5", (string)x.wait("game").Single().Element("data").Element("Turn").Attribute("cards"));
		}

		s[1].send("load", null, 9001026);
		s[0].send("save", new XElement("data", new XElement("RecoverData", new XAttribute("state", 2))));
		Assert.Equal("1", (string)s[1].wait("save").Single().Element("data").Attribute("id"));
		XElement saved = s[1].send("load").Element("data");
		Assert.Equal("1", (string)saved.Attribute("id"));
		Assert.Equal("2", (string)saved.Element("RecoverData").Attribute("state"));
		XElement table = s[1].send("context").Element("table");
		Assert.Equal("1", (string)table.Attribute("replace"));
		Assert.Equal("round_run", (string)table.Element("game").Attribute("state"));
		Assert.NotNull(table.Element("data").Element("RecoverData"));
	}

	[Fact]
	public void VotesPassOnlyWhenAllAcceptAndTheAgreedFinishEndsTheGame()
	{
		Seat[] s = begin("table-vote", 500);
		s[0].send("voting_request", data("round_end", new XElement("result")));
		XElement request = s[1].wait("voting_request").Single().Element("user");
		Assert.Equal(s[0].u.id, (int)request.Attribute("id"));
		Assert.Equal("round_end", (string)request.Element("data").Attribute("subject"));
		Assert.Equal(s[0].u.id, (int)request.Element("votes").Element("user").Attribute("id"));
		s[1].send("voting_request", data("finish"), 9011003);
		s[1].send("voting_decline", data("round_end"));
		Assert.Equal(s[1].u.id, (int)s[0].wait("voting_decline").Single().Element("user").Attribute("id"));
		Assert.Equal("0", (string)s[1].wait("voting_close").Single().Element("data").Attribute("result"));

		s[0].send("voting_request", data("round_end", new XElement("result")));
		s[1].send("voting_accept", data("round_end"));
		Assert.Equal("1", (string)s[0].wait("voting_close", 2)[1].Element("data").Attribute("result"));
		Assert.Equal("round_begin", (string)s[0].wait("voting_request").Single().Element("server").Element("data").Attribute("subject"));
		s[0].send("voting_accept", data("round_begin"));
		s[1].send("voting_accept", data("round_begin"));
		s[1].wait("voting_close", 3);

		s[1].send("voting_request", data("surrender", new XElement("result", new XAttribute("surrender", 2),
			new XElement("user", new XAttribute("id", s[0].u.id), new XAttribute("win", 1000)),
			new XElement("user", new XAttribute("id", s[1].u.id), new XAttribute("win", 0)))));
		s[0].send("voting_accept", data("surrender"));
		XElement[] users = s[1].wait("game_end").Single().Element("users").Elements().ToArray();
		Assert.Equal(new[] { "500:win:0:10:", "-500:lose:0:0:surrender_offer" }, users.Select(u => u.Element("result")).Select(r =>
			r.Attribute("cash").Value + ":" + r.Attribute("result").Value + ":" + r.Attribute("rate_before").Value + ":"
			+ r.Attribute("rate_after").Value + ":" + (string)r.Attribute("reason")));
		for (int i = 0; i < 2; i++)
		{
			Assert.True(SpinWait.SpinUntil(() => s[i].u.pushed("/session/balance").Any(), 5000));
			Assert.Equal(i == 0 ? 100500 : 99500, (long)s[i].u.pushed("/session/balance").Last().Element("user").Attribute("balance"));
			s[i].wait("game_offer", 2);
		}
	}
}
