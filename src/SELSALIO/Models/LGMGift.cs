/*
 * Describes one gift with availability and unit fields; gift() attaches the app storage, and
 * gift(gid) with a positive id also fills the localized name, description and icon URL. skipQuery
 * is true while m_lastUpdate is within 300000 of LGCommon.now. m_lastUpdate starts at 0, so before
 * the first setM_avlUser it is true only while now itself is at most 300000.
 */
using SELSALIO;
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMGift: LGMObject
	{
		public SELSALIO.Storage.LGStorage m_storage;
		
		public string m_name;
		public string m_desc;
		public string m_icon;
		public int m_order;

		private long m_lastUpdate;
		
		public int m_avlUser;
		public int m_avlFrom;
		public int m_avlTill;
		public int m_exsFrom;
		public int m_exsTill;
		
		public int m_unit;
		public int m_unitPrice;
		public int m_unitMin;
		public int m_unitMax;
		public int m_unitDef;

		#region Lifecycle
		
		public LGMGift()
	    {
			m_unitMin = 0;
			m_unitMax = 0;
			m_unitDef = 1;
			
			m_lastUpdate = 0;
		}
		
		public static LGMGift gift()
		{
			return new LGMGift ()
			{
				m_storage = LGApplication.app().storage()
			};
		}
		
		public static LGMGift gift(int gid)
		{
			LGMGift gift = LGMGift.gift();
			gift.setM_id(gid);
			return gift;
		}
		#endregion


		#region Private
		
		public bool skipQuery()
		{
			long life = 300000; // 300 sec
			long now = LGCommon.now();
			
			return m_lastUpdate + life >= now;
		}
		
		private void setM_id(int gid)
  	    {
			m_id = gid;
			if(gid > 0) {
				m_name = localizable("gifts.g" + gid + "title", "Title");
				m_desc = localizable("gifts.g" + gid + "desc", string.Empty);
				m_icon = LGApplication.app().urlGift(gid);
			} 
		}
		
		private void setM_avlUser(int avlUser)
		{
			m_avlUser = avlUser;
			m_lastUpdate = LGCommon.now();
		}
		
		public string eventInfoName()
		{
			// For id 7 this gives "/gift/info/7".
			return "/gift/info/" + m_id;
		}

		#endregion
	}
}
