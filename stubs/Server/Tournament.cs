// The stand-in for the game server: the tournaments (RVTournament, TournamentController, LGTournament), from the data
// file Tournament.xml. Static lists: the tournament list, each tournament's details and results, and bank.xml (ticket
// prices). tournament.php: the user's tickets, details, join with a ticket, return of a ticket, a game's result;
// v3_exchange.php: a ticket bought for points (the balance is charged) and refunded; action.php: the answer to a
// tournament invitation and the start of its game. The user is found by the session key sent. A tournament starts at
// its time (a Sit & Go when its places are taken): its players are seated by twos and invited (/lobby/table_invite);
// when both accept, their table is made in the lobby with the rules of the data file's <convention> and they are sent
// to it (/lobby/table_join), where the game is played as at any table; a decline or the game's result (gameresult, from
// the table's game_end) ends the game, and with it the round and the tournament (/lobby/trn_game_result,
// trn_round_result, trn_tournament_result).
using System.Globalization;
using System.Xml.Linq;

namespace StandIn;

static class Tournament
{
	const string Static = "/static/tournament/bkozel2/bkozel2_";
	const string Handle = "bkozel2";
	const int GameId = 80;	// LGCommon.gameId("bkozel2")

	class Trn
	{
		public XElement Data;
		public int Id, Players;
		public string Ticket;
		public bool SitAndGo, Notified;
		public DateTime Start, End;
		public int Status;					// 1 open, 2 running, 3 over
		public List<XElement> Results = new();
		public List<int> Seated = new();	// the players of its round, as seated
	}

	class Ticket
	{
		public int Id, User, Tournament;	// Tournament 0: free
		public string Type;
		public long Points;					// paid for it, 0 for a gift
		public DateTime Date, Changed, Expire;
	}

	class Order
	{
		public int Id, Table;
		public Trn Trn;
		public int[] Users;
		public HashSet<int> Accepted = new();
		public bool Over;
	}

	static readonly Dictionary<string, long> s_prices = new();	// ticket type -> points
	static readonly List<Trn> s_list = new();
	static readonly List<Ticket> s_tickets = new();
	static readonly HashSet<int> s_gifted = new();
	static readonly Dictionary<int, Order> s_orders = new();
	static XElement s_gift, s_convention;
	static int s_lastTicket = 70000, s_lastOrder, s_lastTable = 1000;

	public static void Register(Dictionary<string, Func<HttpReq, HttpReply>> t)
	{
		var data = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Tournament.xml"));
		foreach (var x in data.Element("bank").Elements("ticket"))
			s_prices[(string)x.Attribute("type")] = (long)x.Attribute("points");
		s_gift = data.Element("gift");
		s_convention = data.Element("convention");
		DateTime now = DateTime.UtcNow;
		foreach (var x in data.Elements("tournament"))
		{
			var trn = new Trn
			{
				Data = x, Id = (int)x.Attribute("id"), Players = (int)x.Attribute("num_players"),
				Ticket = (string)x.Attribute("ticket_type_id"), SitAndGo = (string)x.Attribute("sitandgo_flag") == "1",
				Start = now.AddMinutes((int)x.Attribute("start")), Status = (int?)x.Attribute("status") ?? 1,
			};
			trn.End = trn.Start.AddMinutes((int)x.Attribute("length"));
			trn.Results.AddRange(x.Elements("result"));
			s_list.Add(trn);
			t[Static + trn.Id + "_details_ru.xml"] = q => Xml(Details(trn));
		}
		t[Static + "list_ru.xml"] = q => Xml(List());
		t["/flash3/xml/bank/bank.xml"] = q => HttpReply.Xml(new XElement("bank", new XElement("tickets", new XElement("exchange",
			s_prices.Select(p => new XElement("ticket", new XAttribute("type", p.Key), new XAttribute("points", p.Value)))))));
		t["/tools/tournament.php"] = q => Post(q, TournamentPhp);
		t["/tools/v3_exchange.php"] = q => Post(q, Exchange);
		t["/tools/action.php"] = q => Post(q, Action);
	}

	static HttpReply Xml(params XElement[] items) => HttpReply.Xml(new XElement("data", items));

	static HttpReply Error(long code) => HttpReply.Xml(new XElement("error", new XAttribute("code", code)));

	static string Date(DateTime d) => Uri.EscapeDataString(d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));

	// <data><user key cm ../>..</data>: the user by the key, then the handler by cm
	static HttpReply Post(HttpReq q, Func<User, XElement, string, HttpReply> handler)
	{
		var data = q.Xml();
		var user = data?.Element("user");
		if (user == null) return HttpReply.Text(400, "bad request");
		var u = Session.ByKey((string)user.Attribute("key"));
		if (u == null) return Error(Session.ErrorLogon);
		Tick();
		return handler(u, data, (string)user.Attribute("cm"));
	}

	static HttpReply TournamentPhp(User u, XElement data, string cm)
	{
		var user = data.Element("user");
		switch (cm)
		{
			case "tickets":
				return Xml(new XElement("tickets", Tickets(u).Select(TicketXml)));
			case "details":
				var trn = Find((int?)user.Attribute("tournament_id") ?? 0);
				return trn == null ? Error(Session.ErrorUnknown) : Xml(Details(trn));
			case "join":
				trn = Find((int?)user.Attribute("tournament_id") ?? 0);
				var ticket = Tickets(u).FirstOrDefault(k => k.Id == ((int?)user.Attribute("ticket_id") ?? 0));
				if (trn == null || ticket == null || ticket.Tournament != 0 || ticket.Type != trn.Ticket) return Error(Session.ErrorUnknown);
				if (!Open(trn, u)) return Error(Session.ErrorPermission);
				Bind(ticket, trn);
				return HttpReply.Xml(new XElement("data", new XAttribute("ticket_id", ticket.Id)));
			case "return_ticket":
				ticket = Tickets(u).FirstOrDefault(k => k.Id == ((int?)user.Attribute("ticket_id") ?? 0));
				if (ticket == null || ticket.Tournament == 0 || Find(ticket.Tournament).Status != 1) return Error(Session.ErrorUnknown);
				trn = Find(ticket.Tournament);
				ticket.Tournament = 0;
				ticket.Changed = DateTime.UtcNow;
				InOut(u, trn, false);
				return HttpReply.Xml(new XElement("data", new XAttribute("ticket_id", ticket.Id)));
			case "gameresult":
				var order = OrderOf(u, data);
				if (order == null) return Error(Session.ErrorUnknown);
				var users = data.Descendants("users").FirstOrDefault()?.Elements() ?? Enumerable.Empty<XElement>();
				var win = users.Where(x => (string)x.Element("result")?.Attribute("result") == "win").Select(x => (int)x.Attribute("id")).ToList();
				if (!order.Over) End(order, order.Users.Where(win.Contains).ToList());
				return Xml();
			default:
				return Error(Session.ErrorUnknown);
		}
	}

	// a ticket for a tournament bought for points, and its refund
	static HttpReply Exchange(User u, XElement data, string cm)
	{
		var user = data.Element("user");
		switch (cm)
		{
			case "exchange":
				var trn = Find((int?)user.Attribute("tournament_id") ?? 0);
				string type = (string)user.Attribute("service");
				if (trn == null || type != trn.Ticket || !s_prices.TryGetValue(type, out long points)) return Xml(new XElement("error", new XAttribute("code", Session.ErrorUnknown)));
				if (!Open(trn, u) || u.Balance < points * 100) return Xml(new XElement("error", new XAttribute("code", Session.ErrorPermission)));
				u.Balance -= points * 100;
				Session.PushBalance(u);
				var ticket = NewTicket(u, type, points);
				Bind(ticket, trn);
				return Xml(new XElement("ticket", new XAttribute("id", ticket.Id)));
			case "refund":
				ticket = Tickets(u).FirstOrDefault(k => k.Id == ((int?)user.Attribute("ticket_id") ?? 0));
				if (ticket == null || ticket.Points == 0 || (ticket.Tournament != 0 && Find(ticket.Tournament).Status != 1))
					return Xml(new XElement("error", new XAttribute("code", Session.ErrorUnknown)));
				s_tickets.Remove(ticket);
				u.Balance += ticket.Points * 100;
				Session.PushBalance(u);
				if (ticket.Tournament != 0) InOut(u, Find(ticket.Tournament), false);
				return Xml(new XElement("ticket", new XAttribute("id", ticket.Id), new XAttribute("refund", ticket.Points)));
			default:
				return Error(Session.ErrorUnknown);
		}
	}

	// <order id uid action tournament_id/>: cm=gameinvite accept|decline, cm=gamestart
	static HttpReply Action(User u, XElement data, string cm)
	{
		var order = OrderOf(u, data);
		if (order == null || order.Over) return Error(Session.ErrorUnknown);
		switch (cm + " " + (string)data.Element("order").Attribute("action"))
		{
			case "gameinvite accept":
				order.Accepted.Add(u.Id);
				if (order.Accepted.Count == order.Users.Length)
				{
					Lobby.Apply(Lobby.Add(new Table { Id = order.Table, Handle = Handle, Room = 1 }), s_convention);
					var table = new XElement("table", new XAttribute("handle", Handle), new XAttribute("room", 1), new XAttribute("id", order.Table));
					Push(order.Users, "/lobby/table_join", OrderXml(order, table));
				}
				return Xml();
			case "gameinvite decline":
				Push(new[] { u.Id }, "/lobby/trn_message", Message("trn_leave"));
				Push(order.Users.Where(id => id != u.Id), "/lobby/trn_message", Message("user_leave_trn"));
				End(order, order.Users.Where(id => id != u.Id).ToList());
				return Xml();
			case "gamestart accept":
				return Xml();
			default:
				return Error(Session.ErrorUnknown);
		}
	}

	static Trn Find(int id) => s_list.FirstOrDefault(x => x.Id == id);

	static bool Open(Trn trn, User u) =>
		trn.Status == 1 && Joined(trn).Count < trn.Players && !Joined(trn).Contains(u.Id);

	static List<int> Joined(Trn trn) => s_tickets.Where(k => k.Tournament == trn.Id).Select(k => k.User).ToList();

	// the user's tickets of this game, with the gift of the data file the first time
	static List<Ticket> Tickets(User u)
	{
		if (s_gifted.Add(u.Id))
			NewTicket(u, (string)s_gift.Attribute("type"), 0).Expire = DateTime.UtcNow.AddDays((int)s_gift.Attribute("days"));
		return s_tickets.Where(k => k.User == u.Id).ToList();
	}

	static Ticket NewTicket(User u, string type, long points)
	{
		var now = DateTime.UtcNow;
		var ticket = new Ticket { Id = ++s_lastTicket, User = u.Id, Type = type, Points = points, Date = now, Changed = now, Expire = now.AddDays(30) };
		s_tickets.Add(ticket);
		return ticket;
	}

	static void Bind(Ticket ticket, Trn trn)
	{
		ticket.Tournament = trn.Id;
		ticket.Changed = DateTime.UtcNow;
		InOut(Session.Users[ticket.User], trn, true);
		Tick();
	}

	static void InOut(User u, Trn trn, bool entered) =>
		Push(new[] { u.Id }, "/lobby/trn_inout", new XElement("tournament", new XAttribute("id", trn.Id), new XAttribute("in", entered ? 1 : 0)));

	static XElement TicketXml(Ticket k) => new XElement("ticket",
		new XAttribute("id", k.Id), new XAttribute("tournament_id", k.Tournament), new XAttribute("game_id", GameId),
		new XAttribute("user_id", k.User), new XAttribute("date", Date(k.Date)), new XAttribute("ps_order_id", 0),
		new XAttribute("ps_order_fun_id", 0), new XAttribute("ticket_type", k.Type), new XAttribute("status", k.Tournament == 0 ? 1 : 2),
		new XAttribute("date_last_change", Date(k.Changed)), new XAttribute("date_expire", Date(k.Expire)), new XAttribute("amount", 0),
		new XAttribute("amount_points", k.Points), new XAttribute("prize_ticket", 0), new XAttribute("handle", Handle));

	static XElement List() => new XElement("tournaments", s_list.Select(trn =>
	{
		var x = new XElement("tournament", trn.Data.Attributes().Where(a => a.Name != "start" && a.Name != "length" && a.Name != "status"));
		x.SetAttributeValue("name", Uri.EscapeDataString(trn.Data.Attribute("name").Value));
		x.SetAttributeValue("descr", Uri.EscapeDataString(trn.Data.Attribute("descr").Value));
		x.SetAttributeValue("id_status", trn.Status);
		x.SetAttributeValue("date_start", Date(trn.Start));
		x.SetAttributeValue("date_end", Date(trn.End));
		x.SetAttributeValue("seconds_left", Math.Max(0, (int)(trn.Start - DateTime.UtcNow).TotalSeconds));
		x.SetAttributeValue("places_used", Joined(trn).Count);
		return x;
	}));

	// details (cm=details and the static file): the players, the round's seating and the results
	static XElement Details(Trn trn) => new XElement("tournament",
		new XAttribute("id", trn.Id), new XAttribute("name", Uri.EscapeDataString(trn.Data.Attribute("name").Value)),
		new XAttribute("places_used", Joined(trn).Count), new XAttribute("num_players", trn.Players),
		new XElement("users", new XAttribute("uids", string.Join(",", Joined(trn)))),
		new XElement("standings", new XAttribute("rounds", 1),
			new XElement("round", new XAttribute("num", 1), trn.Seated.Select(id => new XElement("user", new XAttribute("id", id))))),
		new XElement("results", trn.Results.Select(r => new XElement(r.Name, r.Attributes().Select(a =>
			a.Name == "reward" ? new XAttribute("reward", Uri.EscapeDataString(a.Value)) : a)))));

	// the time has come: the reminder 15 minutes before, the start at the start (a Sit & Go when full)
	static void Tick()
	{
		var now = DateTime.UtcNow;
		foreach (var trn in s_list.Where(x => x.Status == 1))
		{
			if (!trn.SitAndGo && !trn.Notified && now >= trn.Start.AddMinutes(-15))
			{
				trn.Notified = true;
				Push(Joined(trn), "/lobby/trn_start_notify", new XElement("tournament", new XAttribute("id", trn.Id)));
				Push(Joined(trn), "/lobby/trn_message", Message("trn_start"));
			}
			if (trn.SitAndGo ? Joined(trn).Count >= trn.Players : now >= trn.Start)
				Begin(trn);
		}
	}

	// seats the players by twos and invites them; one left over goes on with no game
	static void Begin(Trn trn)
	{
		trn.Status = 2;
		trn.Seated = Joined(trn);
		Push(trn.Seated, "/lobby/trn_start", new XElement("tournament", new XAttribute("id", trn.Id)));
		Push(trn.Seated, "/lobby/trn_message", Message("trn_inout"));
		for (int i = 0; i + 1 < trn.Seated.Count; i += 2)
		{
			var order = new Order { Id = ++s_lastOrder, Table = ++s_lastTable, Trn = trn, Users = new[] { trn.Seated[i], trn.Seated[i + 1] } };
			s_orders[order.Id] = order;
			var table = new XElement("table", new XAttribute("handle", Handle), new XAttribute("room", 1), new XAttribute("id", order.Table),
				new XAttribute("users", string.Join(",", order.Users)), s_convention);
			Push(order.Users, "/lobby/table_invite", OrderXml(order, table));
		}
		if (trn.Seated.Count % 2 == 1)
			Push(new[] { trn.Seated[^1] }, "/lobby/trn_message", Message("swiss_not_enough_players"));
		if (trn.Seated.Count < 2)
			Finish(trn);
	}

	// a game is over: its winners go on; the last game of the round ends the tournament (one round)
	static void End(Order order, List<int> win)
	{
		order.Over = true;
		var lose = order.Users.Except(win).ToList();
		var trn = order.Trn;
		Push(order.Users, "/lobby/trn_game_result", new XElement("ok", Result("game_result", win, lose)));
		trn.Results.Add(new XElement("result", new XAttribute("place", 1), new XAttribute("uids", string.Join(",", win)), new XAttribute("points", 1), new XAttribute("reward", "")));
		trn.Results.Add(new XElement("result", new XAttribute("place", 2), new XAttribute("uids", string.Join(",", lose)), new XAttribute("points", 0), new XAttribute("reward", "")));
		if (s_orders.Values.Any(o => o.Trn == trn && !o.Over)) return;
		Push(trn.Seated, "/lobby/trn_round_result", new XElement("ok", Result("round_result", Winners(trn), trn.Seated.Except(Winners(trn)).ToList())));
		Finish(trn);
	}

	// over: the winners of the round (all its players when there was no game) win the tournament
	static void Finish(Trn trn)
	{
		trn.Status = 3;
		var winners = Winners(trn).Count > 0 ? Winners(trn) : trn.Seated;
		Push(trn.Seated, "/lobby/trn_tournament_result", new XElement("ok", Result("tournament_result", winners, new List<int>())));
	}

	static List<int> Winners(Trn trn) => trn.Results.Where(r => (string)r.Attribute("place") == "1")
		.SelectMany(r => ((string)r.Attribute("uids")).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse)).ToList();

	static XElement Result(string name, List<int> win, List<int> lose) =>
		new XElement(name, new XAttribute("win", string.Join(",", win)), new XAttribute("lose", string.Join(",", lose)));

	static XElement Message(string reference) => new XElement("data", new XAttribute("ref", reference));

	static XElement OrderXml(Order order, XElement table) =>
		new XElement("order", new XAttribute("id", order.Id), new XAttribute("tournament", order.Trn.Id), table);

	// the order named in <order id/>, if the user plays in it
	static Order OrderOf(User u, XElement data)
	{
		int id = (int?)data.Element("order")?.Attribute("id") ?? 0;
		return s_orders.TryGetValue(id, out var order) && order.Users.Contains(u.Id) ? order : null;
	}

	static void Push(IEnumerable<int> users, string path, XElement item)
	{
		foreach (int id in users.ToList())
			if (Session.Users.TryGetValue(id, out var u))
				foreach (var c in Session.Connections(u))
					c.Push(path, new XElement(item));
	}
}
