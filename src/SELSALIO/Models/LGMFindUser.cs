/*
 * Caches one user search, identified by a key that joins nick, gender, online flag, country and
 * geo country with "+". lgFind returns the storage's cached search for that key, or creates,
 * registers and returns a new one. Results are stored through m_users, whose setter stamps
 * m_update, and isValid treats them as fresh for m_life after that.
 */
using System;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Storage;

namespace SELSALIO.Models
{
	public class LGMFindUser : LGMObject
	{
		protected LGStorage m_storage;
		protected long m_update;
		protected long m_life;

		// query params
		public string m_nick;
		public int m_gender;
		public bool m_online;
		public int m_country;
		public int m_countryGeo;
		
		protected List<LGMUser> _m_users;
		
		#region Lifecycle
		
		protected LGMFindUser(string key) : base(key)
		{
			string[] split = LGCommon.stringToArray(key, "+");
			m_life = 100000; // 100 sec
			
			// parse params
			m_nick = split[0];
			m_gender = LGCommon.stringToInt(split[1]);
			m_online = LGCommon.stringToBool(split[2]);
			m_country = LGCommon.stringToInt(split[3]);
			m_countryGeo = LGCommon.stringToInt(split[4]);
			
			// The m_users setter stamps m_update, so m_update is set to -1 after it, and a new
			// search stays invalid until results are assigned.
			m_users = new List<LGMUser>();
			m_update = -1;
		}
		
		protected LGMFindUser(string nick, int gender, bool online, int country, int countryGeo)
		{
			m_key = makeKey(nick, gender, online, country, countryGeo);
			m_life = 100000; // 100 sec
			
			m_nick = nick;
			m_gender = gender;
			m_online = online;
			m_country = country;
			m_countryGeo = countryGeo;
			
			m_users = new List<LGMUser>();
			m_update = -1;
		}
		#endregion
		
		
		public string eventFindUser {
			get { return "/event/find/user/" + m_key; }
			// The setter throws, so the name is read-only in practice.
			set { throw new Exception("try to set constant"); }
		}
		
		/// <summary>
		/// makeKey("bob", 1, true, 7, 0) gives "bob+1+1+7+0", and a null nick becomes an empty
		/// first part.
		/// </summary>
		public static string makeKey(string nick, int gender, bool online, int country, int countryGeo)
		{
			string key = string.Empty;
			key += nick != null ? nick : string.Empty;
			key += "+" + gender;
			key += "+" + (online ? "1" : "0");
			key += "+" + country;
			key += "+" + countryGeo;
			return key;
		}
		
		public static LGMFindUser lgFind(string key)
		{
			LGMFindUser findUser = LGApplication.app().storage().findFind(key);
			if(findUser != null) {
				return findUser;
			}
			
			findUser = new LGMFindUser(key);
			findUser.m_storage = LGApplication.app().storage();
			findUser.m_storage.findAdd(findUser);
			
			return findUser;
		}
		
		public static LGMFindUser lgFind(string nick, int gender, bool online, int country, int countryGeo)
		{
			string key = makeKey(nick, gender, online, country, countryGeo);
			LGMFindUser findUser = LGApplication.app().storage().findFind(key);
			if(findUser != null) {
				return findUser;
			}
			
			findUser = new LGMFindUser(key);
			findUser.m_storage = LGApplication.app().storage();
			findUser.m_storage.findAdd(findUser);
			
			return findUser;
		}
		
		public List<LGMUser> m_users {
			get {
				return _m_users;
			}
			
			set {
				m_update = LGApplication.now();
				_m_users = value;
			}
		}
		
		public bool isValid()
		{
			// Zero or negative means results were never stored.
			if(m_update <= 0) {
				return false;
			}
			
			// With m_life 100000, results stored at time 5000 stay valid while LGApplication.now
			// is below 105000.
			return m_update + m_life > LGApplication.now();
		}
	}
}
