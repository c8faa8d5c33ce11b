// The stand-in for the game server: the news (NewsReciever). The list /xml/news/89/ru.xml is a row of
// <item id time name/> and /xml/news/89/<id>.xml is the item's text, both from the data file News.xml.
using System.Xml.Linq;

namespace StandIn;

static class News
{
	const string Dir = "/xml/news/89/";

	public static void Register(Dictionary<string, Func<HttpReq, HttpReply>> t)
	{
		var items = XElement.Load(Path.Combine(AppContext.BaseDirectory, "News.xml")).Elements("item").ToList();
		string list = string.Concat(items.Select(i => X.Out(new XElement("item", i.Attributes()))));
		t[Dir + "ru.xml"] = q => HttpReply.Text(200, list);
		foreach (var item in items)
		{
			string text = item.Value;
			t[Dir + (string)item.Attribute("id") + ".xml"] = q => HttpReply.Text(200, text);
		}
	}
}
