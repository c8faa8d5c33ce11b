// The second player: the program as Unity runs it for the device, in the room lobby; it joins the table of the given
// player the way the user does, or takes a ticket to the given tournament and accepts its invitation, and plays by
// tapping its cards, and tells what it sees, a line each:
// user <id>, seated <place> or watching <the seats' names>, dealt <card ids>, trick <round score of each place>,
// game_end, balance <cents>, info <the tournament's info panel: title: text>, players <the ids of its table's players>.
// It ends after the given seconds or when its input closes; "exit" leaves the table by the menu's Exit, "again" takes
// the next game by the result panel's Again.
// Usage: BURA_SERVER=127.0.0.1:<port> dotnet Bura.Player.dll <device id> <player id>|tournament=<id> [seconds]
using System;
using System.Linq;
using System.Threading;
using SELSALIO.Common;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Place;

public static class Program
{
	static string s_role = "";

	static void Say(string line)
	{
		Console.WriteLine(line);
	}

	public static int Main(string[] args)
	{
		double seconds = args.Length > 2 ? double.Parse(args[2]) : 120;
		string input = null;
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) input = l; input = "quit"; }) { IsBackground = true }.Start();

		Driver.Start(args[0]);
		Driver.RegisterRevolver();
		LGApplication app = LGApplication.app();
		Driver.Run(() => app.session().isOpen(), 20);
		Say("user " + app.session().id());
		Driver.Lobby();
		LGTournament trn = null;
		if (args[1].StartsWith("tournament="))
		{
			trn = Driver.Tournament();
			Driver.Run(() => GameGUI.instance.tournament == trn);
			Driver.Ticket(int.Parse(args[1].Substring(11)));
		}
		else
			Driver.Run(() => Driver.Join(int.Parse(args[1])), 20);

		string dealt = "", tricks = "", balance = "", info = "", players = "";
		bool ended = false;
		Driver.Run(() =>
		{
			Driver.Play();
			string p = LGSGame.table == null ? "" : "players " + string.Join(",", LGSGame.table.m_players.Select(u => u.m_id));
			if (p != players && p != "") Say(p);
			players = p;
			LGMBura game = Driver.Game();
			if (game != null && game.m_places.Count > 0)
			{
				string role = game.placeMy() != null ? "seated " + game.placeMy().m_id
					: "watching " + string.Join(",", GameRevolver.instance.r_places.Select(s => s.GetComponent<PlayerAvatar>().userName.text));
				if (role != s_role) Say(role);
				s_role = role;
				string hand = string.Join(",", Driver.Hand().Select(c => c.m_id));
				if (dealt == "" && hand != "") Say("dealt " + hand);
				dealt = hand;
				string t = string.Join(",", game.m_places.Select(p => ((LGMBuraPlace)p).m_trick.cardCount()));
				if (t != tricks && t.Split(',').Any(n => n != "0")) Say("trick " + string.Join(",", game.m_places.Select(p => p.m_scoreRound)));
				tricks = t;
				bool end = GameRevolver.instance.result.gameObject.activeSelf;
				if (end && !ended) Say("game_end");
				ended = end;
				if (input == "again" && GameRevolver.instance.result.bAgain.activeSelf) MenuScript.instance.ButtonAgain();
				if (input == "again" && GameRevolver.instance.result.bAgain.activeSelf) input = null;
			}
			string b = "balance " + app.session().balance();
			if (b != balance) Say(b);
			balance = b;
			if (trn != null && trn.tournamentOrder.activeSelf && trn.bAccept.interactable) trn.ButtonAccept();
			string i = trn != null && trn.tournamentInfo.activeSelf ? "info " + trn.tournamentInfoTitle.text + ": " + trn.tournamentInfoDesc.text : "";
			if (i != info && i != "") Say(i);
			info = i;
			if (input == "exit") MenuScript.instance.ButtonExit();
			if (input == "exit") input = null;
			return input == "quit";
		}, seconds);
		UnityEngine.UnityHost.SendApplicationQuit();
		return 0;
	}
}
