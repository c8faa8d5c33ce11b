/*
 * Drives update from a System.Threading.Timer instead of a dedicated thread. start creates the
 * timer to call proc first after delay ms and then every period ms, with this instance as the
 * state. stop disposes the timer and zeros the start and last times.
 */
using System;
using System.Threading;

namespace SELSALIO.Common.Threads
{
    public class LGTimer : LGObjectUpdate
    {
        public Timer m_timer = null;
        public TimerCallback m_timerCB = null;

        public LGTimer(String name)
        {
            this.m_uniqueName = name;
            this.m_timer = null;
            this.m_timerCB = null;
        }

        public static void proc(Object state)
        {
            LGTimer This = (LGTimer)state;

            // Runs on thread-pool threads and stamps the time with LGCommon.now before each
            // update.
            This.m_timeLast = LGCommon.now();

            This.update();
        }

        public override Boolean start(Int64 period, Int64 delay)
        {
            // Only one timer per instance; start is refused until stop has cleared it.
            if (this.m_timer != null)
                return false;

            if (!base.start(period, delay))
                return false;

            this.m_timeStart = LGApplication.now();
            this.m_timeLast = this.m_timeStart;
            this.m_timerCB = LGTimer.proc;
            this.m_timer = new Timer(this.m_timerCB, this, delay, period);

            return true;
        }

        public override void stop()
        {
            if (this.m_timer == null)
                return;

            this.m_timer.Dispose();
            this.m_timer = null;
            this.m_timerCB = null;

            this.m_timeStart = 0;
            this.m_timeLast = 0;
        }

        protected override void onUpdate(Int64 now)
        {
        }
    }
}
