/*
 * Adds timed updating to LGObject: start, pause, resume and stop record timestamps from
 * LGApplication.now(), with 0 meaning unset, and update(), called from outside, runs onUpdate once
 * the start delay has passed and at most once per period. Running means started, not stopped and
 * not paused.
 */
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;

namespace SELSALIO.Common {
	public class LGObjectUpdate : LGObject {
		protected object   m_lock;
		protected long     m_timeCreate;
		protected long     m_timeDestroy;
		protected long     m_timeDelay;
		protected long     m_timePeriod;
		protected long     m_timeStart;
		protected long     m_timeStop;
		protected long     m_timePause;
		protected long     m_timeLast;
		
		public LGObjectUpdate() {
			m_uniqueName = "object update";
			m_lock = null;
			m_timeCreate  = 0;
			m_timeDestroy = 0;
			m_timeDelay  = 0;
			m_timePeriod = 0;
			m_timeStart  = 0;
			m_timePause  = 0;
			m_timeStop   = 0;
			m_timeLast   = 0;
		}
		
		public override bool create() {
			base.create();
			m_timeCreate  = LGApplication.now();
			m_timeDestroy = 0;
			return true;
		}
		protected override bool onCreate() {
			return true;
		}
		public override void destroy() {
			base.destroy();
			m_timeDestroy = LGApplication.now();
		}
		protected override void onDestroy() {
		}

		public bool isRun() {
			if(m_timeStart < 1 || m_timeStop > 0 || m_timePause > 0) {
				return false;
			}
			return true;
		}
		public bool isPause() {
			if(m_timeStart < 1 || m_timeStop > 0 || m_timePause < 1) {
				return false;
			}
			return true;
		}
		public virtual bool start(long period) {
			return start(period, 0);
		}
		/// <summary>
		/// m_timeLast starts at the start time, so the first onUpdate needs both the delay and one
		/// full period to pass.
		/// </summary>
		public virtual bool start(long period, long delay) {
			m_timeStart  = LGApplication.now();
			m_timePause  = 0;
			m_timeStop   = 0;
			m_timeLast   = m_timeStart;
			m_timeDelay  = delay;
			m_timePeriod = period;
			return true;
		}
		/// <summary>
		/// Stopping clears any pause; update stays idle until start is called again.
		/// </summary>
		public virtual void stop() {
			m_timePause = 0;
			m_timeStop  = LGApplication.now();
		}
		public virtual void pause() {
			if(!isRun()) {
				return;
			}
			m_timePause = LGApplication.now();
			onPause();
		}
		protected virtual void onPause() {
		}
		/// <summary>
		/// onResume runs while still paused. The paused span is not subtracted from m_timeLast, so
		/// if a period passed during the pause the next update() call fires at once.
		/// </summary>
		public virtual void resume() {
			if(!isPause()) {
				return;
			}
			onResume();
			m_timePause = 0;
		}
		protected virtual void onResume() {
		}

		/// <summary>
		/// With start 1000, delay 500 and period 200, calls before 1500 return early, the first
		/// onUpdate happens at or after 1500, and later ones come at least 200 apart; period 0
		/// fires on every call.
		/// </summary>
		public virtual void update() {
			if(m_timeStart < 1 || m_timeStop > 0 || m_timePause > 0) {
				return;
			}
			long time = LGApplication.now();
			if(m_timeStart + m_timeDelay > time) {
				return;
			}
			if(m_timeLast > 0 && m_timeLast + m_timePeriod > time) {
				return;
			}
			onUpdate(time);
			m_timeLast = time;
		}
		protected virtual void onUpdate(long now) {
		}
	}
}
