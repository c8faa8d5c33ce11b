/*
 * Model of an award held by a user, cached in app storage by id so that lookups for an id return
 * one shared object. lgAward and awardFromData both find the existing entry or create and register
 * a new one; awardFromData then fills it from server data. The user setters stamp m_lastUpdate,
 * which skipQuery reads to decide whether the cached info is still fresh. queryInfo asks storage
 * for fresh info, and queryDelete sends a drop request through the session proxy.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Storage;

namespace SELSALIO {
namespace Models {

	public class LGMUserAward : LGMObject {
		private LGStorage m_storage;
		private long      m_lastUpdate;

		public LGMAward m_award;

		// USER TO
		protected LGMUser _m_userTo;
		/// <summary>
		/// Assigning either user stamps m_lastUpdate with the current time, which skipQuery
		/// compares against.
		/// </summary>
		public LGMUser m_userTo {
			get {
				return _m_userTo;
			}
			set {
				_m_userTo   = value;
				m_lastUpdate = LGCommon.now();
			}
		}

		// USER FROM
		protected LGMUser _m_userFrom;
		public LGMUser m_userFrom {
			get {
				return _m_userFrom;
			}
			set {
				_m_userFrom = value;
				m_lastUpdate = LGCommon.now();
			}
		}

		private bool m_avalable;
		private int m_actionId;
		// OWN FROM
		protected string _m_ownFrom;
		/// <summary>
		/// Setting either ownership string marks m_avalable true; no shown code sets it back to
		/// false.
		/// </summary>
		public string m_ownFrom {
			get {
				return _m_ownFrom;
			}
			set {
				_m_ownFrom = value;
				m_avalable = true;

			}
		}

		// OWN TILL
		protected string _m_ownTill;
		public string m_ownTill {
			get {
				return _m_ownTill;
			}
			set {
				_m_ownTill = value;
				m_avalable = true;
			}
		}

		private int m_price;
		public string m_info;
		protected LGMUser m_user;

		protected LGMUserAward() {
			m_storage = LGApplication.app().storage();
		}

		protected LGMUserAward(int id, LGMUser user) : base (id) {
			m_id       = id;
			m_user     = user;
			m_storage  = LGApplication.app().storage();
		}

		/// <summary>
		/// Returns the cached award when storage has one and ignores user in that case. Otherwise
		/// it creates the award, adds it to the user's awards and registers it in storage.
		/// </summary>
		public static LGMUserAward lgAward(int id, LGMUser user) {
			LGMUserAward award = LGApplication.app().storage().userAwardFind(id);
			if (award != null) {
				return award;
			}
			
			award = new LGMUserAward(id, user);
			user.awardAdd(award, 0, false);
			user.storage().userAwardAdd(award);

			return award;
		}

		protected static LGMUserAward award() {
			LGMUserAward award = new LGMUserAward();

			return award;
		}

		/// <summary>
		/// Find-or-create by id without a user. A new award is registered in storage before it is
		/// returned, so later lookups for aid find it.
		/// </summary>
		protected static LGMUserAward award(int aid) {
			LGMUserAward award = LGApplication.app().storage().userAwardFind(aid);
			if (award != null) {
				return award;
			}
			award      = LGMUserAward.award();
			award.m_id = aid;
			award.m_storage.userAwardAdd (award);

			return award;
		}

		public static LGMUserAward awardFromData(LGData award) {
			int         id         =            award.attrInt ("id");
			// Reuses the cached object, so repeated data for one id updates the same instance
			// instead of making a copy.
			LGMUserAward awardItem = LGMUserAward.award (id);
			awardItem.m_userTo     = awardItem.m_storage.user (award.attrInt  ("user_id_to"));
			awardItem.m_userFrom   = awardItem.m_storage.user (award.attrInt	("user_id_from"));
			awardItem.m_actionId   = award.attrInt    ("action_id");
			// Keeps only the text before the first space: "a b" gives "a", and a string without
			// spaces is kept whole.
			awardItem.m_ownFrom    =            award.attrStr ("own_from").Split(' ')[0];
			awardItem.m_ownTill    =            award.attrStr ("own_till").Split(' ')[0];
			awardItem.m_price      =            award.attrInt ("price"); 

			// Language-specific info
			string info = award.attrStr ("info_" + LGApplication.app().language());
			// Prefers info_ followed by the app language and falls back to the plain info
			// attribute. Either value is percent-decoded, so "%20" becomes a space.
			if (info == null) { // Default
				awardItem.m_info = System.Uri.UnescapeDataString (award.attrStr ("info"));
			}
			else { // From response
				awardItem.m_info = System.Uri.UnescapeDataString (info);
			}	
			LGMAward award_elem = LGMAward.award (award.attrInt ("award_id"));
			awardItem.m_award = award_elem;
			return awardItem; 
		}

		public bool skipQuery() {
			int  timeout = 300000; // 5 min.
			long now     = LGCommon.now();

			// Returns true only while the last user assignment falls within the timeout and the
			// receiving user, the sending user and the award are all set.
			return m_lastUpdate + timeout >= now && m_userTo != null && m_userFrom != null && m_award != null;
		}

		public string eventInfoName() {
			return "/user/info/award_info/" + m_id;
		}

		public void queryInfo() {
			if (m_storage == null) {
				m_storage = LGApplication.app().storage();
			}
			m_storage.userAwardInfo (m_id);
		}

		public void queryDelete()
		{
			// The request body is a data root holding an award node with the award id and the
			// receiving user's id.
			LGData data = new LGData("data");
			data.nodeAdd ("award");
			data.attrAddInt ("award.id", m_id);
			data.attrAddInt ("award.user", m_userTo.m_id);
			LGApplication.app().session().sendProxy("/user/award/drop", data, this, onDelete);
		}

		void onDelete(LGEvent rq)
		{
		}

		// Validation
		private bool isInfoSet() {
			// Both validation helpers simply return skipQuery.
			return skipQuery();
		}

		private bool isInfoValid() {
			return skipQuery();
		}

		protected string donottouchthis()
		{
			return  m_price.ToString ()    + 
					m_info.ToString ()     +
					m_avalable.ToString () +
					m_actionId.ToString();
		}
	}

}

}
