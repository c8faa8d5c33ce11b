// The stand-in for the game server: table chat (the client's LGChat). Chat rooms by id (a table's id) with their
// users (/chat/user_add, /chat/room_info, /chat/user_del, pushed to the others), and the relay of room messages and
// gifts to the room's other users and of user messages and gifts to the addressee. Texts come as
// "_lang=<lang>_<escaped text>"; a message with no text and a gift with no gift id are refused.
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace StandIn;

static class Chat
{
	static readonly Dictionary<string, List<User>> s_rooms = new();

	public static void Register(Dictionary<string, Func<Client, Req, Reply>> t)
	{
		t["/chat/user_add"] = UserAdd;
		t["/chat/room_info"] = RoomInfo;
		t["/chat/user_del"] = UserDel;
		t["/chat/room_message"] = t["/chat/room_gift"] = Relay;
		t["/chat/user_message"] = t["/chat/user_gift"] = Relay;
	}

	// <room id password user_id="me"/> -> <room id><users><user id/>..</users></room>; pushes /chat/user_add
	static Reply UserAdd(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (q.Attr("room", "user_id") != me.Id.ToString()) return Reply.Fail(Session.ErrorPermission);
		string id = q.Attr("room", "id") ?? "";
		if (!s_rooms.TryGetValue(id, out var users)) s_rooms[id] = users = new List<User>();
		if (!users.Contains(me))
		{
			Tell(users, "/chat/user_add", UserEl(id, me));
			users.Add(me);
		}
		return Reply.Ok(RoomEl(id));
	}

	// <room id/> -> <room id><users>..</users></room>
	static Reply RoomInfo(Client c, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		return Reply.Ok(RoomEl(q.Attr("room", "id") ?? ""));
	}

	// <room id user_id="me"/> -> ok; pushes /chat/user_del to the rest
	static Reply UserDel(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		if (q.Attr("room", "user_id") != me.Id.ToString()) return Reply.Fail(Session.ErrorPermission);
		string id = q.Attr("room", "id") ?? "";
		if (!s_rooms.TryGetValue(id, out var users) || !users.Remove(me)) return Reply.Fail(Session.ErrorPermission);
		if (users.Count == 0) s_rooms.Remove(id);
		Tell(users, "/chat/user_del", UserEl(id, me));
		return Reply.Ok();
	}

	// <message room_id user_from_id="me" [user_to_id] personal [gift_id] text/> -> ok; the message is pushed by the
	// same path to the room's other users, or for a user message or gift to the addressee in the room
	static Reply Relay(Client c, Req q)
	{
		var me = c.User;
		if (me == null) return Reply.Fail(Session.ErrorLogon);
		var message = q.Child("message");
		if (message == null || q.Attr("message", "user_from_id") != me.Id.ToString()) return Reply.Fail(Session.ErrorPermission);
		if (!s_rooms.TryGetValue(q.Attr("message", "room_id") ?? "", out var users) || !users.Contains(me))
			return Reply.Fail(Session.ErrorPermission);
		if (q.Path.EndsWith("_gift")
			? !int.TryParse(q.Attr("message", "gift_id"), out int gift) || gift <= 0
			: Regex.Replace(q.Attr("message", "text") ?? "", "^_lang=[^_]*_", "").Length == 0)
			return Reply.Fail(Session.ErrorUnknown);
		var to = users.Where(u => u != me);
		if (q.Path.StartsWith("/chat/user_"))
		{
			to = users.Where(u => u.Id.ToString() == q.Attr("message", "user_to_id")).ToList();
			if (!to.Any()) return Reply.Fail(Session.ErrorPermission);
		}
		Tell(to, q.Path, message);
		return Reply.Ok();
	}

	static XElement UserEl(string room, User u) => new XElement("user", new XAttribute("room_id", room), new XAttribute("id", u.Id));

	static XElement RoomEl(string id) => new XElement("room", new XAttribute("id", id),
		new XElement("users", (s_rooms.TryGetValue(id, out var users) ? users : new List<User>()).Select(u =>
			new XElement("user", new XAttribute("id", u.Id)))));

	static void Tell(IEnumerable<User> users, string path, XElement item)
	{
		foreach (var u in users.ToList())
			foreach (var c in Session.Connections(u))
				c.Push(path, new XElement(item));
	}
}
