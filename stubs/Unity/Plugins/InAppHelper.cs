// Stand-in for the in-app billing helper plug-in (namespace InAppHelper), in the shape LGBank calls it:
// InAppBilling.instance.Purchase(productId, callback(productId, paid, receipt)). There is no store here: every purchase
// answers unpaid (paid false, no receipt), on the frame loop.
using System;
using UnityEngine;

namespace InAppHelper
{
	public class InAppBilling
	{
		public static readonly InAppBilling instance = new InAppBilling();

		public void Purchase(string productId, Action<string, bool, string> callback)
		{
			if (callback != null)
				UnityHost.Post(() => callback(productId, false, null));
		}
	}
}
