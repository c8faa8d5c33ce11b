/*
 * Model of a gift held by a user, cached in app storage by id so that lookups for an id share one
 * object. lgGift, gift(int) and giftFromData find the existing entry or create and register one,
 * and giftFromData fills it from server data. The user setters stamp m_lastUpdate for skipQuery's
 * freshness check. queryInfo asks storage for fresh info, and the private queryDelete sends a drop
 * request through the session proxy.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Storage;

namespace SELSALIO {
namespace Models {

	public class LGMUserGift : LGMObject {
		protected LGStorage m_storage;
		private   long      m_lastUpdate;

		public LGMGift m_gift;

		// USER TO
		private LGMUser _m_userTo;
		/// <summary>
		/// Assigning either user stamps m_lastUpdate, which skipQuery compares against.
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
		private LGMUser _m_userFrom;
		public LGMUser m_userFrom {
			get {
				return _m_userFrom;
			}
			set {
				_m_userFrom = value;
				m_lastUpdate = LGCommon.now();
			}
		}

		private int m_actionId;
		// OWN FROM
		private string _m_ownFrom;
		/// <summary>
		/// Setting either ownership string marks m_avalable true; no shown code clears it.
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

		private bool m_avalable;
		private int m_price;
		public string m_info;
		protected LGMUser m_user;

		protected LGMUserGift(int id, LGMUser user) : base (id) {
			m_id       = id;
			m_user     = user;
			m_storage  = LGApplication.app().storage();
		}

		protected LGMUserGift() {
			m_storage  = LGApplication.app().storage();
		}

		/// <summary>
		/// Returns the cached gift when there is one. Otherwise it creates the gift and registers
		/// it in storage. Unlike lgAward, it does not add the gift to a collection on the user.
		/// </summary>
		public static LGMUserGift lgGift(int id, LGMUser user) {
			LGMUserGift gift = LGApplication.app().storage().userGiftFind(id);
			if (gift != null) {
				return gift;
			}
			
			gift = new LGMUserGift(id, user);
			user.storage().userGiftAdd(gift);
			
			return gift;
		}

		public static LGMUserGift gift() {
			LGMUserGift gift = new LGMUserGift();
			// The constructor has already set m_storage; this assigns the same app storage again.
			gift.m_storage = LGApplication.app().storage();
			return gift;
		}

		/// <summary>
		/// Find-or-create by id without a user; a new gift is registered before it is returned.
		/// </summary>
		public static LGMUserGift gift(int gid) {
			LGMUserGift gift = LGApplication.app().storage().userGiftFind(gid);
			if (gift != null) {
				return gift;
			}
			
			gift      = LGMUserGift.gift();
			gift.m_id = gid;
			
			gift.m_storage.userGiftAdd (gift);
			return gift;
		}

		public static LGMUserGift giftFromData(LGData gift) {
			int id           =      gift.attrInt ("id");
			LGMUserGift giftItem = LGMUserGift.gift (id);
			giftItem.m_userTo    = giftItem.m_storage.user (gift.attrInt  ("user_id_to"));
			giftItem.m_userFrom  = giftItem.m_storage.user (gift.attrInt  ("user_id_from"));
			giftItem.m_actionId  = gift.attrInt   ("action_id");
			// Keeps only the text before the first space, so "a b" becomes "a".
			giftItem.m_ownFrom   = gift.attrStr   ("own_from").Split(' ')[0];
			giftItem.m_ownTill   = gift.attrStr   ("own_till").Split(' ')[0];
			giftItem.m_price     = gift.attrInt   ("price"); 
			giftItem.m_info      = WWW.UnEscapeURL(gift.attrStr ("info"));
			LGMGift gift_elem    = LGMGift.gift   (gift.attrInt ("gift_id"));
			giftItem.m_gift      = gift_elem;
			return giftItem; 
		}

		public bool skipQuery() {
			long timeout = 300000; // 5 min.
			long now     = LGCommon.now();
			
			// Returns true only within the timeout after the last user assignment, and only when
			// both users and the gift are set.
			return m_lastUpdate + timeout >= now && m_userTo != null && m_userFrom != null && m_gift != null;
		}
		
		public string eventInfoName() {
			return "/user/info/gift_info/" + m_id;
		}
		
		public void queryInfo() {
			if (m_storage == null) {
				m_storage = LGApplication.app().storage();
			}
			m_storage.userGiftInfo (m_id);
		}

		private void queryDelete()
		{
			// The request body is a data root holding a gift node with the gift id and the
			// receiving user's id.
			LGData data = new LGData("data");
			data.nodeAdd ("gift");
			data.attrAddInt ("gift.id", m_id);
			data.attrAddInt ("gift.user", m_userTo.m_id);
			LGApplication.app().session().sendProxy("/user/gift/drop", data, this, onDelete);
		}
		
		void onDelete(LGEvent rq)
		{
		}
		
		// Validation
		private bool isInfoSet() {
			// Both validation helpers return skipQuery.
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
