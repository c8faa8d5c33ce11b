// The Bura rules as the table's adapter drives the game: the clients of seats 1 and 2 of a table run in this process.
// The server's table and game commands are not part of this build yet, so the session stays closed (the requests
// wait) and the test relays every game packet to all the clients, as the server's P/game push does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor and Dispose start and stop the
/// host around every test.
/// </summary>
public class RulesTests : IDisposable
{
	/// <summary>
	/// Suits are numbered 1 to 4 and the picture cards take the values 11 to 14, so Card and Points
	/// below can turn a suit and a value into an id and back.
	/// </summary>
	const int S = 1, C = 2, D = 3, H = 4, J = 11, Q = 12, K = 13, A = 14;

	// a seat's view that shows nothing
	public class Blank : DispatchProxy
	{
		/// <summary>
		/// Every call made on a place's view ends here and returns null, so the rules run without
		/// drawing anything.
		/// </summary>
		protected override object Invoke(MethodInfo method, object[] args) { return null; }
	}

	// a client at a seat: the table's adapter and the Bura game it drives (its model in sight), entered as a player as the
	// adapter does
	class Client : LGABura
	{
		public LGMBura model { get { return (LGMBura)m_model; } }

		/// <summary>
		/// Builds a two-place table with users 1 and 2, creates the bura adapter's game on it and
		/// enters this client at the given 1-based seat with the convention's maxscore.
		/// </summary>
		public Client(int seat, int maxscore, LGData recover = null)
		{
			LGMTable table = new LGMTable("bura", 1, 1);
			table.updateTableModelByXmlData(LGData.lgDataFromString("<table places=\"2\" players=\"2\"><users><user id=\"1\" places=\"1\"/><user id=\"2\" places=\"2\"/></users><game/></table>"));
			LGAdapterStandard adapter = (LGAdapterStandard)LGAdapterCreator.adapter("bura");
			adapter.createGame(table, null);
			rootCreate(adapter);
			// The convention's gametype 2 is the type the combination test switches back to after
			// trying type 1.
			LGData data = LGData.lgDataFromString("<table_data><convention places=\"2\" bet=\"100\" ttm=\"20\" rtm=\"60\" gametype=\"2\" rules=\"0\" maxscore=\"" + maxscore + "\"/></table_data>");
			// Recover data goes under a data node of the entry data, so the client is rebuilt from
			// it instead of being dealt.
			if (recover != null)
			{
				data.nodeAdd("data").nodeAdd(recover);
			}
			// Places are zero-based, so seat 1 enters place 0.
			rootPlayerEnter(null, table, table.place(seat - 1), data);
			foreach (LGMGamePlace p in model.m_places)
			{
				p.m_view = DispatchProxy.Create<ILGVGamePlace, Blank>();
			}
			// Only a fresh client begins the game; a recovered one keeps to the state it read, as
			// RecoverDataIsReadBackTheSame checks.
			if (recover == null)
			{
				rootGameBegin(null, null);
			}
		}

		/// <summary>
		/// Zero-based: seat(0) is the place of seat 1 and seat(1) that of seat 2.
		/// </summary>
		public LGMBuraPlace seat(int i) { return (LGMBuraPlace)model.placeAt(i); }
	}

	readonly string m_server = Environment.GetEnvironmentVariable("BURA_SERVER");
	List<Client> m_clients = new List<Client>();

	public RulesTests()
	{
		// Set before Host.Start so the host started here reads it; Dispose puts back the earlier
		// value.
		Environment.SetEnvironmentVariable("BURA_SERVER", "127.0.0.1:1");
		Host.Start("rules", false);
		// the Revolver view's scene objects the rules call (the trick's winner, the recovery), not bound to the games
		UnityHost.RegisterResource("Prefab/Revolver/Root", new GameObject("Root"));
		Driver.Root();
		Driver.Deck();
		UnityHost.Step();
	}

	public void Dispose()
	{
		Host.Stop();
		Environment.SetEnvironmentVariable("BURA_SERVER", m_server);
	}

	/// <summary>
	/// Ids run by suit in blocks of 13: Card(H, 6) = 3 * 13 + 6 - 1 = 44 and Card(S, A) = 0 + 14 -
	/// 1 = 13.
	/// </summary>
	static int Card(int suit, int value) { return (suit - 1) * 13 + value - 1; }

	/// <summary>
	/// Reads the value back from an id: 12 gives (12 - 1) % 13 + 2 = 13, a king worth 4, and 13
	/// gives 14, an ace worth 11; cards below ten count nothing.
	/// </summary>
	static int Points(int id)
	{
		int value = (id - 1) % 13 + 2;
		return value == A ? 11 : value == 10 ? 10 : value == K ? 4 : value == Q ? 3 : value == J ? 2 : 0;
	}

	/// <summary>
	/// Sorted, so two collections compare equal whatever order they hold their cards in.
	/// </summary>
	static string Ids(LGMCardCollection c) { return string.Join(",", c.cards().Select(x => x.m_id).OrderBy(x => x)); }

	// a ShuffleDeck dealing the cards a to seat 1 and b to seat 2 (from the deck's end), then the trump t
	static string Deal(int t, int[] a, int[] b)
	{
		// Removes the chosen cards from a 36-card deck and appends the trump, seat 2's cards and
		// seat 1's cards, so the last three go to seat 1, the three before them to seat 2 and the
		// card before those is the trump.
		List<int> order = LGMCardDeck.deck(36).m_deck.Except(a).Except(b).Where(x => x != t).ToList();
		order.Add(t);
		order.AddRange(b);
		order.AddRange(a);
		return "<ShuffleDeck " + string.Join(" ", order.Select((id, i) => "c" + i + "=\"" + id + "\"")) + "/>";
	}

	/// <summary>
	/// Replaces the clients, so packets relayed afterwards reach only the new pair.
	/// </summary>
	Client[] Seat(int maxscore = 12)
	{
		m_clients = new List<Client> { new Client(1, maxscore), new Client(2, maxscore) };
		return m_clients.ToArray();
	}

	/// <summary>
	/// Each client parses its own copy of the packet, as if each had received it from the server.
	/// </summary>
	void Relay(string packet)
	{
		foreach (Client c in m_clients)
		{
			c.rootReceive(null, LGData.lgDataFromString(packet));
		}
	}

	/// <summary>
	/// The player attribute is the zero-based place, so Turn(0, ...) plays for seat 1.
	/// </summary>
	void Turn(int seat, params int[] cards)
	{
		Relay("<Turn cards=\"" + string.Join(",", cards) + "\" player=\"" + seat + "\"/>");
	}

	// the table, as every client holds it
	static string Table(Client c)
	{
		// Hands and deck are compared as sorted sets, while the field keeps the order its cards
		// were laid in.
		return Ids(c.seat(0).m_hand) + "|" + Ids(c.seat(1).m_hand) + "|" + string.Join(",", c.model.m_field.cards().Select(x => x.m_id))
			+ "|" + Ids(c.model.m_deck) + "|" + c.model.m_trump.m_id + "|" + c.model.current() + "|" + c.model.next();
	}

	[Fact]
	public void ShuffleDeckDealsTheSameOnEveryClient()
	{
		Client[] c = Seat();
		string array = "3,17,29,8,0,22,35,11,26,5,14,31,19,2,27,9,33,20,6,24,13,30,1,16,34,10,23,4,28,15,7,32,21,12,25,18";
		LGData deal = c[0].model.m_deck.shuffleTry(array);
		Relay(deal.toString());

		// Maps each shuffle index back to a deck id: the last three go to seat 1, the three before
		// to seat 2, order[29] is the trump and 29 cards stay in the deck.
		int[] order = array.Split(',').Select(i => LGMCardDeck.deck(36).m_deck[int.Parse(i)]).ToArray();
		Assert.Equal(string.Join(",", order.Skip(33).OrderBy(x => x)), Ids(c[0].seat(0).m_hand));
		Assert.Equal(string.Join(",", order.Skip(30).Take(3).OrderBy(x => x)), Ids(c[0].seat(1).m_hand));
		Assert.Equal(order[29], c[0].model.m_trump.m_id);
		Assert.Equal(29, c[0].model.m_deck.cardCount());
		Assert.Equal(Table(c[0]), Table(c[1]));
		Assert.All(c, x => Assert.Equal((int)LGABuraState.LGABuraStateBidding, x.m_state));
	}

	[Fact]
	public void TrickGoesToTheBeatingCardWithItsPoints()
	{
		Client[] c = Seat();
		Relay(Deal(Card(H, 6), new[] { Card(S, K), Card(C, 7), Card(D, 8) }, new[] { Card(S, A), Card(C, 9), Card(D, 9) }));
		Turn(0, Card(S, K));
		// The ace beats the king of its suit, so seat 2 takes the trick with 4 + 11 = 15 points
		// and leads next, and both hands are filled back to three.
		Turn(1, Card(S, A));

		foreach (Client x in c)
		{
			Assert.Equal(string.Join(",", new[] { Card(S, K), Card(S, A) }.OrderBy(i => i)), Ids(x.seat(1).m_trick));
			Assert.Equal(15, x.seat(1).m_scoreRound);
			Assert.Equal(1, x.model.next());
			Assert.Equal(3, x.seat(0).m_hand.cardCount());
			Assert.Equal(3, x.seat(1).m_hand.cardCount());
		}
		Assert.Equal(Table(c[0]), Table(c[1]));
	}

	[Fact]
	public void TurnsOutOfTheLegalMovesAreRefused()
	{
		Client[] c = Seat();
		Relay(Deal(Card(H, 6), new[] { Card(S, 7), Card(C, 7), Card(D, 8) }, new[] { Card(S, A), Card(S, 9), Card(D, 9) }));
		string dealt = Table(c[0]);

		Turn(1, Card(S, 9));                  // not its turn
		Turn(0, Card(S, A));                  // not in its hand
		Turn(0, Card(S, 7), Card(C, 7));      // two suits
		// None of the three refused turns changed anything on the table.
		Assert.Equal(dealt, Table(c[0]));

		Turn(0, Card(S, 7));
		Turn(1, Card(S, 9), Card(D, 9));      // two cards on one
		Assert.Equal(Card(S, 7), c[0].model.m_field.cardAt(0).m_id);
		// The refused answer leaves the lead on the field and seat 2 still to move.
		Assert.Equal(1, c[0].model.next());

		Turn(1, Card(S, 9));
		Assert.Equal(0, c[0].model.m_field.cardCount());
		Assert.Equal(Table(c[0]), Table(c[1]));
	}

	[Fact]
	public void EveryCardOfTheAnswerMustBeat()
	{
		int[] lead = { Card(S, 7), Card(S, K), Card(D, 8) };
		Client[] c = Seat();
		Relay(Deal(Card(H, 6), lead, new[] { Card(S, 8), Card(S, 9), Card(H, 7) }));
		Turn(0, Card(S, 7), Card(S, K));
		Turn(1, Card(S, 8), Card(S, 9));      // the 9 does not beat the king
		// The trick stays with the leader, who gets the king's 4 points (7, 8 and 9 count nothing)
		// and leads again.
		Assert.Equal(4, c[0].seat(0).m_scoreRound);
		Assert.Equal(0, c[0].model.next());

		c = Seat();
		Relay(Deal(Card(H, 6), lead, new[] { Card(S, 8), Card(H, 7), Card(C, 6) }));
		Turn(0, Card(S, 7), Card(S, K));
		Turn(1, Card(S, 8), Card(H, 7));      // the 8 over the 7, a trump over the king
		// Both cards beat, so the same 4 points go to seat 2, which leads next.
		Assert.Equal(4, c[0].seat(1).m_scoreRound);
		Assert.Equal(1, c[0].model.next());
	}

	[Fact]
	public void RoundEndCountsThePointsAndThePenalties()
	{
		Client[] c = Seat();
		Relay(c[0].model.m_deck.shuffleTry("3,17,29,8,0,22,35,11,26,5,14,31,19,2,27,9,33,20,6,24,13,30,1,16,34,10,23,4,28,15,7,32,21,12,25,18").toString());
		// Each turn plays the first legal move of the player to move until the round leaves
		// bidding; 60 only bounds the loop.
		for (int n = 0; n < 60 && c[0].m_state == (int)LGABuraState.LGABuraStateBidding; n++)
		{
			Turn(c[0].model.next(), c[0].model.getAvail()[0].ToArray());
		}

		Assert.Equal((int)LGABuraState.LGABuraStateNextRoundBegun, c[0].m_state);
		Assert.Equal(Table(c[0]), Table(c[1]));
		LGMBuraPlace[] seats = { c[1].seat(0), c[1].seat(1) };
		// The 36 cards hold 120 points: per suit 11 + 10 + 4 + 3 + 2 = 30, times four.
		Assert.Equal(120, seats.Sum(s => s.m_scoreRound));
		foreach (LGMBuraPlace s in seats)
		{
			Assert.Equal(s.m_trick.cards().Sum(x => Points(x.m_id)), s.m_scoreRound);
			int most = seats.Max(x => x.m_scoreRound);
			// Penalty: 0 for the seat with the most, 6 for one with no points, 2 above 30 and 4
			// otherwise.
			Assert.Equal(s.m_scoreRound == most ? 0 : s.m_scoreRound == 0 ? 6 : s.m_scoreRound > 30 ? 2 : 4, s.m_scoreGame);
		}
	}

	[Fact]
	public void TheFourCombinationsAreFoundAndPlayed()
	{
		Client[] c = Seat();
		int[] spades = { Card(S, 6), Card(S, 7), Card(S, Q) };
		Relay(Deal(Card(H, 8), spades, new[] { Card(H, 6), Card(H, 7), Card(H, Q) }));
		LGMBura m = c[0].model;
		// A null result, no combination, reads as 0; otherwise the first entry is the
		// combination's number.
		Func<int[], int> combo = ids => { List<int> r = m.isInCombo(ids.Select(LGMCard.card).ToList()); return r == null ? 0 : r[0]; };

		Assert.Equal(1, combo(new[] { Card(H, 6), Card(H, 7), Card(H, Q) }));      // trumps
		Assert.Equal(2, combo(spades));                                               // one suit
		Assert.Equal(4, combo(new[] { Card(H, 10), Card(S, A), Card(C, 10) }));     // tens and aces with a trump
		Assert.Equal(0, combo(new[] { Card(S, 10), Card(S, A), Card(C, 10) }));
		Assert.Equal(0, combo(new[] { Card(S, 6), Card(C, 7), Card(D, Q) }));
		// Combination 3 is checked under game type 1, then the convention's type 2 is set back.
		m.gameTypeSet(1);
		Assert.Equal(3, combo(new[] { Card(H, A), Card(S, A), Card(C, A), Card(D, 6) })); // aces with the trump ace
		m.gameTypeSet(2);

		Relay("<Combo cards=\"0,2," + string.Join(",", spades.Select(i => -i)) + "\" combo=\"2\" player=\"0\"/>");
		foreach (Client x in c)
		{
			Assert.Equal(0, x.seat(0).m_hand.cardCount());
			// All three spades have left seat 1's hand and lie at field positions 0, 2 and 4 on
			// every client.
			Assert.Equal(spades, new[] { 0, 2, 4 }.Select(i => x.model.m_field.cardAt(i).m_id));
			Assert.Equal(1, x.model.next());
		}
	}

	[Fact]
	public void RecoverDataIsReadBackTheSame()
	{
		Client[] c = Seat();
		Relay(Deal(Card(H, 6), new[] { Card(S, K), Card(C, 7), Card(D, 8) }, new[] { Card(S, A), Card(C, 9), Card(D, 9) }));
		Turn(0, Card(S, K));

		// A seat-1 client built from client 0's recover data after the lead, without beginning a
		// game, must hold the same table and the same legal moves.
		Client late = new Client(1, 12, c[0].model.saveRecoverData(LGData.lgData("RecoverData")));
		Assert.Equal(Table(c[0]), Table(late));
		Assert.Equal(string.Join(";", c[0].model.getAvail().Select(a => string.Join(",", a))), string.Join(";", late.model.getAvail().Select(a => string.Join(",", a))));

		// Added only now so the answer is relayed to it as well.
		m_clients.Add(late);
		Turn(1, Card(S, A));
		Assert.Equal(Table(c[0]), Table(late));
		Assert.Equal(15, late.seat(1).m_scoreRound);
	}
}
