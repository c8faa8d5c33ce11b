using SELSALIO.Models;

namespace SELSALIO.Game
{
	// the adapter as the game scene drives it
	public interface ILGAdapter
	{
		bool createGame(LGMTable table, LGSGame view);
		bool emulateCreationGame(LGMTable table, LGSGame view);
		void sleepGame();
		bool wakeGame();
		void hardButtonPress();
		bool isCreated();
		void showGame();
		void hideGame();
		void destroy(bool down);
		bool isDestroyed();
	}
}
