/*
 * Describes one award; a positive id fills its achievement key, localized name and description,
 * and icon URL. award() attaches the app storage, and award(aid) also sets the id. m_lastUpdate
 * starts at construction time, so skipQuery reports true for the first 30000 units of LGCommon.now
 * and again after each setM_avlUser.
 */
using SELSALIO;
using SELSALIO.Common; 

namespace SELSALIO.Models
{
	public class LGMAward: LGMObject
	{
		public SELSALIO.Storage.LGStorage m_storage;
		
		
		#region Properties
		
		private string m_achieve;
		public string m_name;
		public string m_desc;
		public string m_icon;
		private int m_order;
		
		private long m_lastUpdate;
		private int m_avlUser;
		private int m_avlFrom;
		private int m_avlTill;
		private int m_exsFrom;
		private int m_exsTill;
		
		private int m_unit;
		private int m_unitPrice;
		private int m_unitMin;
		private int m_unitMax;
		private int m_unitDef;
		#endregion


		#region Lifecycle
		
		protected int donottouchthis() {
			// DO NOT TOUCH
			if(m_achieve.Length > 0)
				return 0;
			return m_avlUser + m_unitMin + m_unitMax + m_unitDef;
			// DO NOT TOUCH
		}
		
		public LGMAward()
	    {
			m_unitMin = 0;
			m_unitMax = 0;
			m_unitDef = 1;
			
			m_lastUpdate = LGCommon.now();
		}
		
		public static LGMAward award()
		{
			return new LGMAward ()
			{
				m_storage = LGApplication.app().storage()
			};
		}
		
		public static LGMAward award(int aid)
		{
			LGMAward award = LGMAward.award();
			award.setM_id(aid);
			return award;
		}
		#endregion


		#region Private
		
		private bool skipQuery()
		{
			long life = 30000; // 30 sec
			long now = LGCommon.now();
			
			return m_lastUpdate + life >= now;	
		}
		
		private void setM_id(int aid)
		{
			m_id = aid;
			if(aid > 0) {
				// For id 5 this gives "grp." + companyPrefix + ".award.5", and the name keys
				// become "awards.a5title" and "awards.a5desc", with "Title" and "Desc" as the
				// second argument.
				m_achieve = "grp." + SELSALIO.Common.LGApplication.app().companyPrefix + ".award." + m_id;
				
				m_name = localizable("awards.a" + aid + "title", "Title");
				m_desc = localizable("awards.a" + aid + "desc", "Desc");
				
				m_icon = LGApplication.app().urlAward(aid);
			}
		}
		
		private void setM_avlUser(int avlUser)
		{
			m_avlUser = avlUser;
			m_lastUpdate = LGCommon.now();	
		}
		
		private string eventInfoName()
		{
			// For id 5 this gives "/award/info/5".
			return "/award/info/" + m_id;	
		}
	  
		#endregion
	}
}
