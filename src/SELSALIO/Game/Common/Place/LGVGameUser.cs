/*
 * Binds a game-user model to a PlayerAvatar view on a table place and keeps event subscriptions in
 * step with the bound model. create must run first: it stores the place, takes the avatar from the
 * given object and hides it. reset, which setModel and destroy both call, uses that avatar.
 * setModel unbinds the old model before binding the new one, which clears the avatar, drops every
 * event subscription and schedule, and detaches the view. destroy does the same teardown and
 * clears both references.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place
{
	
	public class LGVGameUser : LGVGameObject
	{
		public LGMGameUser m_model;
		public ILGVGamePlace m_place;
		public PlayerAvatar m_user;


		#region Lifecycle
		
		public void setModel(LGMGameUser model)
		{
			if(m_model == model) {
				return;
			}



			reset();
			
			LGMGameUser smodel = m_model;
			
			m_model = model;
			
			if(smodel != null) {
				m_user.setUser(null);
				LGApplication.app().manager().eventUnsignAll(this);
				LGApplication.app().manager().eventUnscheduleAll(this);
				smodel.setView(null);
			}
			
			if(m_model == null) {
				LGApplication.app().manager().eventUnsignAll(this);
				LGApplication.app().manager().eventUnscheduleAll(this);
				return;
			}
			
			m_model.setView(this);
			LGApplication.app().manager().eventSign(this, m_model.m_user.eventStat, onUpdate);
			LGApplication.app().manager().eventSign(this, m_model.m_user.eventUpdate, onUpdate);
			

			if(m_user != null) {
				m_user.setUser(m_model.m_user);
			}
		}
		#endregion

		/// <summary>
		/// Opens the LGSUserInfo scene with the bound model's user, so a model must be bound when
		/// this runs.
		/// </summary>
		private void onUserInfo(LGMUser user){
			LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserInfo", m_model.m_user);
		}

		
		#region Implementation
		
		public void create (ILGVGamePlace place, GameObject window)
		{
			m_place = place;
			m_user = window.GetComponent<PlayerAvatar>();
			m_user.gameObject.SetActive(false);
			reset();
			onCreate();
		}
		
		public void onCreate()
		{
		}
		
		public void destroy()
		{
			reset();
			onDestroy();
			
			LGApplication.app().manager().eventUnsignAll(this);
			LGApplication.app().manager().eventUnscheduleAll(this);
			
			if(m_model != null) {
				m_model.setView(null);
			}
			m_model = null;
			m_place = null;
		}
		
		public void onDestroy()
		{
		}

		public void reset()
		{
			m_user.gameObject.SetActive(false);
		}
		
		public void onUpdate(LGEvent e)
		{
		}
		
		#endregion
	}
}
