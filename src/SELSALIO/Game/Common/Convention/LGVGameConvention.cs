/*
 * Shows a countdown overlay that leaves the game when time runs out. show finds the direct-child
 * Label, starts at 60 and schedules a one-second tick under a name built from the object's name.
 * Each tick counts down; at zero, stop cancels the events and the overridable onTimer hides the
 * picker modal and calls onBackTouch on the lobby nav bar. create calls onCreate then show, and
 * destroy calls onDestroy and stop before removing the object.
 */
namespace SELSALIO.Game.Common.Convention
{
	using UnityEngine;
	using SELSALIO;
	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	
	public class LGVGameConvention : LGVGameObject
	{
		public LGGameBase m_adapter;
		private int m_period;
		private UILabel m_timerLabel;
		private bool m_shows;
		protected LGMGameConvention m_model;
		
		public LGVGameConvention() : base()
		{
		}
		
		private void Start()
		{
			m_adapter.finishReplace();
		}
		
		public void show()
		{
			// Stopping first keeps a repeat call from leaving a second tick running.
			stop();
			
			m_shows = true;
			
			UILabel[] labels = GetComponentsInChildren<UILabel>();
			for(int i = 0; i < labels.Length; i++)
				if(labels[i].gameObject.name == "Label" && labels[i].gameObject.transform.parent == this.gameObject.transform)
					m_timerLabel = labels[i];
			
			m_period = 60;
			
			if(m_timerLabel != null) {
				// The "00" format pads the count, so the label reads 0.60, then 0.59, and at five
				// seconds 0.05.
				m_timerLabel.text = localizable("game.game_will_exit", string.Empty) + "0." + m_period.ToString("00");
			}
			
			eventSign("LGVGameConventionUpdate" + this.gameObject.name, onTimer);
			eventSchedule("LGVGameConventionUpdate" + this.gameObject.name, 0L, 1000L, 1000L, this);
		}
		
		public bool isShow()
		{
			return m_shows;
		}
		
		public void stop()
		{
			eventUnsignAll();
			eventUnschedule("LGVGameConventionUpdate" + this.gameObject.name);
		}
		
		private void onTimer(LGEvent e)
		{
			m_period -= 1;
			
			if(m_timerLabel != null) {
				m_timerLabel.text = localizable("game.game_will_exit", string.Empty) + "0." + m_period.ToString("00");
			}
			
			if(m_period <= 0) {
				stop();
				onTimer();
			}
		}
		
		protected virtual void onTimer()
		{
			LGApplication.app().modalmanager().modalHide(typeof(LGVPickerBase), true);
			
			(m_adapter.window.m_navbar as LGVNavBarLobby).onBackTouch();
		}

		public void create()
		{
			onCreate();
			
			show();
		}
		
		protected virtual void onCreate()
		{
		}
		
		public void destroy()
		{
			onDestroy();
			stop();
			
			NGUITools.Destroy(this.gameObject);
		}
		
		protected virtual void onDestroy()
		{
		}
	}
}
