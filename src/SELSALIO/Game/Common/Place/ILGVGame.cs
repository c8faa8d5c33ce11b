/*
 * Declares the calls a game table view receives: this view's own entry and exit as creator,
 * waiter, player or watcher, and other users arriving and leaving. It also takes offers, per-place
 * votes and outcomes for game and round starts, surrender and draw, as well as turn offers and
 * moves, timeouts, generic voting by subject, raw data and recovery state.
 */
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Data;

namespace SELSALIO.Game.Common.Place
{
	// the view of the game table, as LGMGame and the game drive it
	public interface ILGVGame
	{
		/// <summary>
		/// Both are settable, so the helper and model can be attached after the view exists.
		/// </summary>
		LGGameBase m_adapterHelper { get; set; }
		LGMGame m_model { get; set; }

		void exit();
		void create();
		void destroy();
		void context(LGMGameContext context);
		void enterAsCreator();
		void leaveAsCreator();
		void enterAsWaiter();
		void leaveAsWaiter();
		void enterAsPlayer();
		void leaveAsPlayer();
		void enterAsWatcher();
		void leaveAsWatcher();
		/// <summary>
		/// Unlike the enterAs and leaveAs calls, these name the user concerned and, for players,
		/// the place.
		/// </summary>
		void waiterEnter(LGMGameUser user);
		void waiterLeave(LGMGameUser user);
		void playerEnter(LGMGameUser user, LGMGamePlace place);
		void playerLeave(LGMGameUser user, LGMGamePlace place);
		void watcherEnter(LGMGameUser user);
		void watcherLeave(LGMGameUser user);
		void placeOrder(Dictionary<int, int> order);
		void gameBeginOffer();
		void gameBeginVote(LGMGamePlace place, bool vote);
		void gameBegin(bool begin);
		void gameEnd(LGMGameResult result);
		void roundBeginOffer();
		void roundBeginVote(LGMGamePlace place, bool vote);
		void roundBegin(bool begin);
		void roundEnd(LGMGameRoundResult result);
		void surrenderOffer();
		void surrenderVote(LGMGamePlace place, bool vote);
		void surrender(bool surrender);
		void drawOffer(bool offer);
		void drawVote(LGMGamePlace place, bool vote);
		void draw(bool draw);
		void turnOffers(ArrayList places);
		void turnOffer(LGMGamePlace place);
		void turnMake(bool make);
		void turnMake(bool make, LGMGamePlace place);
		void receive(LGData data);
		void turnTimeIsUpForPlace(LGMGamePlace place);
		void gameTimeIsUpForPlace(LGMGamePlace place);
		void votingStarted(string subject);
		void votingAccept(string subject, LGMGamePlace place);
		void votingSuccessful(string subject);
		void votingFailed(string subject);
		void loadRecoverData(LGData data, bool immediate);
	}
}
