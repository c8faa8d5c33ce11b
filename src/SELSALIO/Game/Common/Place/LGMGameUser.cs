/*
 * Ties a user record to the seat it occupies and to a view, keeping both links two-way; destroy
 * clears the seat's user and the view's model before dropping its own references.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place {
	public class LGMGameUser : LGMGameObject {
		public LGMUser m_user;
		public LGMGamePlace m_place;
		public LGVGameUser m_view;
		
		public LGMGameUser() {
		}
		public LGMGameUser(int uid) {
			setUser(LGMUser.lgUser(uid));
		}
		
		public int gameId() { return (m_place == null)?0:m_place.gameId(); }
		public void setUser(LGMUser user) {
			// Only a different user is applied; passing null while a user is set throws on m_id,
			// while null over null does nothing.
			if (user != m_user) {
				m_user = user;
				m_id = user.m_id;
			}
		}
		public void setView(LGVGameUser view) {
			if (m_view == view) return;
			m_view = view;
			if (m_view != null) m_view.setModel(this);
		}
		
		// create/destroy
		public void create() {
			onCreate();
		}
		protected override bool onCreate() {
			return true;
		}
		public void destroy() {
			onDestroy();
			
			LGApplication.app().manager().eventUnsignAll(this);
			m_id = 0;
			m_user = null;
			if (m_view != null) { // must
				m_view.setModel(null);
				m_view = null;
			}
			
			if (m_place != null) { // must
				m_place.setUser(null);
				m_place = null;
			}
		}
		protected override void onDestroy() {
		}
	} // LGMGameUser

} // SELSALIO.Game.Common.Place
