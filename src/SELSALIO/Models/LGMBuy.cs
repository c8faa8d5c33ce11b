/*
 * Holds one purchasable offer and, through purchase, names the identifier to buy it by.
 */
namespace SELSALIO.Models
{
	public class LGMBuy: LGMObject
	{
		public string m_icon;
		
		public string m_productId;
		public string m_title;
		public string m_description;
		
		public string m_currency;
		public double m_price;
		
		public int m_amount;
		public int m_amountAI;
		
		public bool m_available;
		public int m_availableCount;
		
		public int m_type;
		
		public int m_begin;
		public int m_end;
		
		public SELSALIO.Common.LGData m_info;
		
		#region Lifecycle
		
		public LGMBuy()
	    {
		}

		/// <summary>
		/// A non-empty m_productId wins. Otherwise, both amounts above zero give
		/// "free.points.aigames", only m_amountAI above zero gives "free.aigames", and anything
		/// else, both zero included, gives "free.points".
		/// </summary>
		public string purchase()
		{
			if(m_productId != null && m_productId.Length > 0) {
				return m_productId;
			}
			
			if(m_amountAI > 0 && m_amount > 0) {
				return "free.points.aigames";
			}			
			
			if(m_amountAI > 0) {
				return "free.aigames";
			}
			
			return "free.points";
		}
		#endregion
	}
}
