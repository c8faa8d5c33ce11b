/*
 * Declares both sides of a game whose rules run on the server. ILGGameCentralized1 is what the
 * adapter calls: view binding and lifecycle, this client's role changes, and other users joining
 * and leaving. It also carries server results for accept, top, game end and errors, then round and
 * turn events, with many results taking an LGMError first. ILGGameCentralized2 is what the views
 * call to read table data and send requests.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game
{
	// a game whose rules run on the server, as the adapter drives it
	public interface ILGGameCentralized1
	{
		void rootView(LGSGame window);
		void rootCreate(LGAdapterStandard adapter);
		void rootSleep();
		void rootDestroy(bool down);
		void rootShow();
		void rootHide();
		void rootHardButton();
		void rootIntention(int intention);
		void rootCreatorEnter(LGMTable t);
		void rootCreatorLeave(LGMError e);
		void rootWaiterEnter(LGMError error, LGMTable table, LGData data);
		void rootWaiterLeave(LGMError error);
		void rootWatcherEnter(LGMError error, LGMTable table, LGData data);
		void rootWatcherLeave(LGMError error);
		/// <summary>
		/// order comes with each player change, like the argument of ILGVGame.placeOrder.
		/// </summary>
		void rootPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order);
		void rootPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order);
		void rootWaiterAdd(LGMUser waiter);
		void rootWaiterDel(LGMUser waiter);
		void rootPlayerAddToPlace(LGMPlace place, Dictionary<int, int> order);
		void rootPlayerDelFromPlace(LGMPlace place, Dictionary<int, int> order);
		void rootWatcherAdd(LGMUser watcher);
		void rootWatcherDel(LGMUser watcher);
		void rootGameAccept(LGMError error, LGMPlace place);
		void rootTop(LGMError error, LGData top);
		void rootGameEnd(LGData data);
		void rootError(LGMError error);

		void rootRoundOffer();
		void rootRoundAccept(LGMError error, LGMPlace place);
		void rootRoundDecline(LGMError error, LGMPlace place);
		void rootRoundBegin(LGMError error, LGData data);
		void rootRoundEnd(LGData data);
		void rootTurnOffer(LGData data, LGMPlace place);
		/// <summary>
		/// Several places can be offered a turn at once, unlike rootTurnOffer's single place.
		/// </summary>
		void rootTurnOffers(LGData data, List<LGMPlace> places);
		void rootTurnOfferCancel(LGMError error, LGMPlace place);
		void rootTurnMake(LGMError error, LGData data, LGMPlace place);
	}

	// a game whose rules run on the server, as its views drive it
	public interface ILGGameCentralized2
	{
		string gameHandle();
		int roomId();
		int gameId();
		int gameTable();
		int gameBet();
		int gameFee();
		bool isGameRun();
		bool isRoundRun();
		/// <summary>
		/// Here the rules come as a model; the adapter's gameApplyConvention takes a data node.
		/// </summary>
		void gameApplyConvention(LGMGameConvention convention);
		void gamePlayerEnterToPlace();
		void gamePlayerEnterToPlace(int pid);
		void gameWatcherEnter();
		void gameAccept();
		void gameVotingSurrender();
		void gameVotingDraw();
		void gameVotingAccept();
		void gameVotingDecline();
		/// <summary>
		/// Views can only accept a round here; the adapter interface also has gameRoundDecline.
		/// </summary>
		void gameRoundAccept();
		void gameDrop();
	}
}
