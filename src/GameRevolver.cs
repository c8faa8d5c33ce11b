using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;

// the online game table of the Revolver skin: the seats, the deck, the trump, the table and the result panel
public class GameRevolver : MonoBehaviour, ILGVGame
{
	public static GameRevolver instance;

	public List<RVGamePlace> r_places;			// the seats, mine first
	public RVCardDeck deck;
	public TrumpCard tCard;
	public RVGameResult result;

	[HideInInspector] public ILGVCardCollection myCollection;
	[HideInInspector] public bool endRound;		// no trick on the table: the next cards laid are a lead

	public LGGameBase m_adapterHelper { get; set; }
	public LGMGame m_model { get; set; }

	void Awake()
	{
		instance = this;
	}

	public bool IsMyTurn()
	{
		return m_model.placeMy() != null && m_model.placeMy().isTurn();
	}

	// every card back in the deck, the table empty
	public void ClearScene()
	{
		MixCards.instance.Reset();
		endRound = true;
	}

	public void UpdateResult()
	{
		if (result.gameObject.activeSelf) result.update(false);
	}

	// the seats to the places, mine first, and the deck, trump and table to the game
	public void create()
	{
		LGMBura bura = m_model as LGMBura;
		int count = m_model.placeCount();
		int my = m_adapterHelper.m_myPlace != 0 ? m_adapterHelper.m_myPlace : 1;

		GameController.isWatcher = m_model.placeMy() == null;
		r_places[0].tag = GameController.isWatcher ? "Untagged" : "Player";		// a watcher's first seat is a player's, not his own
		RVMath.placeCount = count;

		deck.m_model = bura.m_deck;
		bura.m_deck.m_view = deck;
		tCard.m_model = bura.m_trump;
		bura.m_trump.m_view = tCard;
		bura.m_field.m_view = DeckController.instance;

		foreach (LGMGamePlace p in m_model.m_places)
		{
			RVGamePlace view = r_places[(p.m_id - my + count) % count];
			view.m_game = this;
			view.m_model = p;
			view.create();
		}

		LGApplication.app().manager().eventSign(this, "bura_turn_endRevolver", onTurnEnd);
	}

	private void onTurnEnd(LGEvent e)
	{
		endRound = true;
	}

	public void destroy()
	{
		LGApplication.app().manager().eventUnsignAll(this);
	}

	public void exit()
	{
		m_adapterHelper.gameDrop();
	}

	public void context(LGMGameContext context) { }

	public void enterAsCreator() { }
	public void leaveAsCreator() { }

	public void enterAsWaiter()
	{
		create();
	}

	public void leaveAsWaiter() { }

	public void enterAsPlayer()
	{
		create();
	}

	public void leaveAsPlayer() { }

	public void enterAsWatcher()
	{
		GameController.isWatcher = true;
	}

	public void leaveAsWatcher() { }

	public void waiterEnter(LGMGameUser user) { }
	public void waiterLeave(LGMGameUser user) { }
	public void playerEnter(LGMGameUser user, LGMGamePlace place) { }
	public void playerLeave(LGMGameUser user, LGMGamePlace place) { }
	public void watcherEnter(LGMGameUser user) { }
	public void watcherLeave(LGMGameUser user) { }

	public void placeOrder(Dictionary<int, int> order)
	{
		foreach (RVGamePlace p in r_places)
		{
			if (p.m_model != null) p.destroy();
		}
		create();
	}

	// the first game starts at once; after a game the result panel offers the next one
	public void gameBeginOffer()
	{
		if (result.gameObject.activeSelf) result.update(true);
		else m_adapterHelper.gameAccept();
	}

	public void gameBeginVote(LGMGamePlace place, bool vote) { }

	public void gameBegin(bool begin)
	{
		ClearScene();
		result.gameObject.SetActive(false);
		MenuScript.instance.bSurrender.interactable = true;
	}

	public void gameEnd(LGMGameResult gameResult)
	{
		result.gameObject.SetActive(true);
	}

	public void roundBeginOffer()
	{
		m_adapterHelper.gameVotingAccept();
	}

	public void roundBeginVote(LGMGamePlace place, bool vote) { }

	public void roundBegin(bool begin)
	{
		ClearScene();
	}

	public void roundEnd(LGMGameRoundResult roundResult) { }

	public void surrenderOffer() { }
	public void surrenderVote(LGMGamePlace place, bool vote) { }
	public void surrender(bool surrender) { }
	public void drawOffer(bool offer) { }
	public void drawVote(LGMGamePlace place, bool vote) { }
	public void draw(bool draw) { }

	public void turnOffers(ArrayList places) { }
	public void turnOffer(LGMGamePlace place) { }
	public void turnMake(bool make) { }
	public void turnMake(bool make, LGMGamePlace place) { }

	// a combination laid on the table takes back the cards of the lead I was laying
	public void receive(LGData data)
	{
		if (!DeckController.instance.isCombo) return;
		DeckController.instance.isCombo = false;
		r_places[0].CancelTurn();
	}

	public void turnTimeIsUpForPlace(LGMGamePlace place) { }
	public void gameTimeIsUpForPlace(LGMGamePlace place) { }

	public void votingStarted(string subject) { }
	public void votingAccept(string subject, LGMGamePlace place) { }
	public void votingSuccessful(string subject) { }
	public void votingFailed(string subject) { }

	// the recovered cards to the scene's cards (the deck's as they come back to it), laid as the moves lay them: the hands,
	// the table (a lead there waits for its answer) and the cards of this deal in the piles
	public void loadRecoverData(LGData data, bool immediate)
	{
		foreach (LGMGamePlace p in m_model.m_places)
		{
			Lay(((LGMBuraPlace)p).m_hand, true);
			Lay(((LGMBuraPlace)p).m_trick, false);
		}
		Lay((m_model as LGMBura).m_field, true);
	}

	// bind: the cards are new to the scene; else only the cards whose scene cards are still theirs are laid
	void Lay(LGMCardCollection cards, bool bind)
	{
		for (int i = 0; i < cards.cardCount(); i++)
		{
			LGMCard c = cards.cardAt(i);
			if (bind && !c.m_gap) MixCards.instance.SetPos(c);
			if (c.m_view != null && (c.m_view as CardController).m_model == c) c.m_view.move(null, cards.m_view, i, 0);
		}
	}
}
