/*
 * Declares the calls one place's view receives, the per-place counterpart of ILGVGame: votes and
 * outcomes carry only the bool because the place is the view's own, and it also takes game and
 * round scores.
 */
using System.Collections;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Place
{
	// the view of a place at the table, as LGMGamePlace drives it
	public interface ILGVGamePlace
	{
		/// <summary>
		/// Settable, so the place model can be bound after the view is created.
		/// </summary>
		LGMGamePlace m_model { get; set; }

		void update();
		void create();
		void destroy();
		void enterAsCreator();
		void leaveAsCreator();
		void enterAsWaiter();
		void leaveAsWaiter();
		void enterAsPlayer();
		void leaveAsPlayer();
		void enterAsWatcher();
		void leaveAsWatcher();
		void playerEnter();
		void playerLeave();
		void gameBeginOffer();
		void gameBeginVote(bool vote);
		void gameBegin(bool begin);
		void gameEnd();
		void roundBeginOffer();
		void roundBeginVote(bool vote);
		void roundBegin(bool begin);
		void roundEnd();
		void surrenderOffer();
		void surrenderVote(bool vote);
		void surrender(bool surrender);
		void drawOffer();
		void drawVote(bool vote);
		void draw(bool draw);
		void turnOffer();
		/// <summary>
		/// These overloads take another place or a list of places, as ILGVGame's turn calls do.
		/// </summary>
		void turnOffer(LGMGamePlace place);
		void turnOffers(ArrayList places);
		void turnMake(bool make);
		void turnMake(bool make, LGMGamePlace place);
		void setScoreGame(int score);
		void setScoreRound(int score);
		void receive(LGData data);
		void turnTimeIsUpForPlace();
		void gameTimeIsUpForPlace();
		void votingStarted(string subject);
		void votingAccept(string subject);
		void votingSuccessful(string subject);
		void votingFailed(string subject);
		void loadRecoverData(LGData data, bool immediate);
	}
}
