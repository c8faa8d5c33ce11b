// The stand-in for the game server: the lobby. Rooms per game handle and number (/bura/1, /bkozel2/1, ...) and the
// tables in them. /lobby/room_enter and /lobby/room_info2 answer the room's tables as the descriptors LGMTable parses
// and put the connection in the room; /lobby/room_leave takes it out. Every table added, changed or gone is pushed as
// <room path>/room_update (table_add + table_set, table_set, table_del) to the connections in the room.
// A table's own commands come on <table path>/<name>; its creator addresses it as /<handle>/<room>/0 (the client keeps
// id 0 for the table it makes). They are answered from the table commands (TableCommand): client_ready (a new table
// on id 0, else the user waits at the table), apply_convention (the creator's rules: the table opens in the lobby)
// and waiter_to_player (a place); the table's other commands and its table_update pushes are in Table.cs. A
// tournament's table is made with the tournaments' rules when its players accept their invitation (Tournament.cs). A
// user is at one table at a time and leaves it with the last connection, or when the lobby is open again (room_enter,
// room_info2: the user has left the table by the game's Exit).
using System.Xml.Linq;

namespace StandIn;

class Room
{
	public string Handle;
	public int Id;
	public List<Client> Clients = new();		// connections in the room, told of its tables' changes

	public string Path => "/" + Handle + "/" + Id;
}

partial class Table
{
	public int Id;
	public string Handle;
	public int Room;
	public int Creator;							// user id; the creator knows the table as /<handle>/<room>/0
	public int[] Places = new int[0];			// user id at place id i + 1, 0 = free; set by the convention
	public List<int> Waiters = new();			// at the table without a place
	public List<int> Watchers = new();
	public XElement Convention;					// as applied by the creator; null before: the table is not listed
	public int Bet, ChipPrice, ChipCount;		// cents
	public int TurnTime, GameTime;				// seconds
	public bool Private, Observe = true;
	public string Password = "";
	public string Custom = "";					// descriptor field 16: the score the game is played to
	public string State = "user_wait";			// game.state of the table node: user_wait, game_wait, round_wait, round_run

	public string Path => "/" + Handle + "/" + Room + "/" + Id;
	public bool Listed => Convention != null;
	public List<int> Players => Places.Where(u => u != 0).Distinct().ToList();
	public bool Has(int uid) => Places.Contains(uid) || Waiters.Contains(uid) || Watchers.Contains(uid);
	public bool Empty => Players.Count == 0 && Waiters.Count == 0 && Watchers.Count == 0;

	// ';'-separated: waiters; places; players; player ids (v2: "place,place=uid:..."); exiters; watchers; bet; chip
	// price; chip count; private; observe; turn time; game time; ratings; -; game ratings; custom
	public string Desc(bool v2)
	{
		var players = Players;
		string ids = v2
			? string.Join(":", players.Select(u => string.Join(",", Enumerable.Range(1, Places.Length).Where(p => Places[p - 1] == u)) + "=" + u))
			: string.Join(",", players);
		return string.Join(";", string.Join(",", Waiters), Places.Length, players.Count, ids, "", string.Join(",", Watchers),
			Bet, ChipPrice, ChipCount, Private ? 1 : 0, Observe ? 1 : 0, TurnTime, GameTime, "", "", "", Custom);
	}

	public XElement Node() =>
		new XElement("table", new XAttribute("id", Id), new XAttribute("desc", Desc(false)), new XAttribute("desc2", Desc(true)));
}

static class Lobby
{
	public const long ErrorTableCreate = 20001;
	public const long ErrorTableJoin = 20002;
	public const long ErrorNotImplementedGame = 20008;

	const int RoomCount = 5;
	static readonly string[] Handles = { "bura", "bkozel2" };
	static readonly int[] PlaceCounts = { 2, 3, 4 };

	public static readonly Dictionary<string, Room> Rooms = new();		// by path
	public static readonly Dictionary<int, Table> Tables = new();		// by id, all rooms
	static readonly Dictionary<string, Func<Client, Table, Req, Reply>> s_commands = new();
	static int s_lastTable;

	public static void Register(Dictionary<string, Func<Client, Req, Reply>> t)
	{
		t["/lobby/room_enter"] = RoomEnter;
		t["/lobby/room_info2"] = RoomInfo;
		t["/lobby/room_leave"] = RoomLeave;
		foreach (var h in Handles)
			for (int i = 1; i <= RoomCount; i++)
				Rooms["/" + h + "/" + i] = new Room { Handle = h, Id = i };
		TableCommand("client_ready", ClientReady);
		TableCommand("apply_convention", ApplyConvention);
		TableCommand("waiter_to_player", WaiterToPlayer);
	}

	// <table path>/<name> for every table, and /<handle>/<room>/0/<name> for the creator's own table
	public static void TableCommand(string name, Func<Client, Table, Req, Reply> handler)
	{
		s_commands[name] = handler;
		foreach (var room in Rooms.Values)
			Net.Commands[room.Path + "/0/" + name] = (c, q) => OwnTable(c, room, name, q);
		foreach (var table in Tables.Values)
			Route(table, name);
	}

	static void Route(Table t, string name) => Net.Commands[t.Path + "/" + name] =
		(c, q) => c.User == null ? Reply.Fail(Session.ErrorLogon) : s_commands[name](c, t, q);

	// id 0: client_ready makes a new table (unless the user is back at the one they made), the other commands go to the
	// table the user made in the room
	static Reply OwnTable(Client c, Room room, string name, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		Table t = Tables.Values.LastOrDefault(x => x.Creator == c.User.Id && x.Handle == room.Handle && x.Room == room.Id);
		if (name == "client_ready" && (t == null || !t.Has(c.User.Id)))
			t = Add(new Table { Id = ++s_lastTable, Handle = room.Handle, Room = room.Id, Creator = c.User.Id });
		else if (t == null) return Reply.Fail(ErrorTableJoin);
		return s_commands[name](c, t, q);
	}

	// a new table in the table area, with its commands
	public static Table Add(Table t)
	{
		Tables[t.Id] = t;
		foreach (var n in s_commands.Keys) Route(t, n);
		return t;
	}

	// ---- rooms

	static Room Find(Req q) =>
		Rooms.TryGetValue("/" + q.Attr("room", "handle") + "/" + q.Attr("room", "id"), out var r) ? r : null;

	static IEnumerable<XElement> TableNodes(Room r) =>
		Tables.Values.Where(t => t.Listed && t.Handle == r.Handle && t.Room == r.Id).Select(t => t.Node());

	// <room id handle update version/> -> <tables><table id desc desc2/>..</tables>
	static Reply RoomEnter(Client c, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		var r = Find(q);
		if (r == null) return Reply.Fail(ErrorNotImplementedGame);
		if (!r.Clients.Contains(c)) r.Clients.Add(c);
		Leave(c.User.Id);
		return Reply.Ok(new XElement("tables", TableNodes(r)));
	}

	// <room id handle/> -> <room id handle><tables>..</tables></room>
	static Reply RoomInfo(Client c, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		var r = Find(q);
		if (r == null) return Reply.Fail(ErrorNotImplementedGame);
		if (!r.Clients.Contains(c)) r.Clients.Add(c);
		Leave(c.User.Id);
		return Reply.Ok(new XElement("room", new XAttribute("id", r.Id), new XAttribute("handle", r.Handle),
			new XElement("tables", TableNodes(r))));
	}

	// <room id handle return/>
	static Reply RoomLeave(Client c, Req q)
	{
		Find(q)?.Clients.Remove(c);
		return Reply.Ok();
	}

	// <cmd_stc path="<room>/room_update"><kind><table id desc desc2/></kind></cmd_stc> to the connections in the room
	static void Tell(Table t, string kind)
	{
		var table = kind == "table_del" ? new XElement("table", new XAttribute("id", t.Id)) : t.Node();
		foreach (var c in Rooms["/" + t.Handle + "/" + t.Room].Clients)
			c.Push("/" + t.Handle + "/" + t.Room + "/room_update", new XElement(kind, table));
	}

	public static void Changed(Table t)
	{
		if (t.Listed) Tell(t, "table_set");
	}

	// the user leaves the table they are at (but for a running game they play in, when kept); a table left empty goes;
	// a running game left by a player ends: the leaver loses the bet, the others share it
	public static void Leave(int uid, bool keep = false)
	{
		foreach (var t in Tables.Values.Where(x => x.Has(uid) && !(keep && x.Running && x.Places.Contains(uid))).ToList())
		{
			var del = t.Del(uid);
			bool left = t.Running && t.Places.Contains(uid);
			if (t.Places.Contains(uid)) t.Stop(uid);
			for (int i = 0; i < t.Places.Length; i++)
				if (t.Places[i] == uid) t.Places[i] = 0;
			t.Waiters.Remove(uid);
			t.Watchers.Remove(uid);
			if (!t.Empty)
			{
				t.Update(uid, del);
				Changed(t);
				if (left) t.End(new XElement("result", t.Players.Select(p => new XElement("user", new XAttribute("id", p),
					new XAttribute("win", t.Bet + t.Bet / t.Players.Count)))), uid);
				continue;
			}
			Tables.Remove(t.Id);
			foreach (var n in s_commands.Keys) Net.Commands.Remove(t.Path + "/" + n);
			if (t.Listed) Tell(t, "table_del");
		}
	}

	// the connection no longer carries the user: out of the rooms, and off the table with the user's last connection;
	// a player keeps the place of a running game to come back to
	public static void Detach(Client c, User u)
	{
		foreach (var r in Rooms.Values) r.Clients.Remove(c);
		if (!Session.Connections(u).Any()) Leave(u.Id, true);
	}

	// ---- the table's commands

	// none -> <user id game_id game_version intention/>[<convention ../>]; the user waits at the table (waiter_add to
	// the others); intention 2 (to watch) at a full table open to watchers, else 1 (to sit)
	static Reply ClientReady(Client c, Table t, Req q)
	{
		int uid = c.User.Id;
		if (q.Path == "/" + t.Handle + "/" + t.Room + "/0/client_ready") t.Zero.Add(uid);
		else t.Zero.Remove(uid);
		if (!t.Has(uid))
		{
			Leave(uid);
			t.Waiters.Add(uid);
			t.Update(uid, t.Change("waiter_add", uid));
			Changed(t);
		}
		var reply = Reply.Ok(new XElement("user", new XAttribute("id", uid), new XAttribute("game_id", 80),
			new XAttribute("game_version", "1.2"), new XAttribute("intention", t.Observe && t.Listed && !t.Places.Contains(0) && !t.Places.Contains(uid) ? 2 : 1)));
		if (t.Convention != null) reply.Items.Add(new XElement(t.Convention));
		return reply;
	}

	// <convention places bet chpr chcn ttm rtm private observe password maxscore ../> -> the same; the creator only, once
	static Reply ApplyConvention(Client c, Table t, Req q)
	{
		var cv = q.Child("convention");
		int places = (int?)cv?.Attribute("places") ?? 0;
		if (t.Creator != c.User.Id || t.Listed || !PlaceCounts.Contains(places)) return Reply.Fail(ErrorTableCreate);
		Apply(t, cv);
		return Reply.Ok(new XElement(cv));
	}

	// the rules of the convention at the table: it opens in the lobby
	public static void Apply(Table t, XElement cv)
	{
		t.Places = new int[(int)cv.Attribute("places")];
		t.ChipPrice = (int?)cv.Attribute("chpr") ?? 0;
		t.ChipCount = (int?)cv.Attribute("chcn") ?? 1;
		t.Bet = (int?)cv.Attribute("bet") ?? t.ChipPrice * t.ChipCount;
		t.TurnTime = (int?)cv.Attribute("ttm") ?? 0;
		t.GameTime = (int?)cv.Attribute("rtm") ?? 0;
		t.Private = (string)cv.Attribute("private") is "1" or "true";
		t.Observe = (string)cv.Attribute("observe") is not ("0" or "false");
		t.Password = (string)cv.Attribute("password") ?? "";
		t.Custom = (string)cv.Attribute("maxscore") ?? "";
		t.Convention = new XElement(cv);
		Tell(t, "table_add");
		Tell(t, "table_set");
	}

	// <place pid/> (-1: any free place) -> <user id rating_total rating_game/>; table_update waiter_del + player_add to
	// all at the table, to the user ahead of the reply
	static Reply WaiterToPlayer(Client c, Table t, Req q)
	{
		int uid = c.User.Id;
		if (!t.Sit(uid, t.Waiters, q)) return Reply.Fail(ErrorTableJoin);
		c.Release();
		t.Update(0, t.Change("waiter_del", uid), t.Change("player_add", uid));
		c.Hold();
		Changed(t);
		int rating = Table.Rating(uid);
		return Reply.Ok(new XElement("user", new XAttribute("id", uid), new XAttribute("rating_total", rating),
			new XAttribute("rating_game", rating)));
	}
}
