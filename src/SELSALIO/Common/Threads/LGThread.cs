/*
 * Runs an update loop on a dedicated thread. start creates the thread once the base start accepts
 * the timing, and proc waits out the start delay, then calls update every period until stop stamps
 * a stop time. update goes either to the constructor's callback or to onUpdate. stop does not wait
 * for the thread, so isFinish is the way to learn that proc has returned.
 */
using System;
using System.Threading;

namespace SELSALIO.Common.Threads
{
    public class LGThread : LGObjectUpdate
    {
        protected Thread m_thread = null;
        protected Boolean m_run = false;
        protected Boolean m_finish = false;
        protected Action<LGThread> m_cb = null;

        public LGThread(String name)
        {
            this.m_uniqueName = name;
            this.m_thread = null;
            this.m_run = false;
            this.m_cb = null;
        }

        public LGThread(String name, Action<LGThread> cb)
        {
            this.m_uniqueName = name;
            this.m_thread = null;
            this.m_run = false;
            this.m_cb = cb;
        }

        /// <summary>
        /// Thread entry point; the state argument is the LGThread passed to Thread.Start in start.
        /// </summary>
        public static void proc(Object state)
        {
            LGThread thread = (LGThread)state;
            Int64 now = LGApplication.now();
            // Remaining wait before the first run. For example, start 1000 plus delay 500 at now
            // 1200 gives 300 ms of sleep, and a moment already past gives none.
            Int64 delay = thread.m_timeStart + thread.m_timeDelay - now;

            if (delay > 0)
                Thread.Sleep((Int32)delay);

            // The condition is checked once per pass, so after stop sets m_timeStop the current
            // update and sleep still finish before the loop exits. While paused, the loop keeps
            // sleeping without updating.
            while (thread.m_timeStart > 0 && thread.m_timeStop < 1)
            {
                now = LGApplication.now();

                if (thread.m_timePause < 1)
                    thread.update();

                if (thread.m_timePeriod > 0)
                    Thread.Sleep((Int32)thread.m_timePeriod);
            }

            // Set only here, after the loop ends, so isFinish turns true only once the thread is
            // done.
            thread.m_finish = true;
        }

        public override Boolean start(Int64 period, Int64 delay)
        {
            // Only one thread per instance: start is refused while m_thread is set.
            if (this.m_thread != null)
                return false;

            if (!base.start(period, delay))
                return false;

            this.m_thread = new Thread(LGThread.proc);
            this.m_thread.Start(this);

            return true;
        }

        public override void stop()
        {
            if (this.m_thread == null)
                return;

            this.m_run = false;
            this.m_thread = null;

            this.m_timePause = 0;
            this.m_timeStop = LGApplication.now();
        }

        public Boolean isFinish()
        {
            return this.m_finish;
        }

        public override void update()
        {
            Int64 now = LGApplication.now();

            // The callback replaces onUpdate rather than running alongside it.
            if (this.m_cb != null)
            {
                this.m_cb(this);
            }
            else
            {
                this.onUpdate(now);
            }

            this.m_timeLast = now;
        }

        protected override void onUpdate(Int64 now)
        {
        }
    }
}
