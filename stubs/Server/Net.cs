// The stand-in for the game server: the network part. One TCP port, two protocols: a connection that starts with
// an HTTP method is one plain HTTP/1.1 request (routes in Net.Routes); any other is a game socket carrying
// `\0`-terminated <pack> XML whose cmd_ctp/cmd_cts requests go to Net.Commands by path. Also the framing of
// outgoing packs, the per-connection Client with its replies and pushes, and the one lock all state is kept under.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace StandIn;

// One request read from a pack: <cmd_ctp|cmd_cts id=".." path="..">children</..>; the data is in the children.
class Req
{
	public string Name;
	public int Id;
	public string Path;
	public XElement El;

	public XElement Child(string name) => El.Element(name);
	public string Attr(string child, string attr) => El.Element(child)?.Attribute(attr)?.Value;
}

// A handler's answer: error code (0 = ok) and the children of the msg_ptc/msg_stc element. A null Reply sends nothing.
class Reply
{
	public long Error;
	public List<XElement> Items = new();

	public static Reply Ok(params XElement[] items) { var r = new Reply(); r.Items.AddRange(items); return r; }
	public static Reply Fail(long code) => new Reply { Error = code };
}

class HttpReq
{
	public string Method, Path, Query = "", Body = "";
	public Dictionary<string, string> Headers = new(StringComparer.OrdinalIgnoreCase);

	public XElement Xml()
	{
		try { return XElement.Parse(Body); } catch (System.Xml.XmlException) { return null; }
	}
}

class HttpReply
{
	public int Status = 200;
	public string ContentType = "text/plain";
	public byte[] Body = Array.Empty<byte>();

	public static HttpReply Xml(XElement x) =>
		new HttpReply { ContentType = "text/xml; charset=utf-8", Body = Encoding.UTF8.GetBytes(X.Out(x)) };
	public static HttpReply Text(int status, string text) =>
		new HttpReply { Status = status, Body = Encoding.UTF8.GetBytes(text) };
}

// XML out: one line, double quotes, escaped attributes, and anything past ASCII as a character reference.
static class X
{
	public static string Out(XElement x) => Ascii(x.ToString(SaveOptions.DisableFormatting));

	public static string Ascii(string s)
	{
		StringBuilder sb = null;
		for (int i = 0; i < s.Length; i++)
		{
			char ch = s[i];
			if (ch < 128) { sb?.Append(ch); continue; }
			sb ??= new StringBuilder(s, 0, i, s.Length + 16);
			int code = char.IsSurrogatePair(s, i) ? char.ConvertToUtf32(s[i], s[++i]) : ch;
			sb.Append("&#").Append(code).Append(';');
		}
		return sb?.ToString() ?? s;
	}
}

// A game socket connection. Outgoing packs go through a queue written by the connection's own thread.
class Client
{
	static int s_count;

	public readonly int No = Interlocked.Increment(ref s_count);
	public User User;			// logged-in user (Session), null before /session/open and after /session/close
	public bool Bound;			// /session/bind seen

	readonly TcpClient m_tcp;
	readonly BlockingCollection<byte[]> m_out = new();
	List<(string Xml, string Log)> m_held;	// pushes to this client made while one of its requests is handled: sent after the reply
	int m_seq;

	public Client(TcpClient tcp)
	{
		m_tcp = tcp;
		var stream = tcp.GetStream();
		new Thread(() =>
		{
			try { foreach (var b in m_out.GetConsumingEnumerable()) stream.Write(b, 0, b.Length); }
			catch (Exception) { }
			finally { m_tcp.Close(); }
		}) { IsBackground = true }.Start();
	}

	// Frames the requests as <pack len seq hsh sgn>..</pack>\0; len is the byte length of the whole pack string.
	public void Send(string requests)
	{
		string hsh = User?.Hsh ?? "00000000";
		string pack = "<pack len=\"00000000\" seq=\"" + (m_seq++).ToString("D8") + "\" hsh=\"" + hsh
			+ "\" sgn=\"0000000000000000\">" + requests + "</pack>";
		pack = "<pack len=\"" + Encoding.UTF8.GetByteCount(pack).ToString("D8") + pack.Substring(19);
		byte[] bytes = Encoding.UTF8.GetBytes(pack + "\0");
		try { m_out.Add(bytes); } catch (InvalidOperationException) { }
	}

	// A server push: <cmd_stc id="K" path="..">items</cmd_stc> in its own pack.
	public void Push(string path, params XElement[] items)
	{
		var cmd = new XElement("cmd_stc", new XAttribute("id", Interlocked.Increment(ref Net.PushId)),
			new XAttribute("path", path), items);
		var push = (X.Out(cmd), "-> cmd_stc " + path + " #" + No + (User != null ? " user " + User.Id : ""));
		if (m_held != null) m_held.Add(push);
		else SendPush(push);
	}

	void SendPush((string Xml, string Log) push)
	{
		Send(push.Xml);
		Net.Log(push.Log);
	}

	public void Hold() => m_held = new();

	public void Release()
	{
		var held = m_held;
		m_held = null;
		foreach (var p in held) SendPush(p);
	}

	public void Close() => m_out.CompleteAdding();
}

static class Net
{
	public static readonly object Gate = new();		// every handler and every change of state runs under it
	public static readonly List<Client> Clients = new();
	public static readonly Dictionary<string, Func<Client, Req, Reply>> Commands = new();
	public static readonly Dictionary<string, Func<HttpReq, HttpReply>> Routes = new();
	public static int PushId;

	const int MaxPack = 1 << 20;

	public static void Log(string line)
	{
		Console.Out.WriteLine(line);
		Console.Out.Flush();
	}

	public static void Run(int port)
	{
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Log("listening on 127.0.0.1:" + port);
		while (true)
		{
			var tcp = listener.AcceptTcpClient();
			new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
		}
	}

	static void Serve(TcpClient tcp)
	{
		Client c = null;
		try
		{
			tcp.NoDelay = true;
			var stream = tcp.GetStream();
			var r = new Reader(stream);
			if (!r.Fill(1)) return;
			if ("GPH".IndexOf((char)r.Peek()) >= 0 && r.Fill(5)
				&& (r.StartsWith("GET ") || r.StartsWith("POST ") || r.StartsWith("HEAD ")))
			{
				Http(r, stream);
				return;
			}
			c = new Client(tcp);
			lock (Gate) Clients.Add(c);
			Game(c, r);
		}
		catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
		finally
		{
			if (c != null)
			{
				lock (Gate)
				{
					Clients.Remove(c);
					Session.Detach(c);
				}
				c.Close();
				Log("-- closed #" + c.No);
			}
			else
				tcp.Close();
		}
	}

	// ---- game socket

	static void Game(Client c, Reader r)
	{
		var buf = new MemoryStream();
		for (int b = r.ReadByte(); b >= 0; b = r.ReadByte())
		{
			if (b != 0)
			{
				buf.WriteByte((byte)b);
				if (buf.Length > MaxPack) { Log("<- pack too long #" + c.No); return; }
				continue;
			}
			string text = Encoding.UTF8.GetString(buf.GetBuffer(), 0, (int)buf.Length).Trim();
			buf.SetLength(0);
			if (text.Length == 0) continue;
			XElement pack;
			try { pack = XElement.Parse(text); }
			catch (System.Xml.XmlException e) { Log("<- bad pack #" + c.No + ": " + e.Message); continue; }
			if (pack.Name.LocalName != "pack") { Log("<- not a pack #" + c.No + ": " + pack.Name); continue; }
			foreach (var el in pack.Elements()) Handle(c, el);
		}
	}

	static void Handle(Client c, XElement el)
	{
		var q = new Req { Name = el.Name.LocalName, Path = (string)el.Attribute("path") ?? "", El = el };
		int.TryParse((string)el.Attribute("id"), out q.Id);
		Log("<- " + q.Name + " " + q.Path);
		string msg = q.Name == "cmd_ctp" ? "msg_ptc" : q.Name == "cmd_cts" ? "msg_stc" : null;
		if (msg == null) return;	// replies to server pushes and anything else: nothing to answer

		lock (Gate)
		{
			c.Hold();
			Reply reply;
			try { reply = Commands.TryGetValue(q.Path, out var h) ? h(c, q) : Reply.Fail(Session.ErrorUnknown); }
			catch (Exception e) { Log("   failed: " + e); reply = Reply.Fail(Session.ErrorUnknown); }
			if (reply != null)
			{
				var m = new XElement(msg, new XAttribute("id", q.Id), new XAttribute("path", q.Path),
					new XAttribute("error", reply.Error), reply.Items);
				c.Send(X.Out(m));
				Log("-> " + msg + " " + q.Path + (reply.Error != 0 ? " error=" + reply.Error : ""));
			}
			c.Release();
		}
	}

	// ---- HTTP: one request per connection

	static void Http(Reader r, Stream stream)
	{
		string[] line = r.ReadLine().Split(' ');
		if (line.Length < 2) return;
		var q = new HttpReq { Method = line[0] };
		int mark = line[1].IndexOf('?');
		q.Path = mark < 0 ? line[1] : line[1].Substring(0, mark);
		if (mark >= 0) q.Query = line[1].Substring(mark + 1);
		for (string h = r.ReadLine(); h.Length > 0; h = r.ReadLine())
		{
			int colon = h.IndexOf(':');
			if (colon > 0) q.Headers[h.Substring(0, colon).Trim()] = h.Substring(colon + 1).Trim();
		}
		if (q.Headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
			stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
		if (q.Headers.TryGetValue("Content-Length", out var cl) && int.TryParse(cl, out int n) && n > 0 && n <= 16 * MaxPack)
			q.Body = Encoding.UTF8.GetString(r.ReadBytes(n));
		Log("<- " + q.Method + " " + line[1]);

		HttpReply reply;
		lock (Gate)
		{
			try { reply = Routes.TryGetValue(q.Path, out var h) ? h(q) : HttpReply.Text(404, "not found"); }
			catch (Exception e) { Log("   failed: " + e); reply = HttpReply.Text(500, "server error"); }
		}
		string head = "HTTP/1.1 " + reply.Status + " " + Reason(reply.Status) + "\r\nContent-Type: " + reply.ContentType
			+ "\r\nContent-Length: " + reply.Body.Length + "\r\nConnection: close\r\n\r\n";
		stream.Write(Encoding.ASCII.GetBytes(head));
		if (q.Method != "HEAD") stream.Write(reply.Body);
		stream.Flush();
		Log("-> " + reply.Status + " " + q.Path);
	}

	static string Reason(int status) => status switch
	{
		200 => "OK", 400 => "Bad Request", 404 => "Not Found", _ => "Internal Server Error",
	};

	// Buffered byte reader over the connection; lets the first bytes be looked at before either protocol reads them.
	class Reader
	{
		readonly Stream m_s;
		readonly byte[] m_buf = new byte[16384];
		int m_pos, m_len;

		public Reader(Stream s) { m_s = s; }

		public bool Fill(int n)
		{
			while (m_len - m_pos < n)
			{
				if (m_pos > 0)
				{
					Buffer.BlockCopy(m_buf, m_pos, m_buf, 0, m_len - m_pos);
					m_len -= m_pos;
					m_pos = 0;
				}
				int k = m_s.Read(m_buf, m_len, m_buf.Length - m_len);
				if (k <= 0) return false;
				m_len += k;
			}
			return true;
		}

		public int Peek() => m_buf[m_pos];

		public bool StartsWith(string s)
		{
			for (int i = 0; i < s.Length; i++)
				if (m_buf[m_pos + i] != s[i]) return false;
			return true;
		}

		public int ReadByte() => m_pos < m_len || Fill(1) ? m_buf[m_pos++] : -1;

		public string ReadLine()
		{
			var sb = new StringBuilder();
			for (int b = ReadByte(); b >= 0 && b != '\n'; b = ReadByte())
				if (b != '\r') sb.Append((char)b);
			return sb.ToString();
		}

		public byte[] ReadBytes(int n)
		{
			var data = new byte[n];
			for (int i = 0; i < n; i++)
			{
				int b = ReadByte();
				if (b < 0) return data[..i];
				data[i] = (byte)b;
			}
			return data;
		}
	}
}
