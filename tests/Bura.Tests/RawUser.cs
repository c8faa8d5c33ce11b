/*
 * Opens a second client over a raw TCP connection to the host's port. A background thread splits
 * the incoming stream at zero bytes, parses each pack as XML and queues its child elements. send
 * numbers each request, writes it as a zero-terminated pack, and takes queued elements until the
 * reply with its id arrives. Other elements are kept as pushes for pushed to filter by path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

using Xunit;

// Another user beside the program: a game socket speaking the server's pack protocol, logged in (and in a chat room).
public class RawUser
{
	readonly NetworkStream m_stream;
	readonly BlockingCollection<XElement> m_in = new BlockingCollection<XElement>();
	readonly List<XElement> m_pushes = new List<XElement>();
	readonly int m_room;
	int m_seq;
	public int id;

	public RawUser(string vendor, int room = 0)
	{
		m_room = room;
		m_stream = new TcpClient("127.0.0.1", Host.port).GetStream();
		new Thread(read) { IsBackground = true }.Start();
		XElement reply = send("/session/open", new XElement("user", new XAttribute("guest", 1), new XAttribute("vendor", vendor)));
		id = (int)reply.Element("user").Attribute("id");
		// Joins the chat room only when a room above 0 is given.
		if (room > 0)
			send("/chat/user_add", new XElement("room", new XAttribute("id", room), new XAttribute("password", ""), new XAttribute("user_id", id)));
	}

	void read()
	{
		List<byte> pack = new List<byte>();
		// Reading ends when the stream ends. Bytes up to the next zero form one pack.
		for (int b = m_stream.ReadByte(); b >= 0; b = m_stream.ReadByte())
		{
			if (b != 0)
			{
				pack.Add((byte)b);
				continue;
			}
			foreach (XElement el in XElement.Parse(Encoding.UTF8.GetString(pack.ToArray())).Elements())
			{
				m_in.Add(el);
			}
			pack.Clear();
		}
	}

	public XElement message(string s, params XAttribute[] more)
	{
		return new XElement("message", new XAttribute("room_id", m_room), new XAttribute("user_from_id", id),
			new XAttribute("personal", 0), new XAttribute("text", s), more);
	}

	// sends a request and waits for its reply; pushes that come first are kept
	public XElement send(string path, XElement item)
	{
		int rid = ++m_seq;
		XElement cmd = new XElement("cmd_cts", new XAttribute("id", rid), new XAttribute("path", path), item);
		m_stream.Write(Encoding.UTF8.GetBytes("<pack>" + cmd + "</pack>\0"));
		XElement el;
		// Each take waits up to 10 seconds, so the timeout comes only after 10 seconds with
		// nothing arriving; a steady flow of other elements keeps the loop waiting.
		while (m_in.TryTake(out el, 10000))
		{
			if (el.Name == "msg_stc" && (int)el.Attribute("id") == rid)
			{
				// Any reply to this request with an error other than "0" fails the test.
				Assert.Equal("0", (string)el.Attribute("error"));
				return el;
			}
			m_pushes.Add(el);
		}
		throw new TimeoutException(path);
	}

	public List<XElement> pushed(string path)
	{
		XElement el;
		// Drains everything queued so far before filtering all kept pushes by their path
		// attribute.
		while (m_in.TryTake(out el))
		{
			m_pushes.Add(el);
		}
		return m_pushes.Where(p => (string)p.Attribute("path") == path).ToList();
	}
}
