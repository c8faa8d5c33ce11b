// The tests' host: starts the stand-in game server once per run on a free port, and starts the program as Unity would
// (a root GameObject with LGRoot and the uGUI objects the code looks up) on the Unity stand-in's frame loop.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using UnityEngine;
using SELSALIO.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
	private static Process s_server;

	public static int port { get; private set; }

	public static LGApplication app
	{
		get { return LGApplication.app(); }
	}

	public static void StartServer()
	{
		// Only the first call starts a server; later calls keep it and its port for the rest of
		// the run.
		if (s_server != null)
		{
			return;
		}

		// Port 0 lets the system pick a free port; the listener is stopped at once so the server
		// can bind that port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();

		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Server.dll") + " " + port + " " + Environment.ProcessId);
		info.RedirectStandardOutput = true;
		s_server = Process.Start(info);
		// Blocks until the server's first line starts with "listening", so no client connects
		// before it binds.
		Assert.StartsWith("listening", s_server.StandardOutput.ReadLine());
		// Drains the rest of the server's output so it never blocks writing to a full pipe.
		new Thread(() => s_server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
		Environment.SetEnvironmentVariable("BURA_SERVER", "127.0.0.1:" + port);
	}

	// starts the program for the device; with server, waits until its session is open
	public static GameObject Start(string device, bool server = true)
	{
		// Quits and resets whatever a previous test left on the frame loop.
		Stop();
		if (server)
		{
			StartServer();
		}

		GameObject root = Driver.Start(device);
		if (server)
		{
			Assert.True(Run(() => app.session().isOpen()), "session open");
		}
		return root;
	}

	public static void Stop()
	{
		UnityHost.SendApplicationQuit();
		UnityHost.Reset();
	}

	// steps frames until done() or the time is out
	public static bool Run(Func<bool> done, double seconds = 10)
	{
		return Driver.Run(done, seconds);
	}
}
