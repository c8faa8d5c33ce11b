// The example: does Unity's part for the program. It builds the scene's root GameObject with LGRoot (and the uGUI
// GameGUI/MenuOnline the code looks up), then runs the Unity stand-in's frame loop until Ctrl+C or the given seconds.
// Usage: BURA_SERVER=127.0.0.1:<port> dotnet run --project example -- [seconds] [device id]
using System;
using System.Diagnostics;
using System.Threading;

using UnityEngine;
using SELSALIO.Common;

public static class Program
{
	public static int Main(string[] args)
	{
		double seconds = args.Length > 0 ? double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 0;
		if (args.Length > 1)
		{
			UnityHost.DeviceUniqueIdentifier = args[1];
		}

		bool stop = false;
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };

		GameObject root = new GameObject("Root");
		root.AddComponent<GameGUI>();
		root.AddComponent<MenuOnline>();
		root.AddComponent<LGRoot>();

		Stopwatch clock = Stopwatch.StartNew();
		while (!stop && !UnityHost.QuitRequested && (seconds <= 0 || clock.Elapsed.TotalSeconds < seconds))
		{
			UnityHost.Step();
			Thread.Sleep(15);
		}

		UnityHost.SendApplicationQuit();
		UnityHost.Step();
		return 0;
	}
}
