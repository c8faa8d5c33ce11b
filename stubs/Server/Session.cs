// The stand-in for the game server: sessions and users. /session/bind, the guest login by vendor id
// (/session/open), logout (/session/close), the users kept in memory, and the balance push.
using System.Security.Cryptography;
using System.Xml.Linq;

namespace StandIn;

class User
{
	public int Id;
	public string Nick;
	public string Vendor;
	public long Balance;						// cents
	public string Sid, Key, Hsh;				// of the last login
	public bool Online;							// contact presence: /contact/online .. /contact/offline or socket close
	public Dictionary<int, string> Contacts = new();	// other user id -> "friend" | "neutral" | "enemy"
	public List<XElement> PromoAwards = new();	// pending promotion awards and gifts, each with an "id" (Web: promotion.php)
	public List<XElement> PromoGifts = new();
}

static class Session
{
	// error codes of the client (Models/LGMError.cs)
	public const long ErrorUnknown = 1;
	public const long ErrorPermission = 10000;
	public const long ErrorLogon = 11002;

	public const long StartBalance = 100000;

	public static readonly Dictionary<int, User> Users = new();
	static readonly Dictionary<string, User> s_byVendor = new();
	static int s_lastId;

	const string Alnum = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

	public static void Register(Dictionary<string, Func<Client, Req, Reply>> t)
	{
		t["/session/bind"] = Bind;
		t["/session/open"] = Open;
		t["/session/close"] = Close;
	}

	static Reply Bind(Client c, Req q)
	{
		c.Bound = true;
		return Reply.Ok();
	}

	// <user guest="1" vendor=".." project version platform language/> -> <session sid key hsh/><user id nick balance/>
	static Reply Open(Client c, Req q)
	{
		string vendor = q.Attr("user", "vendor");
		if (string.IsNullOrEmpty(vendor)) return Reply.Fail(ErrorLogon);
		if (!s_byVendor.TryGetValue(vendor, out var u))
		{
			u = new User { Id = ++s_lastId, Vendor = vendor, Balance = StartBalance };
			u.Nick = "Guest" + u.Id;
			Users[u.Id] = u;
			s_byVendor[vendor] = u;
		}
		if (c.User != null && c.User != u) Detach(c);
		c.User = u;
		u.Sid = RandomNumberGenerator.GetString(Alnum, 8);
		u.Key = RandomNumberGenerator.GetString(Alnum, 128);
		u.Hsh = RandomNumberGenerator.GetString(Alnum, 8);
		return Reply.Ok(
			new XElement("session", new XAttribute("sid", u.Sid), new XAttribute("key", u.Key), new XAttribute("hsh", u.Hsh)),
			new XElement("user", new XAttribute("id", u.Id), new XAttribute("nick", u.Nick), new XAttribute("balance", u.Balance)));
	}

	static Reply Close(Client c, Req q)
	{
		Detach(c);
		return Reply.Ok();
	}

	// The connection no longer carries its user (logout, new login, socket closed); last one gone -> offline.
	public static void Detach(Client c)
	{
		var u = c.User;
		if (u == null) return;
		c.User = null;
		Lobby.Detach(c, u);
		if (!Connections(u).Any()) Contacts.GoOffline(u);
	}

	public static IEnumerable<Client> Connections(User u) => Net.Clients.Where(x => x.User == u).ToList();

	public static User ByKey(string key) =>
		string.IsNullOrEmpty(key) ? null : Users.Values.FirstOrDefault(u => u.Key == key);

	// <cmd_stc path="/session/balance"><user id balance/></cmd_stc> to every live connection of the user.
	public static void PushBalance(User u)
	{
		foreach (var c in Connections(u))
			c.Push("/session/balance", new XElement("user", new XAttribute("id", u.Id), new XAttribute("balance", u.Balance)));
	}
}
