/*
 * A trash pile subtype that adds no members of its own.
 */
namespace SELSALIO.Game.Common.Card
{
	using UnityEngine;
	using SELSALIO;
	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	
	public class LGVCardTrick : LGVCardTrash
	{
		public LGVCardTrick() : base()
		{
		}
	}
}
