// The stand-in for the game server: entry point. Takes the port, fills the command and HTTP route tables
// from each area (Session, Contacts, Users, Awards, Web) and serves both protocols on 127.0.0.1:<port>.
namespace StandIn;

static class Program
{
	public static int Port;

	static int Main(string[] args)
	{
		if (args.Length < 1 || !int.TryParse(args[0], out Port) || Port < 1 || Port > 65535)
		{
			Console.Error.WriteLine("usage: Server <port>");
			return 2;
		}

		Session.Register(Net.Commands);
		Contacts.Register(Net.Commands);
		Chat.Register(Net.Commands);
		Lobby.Register(Net.Commands);
		Table.Register();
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
