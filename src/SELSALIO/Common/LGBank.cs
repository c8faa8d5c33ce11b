/*
 * getStore and getFeature post to the bank proxy and report through eventLoaded and
 * eventGetPointsOk. buyFeature goes through the in-app store, sends a paid purchase's receipt to
 * /bank/buy, and reports eventPurchaseFinished with the product id and the error code.
 */
using System;
using System.Collections;

using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Session;

using InAppHelper;

namespace SELSALIO.Common
{
	public class LGBank : LGObject
	{
		public static string eventLoaded = "LGEventBankLoaded";
		public static string eventGetPointsOk = "LGEventBankGetPointsOk";
		public static string eventPurchaseFinished = "LGBankPurchaseFinished";

		public LGBank()
		{
			m_uniqueName = "bank";
		}

		// list of LGMBuy
		public void getStore()
		{
			LGData data = LGData.lgData("data");
			data.nodeAdd("store");
			data.attrAdd("store.project", LGApplication.app().project());
			data.attrAdd("store.platform", LGApplication.app().platform());
			LGApplication.app().session().sendProxy("/bank/store", data, this, onStore);
		}

		// free points
		public void getFeature(string productId)
		{
			LGData data = LGData.lgData("data");
			data.nodeAdd("buy");
			data.attrAdd("buy.product_id", productId);
			LGApplication.app().session().sendProxy("/bank/feature", data, this, onFeature);
		}

		// paid points, through the store
		public void buyFeature(string productId)
		{
			InAppBilling.instance.Purchase(productId, onPurchase);
		}

		protected void onStore(LGEvent e)
		{
			LGSessionRequest request = (LGSessionRequest)e.m_data;
			if (request.isError())
			{
				// On error, listeners get null data with the error code, so they must check the
				// code before reading a list.
				eventSend(eventLoaded, null, request.error());
				return;
			}

			ArrayList buys = new ArrayList();
			LGData list = request.msg().node("buys");
			// A reply without a buys node still reports success, with an empty list.
			for (int i = 0; list != null && i < list.nodeCount(); i++)
			{
				LGData node = list.node(i);
				LGMBuy buy = new LGMBuy();
				buy.m_productId = node.attrStr("product_id");
				buy.m_title = node.attrStr("title");
				buy.m_description = node.attrStr("description");
				buy.m_currency = node.attrStr("currency");
				buy.m_price = node.attrDouble("price");
				buy.m_amount = node.attrInt("amount");
				buy.m_type = node.attrInt("type");
				buy.m_available = node.attrBool("available");
				buy.m_info = node.node("info");
				buys.Add(buy);
			}

			eventSend(eventLoaded, buys, 0);
		}

		protected void onFeature(LGEvent e)
		{
			LGSessionRequest request = (LGSessionRequest)e.m_data;
			if (request.isError())
			{
				// A failed feature is only logged; no event is sent.
				logMsg("feature failed " + request.error());
				return;
			}

			// The product id is read back from the request's command, not from the reply.
			eventSend(eventGetPointsOk, request.cmd().attrStr("buy.product_id"), 0);
		}

		protected void onPurchase(string productId, bool paid, string receipt)
		{
			if (!paid)
			{
				logMsg("purchase not paid " + productId);
				// An unpaid purchase reports errorUnknown and never reaches the server.
				eventSend(eventPurchaseFinished, productId, LGMError.errorUnknown);
				return;
			}

			LGData data = LGData.lgData("data");
			data.nodeAdd("buy");
			data.attrAdd("buy.product_id", productId);
			data.attrAdd("buy.receipt", receipt);
			LGApplication.app().session().sendProxy("/bank/buy", data, this, onBuy);
		}

		protected void onBuy(LGEvent e)
		{
			LGSessionRequest request = (LGSessionRequest)e.m_data;
			// Sent for success and failure alike, with the request's error as the code.
			eventSend(eventPurchaseFinished, request.cmd().attrStr("buy.product_id"), request.error());
		}
	}
}
