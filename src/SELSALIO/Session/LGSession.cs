/*
 * Runs a client session against a remote service. It fetches configuration over HTTP, connects a
 * pack socket to a proxy chosen from that configuration, then logs in as a guest. Requests are
 * wrapped in packs and recorded in pending tables keyed by server or proxy and by id. While the
 * session is open they are sent at once; before that they are queued and flushed after login.
 * onUpdate drains the socket: replies complete their pending request and run its callback, while
 * command messages are broadcast as events on their path. A lost connection closes the socket and
 * schedules retries up to a limit, and app sleep and wake close and reopen the session.
 */
using System;
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Common.Sockets;
using SELSALIO.Models;

namespace SELSALIO.Session
{
	public class LGSession : LGObjectUpdate
	{
		public static string eventConfig = "/event/session/config";
		public static string eventOpen = "/event/session/open";
		public static string eventClose = "/event/session/close";
		public static string eventSleep = "/event/session/sleep";
		public static string eventWake = "/event/session/wake";
		public static string eventSleepTry = "/event/session/sleep_try";
		public static string eventWakeTry = "/event/session/wake_try";
		public static string eventLogout = "/event/session/logout";
		public static string eventBalance = "/event/session/balance";
		public static string eventProfile = "/event/session/profile";
		public static string eventProfileSave = "/event/session/profile_save";

		/// <summary>
		/// Internal event scheduled by lost(). While it sits in the manager's schedule, further
		/// losses are ignored, so one outage counts as one retry.
		/// </summary>
		protected static string eventRetry = "/event/session/retry";

		public static string urlConfig = "https://cgi.galvira.example/tools/config.php";

		/// <summary>
		/// After more than m_retryMax consecutive losses the session gives up with eventClose.
		/// m_retryDelay is passed to eventSchedule as both the first delay and the period, with a
		/// count of 1.
		/// </summary>
		protected const int m_retryMax = 5;
		protected const long m_retryDelay = 3000;

		public string m_key;

		protected int m_id;
		protected string m_sid;
		protected string m_hsh;
		protected long m_balance;
		protected bool m_guest;

		protected int m_seq;
		protected int m_cmdServer;
		protected int m_cmdProxy;

		/// <summary>
		/// m_open is true from a successful login until close or logout. m_opened stays true after
		/// the first login so that later logins also send eventWake. m_sleep stops retries and
		/// makes a late config reply be dropped.
		/// </summary>
		protected bool m_open;
		protected bool m_opened;
		protected bool m_sleep;
		/// <summary>
		/// Counts consecutive losses and is reset to 0 only by a successful login.
		/// </summary>
		protected int m_retry;

		protected LGSessionConfig m_config;
		protected LGSessionLocation m_location;
		protected LGSocketPack m_socket;

		/// <summary>
		/// The tables are kept apart so the same id can be pending on the server side and the proxy
		/// side at once.
		/// </summary>
		protected Hashtable m_requestServer;
		protected Hashtable m_requestProxy;
		/// <summary>
		/// Holds packs built while the session was not open; onLogin flushes them in order.
		/// </summary>
		protected Queue m_packs;

		public LGSession()
		{
			m_uniqueName = "session";

			m_key = null;
			m_id = 0;
			m_sid = null;
			m_hsh = null;
			m_balance = 0;
			m_guest = false;

			m_seq = 0;
			m_cmdServer = 0;
			m_cmdProxy = 0;

			m_open = false;
			m_opened = false;
			m_sleep = false;
			m_retry = 0;

			m_config = new LGSessionConfig();
			m_location = new LGSessionLocation();
			m_socket = null;

			m_requestServer = new Hashtable();
			m_requestProxy = new Hashtable();
			m_packs = new Queue();
		}

		protected override bool onCreate()
		{
			if (!base.onCreate())
			{
				return false;
			}

			m_socket = new LGSocketPack();
			if (!m_socket.create())
			{
				return false;
			}

			// These handlers use m_socket, so the socket must exist before they are signed.
			eventSign(LGApplication.eventSleep, onAppSleep);
			eventSign(LGApplication.eventWake, onAppWake);
			eventSign(LGSocketPack.eventConnect, onConnect);
			eventSign(LGSocketPack.eventLost, onLost);
			eventSign(eventRetry, onRetry);
			eventSign("/session/balance", onBalance);

			return start(10);
		}

		protected override void onDestroy()
		{
			// Unscheduling first keeps a pending retry from firing. Setting m_sleep makes lost()
			// ignore anything the socket close triggers.
			eventUnscheduleAll();
			eventUnsignAll();

			m_sleep = true;
			m_socket.close();
			m_socket.destroy();

			base.onDestroy();
		}

		//
		// Session data
		//
		public int id()
		{
			return m_id;
		}

		public string key()
		{
			return m_key;
		}

		public string sid()
		{
			return m_sid;
		}

		public string hsh()
		{
			return m_hsh;
		}

		public long balance()
		{
			return m_balance;
		}

		public bool loginGuest()
		{
			return m_guest;
		}

		public bool isConfig()
		{
			return m_config.m_configTime > 0;
		}

		public bool isOpen()
		{
			return m_open;
		}

		public LGSessionLocation location()
		{
			return m_location;
		}

		public int seq(bool next)
		{
			// With next true the counter is pre-incremented, so the first call returns 1; with
			// false it returns the current value without changing it.
			return next ? ++m_seq : m_seq;
		}

		public int cmdServer(bool next)
		{
			return next ? ++m_cmdServer : m_cmdServer;
		}

		public int cmdProxy(bool next)
		{
			return next ? ++m_cmdProxy : m_cmdProxy;
		}

		//
		// Open: config -> connect and bind -> login
		//
		public void open()
		{
			// Clearing m_sleep first lets onConfig and lost() act again after a sleep or logout.
			m_sleep = false;

			// A config that is still valid skips the HTTP round trip and connects directly.
			if (m_config.isValid())
			{
				connect();
				return;
			}

			logMsg("config...");
			urlSend(urlConfig + "?project=" + LGApplication.app().project(), onConfig);
		}

		protected void onConfig(LGEvent e)
		{
			LGHttpData http = e.m_data as LGHttpData;
			LGData data = e.isError() ? null : http.responseData();

			// The app went to sleep while the request was in flight, so the reply is discarded.
			if (m_sleep)
			{
				return;
			}

			if (!m_config.fromData(data))
			{
				logMsg("config failed");
				lost(LGMError.errorSessionConnectionLost);
				return;
			}

			logMsg("config ok");
			eventSend(eventConfig, this);
			connect();
		}

		protected void connect()
		{
			// The connect outcome arrives later through eventConnect and onConnect; only an
			// immediate refusal goes straight to lost().
			LGSessionProxy proxy = m_config.proxySelect();

			logMsg("connect " + proxy.m_socketAddr + ":" + proxy.m_socketPort);
			if (!m_socket.connect(proxy.m_socketAddr, proxy.m_socketPort))
			{
				lost(LGMError.errorSessionConnectionLost);
			}
		}

		protected void onConnect(LGEvent e)
		{
			if (e.isError())
			{
				lost(LGMError.errorSessionConnectionLost);
				return;
			}

			logMsg("login...");

			LGData data = LGData.lgData("data");
			data.nodeAdd("user");
			// Login always asks for a guest user, and onLogin sets m_guest to true whatever the
			// reply.
			data.attrAdd("user.guest", "1");
			data.attrAdd("user.vendor", LGApplication.app().vendor());
			data.attrAdd("user.project", LGApplication.app().project());
			data.attrAdd("user.version", LGApplication.app().version());
			data.attrAdd("user.platform", LGApplication.app().platform());
			data.attrAdd("user.language", LGApplication.app().language());

			// The request is sent directly on the socket instead of through send(), because m_open
			// is still false and send() would only queue it.
			m_socket.send(packRequest("cmd_ctp", "/session/open", data, this, onLogin));
		}

		protected void onLogin(LGEvent e)
		{
			LGSessionRequest request = (LGSessionRequest)e.m_data;
			LGData msg = request.msg();

			// A user.id below 1 counts as a failed login. The socket is dropped and m_sleep is
			// set, so no retry follows.
			if (request.isError() || msg.attrInt("user.id") < 1)
			{
				logMsg("login failed " + request.error());
				m_socket.disconnect();
				m_sleep = true;
				eventSend(eventClose, this, request.isError() ? request.error() : LGMError.errorUserLogon);
				return;
			}

			m_id = msg.attrInt("user.id");
			m_sid = msg.attrStr("session.sid");
			m_key = msg.attrStr("session.key");
			m_hsh = msg.attrStr("session.hsh");
			m_balance = msg.attrLong("user.balance");
			LGMUser.lgMe().m_nick = msg.attrStr("user.nick");
			m_guest = true;
			if (msg.node("location") != null)
			{
				m_location.fromData(msg.node("location"));
			}

			m_open = true;
			m_retry = 0;
			logMsg("login ok, user " + m_id + ", balance " + m_balance);

			// The flush runs after m_open is set. The requests in these packs are already in the
			// pending tables, through packRequest or close.
			while (m_packs.Count > 0)
			{
				m_socket.send((LGSessionPack)m_packs.Dequeue());
			}

			// m_opened is only set after this check, so eventWake fires on re-logins and not on
			// the first one.
			if (m_opened)
			{
				eventSend(eventWake, this);
			}
			m_opened = true;
			eventSend(eventOpen, this);
			eventSend(eventProfile, msg.node("user"));
			eventSend(eventBalance, this);
		}

		public void logout()
		{
			if (!m_open)
			{
				return;
			}

			// The close request is sent while m_open is still true, so it goes onto the socket
			// instead of the queue.
			sendProxy("/session/close", null, null, null);
			m_open = false;
			m_sleep = true;
			m_id = 0;
			m_sid = null;
			m_key = null;
			m_hsh = null;
			m_socket.disconnect();
			eventSend(eventLogout, this);
		}

		//
		// Sleep, wake, lost connection
		//
		protected void onAppSleep(LGEvent e)
		{
			// eventSleepTry goes out before close() so listeners still see an open session.
			eventSend(eventSleepTry, this);
			m_sleep = true;
			close();
			eventSend(eventSleep, this);
		}

		protected void onAppWake(LGEvent e)
		{
			if (m_opened)
			{
				eventSend(eventWakeTry, this);
			}
			open();
		}

		protected void onLost(LGEvent e)
		{
			lost(LGMError.errorSessionConnectionLost);
		}

		protected void onRetry(LGEvent e)
		{
			if (m_sleep)
			{
				return;
			}
			eventSend(eventWakeTry, this);
			open();
		}

		protected void lost(long error)
		{
			// For example, with m_retryMax at 5, losses 1 to 5 each send eventSleep and schedule a
			// retry, and the 6th sends eventClose and stops.
			if (m_sleep || LGApplication.app().manager().schedule(eventRetry) != null)
			{
				return;
			}

			close();

			if (++m_retry > m_retryMax)
			{
				logMsg("connection lost");
				m_sleep = true;
				eventSend(eventClose, this, error);
				return;
			}

			eventSend(eventSleep, this, error);
			eventSchedule(eventRetry, 1, m_retryDelay, m_retryDelay, this);
		}

		protected void close()
		{
			if (m_open)
			{
				// eventClose is sent only if a login had succeeded.
				eventSend(eventClose, this, LGMError.errorSessionConnectionLost);
			}
			m_open = false;
			m_socket.disconnect();
			// Clearing the tables drops the callbacks of requests already on the wire. Only
			// requests still queued in m_packs are registered again and keep waiting for a reply.
			m_requestServer.Clear();
			m_requestProxy.Clear();
			foreach (LGSessionPack pack in m_packs)
			{
				pendingAdd(pack.request());
			}
		}

		//
		// Requests
		//
		protected LGSessionPack packRequest(string name, string path, LGData data, object receiver, Action<LGEvent> cb)
		{
			LGSessionRequest request = LGSessionRequest.lgRequest(name, path, data);
			if (cb != null)
			{
				request.cb(LGCallback.lgCallback(receiver, cb));
			}

			LGSessionPack pack = LGSessionPack.lgPack();
			pack.requestAdd(request);

			pendingAdd(request);
			return pack;
		}

		// the request waits for its answer by (server|proxy, id)
		protected void pendingAdd(LGSessionRequest request)
		{
			Hashtable pending = request.isServer() ? m_requestServer : m_requestProxy;
			// A request with the same id replaces any earlier entry.
			pending[request.m_id] = request;
		}

		protected LGSessionRequest send(string name, string path, LGData data, object receiver, Action<LGEvent> cb)
		{
			LGSessionPack pack = packRequest(name, path, data, receiver, cb);
			if (m_open)
			{
				m_socket.send(pack);
			}
			else
			{
				m_packs.Enqueue(pack);
			}
			return pack.request();
		}

		public LGSessionRequest sendServer(string path, LGData data, object receiver, Action<LGEvent> cb)
		{
			return send("cmd_cts", path, data, receiver, cb);
		}

		public LGSessionRequest sendProxy(string path, LGData data, object receiver, Action<LGEvent> cb)
		{
			return send("cmd_ctp", path, data, receiver, cb);
		}

		public void urlSend(string url, Action<LGEvent> cb)
		{
			new LGHttpData().queryData(url, cb);
		}

		public void urlSend(string url, LGData data, Action<LGEvent> cb)
		{
			new LGHttpData().queryData(url, data, cb);
		}

		public void urlSend2(string url, string data, Action<LGEvent> cb)
		{
			new LGHttpData().queryStr(url, data, cb);
		}

		//
		// Receive
		//
		protected override void onUpdate(long now)
		{
			// The socket is updated before draining so that messages received in this tick are
			// handled now.
			m_socket.update();

			while (m_socket.hasMessages())
			{
				LGSessionPack pack = m_socket.receive();
				for (int i = 0; i < pack.requestCount(); i++)
				{
					receive(pack.request(i));
				}
			}
		}

		protected void receive(LGSessionRequest reply)
		{
			// Commands are unsolicited. They are broadcast on their own path, so
			// "/session/balance" reaches onBalance.
			if (reply.isCmd())
			{
				eventSend(reply.path(), reply);
				return;
			}

			Hashtable pending = reply.isServer() ? m_requestServer : m_requestProxy;
			LGSessionRequest request = (LGSessionRequest)pending[reply.m_id];
			// Replies with no pending entry are dropped, for example after close() cleared the
			// tables.
			if (request == null)
			{
				return;
			}

			pending.Remove(reply.m_id);
			request.msgSet(reply.msg());
			request.error(reply.error());
			request.complete(true);

			if (request.cb() != null)
			{
				request.cb().execute(LGEvent.lgEvent(request.path(), request.error(), this, request));
			}
		}

		protected void onBalance(LGEvent e)
		{
			LGSessionRequest request = (LGSessionRequest)e.m_data;
			// Balance commands for any other user id are ignored.
			if (request.cmd().attrInt("user.id") != m_id)
			{
				return;
			}

			m_balance = request.cmd().attrLong("user.balance");
			eventSend(eventBalance, this);
		}
	}
}
