using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game
{
	public class LGAdapterCreator : LGObject
    {
		public static ILGAdapter adapter(string gameName)
        {
        	// Callers must accept null here, but isOfflineGame always returns false, so this
        	// branch never runs.
        	if (LGGames.isOfflineGame (gameName))
        		// offline game does not need an adapter to server
        		return null;
        	
        	// create an adapter based on service
        	return new LGAdapterStandard (gameName);
        }
    }
}
