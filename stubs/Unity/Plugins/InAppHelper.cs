// Stand-in for the in-app billing helper plug-in (namespace InAppHelper), in the shape LGBank calls it:
// InAppBilling.instance.Purchase(productId, callback(productId, paid, receipt)). There is no store here: every purchase
// answers unpaid (paid false, no receipt), on the frame loop. Only a host (a test) may set `paid`: then each purchase
// answers paid with a receipt of its own.
using System;
using System.Threading;
using UnityEngine;

namespace InAppHelper
{
	public class InAppBilling
	{
		public static readonly InAppBilling instance = new InAppBilling();

		// the stand-in's own setting, for hosts; default unpaid
		public static bool paid = false;

		private static int s_receipt;

		public void Purchase(string productId, Action<string, bool, string> callback)
		{
			bool done = paid;
			string receipt = done ? "receipt-" + productId + "-" + Interlocked.Increment(ref s_receipt) : null;
			if (callback != null)
				UnityHost.Post(() => callback(productId, done, receipt));
		}
	}
}
