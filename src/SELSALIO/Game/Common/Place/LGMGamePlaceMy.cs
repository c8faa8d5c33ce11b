/*
 * A seat subclass that adds nothing, passing both constructors straight to LGMGamePlace.
 */
using UnityEngine;

using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place {
	public class LGMGamePlaceMy : LGMGamePlace {

		// constructor/destructor
		public LGMGamePlaceMy() {
		}
		
		public LGMGamePlaceMy(int id, LGMPlace place, LGMUser user) : base(id, place, user) {
		}
	} // LGMGamePlaceMy

} // SELSALIO.Game.Common.Place
