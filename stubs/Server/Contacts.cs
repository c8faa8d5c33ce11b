// The stand-in for the game server: contacts (the client's LGContact). Presence (/contact/online, /contact/offline,
// socket close) with pushes to the users who hold the user as a contact, and the contact lists (/contact/obtain).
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
		// later: /contact/add, /contact/change, /contact/del (edit User.Contacts, push to the other user),
		// /contact/send (push /contact/message)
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
