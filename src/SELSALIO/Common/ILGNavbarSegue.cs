using SELSALIO.Models;

namespace SELSALIO.Common
{
	// the scene that a table view sends the user on from (to the game or the password)
	public interface ILGNavbarSegue
	{
		/// <summary>
		/// Only open takes a table; the location updates take nothing.
		/// </summary>
		void open(LGMTable table);
		void updateLocationPlayPass();
		void updateLocationWatch();
		void updateLocationWatchPass();
	}
}
