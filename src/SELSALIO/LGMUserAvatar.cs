/*
 * Model type with no members of its own; its constructor sets nothing.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Storage;


namespace SELSALIO {
	namespace Models {

		public class LGMUserAvatar : LGMObject {
			public LGMUserAvatar() {

			}
		}

	}

}
