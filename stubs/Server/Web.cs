// The stand-in for the game server: the HTTP routes on the same port. The config XML (/tools/config.php),
// the tracker (/tools/tracker.php) and the promotion notices (/tools/promotion.php). Paths only: the client's
// HTTP stand-in sends every request here whatever host the code names.
using System.Xml.Linq;

namespace StandIn;

static class Web
{
	static int s_lastTracker;
	static readonly Dictionary<int, string> s_trackers = new();	// tracker id -> device code (vendor)

	public static void Register(Dictionary<string, Func<HttpReq, HttpReply>> t)
	{
		t["/tools/config.php"] = Config;
		t["/tools/tracker.php"] = Tracker;
		t["/tools/promotion.php"] = Promotion;
	}

	static HttpReply Bad() => HttpReply.Text(400, "bad request");

	static HttpReply Error(long code) => HttpReply.Xml(new XElement("error", new XAttribute("code", code)));

	// LGSessionConfig / LGSessionProxy / LGTracker.setTrackerData; no <support> (it would need path and email)
	static HttpReply Config(HttpReq q) => HttpReply.Xml(new XElement("config",
		new XElement("show", new XAttribute("announce", "no"), new XAttribute("announce_period", 0), new XAttribute("emergency", "no")),
		new XElement("proxies", new XElement("proxy",
			new XAttribute("sock", "127.0.0.1"), new XAttribute("http", "127.0.0.1"), new XAttribute("port", Program.Port))),
		new XElement("tracker", new XElement("lg", new XAttribute("url", "http://cgi.tracker.example/tools/tracker.php")))));

	// <data><track cm="install" code=../></data> -> <data><track id="new"/></data>; cm="enter" -> <ok/>
	static HttpReply Tracker(HttpReq q)
	{
		var track = q.Xml()?.Element("track");
		if (track == null) return Bad();
		switch ((string)track.Attribute("cm"))
		{
			case "install":
				int id = ++s_lastTracker;
				s_trackers[id] = (string)track.Attribute("code") ?? "";
				return HttpReply.Xml(new XElement("data", new XElement("track", new XAttribute("id", id))));
			case "enter":
				return HttpReply.Xml(new XElement("ok"));
			default:
				return Error(Session.ErrorUnknown);
		}
	}

	// <data><notify cm="list_mobile" key/></data> -> <data><notify><awards/><gifts/></notify></data>
	// <data><notify cm="add_approve_mobile" key><award ids/><gift ids/></notify></data> -> <ok/>, approved ids removed
	static HttpReply Promotion(HttpReq q)
	{
		var notify = q.Xml()?.Element("notify");
		if (notify == null) return Bad();
		var u = Session.ByKey((string)notify.Attribute("key"));
		if (u == null) return Error(Session.ErrorLogon);
		switch ((string)notify.Attribute("cm"))
		{
			case "list_mobile":
				return HttpReply.Xml(new XElement("data", new XElement("notify",
					new XElement("awards", u.PromoAwards.Select(a => new XElement(a))),
					new XElement("gifts", u.PromoGifts.Select(g => new XElement(g))))));
			case "add_approve_mobile":
				Approve(u.PromoAwards, (string)notify.Element("award")?.Attribute("ids"));
				Approve(u.PromoGifts, (string)notify.Element("gift")?.Attribute("ids"));
				return HttpReply.Xml(new XElement("ok"));
			default:
				return Error(Session.ErrorUnknown);
		}
	}

	static void Approve(List<XElement> pending, string ids)
	{
		var set = (ids ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToHashSet();
		pending.RemoveAll(x => set.Contains((string)x.Attribute("id") ?? ""));
	}
}
