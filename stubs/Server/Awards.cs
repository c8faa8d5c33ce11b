// The stand-in for the game server: awards and gifts (the client's LGContact.send, LGStorage, LGMUserAward/Gift).
// A catalogue of ids 1..8 for both, priced per day; a purchase (/award/buy, /gift/buy) is charged to the sender's
// balance and pushed to the receiver (/lobby/award_add, /lobby/gift_add), or kept for the receiver's promotion list
// (Web: promotion.php) while the receiver is offline. The users' lists (/user/award/list, /user/gift/list), the
// owned items (/user/award/info, /user/gift/info), the gift catalogue (/gift/list, /gift/info) and the icons.
using System.Net;
using System.Xml.Linq;

namespace StandIn;

static class Awards
{
	public const long ErrorMoney = 9001005;	// LGMError.errorGameNotEnoughMoney
	const int Catalogue = 8;

	static readonly Dictionary<string, List<XElement>> s_owned = new() { ["award"] = new(), ["gift"] = new() };

	static int Price(int item) => 100 * item;	// cents a day

	public static void Register(Dictionary<string, Func<Client, Req, Reply>> t)
	{
		foreach (var kind in s_owned.Keys)
		{
			t["/" + kind + "/buy"] = (c, q) => Buy(c, q, kind);
			t["/user/" + kind + "/list"] = (c, q) => List(c, q, kind);
			t["/user/" + kind + "/info"] = (c, q) => Info(c, q, kind);
			for (int i = 1; i <= Catalogue; i++)
			{
				Users.Image("/apple/" + kind + "/iphone/" + kind + "_" + i + "_120.png");
				Users.Image("/apple/" + kind + "/ipad/" + kind + "_" + i + "_240.png");
			}
		}
		t["/gift/list"] = GiftList;
		t["/gift/info"] = GiftInfo;
	}

	public static IEnumerable<XElement> Owned(string kind, int uid) =>
		s_owned[kind].Where(x => (int)x.Attribute("user_id_to") == uid);

	// <award award period user_from="me" user_to info/> (gift: gift=..) -> the new item
	// <award id user_id_to user_id_from action_id own_from own_till price info award_id/>
	static Reply Buy(Client c, Req q, string kind)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (q.Attr(kind, "user_from") != me.Id.ToString()) return Reply.Fail(Session.ErrorPermission);
		int.TryParse(q.Attr(kind, kind), out int item);
		int.TryParse(q.Attr(kind, "period"), out int days);
		int.TryParse(q.Attr(kind, "user_to"), out int to);
		if (item < 1 || item > Catalogue || days < 1 || !Session.Users.TryGetValue(to, out var u))
			return Reply.Fail(Session.ErrorUnknown);
		long price = (long)Price(item) * days;
		if (me.Balance < price) return Reply.Fail(ErrorMoney);
		me.Balance -= price;
		Session.PushBalance(me);

		var owned = s_owned[kind];
		DateTime now = DateTime.UtcNow;
		var x = new XElement(kind, new XAttribute("id", owned.Count + 1), new XAttribute("user_id_to", u.Id),
			new XAttribute("user_id_from", me.Id), new XAttribute("action_id", 0),
			new XAttribute("own_from", now.ToString("yyyy-MM-dd HH:mm:ss")),
			new XAttribute("own_till", now.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss")), new XAttribute("price", price),
			new XAttribute("info", Uri.EscapeDataString(WebUtility.UrlDecode(q.Attr(kind, "info") ?? ""))),
			new XAttribute(kind + "_id", item));
		owned.Add(x);
		if (u.Online)
			foreach (var conn in Session.Connections(u)) conn.Push("/lobby/" + kind + "_add", new XElement(x));
		else
			(kind == "award" ? u.PromoAwards : u.PromoGifts).Add(new XElement(x));
		return Reply.Ok(new XElement(x));
	}

	// <users user="me" about="ids"/> -> <users><user id><awards><award id/>..</awards></user>..</users>
	static Reply List(Client c, Req q, string kind)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		return Reply.Ok(new XElement("users", Users.About(q.Attr("users", "about")).Select(u => new XElement("user",
			new XAttribute("id", u.Id), new XElement(kind + "s", Owned(kind, u.Id)
				.Select(x => new XElement(kind, new XAttribute("id", (int)x.Attribute("id")))))))));
	}

	// <awards user="me" about="ids"/> -> <awards><award ..item/>..</awards>
	static Reply Info(Client c, Req q, string kind)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		var ids = (q.Attr(kind + "s", "about") ?? "").Split(',');
		return Reply.Ok(new XElement(kind + "s", s_owned[kind].Where(x => ids.Contains((string)x.Attribute("id")))));
	}

	// <gifts user project/> -> <gifts><gift id/>..</gifts>
	static Reply GiftList(Client c, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		return Reply.Ok(new XElement("gifts", Enumerable.Range(1, Catalogue).Select(i => new XElement("gift", new XAttribute("id", i)))));
	}

	// <gifts user about="ids"/> -> <gifts><gift id avl_* exs_* unit unit_def unit_max unit_min unit_price/>..</gifts>
	static Reply GiftInfo(Client c, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		var items = (q.Attr("gifts", "about") ?? "").Split(',').Select(s => int.TryParse(s, out int i) ? i : 0)
			.Where(i => i >= 1 && i <= Catalogue);
		return Reply.Ok(new XElement("gifts", items.Select(i => new XElement("gift", new XAttribute("id", i),
			new XAttribute("avl_from", 0), new XAttribute("avl_user", 0), new XAttribute("avl_till", 0),
			new XAttribute("exs_from", 0), new XAttribute("exs_till", 0), new XAttribute("unit", 1),
			new XAttribute("unit_def", 1), new XAttribute("unit_max", 30), new XAttribute("unit_min", 1),
			new XAttribute("unit_price", Price(i))))));
	}
}
