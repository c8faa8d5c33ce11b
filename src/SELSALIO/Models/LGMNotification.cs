/*
 * Declares an LGMObject subclass with no members beyond its constructor.
 */
using SELSALIO;
using SELSALIO.Common; 

namespace SELSALIO.Models
{
	public class LGMNotification: LGMObject
	{
		#region Lifecycle
		
		public LGMNotification()
	    {
		}
		#endregion
	}
}
