// A Bura game through the server between two programs: the user here makes a table in the room (the creation form)
// and plays by tapping his cards on the Revolver view; the other user is a second process (Bura.Player) that joins the
// table from the lobby and plays the same way.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Card;
using Xunit;

public class GameTests : IDisposable
{
	// the other program and the lines it says
	class Player : IDisposable
	{
		readonly Process m_process;
		public readonly BlockingCollection<string> lines = new BlockingCollection<string>();

		public Player(string device, int table)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Bura.Player.dll") + " " + device + " " + table);
			info.RedirectStandardOutput = true;
			info.RedirectStandardInput = true;
			m_process = Process.Start(info);
			m_process.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
			m_process.BeginOutputReadLine();
		}

		public void Tell(string line)
		{
			m_process.StandardInput.WriteLine(line);
		}

		// the first line beginning so, while this program goes on
		public string Said(string start, double seconds = 30)
		{
			string found = null;
			Host.Run(() => { Driver.Play(); string l; while (found == null && lines.TryTake(out l)) if (l.StartsWith(start)) found = l; return found != null; }, seconds);
			Assert.True(found != null, "said " + start);
			return found;
		}

		public void Dispose()
		{
			m_process.Kill();
			m_process.WaitForExit();
		}
	}

	Player m_other;

	public void Dispose()
	{
		if (m_other != null) m_other.Dispose();
	}

	// the user makes a table of two places in the room, played to 2 points for bets of 10, and the other joins it
	LGMBura Begin(string device)
	{
		Host.Start(device);
		Driver.RegisterRevolver();
		GameSceneTests.RegisterForm();
		Driver.Lobby();
		Assert.True(Host.Run(() => !MenuOnline.instance.modal.activeSelf), "room entered");
		RVQuick.instance.ShowRoom(true);
		LGVBKozelConvention form = null;
		Assert.True(Host.Run(() => (form = UnityEngine.Object.FindObjectOfType<LGVBKozelConvention>()) != null && form.bet.options.Count > 0), "form shown");
		form.playersNum.captionText.text = "2";
		form.penalty.captionText.text = "2";
		form.bet.value = 0;
		form.ButtonCreate();
		Assert.True(Host.Run(() => Driver.Game() != null && Driver.Game().placeMy() != null), "seated");

		m_other = new Player(device + "-other", Host.app.session().id());
		Assert.Equal("seated 2", m_other.Said("seated"));
		Assert.True(Host.Run(() => Driver.Hand().Count > 0, 20), "dealt");
		return Driver.Game();
	}

	[Fact]
	public void TwoProgramsPlayAGameThroughTheServerToItsEnd()
	{
		LGMBura game = Begin("game-two");
		long balance = Host.app.session().balance();
		string dealt = m_other.Said("dealt");
		Assert.Equal(string.Join(",", ((LGMBuraPlace)game.placeAt(1)).m_hand.cards().Select(c => c.m_id)), dealt.Substring(6));
		m_other.Said("trick");
		Assert.True(Host.Run(() => { Driver.Play(); return GameRevolver.instance.result.gameObject.activeSelf; }, 120), "game end");
		m_other.Said("game_end");
	}
}
