/*
 * Subclass of LGObjectUpdate that adds nothing of its own.
 */
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;

namespace SELSALIO.Common {
	public class LGGameCenter : LGObjectUpdate {
		public LGGameCenter() {
		}
	}
}
