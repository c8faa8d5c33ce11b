// The stand-in for the game server: entry point. Takes the port, fills the command and HTTP route tables
// from each area and serves both protocols on 127.0.0.1:<port>. With a process id after the port (a test host's),
// it ends when that process ends.
namespace StandIn;

static class Program
{
	public static int Port;

	static int Main(string[] args)
	{
		if (args.Length < 1 || !int.TryParse(args[0], out Port) || Port < 1 || Port > 65535)
		{
			Console.Error.WriteLine("usage: Server <port> [parent pid]");
			return 2;
		}
		if (args.Length > 1)
		{
			var parent = System.Diagnostics.Process.GetProcessById(int.Parse(args[1]));
			new Thread(() => { parent.WaitForExit(); Environment.Exit(0); }) { IsBackground = true }.Start();
		}

		Session.Register(Net.Commands);
		Contacts.Register(Net.Commands);
		Chat.Register(Net.Commands);
		Lobby.Register(Net.Commands);
		Table.Register(Net.Routes);
		Users.Register(Net.Commands);
		Awards.Register(Net.Commands);
		Web.Register(Net.Routes);
		News.Register(Net.Routes);
		Tournament.Register(Net.Routes);
		Bank.Register(Net.Commands, Net.Routes);

		Net.Run(Port);
		return 0;
	}
}
