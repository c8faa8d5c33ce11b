/*
 * Holds the timing state for one repeating event that LGEventManager fires from its update: the
 * event, the repeat limit (below 1 meaning unlimited), the period and the start delay. It also
 * records the times of creation, first firing and last firing. The constructor links the event's
 * info back to the schedule when info is empty.
 */
namespace SELSALIO.Common.Events
{
    public class LGEventSchedule : LGObject
    {
        // VARIABLES

        public LGEvent m_event;
        public long m_countAll;
        public long m_count;
        public long m_period;
        public long m_first;
        public long m_last;
        public long m_build;
        public long m_delay;

        // CONSTRUCT

        protected LGEventSchedule(LGEvent evnt, long count, long period, long delay)
            : base()
        {
            m_event = evnt;
            if ((m_event != null) && (m_event.m_info == null))
            {
                m_event.m_info = this;
            }
            m_countAll = count;
            m_count = 0;
            m_period = period;
            m_first = 0;
            m_last = 0;
            // Creation time; the start delay counts from here.
            m_build = LGApplication.now();
            m_delay = delay;
        }

        // METHODS - STATIC

        public static LGEventSchedule lgEventSchedule(LGEvent evnt, long count, long period, long delay)
        {
            return new LGEventSchedule(evnt, count, period, delay);
        }
    }
}
