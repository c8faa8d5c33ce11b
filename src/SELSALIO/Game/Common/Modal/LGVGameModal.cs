/*
 * Base for in-game modals: show records the open time and calls onShow, and show(period) also
 * starts a one-second countdown shown in the Timer label. Each tick lowers the period, and at zero
 * it stops events and calls onTimer(). While the modal is shown, each tick also passes the time
 * since opening to onTimer(float). hide clears the flag, stops events, asks the modal manager to
 * hide the object and then calls onHide.
 */
namespace SELSALIO.Game.Common.Modal
{
	using UnityEngine;
	using SELSALIO;
	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	
	public class LGVGameModal : LGVGameObject
	{
		private int m_period;
		private UILabel m_timerLabel;
		private bool m_shows = false;
		protected long m_openTime;
		public LGVGame m_owner;
		
		public LGVGameModal() : base()
		{
		}
		
		public void create()
		{
			onCreate();
		}
		
		public virtual void onHardBackButtonPress()
		{
		}
		
		protected virtual void onCreate()
		{
			
		}
		
		public void stop()
		{
			LGApplication.app().manager().eventUnsignAll(this);
			LGApplication.app().manager().eventUnscheduleAll(this);
		}
		
		public void show()
		{
			m_shows = true;
			m_openTime = LGCommon.now();
			onShow();
		}
		
		public void show(int period)
		{ 
			m_shows = true;
			m_openTime = LGCommon.now();
			onShow();
			
			m_period = period;
			
			m_timerLabel = find<UILabel>("Timer");
			
			if(m_timerLabel != null) {
				m_timerLabel.text = "0." + m_period.ToString("00");
			}
			
			LGApplication.app().manager().eventSign(this, "LGVGameModalUpdate" + this.gameObject.name, onTimer);
			// The event name includes the object name, so modals with different names keep
			// separate ticks.
			LGApplication.app().manager().eventSchedule(this, "LGVGameModalUpdate" + this.gameObject.name, 0L, 1000L, 1000L);
		}
		
		protected virtual void onShow()
		{
		}

		
		public override void hide()
		{
			m_shows = false;
			
			stop();
			LGApplication.app().modalmanager().modalHide(this.gameObject.name);
			
			onHide();
		}
		
		protected virtual void onHide()
		{
		}
		
		public bool isShow()
		{
			return m_shows;
		}
		
		public bool isWillShow()
		{
			return m_shows;
		}
		
		private void onTimer(LGEvent e)
		{
			m_period -= 1;
			
			if(m_timerLabel != null) {
				m_timerLabel.text = "0." + m_period.ToString("00");
			}
			
			if(m_period <= 0) {
				stop();
				onTimer();
			}
			
			// At zero, stop has already run but m_shows is still true, so onTimer(float) also
			// fires on that last tick with the now() difference divided by 1000.
			if(m_shows == true) {
				onTimer((LGCommon.now() - m_openTime) / 1000f);
			}
		}
		
		protected virtual void onTimer()
		{
		}
		
		protected virtual void onTimer(float period)
		{
		}
	}
}
