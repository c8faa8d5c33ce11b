using UnityEngine;     
using SELSALIO.Common;
using SELSALIO.Game.Bura;

namespace SELSALIO.Game
{
    public class LGGames : LGObject
    {
    	
        // check if the game with the given name is supported (may be still in development)
        public static bool isSupportedGame(string name)
        {
            // Names match with ordinal, case-sensitive comparison; a null or unknown name returns
            // false.
            if (name == "bkozel2")
                return true;
            
            if (name == "bura")
                return true;
            
            return false;
        }
        
        // the game with the given name using a poker chip meta game? (betting, tournaments, casino)
        public static bool isCasinoGame(string name)
        {
            return false;
        }
        
        // a game which can be played without attributed credits?
        public static bool isOfflineGame(string name)
        {
            // This always returns false, so LGAdapterCreator.adapter returns a standard adapter
            // for every name.
            return false;
        }

        // factory method
        public static LGGameBase createGame(string name)
        {
            // platform not supported/incomplete?
            if (!isSupportedGame(name))
            {
                return null;
            }

            // Both names build the same LGABura game.
            if (name == "bkozel2")
                return new LGABura ();
            
            if (name == "bura")
                return new LGABura();
            
            return null;
        }
        
        // factory method
        public static LGObject createAI(string name)
        {
            // platform not supported/incomplete?
            if (!isSupportedGame(name))
            {
                return null;
            }
			
            // Supported names also get null, so callers must always handle null.
            return null;
        }
        
        // minimum client version supported by server for this game
        // server allows this and newer clients to be connected
        public static string serverVersionForGameWithName(string name)
        {
            if (name == "bkozel2")
                return "1.0";
            
            if (name == "bura")
                return "1.0";
            
            // Unknown names fall back to 1.0 as well.
            return "1.0";
        }

        // server version
        // every game server expects a client with this version
        // an older client is updated (server unchanged) or the server is just killed (server changed)
        public static string clientVersionForGameWithName(string name)
        {
            if (name == "bkozel2")
                return "1.0";

            if (name == "bura")
                return "1.0";

            return "1.0";
        }
        
        // version string used for the game
        // "server version,minimum client version, client version" e.g., 1.3,1.0,1.1
        // a client of version 1.1 < x < 1.3 can play on both, a client 1.0 can play on a server 1.0 only
        public static string versionForGameWithName(string name)
        {
            // The middle field is always the literal 0.0, so every name gives "1.0,0.0,1.0".
            return (serverVersionForGameWithName (name) + ",0.0," + clientVersionForGameWithName(name));
        }
    }
}
