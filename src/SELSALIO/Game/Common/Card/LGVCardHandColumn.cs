/*
 * Line-hand base class that adds nothing to LGVCardHand.
 */
using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
	public class LGVCardHandColumn : LGVCardHand
	{
		
		public LGVCardHandColumn ()
		{
		}
	}
}
