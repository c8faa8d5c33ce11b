// The stand-in for the game server: the bank (the client's LGBank). The store list (/bank/store: the packs pp2, pp5,
// pp15 and the free points), the free points (/bank/feature: granted to a user whose balance is under 50 points,
// once a period) and the packs paid through the store (/bank/buy: credited once per receipt). A change of balance is
// pushed to the user. For hosts (tests) only: GET /stand-in/balance?user=<id>&balance=<cents> sets a user's balance.
using System.Xml.Linq;

namespace StandIn;

static class Bank
{
	const string FreePoints = "free.points";
	const int FreeAmount = 2500;							// cents
	const long FreeBelow = 5000;							// balance under which the free points are given
	static readonly TimeSpan FreePeriod = TimeSpan.FromHours(3);

	// product id, title, price, amount (cents)
	static readonly (string Id, string Title, int Price, int Amount)[] Packs =
	{
		("com.raldeto.bura.pp2", "Мешочек очков", 2, 100000),
		("com.raldeto.bura.pp5", "Сундучок очков", 5, 300000),
		("com.raldeto.bura.pp15", "Сундук очков", 15, 1000000),
	};
	const string Currency = "USD";

	static readonly Dictionary<int, DateTime> s_freeTaken = new();	// user id -> when the free points were last given
	static readonly HashSet<string> s_receipts = new();

	public static void Register(Dictionary<string, Func<Client, Req, Reply>> t, Dictionary<string, Func<HttpReq, HttpReply>> routes)
	{
		t["/bank/store"] = Store;
		t["/bank/feature"] = Feature;
		t["/bank/buy"] = Buy;
		routes["/stand-in/balance"] = SetBalance;
	}

	// <store project platform/> -> <buys><buy product_id title description currency price amount type available>
	// <info next_buy="seconds"/></buy>..</buys>; type 1: free points, type 0: a pack
	static Reply Store(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		var buys = new XElement("buys", Packs.Select(p => Buy(p.Id, p.Title, Currency, p.Price, p.Amount, 0, true)));
		int wait = FreeWait(me);
		buys.Add(Buy(FreePoints, "Бесплатные очки", "", 0, FreeAmount, 1, wait == 0 && me.Balance < FreeBelow,
			new XElement("info", new XAttribute("next_buy", wait))));
		return Reply.Ok(buys);
	}

	static XElement Buy(string id, string title, string currency, int price, int amount, int type, bool available, params XElement[] info) =>
		new XElement("buy", new XAttribute("product_id", id), new XAttribute("title", title), new XAttribute("description", ""),
			new XAttribute("currency", currency), new XAttribute("price", price), new XAttribute("amount", amount),
			new XAttribute("type", type), new XAttribute("available", available ? 1 : 0), info);

	// seconds until the free points may be given again
	static int FreeWait(User u)
	{
		if (!s_freeTaken.TryGetValue(u.Id, out var taken)) return 0;
		return Math.Max(0, (int)Math.Ceiling((taken + FreePeriod - DateTime.UtcNow).TotalSeconds));
	}

	// <buy product_id="free.points"/> -> echo; the balance grows by the free points
	static Reply Feature(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (q.Attr("buy", "product_id") != FreePoints) return Reply.Fail(Session.ErrorUnknown);
		if (FreeWait(me) > 0 || me.Balance >= FreeBelow) return Reply.Fail(Session.ErrorPermission);
		s_freeTaken[me.Id] = DateTime.UtcNow;
		Credit(me, FreeAmount);
		return Reply.Ok(new XElement(q.Child("buy")));
	}

	// <buy product_id receipt/> -> echo; the balance grows by the pack, once per receipt
	static Reply Buy(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		string id = q.Attr("buy", "product_id"), receipt = q.Attr("buy", "receipt");
		int pack = Array.FindIndex(Packs, p => p.Id == id);
		if (pack < 0 || string.IsNullOrEmpty(receipt) || !s_receipts.Add(receipt)) return Reply.Fail(Session.ErrorPermission);
		Credit(me, Packs[pack].Amount);
		return Reply.Ok(new XElement(q.Child("buy")));
	}

	static void Credit(User u, long amount)
	{
		u.Balance += amount;
		Session.PushBalance(u);
	}

	static HttpReply SetBalance(HttpReq q)
	{
		var args = q.Query.Split('&').Select(a => a.Split('=', 2)).Where(a => a.Length == 2).ToDictionary(a => a[0], a => a[1]);
		if (!args.TryGetValue("user", out var id) || !args.TryGetValue("balance", out var balance)
			|| !int.TryParse(id, out int uid) || !long.TryParse(balance, out long cents) || !Session.Users.TryGetValue(uid, out var u))
			return HttpReply.Text(400, "bad request");
		u.Balance = cents;
		Session.PushBalance(u);
		return HttpReply.Text(200, "ok");
	}
}
