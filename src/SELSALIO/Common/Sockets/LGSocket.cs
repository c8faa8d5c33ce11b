using System;
using System.Collections;
using UnityEngine;

using SELSALIO.Common.Threads;
using SELSALIO.Common.Events;

using System.Text;
using System.IO;

namespace SELSALIO.Common.Sockets
{
	using BestHTTP.PlatformSupport.TcpClient.General;

	/// <summary>
	/// TCP client driven by three LGThreads. Read and write threads move data through locked
	/// queues; the supervisor thread connects, watches for errors and closes. States: None -&gt;
	/// Connecting -&gt; Connected -&gt; Disconnecting -&gt; Disconnected, with Error set by the
	/// workers.
	/// </summary>
	public class LGSocket : LGObject
	{
	  public static string eventConnect = "/event/socket/connect";
	  public static string eventDisconnect = "/event/socket/disconnect";
		
	  public static int errorNone = 0;
	  public static int errorUnknown = 1;
	
	  public static int stateNone = 0;
	  public static int stateError = 1;
	  
	  public static int stateConnecting = 2;
	  public static int stateConnected = 3;
	
	  public static int stateDisconnecting = 4;
	  public static int stateDisconnected = 5;
	
	  protected const int m_bufferSize = 300000;

	  protected int m_state;
	  protected TcpClient m_socket;
	  protected Stream m_stream;
	
	  protected LGThread m_thread;
	  protected LGThread m_threadRead;
	  protected LGThread m_threadWrite;
	   
	  protected Queue m_readQueue;
	  protected Queue m_writeQueue;
	  
	  protected byte[] m_buffer;
	  
	  protected string m_host;
	  protected int m_port;
	   
	  protected int m_error;

	  public LGSocket()
	  {
		m_uniqueName = "socket";

		m_state = stateNone;
		
		m_socket = null;
		m_stream = null;
		
		m_thread = null;
		m_threadRead = null;
		m_threadWrite = null;
		
		m_readQueue = new Queue();
		m_writeQueue = new Queue();

		// The extra byte leaves room for the 0 the read thread writes after the received bytes.
		m_buffer = new byte[m_bufferSize + 1];
		
		m_host = null;
		m_port = 0;
		
		m_error = errorNone;
	  }
	
	  protected override bool onCreate()
	  {
		if (!base.onCreate())
		{
		  return false;
		}
		// ----
		LGApplication.app().manager().eventUnsignAll(this); // clean group signature 
		
		// ----
		return true;
	  }
	  
	  protected override void onDestroy()
	  {
		// cannot wait, maybe never return this
		LGApplication.app().manager().eventUnsignAll(this); // clean group signature
		
		disconnect();
		close();
		
		base.onDestroy();
	  }
	  
	public string host()
	{
	  return m_host;
	}
	
	
	public int port()
	{
	  return m_port;
	}
	
	public int state()
	{
	  return m_state;
	}
	
	// connection handling ---------------------------------
	public bool connect(string host, int port)
	{
	  // Connecting is allowed only from None or Disconnected. Threads, stream and socket must have
	  // been cleared by close(), otherwise this throws.
	  if (m_state != stateNone && m_state != stateDisconnected)
	  {
		return false; // unable to connect, invalid state 
	  }
	  
	  if (host == null || port < 1)
	  {
		return false; // unable to connect, invalid host or port 
	  }
	  
	  if (m_thread != null || m_threadRead != null || m_threadWrite != null || m_stream != null || m_socket != null)
	  {
		throw new Exception("socket invalid connect");
	  }
	  
	  m_state = stateDisconnected; // faking disconnection to force connection

	  m_host = host;
	  m_port = port;
	  
	  // ----
	  m_state = stateConnecting;
	  
	  // ----
	  m_socket = new TcpClient();
	  
	  m_threadRead = new LGThread("threadSocketRead", onThreadRead);
	  m_threadRead.start(10, 10);
	  
	  m_threadWrite = new LGThread("threadSocketWrite", onThreadWrite);
	  m_threadWrite.start(10, 10);
	  
	  // The supervisor is created last because onThread reads m_threadRead and m_threadWrite.
	  m_thread = new LGThread("threadSocket", onThread);
	  m_thread.start(100, 20);

	  return true;
	}
	
	/// <summary>
	/// From None or Disconnected this reconnects with the stored host and port. Otherwise it only
	/// starts a disconnect and returns false; the supervisor then finishes closing.
	/// </summary>
	public bool reconnect()
	{
	  if (m_state == stateNone || m_state == stateDisconnected) // if is new socket try to connect
	  {
		return connect(m_host, m_port);
	  }
	  
	  if (m_host == null || m_port < 1)
	  {
		return false;
	  }

	  disconnect();
	  return false;// try to reconnect. (false  show connecting dialog, true hide connecting dialog)
	}
	
	public void disconnect() // Create thread to disconnect
	{
	  if (m_state == stateDisconnected || m_state == stateDisconnecting || m_state == stateNone)
	  {
		return; // if disconnected, already disconnecting or uninitialized, break call 
	  }
	  
	  logMsg("disconnect...");
	  
	  m_state = stateDisconnecting;
	  
	  // Stream and socket are closed before the workers are stopped, so a read blocked in ReadByte
	  // can return.
	  if (m_stream != null) m_stream.Dispose();
	  m_socket.Close(); // Use onThread the socket occur an error when closes this
	  
	  m_threadRead.stop(); 
	  m_threadWrite.stop(); // Waits to write thread finish 
	  
	  // Queues are emptied so no data from this connection survives into the next one.
	  lock (m_readQueue.SyncRoot) 
	  {
		m_readQueue.Clear(); 
	  }
	  lock (m_writeQueue.SyncRoot) 
	  {
		m_writeQueue.Clear();
	  }
	}
	
	// private function confirm all the threads has been ended 
	private void close() // Function called in onThread when the socket has been closed
	{
	  // Clears every field connect() checks, so a later connect does not throw.
	  if (m_state == stateDisconnected)
	  {			
		return;
	  }
 
	  if (m_thread != null) m_thread.stop(); 
	  m_thread = null; 
	  m_threadRead = null; 
	  m_threadWrite = null; 
	  m_socket = null; 
	  m_stream = null;
	  
	  m_state = stateDisconnected; 
	  
	  m_error = errorNone;
	}
	
	
	// event callbacks 
	protected virtual void onConnect()
	{
	  eventDelay(eventConnect, this, m_error);
	}
	
	protected virtual void onDisconnect()
	{
	  eventDelay(eventDisconnect, this, m_error);
	}
	
	protected virtual LGSocketData makeReadData(byte[] buffer, int length)
	{
	  LGSocketData data = new LGSocketData();
	  if (!data.load(buffer, length, false))
	  {
		return null;
	  }
	  return data;
	}
	
	protected virtual LGSocketData makeWriteData(byte[] buffer, int length)
	{
	  LGSocketData data = new LGSocketData();
	  if (!data.load(buffer, length, true))
	  {
		return null;
	  }
	  return data;
	}
	
	/// <summary>
	/// Supervisor tick. It waits while read and write threads disagree on running. Once both have
	/// finished it raises onDisconnect and close(); while they run it connects or converts
	/// Connected-but-dropped and Error into a disconnect.
	/// </summary>
	public void onThread(LGThread thread)
	{
	  // Verify if thread number is wrong;
	  if (m_threadRead.isRun() != m_threadWrite.isRun())
	  {
		return;
	  }
	  
	  if (!m_threadRead.isRun())
	  {
		// Verify if the threads has been ended 
		if (m_threadRead.isFinish() && m_threadWrite.isFinish())
		{
			onDisconnect();
			close();
			logMsg("disconnect ok");
		}
		return;
	  }
	  
	  // confirms connection state 
	  if (m_state == stateConnecting && !m_socket.Connected)
	  {
		// The connect happens on this thread, not the caller's. On failure, tryConnect has already
		// queued eventConnect with the error.
		if (!tryConnect())
		{
		  m_error = errorUnknown;
		  
		  disconnect();
		  return;
		}
		
		onConnect(); // event
		
		return;
	  }
	  else if (m_state == stateConnected && !m_socket.Connected) //Handling connection lost
	  {
		m_error = errorUnknown; 
		
		disconnect();
		return;
	  }
	  else if (m_state == stateError) // handling error
	  {
		m_error = errorUnknown;
		
		disconnect();
		return;
	  }
	  
	}
	
	// Handling read events
	public void onThreadRead(LGThread thread)
	{
	  // Reads one message ended by a 0 or 0xFF byte. Bytes 'a','b',0 give n = 2 and buffer "ab\0".
	  // Any exception, including end of stream, moves the socket to Error.
	  if (!isConnect())
	  {
		return;
	  }

	  try // Try to read stream 
	  {
		  BinaryReader r = new BinaryReader(m_stream, Encoding.UTF8);
		  int n = 0; // Tamanho do conteudo recebido no buffer
		  byte chr = r.ReadByte(); // Read characters until reach terminator 
		  
		  while (chr != unchecked((byte)-1) && chr != 0)
		  {
			m_buffer[n] = chr;
			++n;
			chr = r.ReadByte();
		  }
		  
		  int l = n; // Length of buffer 
		  m_buffer[l] = 0; // insert terminator
		  logMsg("m_buffer = " + LGCommon.bytesToString(m_buffer, l));
		  
		  LGSocketData data = makeReadData(m_buffer, l);// Create socket data to buffer
		  if (data != null)
		  {
			lock(m_readQueue.SyncRoot) // Append buffer to reading queue
			{ 
			  string str = LGCommon.bytesToString(data.m_data, l);
			  logMsg("receive " + str.Length + "b\n" + str); // event receive
			  
			  m_readQueue.Enqueue(data); 
			}
		  }
	  }
	  catch (Exception e)
	  {
		m_state = stateError; // Occurs an error in reading stream
		
		logMsg("read error - " + e.Message);
	  }
	}
	
	
	// Handle writing events	
	public void onThreadWrite(LGThread thread)
	{  
	  if (!isConnect())
	  {
		return;
	  }
	  
	  try // try to send 
	  {
		LGSocketData data = null;
		lock(m_writeQueue.SyncRoot) // Retrieve data to write
		{ 
		  // The lock is held only while dequeuing, so write() callers never wait on the network.
		  // Each tick drains the whole queue.
		  data = (m_writeQueue.Count > 0) ? m_writeQueue.Dequeue() as LGSocketData : null; 
		}
		
		while (data != null)
		{
		  logMsg("write " + data.m_data.Length + "b\n" + LGCommon.bytesToString(data.m_data));
		  
		  BinaryWriter w = new BinaryWriter (m_stream, Encoding.UTF8);
		  w.Write(data.m_data);
		  w.Flush(); // Send and clean stream buffer
		  
		  lock(m_writeQueue.SyncRoot) // Retrieve data to write
		  { 
			data = (m_writeQueue.Count > 0) ? m_writeQueue.Dequeue() as LGSocketData : null; 
		  }
		}
	  } 
	  catch (Exception e) // Error when sending
	  {
		m_state = stateError;
		
		logMsg("write error - " + e.Message);
	  }
	}
	
	// reading callbacks
	public LGSocketData read()
	{
	  LGSocketData data = null;
	  lock(m_readQueue.SyncRoot)
	  {
		if (m_readQueue.Count > 0)
		{
		  data = (LGSocketData)m_readQueue.Dequeue();
		}
	  }
	  
	  onRead(data);
	  
	  return data;
	}
	
	protected virtual void onRead(LGSocketData data) {}

	public bool isRead()
	{
	  bool b = false;
	  lock(m_readQueue.SyncRoot)
	  {
		b = m_readQueue.Count > 0;
	  }
	  return b;
	}
	
	// writing callbacks
	public void write(LGSocketData data)
	{
	  // Bytes are written as given; any terminator must already be in data.
	  onWrite(data);
	  
	  lock(m_writeQueue.SyncRoot)
	  {
		m_writeQueue.Enqueue(data);
	  }	  
	}
	
	protected virtual void onWrite(LGSocketData data) {}	
	
	public bool isWrite()
	{
	  bool b = false;
	  lock(m_writeQueue.SyncRoot)
	  {
		b = m_writeQueue.Count > 0;
	  }
	  return b;
	}
	
	// private function that try to connect the socket
	private bool tryConnect()
	{
	  logMsg("connect...");
	  m_state = stateConnecting;

	  try 
	  {
		m_socket.Connect(m_host, m_port);
		
		if (!m_socket.Connected) // Verify if it is connect
		{
		  m_state = stateError;
		  m_error = errorUnknown;
		  
		  logMsg("connect failed");
		  eventDelay(eventConnect, this, m_error);

		  return false; 
		}
		
		m_stream = m_socket.GetStream();
		if (m_stream == null)// Verify if there is a connection
		{
		  m_state = stateError;
		  
		  logMsg("connect failed, invalid stream");
		  return false;
		}
	  }
	  catch (Exception e)// Treating Exceptions
	  {
		m_state = stateError;
		m_error = errorUnknown;
		
		logMsg("connect failed exception " + e.Message);
		eventDelay(eventConnect, this, m_error);
		return false;
	  }
	  
	  m_state = stateConnected;

	  logMsg("connect ok");
	  return true;
	}

	// is*
	public bool isConnect()
	{
	  return m_state == stateConnected;
	}

	public bool isConnecting()
	{
	  return m_state == stateConnecting;
	}
	
	public bool isDisconnecting()
	{
	  return m_state == stateDisconnecting;
	}

	public bool isDisconnect()
	{
	  return m_state == stateDisconnected;
	}
	
	public bool isError()
	{
	  return m_state == stateError;
	}
	
	public bool isShutdown()
	{
	  // True when no connection is active or pending.
	  return m_state == stateNone || m_state == stateError || m_state == stateDisconnected;
	}
	
  }
}
