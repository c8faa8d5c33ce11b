/*
 * Declares the adapter as the two kinds of game see it. The centralized interface gives the
 * table's ids, bet, fee and run state, and forwards the user's requests: entering, accepting,
 * voting, round answers, turns and dropping. The distributed one adds what a client-run game
 * needs: place lookup by pid, sending data to one user or all, random numbers and shuffles,
 * recovery data, voting submissions with results, and per-place turn and game timers.
 */
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game
{
	// the adapter as a game drives it
	public interface ILGAdapterStandardCentralized
	{
		string handle();
		int roomId();
		int tableId();
		int gameId();
		int gameBet();
		int gameFee();
		bool isGameRun();
		bool isRoundRun();
		void gameLoaded();
		void gameIntention(int intention);
		/// <summary>
		/// Takes the rules as a data node, such as the one LGMGameConvention.saveConvention
		/// returns.
		/// </summary>
		void gameApplyConvention(LGData convention);
		void gamePlayerEnterToPlace();
		void gamePlayerEnterToPlace(int pid);
		void gameWatcherEnter();
		void gameAccept();
		void gameVotingSurrender();
		void gameVotingDraw();
		void gameVotingAccept();
		void gameVotingDecline();
		void gameRoundAccept();
		void gameRoundDecline();
		void gameTurnMake(LGData data);
		void gameDrop();
	}

	// the adapter as a distributed game drives it: the game runs the rules, the adapter carries its data
	public interface ILGAdapterStandardDistributed
	{
		LGMPlace place(int pid);
		void gameSend(LGData data, LGMUser u);
		void gameSendAll(LGData data);
		void gameRandom(int size, int max);
		void gameShuffle(int size);
		void gameSaveRecoverData(LGData data);
		void gameLoadRecoverData();
		void gameVotingMiss(LGData results);
		void gameVotingPlayerDrop(LGData results);
		void gameVotingPlaceDrop(LGMPlace place);
		void gameVotingDraw(LGData results);
		void gameVotingSurrender(LGData results);
		void gameVotingEnd(LGData results);
		void gameVotingRoundEnd(LGData results);
		void gameVotingCustom(LGData data, string subject);
		void gameVotingAccept();
		void gameVotingDecline();
		void gameVotingDrop();
		bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place);
		bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place);
		bool gameStartTimerForPlace(LGMPlace place);
		void gameStopTimerForPlace(LGMPlace place);
		bool gameIsTimerRunningForPlace(LGMPlace place);
		int gameCurrentTurnTimeForPlace(LGMPlace place);
		int gameCurrentGameTimeForPlace(LGMPlace place);
	}
}
