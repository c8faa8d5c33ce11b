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
	static readonly string[] Suits = { "Spade", "Club", "Diamond", "Heart" };
	static readonly string[] Ranks = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

	// the game as the adapter creates it, without the server's adapter: what it sends goes nowhere
	class Bura : LGABura
	{
		public Bura()
		{
			onCreate();
			m_model.m_adapterHelper = this;
			m_view.m_adapterHelper = this;
			m_view.m_model = m_model;
			m_model.m_view = m_view;
		}
	}

	public void Dispose()
	{
		UnityHost.RethrowExceptions = false;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	static Button NewButton(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<Button>();
	}

	// built inactive, so that the components wake with their fields set, as a prefab's do
	static void RegisterRoot()
	{
		GameObject root = new GameObject("Root") { tag = "Root" };
		root.SetActive(false);
		GameObject table = Child(root, "Table");
		for (int i = 0; i < 8; i++)
			Child(table, "Slot");
		table.AddComponent<DeckController>();
		root.AddComponent<SlotController>();
		TouchScript touch = root.AddComponent<TouchScript>();
		touch.bTurn = NewButton(root, "Turn");
		touch.bCombination = NewButton(root, "Combination");
		root.AddComponent<MenuScript>().bSurrender = NewButton(root, "Surrender");

		GameRevolver revolver = root.AddComponent<GameRevolver>();
		revolver.tCard = Child(root, "Trump").AddComponent<TrumpCard>();
		GameObject panel = Child(root, "Result");
		RVGameResult result = panel.AddComponent<RVGameResult>();
		result.bExit = Child(panel, "Exit");
		result.bClose = Child(panel, "Close");
		result.bAgain = Child(panel, "Again");
		result.bJoin = Child(panel, "Join");
		result.bWatch = Child(panel, "Watch");
		result.bBank = Child(panel, "Bank");
		panel.SetActive(false);
		revolver.result = result;

		revolver.r_places = new List<RVGamePlace>();
		for (int i = 1; i <= 2; i++)
		{
			GameObject seat = Child(root, "Place_" + i);
			if (i == 1)
				seat.tag = "Player";
			PlayerAvatar avatar = seat.AddComponent<PlayerAvatar>();
			avatar.userName = Child(seat, "Name").AddComponent<Text>();
			RVGamePlace place = seat.AddComponent<RVGamePlace>();
			place.glow = seat.AddComponent<Animator>();
			place.timer = Child(seat, "Timer").AddComponent<RoundTimer>();
			place.timer.tTurn = Child(seat, "Turn").AddComponent<Text>();
			place.timer.tGame = Child(seat, "Game").AddComponent<Text>();
			GameObject score = Child(seat, "Score");
			score.AddComponent<Text>();
			place.aScore = score.AddComponent<RVScore>();
			place.aScore.roundScore = Child(seat, "RoundScore").AddComponent<Text>();
			place.player = Child(root, "Player_" + i);
			place.player.AddComponent<HandController>();
			place.cardTrick = Child(root, "Pile_" + i).AddComponent<RVCardTrick>();
			revolver.r_places.Add(place);
		}
		root.SetActive(true);
		revolver.r_places[1].gameObject.SetActive(true);
		UnityHost.RegisterResource("Prefab/Revolver/Root", root);
	}

	// the cards, named <id>_<suit>_<rank> as the game's card ids: (suit-1)*13 + value-1
	static void RegisterScene()
	{
		UnityHost.RegisterScene("GameScene", () =>
		{
			GameObject deck = new GameObject("Deck");
			for (int suit = 0; suit < 4; suit++)
				for (int value = 6; value <= 14; value++)
				{
					GameObject card = Child(deck, (suit * 13 + value - 1) + "_" + Suits[suit] + "_" + Ranks[value - 2]);
					card.tag = "Card";
					card.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
					card.AddComponent<BoxCollider>();
					card.AddComponent<CardController>();
				}
			deck.AddComponent<ArrangeCards>();
			deck.AddComponent<MixCards>();
			deck.AddComponent<RVCardDeck>();
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		});
	}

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
		UnityHost.RegisterResource("Skins/phone/sd/img/flags/c0", new Texture2D(16, 11));
		RegisterRoot();
		RegisterScene();
		RawUser opponent = new RawUser("rv-deal-b");
		LGMTable table = new LGMTable("bkozel2", 1, 7);
		table.m_places.Add(new LGMPlace(1));
		table.m_places.Add(new LGMPlace(2));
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
		int[] order = Enumerable.Range(0, 4).SelectMany(s => Enumerable.Range(5, 9).Select(v => s * 13 + v)).Except(deal).Concat(deal).ToArray();
		for (int i = 0; i < order.Length; i++)
			shuffle.attrAddInt("c" + i, order[i]);
		game.rootGameBegin(null, null);
		game.rootReceive(null, shuffle);
		Transform myHand = me.player.transform, hisHand = other.player.transform;
		Assert.Equal(new[] { 5, 19, 33, 47 }, Ids(myHand));
		Assert.Equal(new[] { 13, 18, 31, 44 }, Ids(hisHand));
		Assert.Equal("Heart", view.tCard.trumpSuit);
		Assert.Equal("30", me.timer.tTurn.text);

		// I lead with a tap: the card lies on my first slot; the relayed turn is taken by the model
		Transform slots = DeckController.instance.transform;
		UnityHost.Click(Card(5).GetComponent<Collider>());
		Assert.True(Host.Run(() => Card(5).parent == slots.GetChild(0)), "the tapped card on the table");
		game.rootReceive(null, Packet("Turn", "cards", "5", "player", 0));
		Assert.Equal(new[] { 19, 33, 47 }, Ids(myHand));
		Assert.Equal("30", other.timer.tTurn.text);

		// his spade A takes the trick: my card is greyed, both go to his pile, his score is 11 and the hands are refilled
		game.rootReceive(null, Packet("Turn", "cards", "13", "player", 1));
		Assert.Equal(slots.GetChild(4), Card(13).parent);
		Assert.NotEqual(Color.white, Card(5).GetComponent<MeshRenderer>().materials[1].color);
		Assert.True(Host.Run(() => Card(5).parent == other.cardTrick.transform && Card(13).parent == other.cardTrick.transform), "the trick on his pile");
		Assert.True(Host.Run(() => other.aScore.GetComponent<Text>().text == "11"), "his score");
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
