/*
 * Turns the byte stream of an owned LGSocket into session packs. connect or reconnect starts the
 * socket, and its connect event triggers a bind request. Once a /session/bind reply arrives, the
 * object enters the run state and queues each parsed pack for receive. onUpdate drains the
 * socket's reads into onReceive, which buffers bytes and cuts them into length-prefixed XML packs.
 * Socket connect and disconnect events are handled here and republished as socketpack connect,
 * disconnect or lost events, with m_state deciding which event is sent and whether a disconnect
 * leads to a new connection.
 */
using System;
using System.Collections;

using SELSALIO.Common.Events;

using SELSALIO.Session;

namespace SELSALIO.Common.Sockets
{
  public class LGSocketPack : LGObjectUpdate
  { 
	public static string eventConnect = "/event/socketpack/connect";
	public static string eventDisconnect = "/event/socketpack/disconnect";
	public static string eventLost = "/event/socketpack/lost";
	
	public static int errorNone = 0;
	public static int errorUnknown = 1;
	
	/// <summary>
	/// connect and reconnect accept only stateNone, stateLost and stateDisconnect. Then come
	/// stateConnect or stateReconnect, stateBind, and finally stateRun.
	/// </summary>
	public static int stateNone = 0;
	
	public static int stateConnect = 1;
	public static int stateBind = 2;
	public static int stateRun = 3;
	
	public static int stateLost = 4;
	public static int stateDisconnect = 5;
	public static int stateReconnect = 6;
	
	protected Queue m_queue;
	protected string m_request;
	/// <summary>
	/// Received bytes not yet cut into packs; onConnect resets this to empty.
	/// </summary>
	protected byte[] m_response;
	
	protected int m_state;
	protected LGSocket m_socket;
	
	protected int m_error;

	public LGSocketPack()
	{
	  m_uniqueName = "socketpack";
	
	  m_queue = new Queue();
	  m_socket = new LGSocket();
	  
	  m_request = null;
	  m_response = null;
	
	  m_state = stateNone;
	  m_error = errorNone;
	}
	
	protected override bool onCreate()
	{
	  if (!base.onCreate())
	  {
		return false;
	  }
	  
	  if (!m_socket.create())
	  {
		return false;
	  }
	  
	  // Clears this object's earlier subscriptions before subscribing to the socket's connect and
	  // disconnect events.
	  eventUnsignAll();
	  
	  eventSign(LGSocket.eventConnect, onConnect);
	  eventSign(LGSocket.eventDisconnect, onDisconnect);
	  
	  return true;
	}
	
	protected override void onDestroy()
	{
	  m_socket.destroy();
	  
	  eventUnsignAll();
	  
	  base.onDestroy();
	}
	
	public bool connect(string url, int port)
	{
	  
	  if (m_state != stateNone && m_state != stateLost && m_state != stateDisconnect)
	  {
		return false; // unable connect, invalid state
	  }
	  m_state = stateConnect;
	  m_error = errorNone;
	  logMsg("try to connect...");

	  // A false here means the socket refused at once, because of its state, a null host or a port
	  // below 1. Failures after that arrive through onConnect.
	  if (!m_socket.connect(url, port))
	  {
		m_state = stateLost;
		m_error = errorUnknown;
		logMsg("connect error");
		return false; // unable connect, some error
	  }
	  
	  return true;
	}

//============================================================================================================
	public bool reconnect()
	{
	  if (m_state != stateNone && m_state != stateLost && m_state != stateDisconnect)
	  {
		return false; // unable connect, invalid state
	  }
	  
	  logMsg("try to reconnect...");
	  
	  m_state = stateReconnect;
	  m_error = errorNone;
	
	  

	  // A disconnected socket is connected directly. Otherwise it is disconnected, and
	  // onDisconnect, seeing stateReconnect, reconnects when the disconnect event arrives.
	  if (m_socket.isDisconnect())
	  {

		if (!m_socket.reconnect())
		{
		  m_state = stateLost;
		  m_error = errorUnknown;
		  logMsg("reconnect error");
		  return false; // unable connect, some error
		}
		
		return true;
	  }
	  
	  m_socket.disconnect();
	  return true;
	}
	
	//===========================================================================================================
	private bool bind()
	{
	  logMsg("bind...");
	  
	  m_state = stateBind;
	  
	  LGSessionPack pack = LGSessionPack.lgPack();
	  LGSessionRequest request = LGSessionRequest.lgRequest("cmd_ctp", "/session/bind");
	  pack.requestAdd(request);
	  
	  pack.m_id = 0; // no need session
	  request.m_id = 0; // no need request
	  
	  // send only fails when the socket is not connected. That case ends in a connect event
	  // carrying the error, followed by disconnect.
	  if (!send(pack))
	  {
		logMsg("bind failed");
		m_state = stateLost;
		m_error = errorUnknown;
		
		eventSend(eventConnect, this, m_error);
		close();
		return false;
	  }

	  return true;
	}
	
	// socket event callbak
	// ================================================================================================
	private void onConnect(LGEvent e)
	{
	  if (e.isError()) // ok for reconnect
	  {
		m_state = stateLost;
		m_error = errorUnknown;
		
		logMsg("connect/reconnect error");
		
		eventSend(eventConnect, this, m_error);
		
		return;
	  }
	  
	  m_state = stateBind;
	  m_error = errorNone;
	  logMsg("connect ok");
	  
	  start(200);
	  
	  // ----
	  m_response = new byte[0];
	  // The buffer and queue are reset before bind, so bytes or packs from an earlier connection
	  // do not mix with the bind reply.
	  m_queue.Clear();
	  
	  if (!bind())
	  {
		return;
	  }
	}
	
	protected void onBind()
	{
	  logMsg("bind ok");
	  
	  logMsg("connection ready");
	  
	  m_state = stateRun;
	  m_error = errorNone;

	  eventSend(eventConnect, this, 0);
	}
	
	private void onDisconnect(LGEvent e)
	{
	  // ----
	  if (m_state == stateReconnect) // socket error, but should to reconnect to game server
	  {
		// A disconnect during reconnect opens a new connection. Only when LGSocket.reconnect
		// refuses does the state fall through to the lost branch below.
		m_state = stateConnect;
		m_error = errorNone;
		
		logMsg("connection close, reconnect...");

		if (m_socket.reconnect()) // can reconnect
		{
		  return;
		}
		
		logMsg("connection reconnect failed");
		
		m_state = stateLost;
		m_error = errorUnknown;
	  }
	  
	  // ----
	  if (m_state == stateLost) // Lost disconnect
	  {
		logMsg("connection close");
		
		m_state = stateLost;
		m_error = e.isError()? errorUnknown : errorUnknown;
		
		eventSend(eventLost, this, e.m_error);
		
		return;
	  }
	  
	  // ---- unexpected disconnect
	  logMsg("connection lost");

	  // Any other state, such as after disconnect(), reports eventDisconnect when the socket gave
	  // no error and eventLost otherwise.
	  m_state = stateDisconnect;
	  m_error = e.isError()? errorUnknown : errorNone;
	
	  if (m_error == 0)
	  {
		eventSend(eventDisconnect, this, e.m_error);
	  }
	  else
	  {
		eventSend(eventLost, this, e.m_error);
	  }
	}
	
	public bool send(LGSessionPack pack)
	{
	  if (!m_socket.isConnect())
	  {
		return false;
	  }

	  // ---- write strings in log
	  string str = pack.toSocketString();
	  m_request = str; // must to force !
	  
	  logMsg("pack sent -\n" + str);

	  // ---- create socket buffer and send to socket
	  LGSocketData data = new LGSocketData();
	  // loadBytes copies the pack bytes and appends a trailing 0 byte.
	  data.loadBytes(pack.toSocketBytes());
	  
	  // write only enqueues, so true means the pack was queued, not delivered.
	  m_socket.write(data);
	  return true;
	}
	
	public LGSessionPack receive()
	{
	  // Queue.Dequeue throws on an empty queue, so callers check hasMessages first.
	  return (LGSessionPack) m_queue.Dequeue();
	}

	public void close()
	{
	  disconnect();
	}
	
	public void disconnect() // force disconnection
	{
	  // The state is set before the socket closes, so the resulting disconnect event lands in the
	  // last branch of onDisconnect.
	  m_state = stateDisconnect;
	  m_error = errorNone;
	  if (m_socket.isConnect())
	  {
		m_socket.disconnect();
	  }
	}
	
	public void clean()
	{
	  m_state = stateNone;
	  
	  m_error = errorNone;
	  m_request = null;
	  m_response = null;
	  
	  stop();
	  m_queue.Clear();
	}
	
	public bool hasMessages()
	{
	  return m_queue.Count > 0;
	}
	
	public bool error()
	{
	  return m_error != errorNone;
	}
	
	public bool isConnected()
	{
	  return m_state == stateRun;
	}
	
	public void lost()
	{
	  logMsg("looks like connection lost");
	  
	  // Setting stateLost first makes onDisconnect raise eventLost for the disconnect that
	  // follows.
	  m_state = stateLost;
	  m_error = errorUnknown;
	  
	  m_socket.disconnect();
	}
	//update
	protected override void onUpdate(long now)
	{
	  if (m_socket == null)
	  {
		return;
	  }
	  
	  if (!m_socket.isConnect())
	  {
		return;
	  }
	  
	  if (!m_socket.isRead())
	  {
		return;
	  }
	  // ---- Process all pack
	  LGSocketData data = m_socket.read();
	  // Drains every queued read in one update.
	  while (data != null)
	  {
		onReceive(data.m_data);
		data = m_socket.read();
	  }
	}
	

	protected void onReceive(byte[] data)
	{
	// New bytes are appended to any partial pack left over from earlier reads.
	int size = m_response.Length;
	Array.Resize(ref m_response, m_response.Length + data.Length);
	data.CopyTo(m_response, size);
	
	// confirms head size 
	while (m_response.Length > 21) // "<pack len=12345678>" test
	{
	  // ---- send response to logged and to process data
	  
	  string str = LGCommon.bytesToString(m_response);
	
	  if (str.Substring(0,10) != "<pack len=")
	  {
		logMsg("pack is invalid");
		
		lost();
		return; // error receiving pack, not have valid xml
	  }
	  
	  // After the 10-character prefix, the character at index 10 is skipped, and the eight
	  // characters from offset 11 hold the total pack length. A value of 120 means the pack is
	  // bytes 0 to 119.
	  int lenstr = LGCommon.stringToInt(str.Substring(11, 8));
	  // There are too few bytes for the whole pack, so they are kept until the next read.
	  if (m_response.Length < lenstr)
	  {
		return; // receive more pack to load xml
	  }
	  
	  // ---- xml string data (head)
	  str = LGCommon.bytesToString(m_response, lenstr); // alguns caracteres com acento parecem causar um problema!?
	
	  LGData xml = LGData.lgDataFromString(str); // convert to xml
	  
	  if (xml == null)
	  {
		logMsg("pack is not xml " + str);
		
		lost();
		return; // error receiving pack, not have valid xml
	  }
	  
	  // While binding, packs are only checked for a msg_ptc node with path /session/bind. onBind
	  // switches to stateRun, so the block below then queues the bind reply itself.
	  if (m_state == stateBind) // stateBind -> only wait for /path/bind
	  {
		int i, l = xml.nodeCount();
		for (i = 0; i < l; ++i)
		{
		  LGData node = xml.node(i);
		  
		  // confirm is ptc node
		  if (node.name() != "msg_ptc")
		  {
			continue;
		  }
		  
		  // confirm is bind path 
		  if (node.attrStr("path") != "/session/bind")
		  {
			continue;
		  }
		  
		  onBind();
		}
	  }
	  
	  if (m_state == stateRun) // handling protocol synchronization 
	  {
		LGSessionPack pack = LGSessionPack.lgPack(xml);
		m_queue.Enqueue(pack);
	  }

	  // ---- remove read bytes	
	  if (m_response.Length-1 > lenstr)
	  {
		  // One byte after each pack is dropped along with it. For example, 300 buffered bytes and
		  // a pack length of 120 leave bytes 121 to 299, which is 179 bytes, for the next pass.
		  Array.Copy(m_response, lenstr + 1, m_response, 0, m_response.Length - lenstr - 1);
		  Array.Resize(ref m_response, m_response.Length - lenstr - 1);
	  }
	  else
	  {
		  m_response = new byte[0];
	  }
	} 
  }
  }
}
