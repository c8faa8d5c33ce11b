/*
 * Subclass of LGVCardHandColumn that adds nothing beyond a constructor.
 */
using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardHandColumnActive : LGVCardHandColumn
	{
		public LGVCardHandColumnActive ()
		{
			
		}
	}
}
