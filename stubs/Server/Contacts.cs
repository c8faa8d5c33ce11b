// The stand-in for the game server: contacts (the client's LGContact). Presence (/contact/online, /contact/offline,
// socket close) with pushes to the users who hold the user as a contact, the contact lists (/contact/obtain) and their
// changes (/contact/add, /contact/change, /contact/del, pushed back to the owner), and private messages (/contact/send,
// pushed to the addressee while online). A refused change or message is answered with its error and the echo.
using System.Net;
using System.Xml.Linq;

namespace StandIn;

static class Contacts
{
	// contact type -> list element of the /contact/obtain reply (LGContact.onInfo)
	static readonly (string Type, string List)[] Lists = { ("friend", "friends"), ("neutral", "neutrals"), ("enemy", "enemies") };

	public static void Register(Dictionary<string, Func<Client, Req, Reply>> t)
	{
		t["/contact/online"] = Online;
		t["/contact/obtain"] = Obtain;
		t["/contact/offline"] = Offline;
		t["/contact/add"] = t["/contact/change"] = Set;
		t["/contact/del"] = Del;
		t["/contact/send"] = Send;
	}

	// <contact id="me"/> -> echo; pushes /contact/online to the holders
	static Reply Online(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (!IsMe(me, q)) return Reply.Fail(Session.ErrorPermission);
		if (!me.Online)
		{
			me.Online = true;
			Tell(me, "/contact/online");
		}
		return Reply.Ok(new XElement(q.Child("contact")));
	}

	// <contact id="me"/> -> <contact id="me"><friends/><neutrals/><enemies/></contact>, entries <user user state/>
	static Reply Obtain(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (!IsMe(me, q)) return Reply.Fail(Session.ErrorPermission);
		var contact = new XElement("contact", new XAttribute("id", me.Id));
		foreach (var (type, list) in Lists)
			contact.Add(new XElement(list, me.Contacts.Where(p => p.Value == type).OrderBy(p => p.Key).Select(p =>
				new XElement("user", new XAttribute("user", p.Key),
					new XAttribute("state", Session.Users.TryGetValue(p.Key, out var o) && o.Online ? "online" : "offline")))));
		return Reply.Ok(contact);
	}

	// <contact id="me"/> -> <contact id="me"/>; pushes /contact/offline to the holders
	static Reply Offline(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (!IsMe(me, q)) return Reply.Fail(Session.ErrorPermission);
		GoOffline(me);
		return Reply.Ok(new XElement("contact", new XAttribute("id", me.Id)));
	}

	// <contact id="me" user type="friend|neutral|enemy"/> -> echo; pushes the same path to me with the user's state
	static Reply Set(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (!IsMe(me, q)) return Reply.Fail(Session.ErrorPermission);
		var echo = new XElement(q.Child("contact"));
		string type = (string)echo.Attribute("type");
		if (Other(me, q) is not User u || !Lists.Any(l => l.Type == type)) return Refused(echo);
		me.Contacts[u.Id] = type;
		var push = new XElement(echo);
		push.SetAttributeValue("state", u.Online ? "online" : "offline");
		Own(me, q.Path, push);
		return Reply.Ok(echo);
	}

	// <contact id="me" user type/> -> echo; pushes /contact/del to me
	static Reply Del(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (!IsMe(me, q)) return Reply.Fail(Session.ErrorPermission);
		var echo = new XElement(q.Child("contact"));
		if (Other(me, q) is not User u || !me.Contacts.Remove(u.Id)) return Refused(echo);
		Own(me, q.Path, new XElement(echo));
		return Reply.Ok(echo);
	}

	// <contact id="me" user message/> -> echo with the user's type in my lists; pushes /contact/message
	// <contact userFrom userTo message/> to the user while online. An empty message is refused.
	static Reply Send(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (!IsMe(me, q)) return Reply.Fail(Session.ErrorPermission);
		var echo = new XElement(q.Child("contact"));
		string text = (string)echo.Attribute("message") ?? "";
		if (Other(me, q) is not User u || WebUtility.UrlDecode(text).Length == 0) return Refused(echo);
		echo.SetAttributeValue("type", me.Contacts.GetValueOrDefault(u.Id, "nobody"));
		if (u.Online)
			foreach (var to in Session.Connections(u))
				to.Push("/contact/message", new XElement("contact", new XAttribute("userFrom", me.Id),
					new XAttribute("userTo", u.Id), new XAttribute("message", text)));
		return Reply.Ok(echo);
	}

	static User Other(User me, Req q) =>
		int.TryParse(q.Attr("contact", "user"), out int id) && id != me.Id ? Session.Users.GetValueOrDefault(id) : null;

	static Reply Refused(XElement echo) => new Reply { Error = Session.ErrorUnknown, Items = { echo } };

	// a change of my lists, to every connection of mine
	static void Own(User me, string path, XElement contact)
	{
		foreach (var c in Session.Connections(me)) c.Push(path, new XElement(contact));
	}

	public static void GoOffline(User u)
	{
		if (!u.Online) return;
		u.Online = false;
		Tell(u, "/contact/offline");
	}

	static bool IsMe(User me, Req q) => int.TryParse(q.Attr("contact", "id"), out int id) && id == me.Id;

	// <contact id="holder" user="me"/> to every online user holding me in one of the lists
	static void Tell(User me, string path)
	{
		foreach (var other in Session.Users.Values)
		{
			if (other == me || !other.Online) continue;
			if (!other.Contacts.TryGetValue(me.Id, out var type) || !Lists.Any(l => l.Type == type)) continue;
			foreach (var c in Session.Connections(other))
				c.Push(path, new XElement("contact", new XAttribute("id", other.Id), new XAttribute("user", me.Id)));
		}
	}
}
