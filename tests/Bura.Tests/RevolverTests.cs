// The online game's view of the Revolver skin: the host provides Prefab/Revolver/Root (the game view, two seats with
// their hands and piles, the table slots, the trump, the menus) and the scene GameScene (the 36 cards), the Bura game
// gets the table and the packets as the server would relay them, and the user plays by tapping his cards.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Bura;
using SELSALIO.Models;
using Xunit;

public class RevolverTests : IDisposable
{
	// the game as the adapter creates it, without the server's adapter: what it sends goes nowhere
	class Bura : LGABura
	{
		/// <summary>
		/// After onCreate, the model and the view are wired to each other, with the game as the
		/// adapter helper of both.
		/// </summary>
		public Bura()
		{
			onCreate();
			m_model.m_adapterHelper = this;
			m_view.m_adapterHelper = this;
			m_view.m_model = m_model;
			m_model.m_view = m_view;
		}
	}

	/// <summary>
	/// Turned on by the test; put back so later tests don't rethrow the host's exceptions.
	/// </summary>
	public void Dispose()
	{
		UnityHost.RethrowExceptions = false;
	}

	/// <summary>
	/// attrs alternate name and value, so their count must be even.
	/// </summary>
	static LGData Packet(string name, params object[] attrs)
	{
		LGData data = LGData.lgData(name);
		for (int i = 0; i < attrs.Length; i += 2)
			data.attrAdd((string)attrs[i], attrs[i + 1].ToString());
		return data;
	}

	static Transform Card(int id)
	{
		return MixCards.instance.cards[id];
	}

	static int[] Ids(Transform parent)
	{
		return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).GetComponent<CardController>().m_model.m_id).ToArray();
	}

	[Fact]
	public void DealAndTrickFollowTheModel()
	{
		Host.Start("rv-deal");
		UnityHost.RethrowExceptions = true;
		Driver.RegisterRevolver();
		RawUser opponent = new RawUser("rv-deal-b");
		LGMTable table = new LGMTable("bkozel2", 1, 7);
		table.m_places.Add(new LGMPlace(1));
		table.m_places.Add(new LGMPlace(2));
		// Seat 1 is this program's session and seat 2 the raw opponent.
		table.playerAdd(Host.app.session().id(), 1);
		table.playerAdd(opponent.id, 2);
		LGSGame.table = table;

		Bura game = new Bura();
		GameRevolver view = GameRevolver.instance;
		Assert.True(Host.Run(() => view.deck != null), "the deck is in the scene");
		LGData data = Packet("table");
		data.nodeAdd(Packet("convention", "places", 2, "bet", 100, "ttm", 30, "rtm", 300, "gametype", 1, "rules", 0, "maxscore", 12));
		game.rootPlayerEnter(null, table, table.place(0), data);
		RVGamePlace me = view.r_places[0], other = view.r_places[1];
		Assert.True(Host.Run(() => other.gameObject.activeSelf), "the opponent's seat");

		// I get the club 7, heart 9, spade 6, diamond 8; he the heart 6, spade A, diamond 6, club 6; the heart K is trump;
		// then I draw the spade K, he the spade Q
		int[] deal = { 11, 12, 51, 18, 31, 13, 44, 33, 5, 47, 19 };
		LGData shuffle = Packet("ShuffleDeck");
		// The 36 ids s*13+v for v 5 to 13 in four suits, without the deal, then the deal at the
		// end: the cards are dealt from the end.
		int[] order = Enumerable.Range(0, 4).SelectMany(s => Enumerable.Range(5, 9).Select(v => s * 13 + v)).Except(deal).Concat(deal).ToArray();
		for (int i = 0; i < order.Length; i++)
			shuffle.attrAddInt("c" + i, order[i]);
		game.rootGameBegin(null, null);
		game.rootReceive(null, shuffle);
		Transform myHand = me.player.transform, hisHand = other.player.transform;
		Assert.Equal(new[] { 5, 19, 33, 47 }, Ids(myHand));
		Assert.Equal(new[] { 13, 18, 31, 44 }, Ids(hisHand));
		Assert.Equal("Heart", view.tCard.trumpSuit);
		// The convention's ttm of 30.
		Assert.Equal("30", me.timer.tTurn.text);

		// I lead with a tap: the card lies on my first slot; the relayed turn is taken by the model
		Transform slots = DeckController.instance.transform;
		UnityHost.Click(Card(5).GetComponent<Collider>());
		Assert.True(Host.Run(() => Card(5).parent == slots.GetChild(0)), "the tapped card on the table");
		// Player 0 is my seat. The tap alone moved the card; the relayed turn is what the model
		// takes.
		game.rootReceive(null, Packet("Turn", "cards", "5", "player", 0));
		Assert.Equal(new[] { 19, 33, 47 }, Ids(myHand));
		Assert.Equal("30", other.timer.tTurn.text);

		// his spade A takes the trick: my card is greyed, both go to his pile, his score is 11 and the hands are refilled
		game.rootReceive(null, Packet("Turn", "cards", "13", "player", 1));
		Assert.Equal(slots.GetChild(4), Card(13).parent);
		Assert.NotEqual(Color.white, Card(5).GetComponent<MeshRenderer>().materials[1].color);
		Assert.True(Host.Run(() => Card(5).parent == other.cardTrick.transform && Card(13).parent == other.cardTrick.transform), "the trick on his pile");
		// 11 for his ace and 0 for my six.
		Assert.True(Host.Run(() => other.aScore.GetComponent<Text>().text == "11"), "his score");
		// The refills, 12 mine and 11 his, are the next cards from the order's end.
		Assert.Equal(new[] { 12, 19, 33, 47 }, Ids(myHand));
		Assert.Equal(new[] { 11, 18, 31, 44 }, Ids(hisHand));
		Assert.True(view.endRound);

		// the game ends: the result panel; the next game offered: again or leave
		game.rootGameEnd(Packet("table"));
		Assert.True(view.result.bClose.activeSelf);
		Assert.False(MenuScript.instance.bSurrender.interactable);
		game.rootGameOffer(null);
		Assert.True(view.result.bAgain.activeSelf && view.result.bExit.activeSelf);
	}
}
