/*
 * Starts sign-in through Unity's Social API and only logs the outcome.
 */
using UnityEngine;

namespace SELSALIO.Common
{
	public class LGSocial : LGObject
	{
		public LGSocial()
		{
			m_uniqueName = "social";
		}

		public void start()
		{
			Social.localUser.Authenticate(onAuthenticate);
		}

		protected void onAuthenticate(bool success)
		{
			logMsg(success ? "authenticated" : "not authenticated");
		}
	}
}
