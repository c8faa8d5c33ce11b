// Stand-in for BestHTTP's TcpClient (BestHTTP.PlatformSupport.TcpClient.General.TcpClient): hands on to
// System.Net.Sockets.TcpClient.
using System.IO;

namespace BestHTTP.PlatformSupport.TcpClient.General
{
	public class TcpClient
	{
		private readonly global::System.Net.Sockets.TcpClient m_client = new global::System.Net.Sockets.TcpClient();

		public TcpClient()
		{
		}

		public bool Connected
		{
			get { return m_client.Connected; }
		}

		public void Connect(string hostname, int port)
		{
			m_client.Connect(hostname, port);
		}

		public Stream GetStream()
		{
			return m_client.GetStream();
		}

		public void Close()
		{
			m_client.Close();
		}
	}
}
