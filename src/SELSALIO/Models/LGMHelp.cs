/*
 * Declares an LGMObject subclass with only an empty constructor.
 */
using SELSALIO;
using SELSALIO.Common; 

namespace SELSALIO.Models
{
	public class LGMHelp: LGMObject
	{
		#region Lifecycle
		
		public LGMHelp()
	    {
		}
		#endregion
	}
}
