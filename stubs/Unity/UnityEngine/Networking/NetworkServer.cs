// Stand-in for UNet's NetworkServer, NetworkClient and NetworkCRC in host mode: the server and its local client are
// always active; behaviour checksums are not compared.
namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		public static bool active
		{
			get { return true; }
		}
	}

	public static class NetworkClient
	{
		public static bool active
		{
			get { return true; }
		}
	}

	public static class NetworkCRC
	{
		public static void RegisterBehaviour(string name, int channel)
		{
		}
	}
}
