// The stand-in for the game server: user profiles (the client's LGStorage and LGMUser). The batched /user/info/*
// queries answer each known id of `about` with the fields the client reads (a guest has a nick, a stock avatar and
// empty profile fields; ids the server does not know are left out), /user/find by nick and presence, the photo album
// (/user/photo/list, /user/photo/info) filled by the avatar upload (/tools/photo.php?SetPhoto&key=..), and the
// images: stock avatars, uploaded photos and the award and gift icons are all a blank PNG.
using System.Net;
using System.Xml.Linq;

namespace StandIn;

static class Users
{
	const int Avatars = 8;		// stock avatars a1..a8; 0 = the user's own photo

	static readonly byte[] s_blank = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAYAAACqaXHeAAAAJ0lEQVR42u3BAQ0AAADCoPdPbQ43oAAAAAAAAAAAAAAAAAAAAIB3A0BAAAGveg7oAAAAAElFTkSuQmCC");
	static readonly List<(int Id, int User, string File)> s_photos = new();

	// fields of each user element, per query; "games" is the stat list
	static readonly Dictionary<string, string[]> s_fields = new()
	{
		["/user/info/short"] = new[] { "nick", "award_count", "gift_count", "photo_count", "game_count", "stat_count" },
		["/user/info/list"] = new[] { "nick", "avatar", "country", "place_country", "auth_project", "birthday", "gender",
			"status", "online", "rating", "language", "place_language", "color" },
		["/user/info/common"] = new[] { "nick", "avatar", "birthday", "gender", "status", "online", "rate_fun", "country",
			"place_country", "language", "place_language", "color", "reg_project", "auth_project", "register",
			"last_enter", "place_city", "place_city_ru", "place_city_en" },
		["/user/info/stat"] = new[] { "games" },
		["/user/info/personal"] = new[] { "name", "address", "hobby", "credo", "meet" },
	};

	public static void Register(Dictionary<string, Func<Client, Req, Reply>> t)
	{
		foreach (var path in s_fields.Keys) t[path] = Info;
		t["/user/photo/list"] = PhotoList;
		t["/user/photo/info"] = PhotoInfo;
		t["/user/find"] = Find;
		Net.Routes["/tools/photo.php"] = Upload;
		for (int a = 1; a <= Avatars; a++)
		{
			Image("/apple/avatar/iphone@2x/a" + a + "@2x~iphone.png");
			Image("/apple/avatar/ipad@2x/a" + a + "@2x~ipad.png");
		}
	}

	public static void Image(string path) => Net.Routes[path] = q => new HttpReply { ContentType = "image/png", Body = s_blank };

	// ids of a comma list that name known users
	public static IEnumerable<User> About(string ids) =>
		(ids ?? "").Split(',').Select(s => int.TryParse(s, out int id) ? Session.Users.GetValueOrDefault(id) : null).Where(u => u != null);

	// <user id="me" about="1,2"/> -> <users><user id ..fields/>..</users>
	static Reply Info(Client c, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		var users = new XElement("users");
		foreach (var u in About(q.Attr("user", "about")))
		{
			var el = new XElement("user", new XAttribute("id", u.Id));
			foreach (var f in s_fields[q.Path])
				if (f == "games") el.Add(new XElement("games"));
				else el.Add(new XAttribute(f, Field(u, f)));
			users.Add(el);
		}
		return Reply.Ok(users);
	}

	static string Field(User u, string name) => name switch
	{
		"nick" => WebUtility.UrlEncode(u.Nick),
		"avatar" => Avatar(u).ToString(),
		"online" => u.Online ? "1" : "0",
		"award_count" => Awards.Owned("award", u.Id).Count().ToString(),
		"gift_count" => Awards.Owned("gift", u.Id).Count().ToString(),
		"photo_count" => s_photos.Count(p => p.User == u.Id).ToString(),
		"auth_project" or "reg_project" => "89",
		"birthday" or "color" or "register" or "last_enter" or "place_city_ru" or "place_city_en"
			or "name" or "address" or "hobby" or "credo" or "meet" => "",
		_ => "0",
	};

	static int Avatar(User u) => s_photos.Any(p => p.User == u.Id) ? 0 : 1 + (u.Id - 1) % Avatars;

	// <users user="me" about="ids"/> -> <users><user id><photos><photo id/>..</photos></user>..</users>
	static Reply PhotoList(Client c, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		return Reply.Ok(new XElement("users", About(q.Attr("users", "about")).Select(u => new XElement("user",
			new XAttribute("id", u.Id), new XElement("photos", s_photos.Where(p => p.User == u.Id)
				.Select(p => new XElement("photo", new XAttribute("id", p.Id))))))));
	}

	// <photos user="me" about="photo id"/> -> <photos><photo id title file user/></photos>
	static Reply PhotoInfo(Client c, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		var p = s_photos.FirstOrDefault(x => x.Id.ToString() == q.Attr("photos", "about"));
		if (p.Id == 0) return Reply.Fail(Session.ErrorUnknown);
		return Reply.Ok(new XElement("photos", new XElement("photo", new XAttribute("id", p.Id),
			new XAttribute("title", ""), new XAttribute("file", p.File), new XAttribute("user", p.User))));
	}

	// <user fq nick gender presense country place_country/> -> <users><user id/>..</users>: nick contains the given
	// one, online if presense is set; no user has a gender or a country to match
	static Reply Find(Client c, Req q)
	{
		if (c.User == null) return Reply.Fail(Session.ErrorLogon);
		string nick = WebUtility.UrlDecode(q.Attr("user", "nick") ?? "");
		bool none = new[] { "gender", "country", "place_country" }.Any(a => !string.IsNullOrEmpty(q.Attr("user", a)));
		var found = Session.Users.Values.Where(u => !none && u.Nick.Contains(nick, StringComparison.OrdinalIgnoreCase)
			&& (string.IsNullOrEmpty(q.Attr("user", "presense")) || u.Online));
		return Reply.Ok(new XElement("users", found.OrderBy(u => u.Id).Select(u => new XElement("user", new XAttribute("id", u.Id)))));
	}

	// POST /tools/photo.php?SetPhoto&key=..&type=0 (multipart Filedata) -> <ok url/>: a new photo of the album, which is
	// now the user's avatar (avatar 0: /photos/<id%100>/<id>.jpg)
	static HttpReply Upload(HttpReq q)
	{
		var args = q.Query.Split('&').Select(a => a.Split('=', 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
		var u = Session.ByKey(args.GetValueOrDefault("key"));
		if (u == null || q.Method != "POST" || !args.ContainsKey("SetPhoto"))
			return HttpReply.Xml(new XElement("error", new XAttribute("code", Session.ErrorLogon)));
		int id = s_photos.Count + 1;
		string file = u.Id.ToString("00") + "_" + id + ".jpg";
		s_photos.Add((id, u.Id, file));
		string dir = file.Substring(file.IndexOf('_') - 2, 2);
		Image("/userpic/" + dir + "/" + file);
		Image("/photos/" + (u.Id % 100).ToString("00") + "/" + u.Id.ToString("000000") + ".jpg");
		return HttpReply.Xml(new XElement("ok", new XAttribute("url", "http://img.userpics.example/userpic/" + dir + "/" + file)));
	}
}
