/*
 * Declares both sides of a game whose rules run on each client. ILGGameDistributed1 repeats the
 * lifecycle, role and membership callbacks of the centralized form. In place of round and turn
 * events, it delivers the pieces a client-run game builds on: per-place timeouts, saved and loaded
 * recovery data, data received from others, and random numbers and shuffles as strings. It also
 * delivers votes with approval, outcome kinds, per-place answers, close and drop.
 * ILGGameDistributed2 is the view side, matching ILGGameCentralized2 without round acceptance.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game
{
	// a game whose rules run on every client, as the adapter drives it
	public interface ILGGameDistributed1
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

		void rootTurnTimeIsUpForPlace(LGMPlace place);
		void rootGameTimeIsUpForPlace(LGMPlace place);
		/// <summary>
		/// The save reports back an int, not the data.
		/// </summary>
		void rootSaveRecoverData(LGMError error, int sid);
		void rootLoadRecoverData(LGMError error, LGData data);
		void rootReceive(LGMError error, LGData data);
		void rootRandom(LGMError error, string data);
		/// <summary>
		/// The shuffle result is a string; LGMCardDeck.shuffleTry turns a comma list of deck
		/// indices into a card order.
		/// </summary>
		void rootShuffle(LGMError error, string data);
		void rootVotingRequestApproved(LGMError error);
		void rootVotingMiss(LGData data);
		void rootVotingPlayerDrop(LGData data);
		void rootVotingPlaceDrop(LGMPlace place);
		void rootVotingDraw(LGData data);
		void rootVotingSurrender(LGData data);
		void rootVotingFinish(LGData data);
		void rootVotingRoundEnd(LGData data);
		void rootVotingRoundBegin();
		void rootVotingAccept(LGMError error, LGMPlace place);
		void rootVotingDecline(LGMError error, LGMPlace place);
		/// <summary>
		/// A vote closes with an int result, unlike the outcome calls above that carry data.
		/// </summary>
		void rootVotingClose(int result);
		void rootVotingDrop(LGMError error);
	}

	// a game whose rules run on every client, as its views drive it
	public interface ILGGameDistributed2
	{
		string gameHandle();
		int roomId();
		int gameId();
		int gameTable();
		int gameBet();
		int gameFee();
		bool isGameRun();
		bool isRoundRun();
		void gameApplyConvention(LGMGameConvention convention);
		void gamePlayerEnterToPlace();
		void gamePlayerEnterToPlace(int pid);
		void gameWatcherEnter();
		void gameAccept();
		void gameVotingSurrender();
		void gameVotingDraw();
		void gameVotingAccept();
		void gameVotingDecline();
		void gameDrop();
	}
}
