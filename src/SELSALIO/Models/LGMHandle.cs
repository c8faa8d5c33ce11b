/*
 * Declares an LGMObject subclass that adds no members of its own.
 */
using SELSALIO;
using SELSALIO.Common; 

namespace SELSALIO.Models
{
	public class LGMHandle: LGMObject
	{
		public LGMHandle()
	    {
		}
	}
}
