/*
 * Checks the room screen against tables made by other users. Each user is a Raw client on its own
 * socket, speaking the same zero-terminated XML pack protocol as the program. Raw tables are made
 * in /bkozel2/1 before or while the program shows the room. The tests read the collection's
 * current page of six, the pages before and after it, the filters and the table cells. Bets are
 * compared divided by 100, so a bet of 2500 reads as 25.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
	// another user on a socket of its own, speaking the pack protocol as the client does
	sealed class Raw : IDisposable
	{
		/// <summary>
		/// The socket connects at construction, so the server must already be running.
		/// </summary>
		private readonly TcpClient m_tcp = new TcpClient("127.0.0.1", Host.port);
		/// <summary>
		/// Bytes read but not yet parsed; a frame beyond the one answered stays here for the next
		/// Send.
		/// </summary>
		private readonly List<byte> m_in = new List<byte>();
		private int m_id;

		public Raw(string vendor)
		{
			// Every Raw opens a guest session before any other command.
			Send("/session/open", new XElement("user", new XAttribute("guest", 1), new XAttribute("vendor", vendor)));
		}

		// the reply's msg_stc
		public XElement Send(string path, params XElement[] items)
		{
			// Each request gets the next id, which its reply carries back.
			int id = ++m_id;
			string pack = new XElement("pack", new XElement("cmd_cts", new XAttribute("id", id), new XAttribute("path", path), items)).ToString();
			// A zero byte ends each pack.
			m_tcp.GetStream().Write(Encoding.UTF8.GetBytes(pack + "\0"));
			while (true)
			{
				int end;
				// Reads until a whole frame, ended by zero, is buffered.
				while ((end = m_in.IndexOf(0)) < 0)
				{
					byte[] b = new byte[4096];
					int n = m_tcp.GetStream().Read(b, 0, b.Length);
					// A read of zero bytes means the server closed the socket.
					Assert.True(n > 0, "socket open");
					m_in.AddRange(b.Take(n));
				}
				XElement reply = XElement.Parse(Encoding.UTF8.GetString(m_in.Take(end).ToArray())).Element("msg_stc");
				m_in.RemoveRange(0, end + 1);
				// Pushes and replies to other ids are dropped until the reply to this request
				// arrives.
				if (reply != null && (int)reply.Attribute("id") == id)
				{
					return reply;
				}
			}
		}

		// a table of its own in /bkozel2/1, seated at place 1 when sit
		public Raw Make(int places, int bet, bool secret = false, bool sit = false)
		{
			// client_ready at the table path 0 comes before the convention. chpr takes the bet as
			// well, and every table plays to maxscore 2.
			Send("/bkozel2/1/0/client_ready");
			Send("/bkozel2/1/0/apply_convention", new XElement("convention", new XAttribute("places", places),
				new XAttribute("bet", bet), new XAttribute("chpr", bet), new XAttribute("chcn", 1), new XAttribute("ttm", 20),
				new XAttribute("rtm", 60), new XAttribute("private", secret ? 1 : 0), new XAttribute("maxscore", 2)));
			if (sit)
			{
				// pid 1 seats the maker at place 1; without sit, no one is seated.
				Send("/bkozel2/1/0/waiter_to_player", new XElement("place", new XAttribute("pid", 1)));
			}
			return this;
		}

		public void Dispose()
		{
			m_tcp.Close();
		}
	}

	// the room screen as the scene has it
	static RVQuickCollection Lobby(string device)
	{
		Host.Start(device);
		RVQuickCollection collection = Driver.Lobby();
		Assert.True(Host.Run(() => !MenuOnline.instance.modal.activeSelf), "room entered");
		return collection;
	}

	static int[] Bets(List<LGMTable> tables)
	{
		// For example, a bet of 1000 becomes 10.
		return tables.Select(t => t.m_bet / 100).ToArray();
	}

	[Fact]
	public void RoomShowsItsTablesSixAPageByBetFilteredByPlacesAndBet()
	{
		// Counting the private table, the eight bets by 100 are 200, 100, 25, 25, 25 and 10 on the
		// page, with 10, 10 following. The late four-place 2500 table pushes a 25 in and a third
		// 10 out.
		int[][] made = { new[] { 2, 1000 }, new[] { 3, 2500 }, new[] { 2, 2500 }, new[] { 4, 10000 }, new[] { 2, 1000 },
			new[] { 3, 1000 }, new[] { 2, 20000 } };
		Host.StartServer();
		List<Raw> others = made.Select((m, i) => new Raw("lobby-pages-" + i).Make(m[0], m[1])).ToList();
		others.Add(new Raw("lobby-pages-secret").Make(2, 2500, true));
		try
		{
			RVQuickCollection collection = Lobby("lobby-pages");

			Assert.True(Host.Run(() => collection.m_tables.Count == 6));
			Assert.Equal(new[] { 200, 100, 25, 25, 25, 10 }, Bets(collection.m_tables));
			Assert.Equal(new[] { 10, 10 }, Bets(collection.m_tablesAfter));
			Assert.All(collection.places, p => Assert.NotNull(p.GetComponentInChildren<OnlineTable>()));
			Assert.True(DrumBlur.instance.upArrow.activeSelf);

			others.Add(new Raw("lobby-pages-late").Make(4, 2500));
			Assert.True(Host.Run(() => collection.m_tables.Count(t => t.m_places.Count == 4) == 2));
			Assert.Equal(new[] { 200, 100, 25, 25, 25, 25 }, Bets(collection.m_tables));
			Assert.Equal(new[] { 10, 10, 10 }, Bets(collection.m_tablesAfter));

			DrumBlur.instance.ButtonUp();
			// Paging moves the first six into m_tablesBefore and leaves the last three, so only
			// three cells are filled and only the down arrow shows.
			Assert.True(Host.Run(() => collection.m_tables.Count == 3 && collection.places.Count(p => p.childCount > 0) == 3));
			Assert.Equal(6, collection.m_tablesBefore.Count);
			Assert.False(DrumBlur.instance.upArrow.activeSelf);
			Assert.True(DrumBlur.instance.downArrow.activeSelf);

			// two places: five tables, one page, the private one too
			collection.changeFilter(0);
			// Filter 0 keeps the two-place tables: 2500 private, 1000, 2500, 1000 and 20000,
			// sorted as 200, 25, 25, 10, 10.
			Assert.Equal(new[] { 200, 25, 25, 10, 10 }, Bets(collection.m_tables));
			Assert.All(collection.m_tables, t => Assert.Equal(2, t.m_places.Count));
			Assert.Contains(collection.m_tables, t => t.m_private);
			collection.changeFilter(2);
			// Each call steps the bet filter once; after two it shows 25 and keeps only the 2500
			// tables.
			collection.changeFilter(2);
			Assert.Equal(new[] { 25, 25 }, Bets(collection.m_tables));
			Assert.Equal("25", GameLobby.instance.filters[2].text);

			// the filters are kept for the next visit of the room
			collection.gameObject.SetActive(false);
			collection.gameObject.SetActive(true);
			Assert.True(Host.Run(() => collection.m_tables.Count == 2));
			// The states of the three filters survive hiding and showing the collection: 1, 0 and
			// 2.
			Assert.Equal(new[] { 1, 0, 2 }, collection.m_filters.Select(f => f.m_currentStateOfTheContent));
		}
		finally
		{
			others.ForEach(o => o.Dispose());
		}
	}

	[Fact]
	public void RoomFollowsTheTableAnotherUserMakesAndOthersJoinAndLeave()
	{
		RVQuickCollection collection = Lobby("lobby-live");
		Assert.Empty(collection.m_tables);

		using (Raw maker = new Raw("lobby-live-maker"))
		using (Raw second = new Raw("lobby-live-second"))
		using (Raw third = new Raw("lobby-live-third"))
		{
			// Seated at place 1, so one of the two places is taken.
			maker.Make(2, 5000, sit: true);
			Assert.True(Host.Run(() => collection.m_tables.Count == 1));
			// two tables made at once: their room updates come in one frame
			second.Make(3, 1000);
			third.Make(4, 2500);
			// Gives both updates time to arrive before frames are stepped, so they are handled
			// together.
			System.Threading.Thread.Sleep(300);
			Assert.True(Host.Run(() => collection.m_tables.Count == 3));
			// Each cell holds at most one table after the batched updates.
			Assert.All(collection.places, p => Assert.True(p.childCount <= 1));
			LGMTable table = collection.m_tables[0];
			OnlineTable cell = collection.places[0].GetComponentInChildren<OnlineTable>();
			// The bet 5000 shows as 50, and maxscore 2 shows as the points.
			Assert.Equal("50", cell.tCash.text);
			Assert.Equal("2", cell.tPoints.text);

			using (Raw joiner = new Raw("lobby-live-joiner"))
			{
				joiner.Send(table.m_path + "/client_ready");
				// pid -1 asks for any free place; error "0" means the joiner was seated.
				XElement seat = joiner.Send(table.m_path + "/waiter_to_player", new XElement("place", new XAttribute("pid", -1)));
				Assert.Equal("0", (string)seat.Attribute("error"));
				Assert.True(Host.Run(() => cell.players[1].isOn));
				Assert.Equal(0, table.m_placeFree);
			}
			// Closing the joiner's socket frees its place again.
			Assert.True(Host.Run(() => !cell.players[1].isOn));
			Assert.Equal(1, table.m_placeFree);
		}
		// Once every maker's socket is closed, their tables leave the room and the first cell is
		// emptied.
		Assert.True(Host.Run(() => collection.m_tables.Count == 0 && collection.places[0].childCount == 0));
	}

	[Fact]
	public void ChosenTableThatGoesStaysMarkedTillAnotherIsChosen()
	{
		RVQuickCollection collection = Lobby("lobby-chosen");
		using (Raw other = new Raw("lobby-chosen-other").Make(3, 1000))
		{
			Raw maker = new Raw("lobby-chosen-maker").Make(2, 2500);
			Assert.True(Host.Run(() => collection.m_tables.Count == 2));
			// The first cell holds the 2500 table, the higher bet.
			OnlineTable chosen = collection.places[0].GetComponentInChildren<OnlineTable>();
			chosen.ButtonClick();
			Assert.Equal(2500, GameLobby.instance.selectedTable.m_bet);
			Assert.True(GameLobby.instance.buttonJoin.activeSelf);

			maker.Dispose();
			// The gone table stays as a cell marked with the delete icon and still counts among
			// the tables, while Join is hidden.
			Assert.True(Host.Run(() => chosen.deleteIcon.activeSelf));
			Assert.False(GameLobby.instance.buttonJoin.activeSelf);
			Assert.Equal(2, collection.m_tables.Count);

			collection.places[1].GetComponentInChildren<OnlineTable>().ButtonClick();
			Assert.Equal(1000, GameLobby.instance.selectedTable.m_bet);
			// Choosing another table destroys the marked cell, which Unity's null comparison
			// shows, and the gone table leaves the list.
			Assert.True(Host.Run(() => chosen == null));
			Assert.Single(collection.m_tables);
		}
	}

	[Fact]
	public void TableNearestTheBetAdvisedForTheBalanceComesSecond()
	{
		Host.StartServer();
		int[] bets = { 20000, 10000, 2500, 2500, 2500, 1000, 1000 };
		List<Raw> others = bets.Select((b, i) => new Raw("lobby-advice-" + i).Make(2, b)).ToList();
		try
		{
			RVQuickCollection collection = Lobby("lobby-advice");
			// half a percent of 12 000 points: 60, nearer 25 than 100
			using (HttpClient http = new HttpClient())
			{
				// Sets the user's balance on the server to 1200000, the 12 000 points of the
				// comment above.
				string url = "http://127.0.0.1:" + Host.port + "/stand-in/balance?user=" + Host.app.session().id() + "&balance=1200000";
				Assert.True(http.Send(new HttpRequestMessage(HttpMethod.Get, url)).IsSuccessStatusCode);
			}
			Assert.True(Host.Run(() => Host.app.session().balance() == 1200000));
			// Rebuilds the page for the new balance without waiting for a push.
			collection.update();
			// The highest bet comes first, then the tables nearest 60. 25 lies 35 away and 100
			// lies 40, so 100 drops to the next page.
			Assert.Equal(new[] { 200, 25, 25, 25, 10, 10 }, Bets(collection.m_tables));
			Assert.Equal(new[] { 100 }, Bets(collection.m_tablesAfter));
		}
		finally
		{
			others.ForEach(o => o.Dispose());
		}
	}
}
