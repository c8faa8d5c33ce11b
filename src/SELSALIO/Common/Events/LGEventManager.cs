/*
 * Routes named events to registered callbacks and fires scheduled events on a timer, through one
 * shared instance reachable with manager(). Subscriptions live in m_event, a table from event name
 * to a list of LGCallback entries. The sign methods add entries, and the unsign methods remove
 * them and may drop a name whose list has emptied. eventSend either dispatches at once to a copy
 * of the receiver list or, for delayed events, queues them in m_eventOrder, which onUpdate drains
 * on the next tick. Schedules are held both by name in m_schedule and in insertion order in
 * m_scheduleOrder, and onUpdate tests each one against the current time. Changes to these tables
 * are made while holding m_lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SELSALIO.Common.Events
{
    public class LGEventManager : LGObjectUpdate
    {
        // VARIABLES - STATIC

        // loaded lists
        protected static long m_eventCount = 0;
        /// <summary>
        /// Counter behind generated schedule names. It is static, so names shedule1, shedule2 and
        /// so on keep rising across manager instances and are not reused.
        /// </summary>
        protected static long m_sheduleCount = 0;

        // VARIABLES - EXEMPLE

        protected Hashtable m_event;
        /// <summary>
        /// Delayed events waiting for the next onUpdate, in the order eventSend queued them.
        /// </summary>
        protected ArrayList m_eventOrder;
        /// <summary>
        /// Schedules keyed by event name. A name maps to at most one schedule, so scheduling the
        /// same name again updates the existing entry instead of adding one.
        /// </summary>
        protected Hashtable m_schedule;
        /// <summary>
        /// The same schedules as m_schedule, in insertion order. onUpdate walks this list, so every
        /// removal must touch both collections to keep them in step.
        /// </summary>
        protected ArrayList m_scheduleOrder;

        // CONSTRUCTORS

        public LGEventManager()
            : base()
        {
            m_uniqueName = "event manager";
            m_lock = new object();
            // array lists
            m_event = new Hashtable();
            m_eventOrder = new ArrayList();
            // array scheduled
            m_schedule = new Hashtable();
            m_scheduleOrder = new ArrayList();
            // Only one manager may exist at a time. The first one constructed becomes the static
            // instance, and a second construction throws while m_manager is still set. onDestroy
            // clears it so that a replacement can be built.
            if (m_manager == null)
            {
                m_manager = this;
            }
            else
            {
                throw new Exception();
            }
        }

        // MANAGER

        // current instance
        protected static LGEventManager m_manager = null;

        // METHODS - STATIC

        public static LGEventManager manager()
        {
            // Null before the first manager is constructed and after it is destroyed.
            return m_manager;
        }

        // LGObject

        protected override bool onCreate()
        {
            // Reports a failure from the base class unchanged.
            if (!base.onCreate())
            {
                return false;
            }
            lock (m_lock)
            {
            }
            return true;
        }

        protected override void onDestroy()
        {
            // The static instance is released first so a replacement manager can be constructed.
            // The tables are then emptied under the lock before the base teardown runs.
            m_manager = null;
            lock (m_lock)
            {
                if (m_schedule != null)
                {
                    m_schedule.Clear();
                }
                if (m_event != null)
                {
                    m_event.Clear();
                }
                if (m_scheduleOrder != null)
                {
                    m_scheduleOrder.Clear();
                }
            }
            base.onDestroy();
        }

        // LGObjectUpdate

        protected override void onUpdate(long now)
        {
            LGEvent evnt = null;
            LGEventSchedule schedule = null;
            ArrayList arrayEvent = null;
            ArrayList arraySchedule = null;
            try
            {
                // send event
                if (m_eventOrder.Count > 0)
                {
                    // The queue is copied and cleared before dispatch. An event delayed again by a
                    // callback during this pass therefore lands in the fresh queue and waits for
                    // the next update, rather than growing the list being walked.
                    lock (m_lock)
                    {
                        arrayEvent = new ArrayList(m_eventOrder);
                        m_eventOrder.Clear();
                        foreach (LGEvent e in arrayEvent)
                        {
                            // Ensures eventSend dispatches directly instead of queuing the event
                            // once more.
                            e.m_delay = false;
                            eventSend(e);
                        }
                    }
                }
                // send schedule
                if (m_scheduleOrder.Count > 0)
                {
                    lock (m_lock)
                    {
                        // Iterates a copy because expired schedules are removed from
                        // m_scheduleOrder inside the loop.
                        arraySchedule = new ArrayList(m_scheduleOrder);
                        foreach (LGEventSchedule s in arraySchedule)
                        {
                            // A schedule fires only when all of these hold: its period has elapsed
                            // since m_last, its name is still registered, its start delay counted
                            // from m_build has passed, and it has repeats left. An m_countAll
                            // below 1 means no limit. Example: countAll 3, period 1000, delay 0
                            // fires at most three times, at least 1000 apart, and then removes
                            // itself.
                            schedule = s;
                            // step
                            if (schedule.m_last + schedule.m_period > now)
                            {
                                // Not yet due. Example: last 5000, period 1000, now 5800 gives
                                // 6000 > 5800, so it is skipped. With m_last still 0, the first
                                // test passes once now reaches m_period.
                                continue;
                            }
                            // exists
                            if (m_schedule[schedule.m_event.m_name] == null)
                            {
                                // Skips entries whose name no longer maps to a schedule in the
                                // table.
                                continue;
                            }
                            // has started
                            if (schedule.m_build + schedule.m_delay > now)
                            {
                                // Still inside the start delay measured from m_build.
                                // eventSchedule resets m_build when it renews an existing
                                // schedule.
                                continue;
                            }
                            // conditions
                            if ((schedule.m_countAll < 1) || ((schedule.m_count < schedule.m_countAll) && (schedule.m_countAll > 0)))
                            {
                                // time
                                schedule.m_first = schedule.m_count > 0 ? schedule.m_first : now;
                                // m_first keeps the time of the first firing, taken while m_count
                                // was still 0. m_last and m_count advance on every firing, and
                                // m_last feeds the period test above.
                                schedule.m_last = now;
                                schedule.m_count = schedule.m_count + 1;
                                // expire
                                if ((schedule.m_count >= schedule.m_countAll) && (schedule.m_countAll > 0))
                                {
                                    // On reaching m_countAll the schedule is removed from both
                                    // collections before its last send. Its event still goes out
                                    // once more in this pass, but the schedule is gone for later
                                    // updates and for schedule(name) lookups made by receivers.
                                    if (schedule.m_countAll > 0)
                                    {
                                        logMsg("LGEventManager::update " + schedule.m_event.m_name + " expire");
                                    }
                                    m_schedule.Remove(schedule.m_event.m_name);
                                    m_scheduleOrder.Remove(schedule);
                                }
                                // send
                                if (schedule.m_countAll > 0)
                                {
                                    // Only limited schedules are logged; unlimited ones fire
                                    // without a log line.
                                    logMsg("LGEventManager::update " + schedule.m_event.m_name + " exec");
                                }
                                // The same LGEvent object is sent on every firing, so receivers
                                // share its data and its info, which refers back to the schedule.
                                eventSend(schedule.m_event);
                            }
                        } // foreach
                    }
                }
            }
            catch
            {
                // Any exception, including one thrown by a receiver, is logged and swallowed, and
                // the rest of that pass is skipped until the next update.
                logMsg("LGEventManager::update exception");
            }
        }

        // METHODS - INSTANCE

        /// SCHEDULE

        public LGEventSchedule eventSchedule(object sender, long count, long period, long delay)
        {
            string name = null;
            lock (m_lock)
            {
                // Incrementing under the lock gives each caller of this manager a distinct number.
                name = "shedule" + (++m_sheduleCount);
            }
            return eventSchedule(sender, name, count, period, delay, null);
        }

        public LGEventSchedule eventSchedule(object sender, string name, long count, long period, long delay)
        {
            return eventSchedule(sender, name, count, period, delay, null);
        }

        public LGEventSchedule eventSchedule(object sender, string name, long count, long period, long delay, object data)
        {
            // A null name registers nothing and returns null.
            if (name == null)
            {
                return null;
            }
            logMsg("LGEventManager::eventSchedule " + name);
            LGEventSchedule schedule = null;
            try
            {
                lock (m_lock)
                {
                    // An existing schedule under this name is reset in place only when its event
                    // has the same sender object. Any other sender gets null and the schedule is
                    // left untouched. The reset restarts the count and start delay but keeps
                    // m_last, so the next firing still also waits out the period from the previous
                    // firing.
                    schedule = (LGEventSchedule)m_schedule[name];
                    if (schedule != null)
                    {
                        if (schedule.m_event.m_sender != sender)
                        {
                            return null;
                        }
                        schedule.m_countAll = count;
                        schedule.m_count = 0;
                        schedule.m_period = period;
                        schedule.m_build = LGApplication.now();
                        schedule.m_delay = delay;
                        schedule.m_event.m_data = data;
                        // Points info back at the schedule so receivers can reach it from the
                        // event.
                        schedule.m_event.m_info = schedule;
                    }
                    else
                    {
                        // A new schedule wraps a fresh event with error 0 and info null, which the
                        // schedule constructor then sets to itself.
                        schedule = LGEventSchedule.lgEventSchedule(LGEvent.lgEvent(name, 0, sender, data), count, period, delay);
                        m_schedule.Add(schedule.m_event.m_name, schedule);
                        m_scheduleOrder.Add(schedule);
                    }
                }
            }
            catch
            {
                // After an exception the failure is logged, and whatever schedule was found or
                // built by then is returned, possibly null.
                logMsg("LGEventManager::eventSchedule exception");
            }
            return schedule;
        }

        public bool eventUnschedule(object sender, string name)
        {
            // Only a null name gives false. The sender argument is not compared, and true is
            // returned whether or not the name was registered.
            if (name == null)
            {
                return false;
            }
            logMsg("LGEventManager::eventUnschedule");
            try
            {
                lock (m_lock)
                {
                    LGEventSchedule schedule = (LGEventSchedule)m_schedule[name];
                    if (schedule != null)
                    {
                        m_schedule.Remove(name);
                        m_scheduleOrder.Remove(schedule);
                    }
                }
            }
            catch
            {
                logMsg("LGEventManager::eventUnschedule exception");
            }
            return true;
        }

        public long eventUnscheduleAll(object sender)
        {
            long result = 0;
            logMsg("LGEventManager::eventUnschedule");
            try
            {
                LGEventSchedule schedule = null;
                lock (m_lock)
                {
                    // Keys are copied first because entries are removed from m_schedule inside the
                    // loop. Only schedules whose event sender is the same object reference are
                    // removed, and the result counts them.
                    ArrayList keys = new ArrayList(m_schedule.Keys);
                    foreach (string key in keys)
                    {
                        logMsg("LGEventManager::eventUnschedule " + keys);
                        schedule = (LGEventSchedule)m_schedule[key];
                        if (schedule.m_event.m_sender != sender)
                        {
                            continue;
                        }
                        logMsg("LGEventManager::eventUnschedule " + schedule.m_event.m_name);
                        m_schedule.Remove(schedule.m_event.m_name);
                        m_scheduleOrder.Remove(schedule);
                        result++;
                    }
                }
            }
            catch
            {
                logMsg("LGEventManager::eventUnschedule exception");
            }
            return result;
        }

        public LGEventSchedule schedule(string name)
        {
            LGEventSchedule result = null;
            lock (m_lock)
            {
                // Null when no schedule has this name.
                result = (LGEventSchedule)m_schedule[name];
            }
            return result;
        }

        public long eventScheduleCount(string name)
         {
            // Counts the subscribers to the schedule's event name, not its firings. Returns 0 when
            // no schedule has that name.
            LGEventSchedule schedule = this.schedule(name);
            if (schedule == null)
            {
                return 0;
            }
            return eventSignCount(schedule.m_event.m_name);
        }
        
        /// SIGN

        public bool eventIsSign(object receiver, string name, Action<LGEvent> action)
        {
            // Matches an entry only when both its receiver reference and its action compare equal.
            // The table is read without taking m_lock.
            if (name == null)
            {
                return false;
            }
            // verify existing name
            ArrayList listReceiver = (ArrayList)m_event[name];
            if (listReceiver == null)
            {
                return false;
            }
            // verify existing call back
            for (int i = 0; i < listReceiver.Count; i++)
            {
                LGCallback cb1 = (LGCallback)listReceiver[i];
                if ((cb1.m_receiver == receiver) && (cb1.m_action == action))
                {
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Like the overload above, but any callback from this receiver under the name counts,
		/// whatever its action.
		/// </summary>
		public bool eventIsSign(object receiver, string name)
		{
			if (name == null)
			{
				return false;
			}
			// verify existing name
			ArrayList listReceiver = (ArrayList)m_event[name];
			if (listReceiver == null)
			{
				return false;
			}
			// verify existing call back
			for (int i = 0; i < listReceiver.Count; i++)
			{
				LGCallback cb1 = (LGCallback)listReceiver[i];
				if (cb1.m_receiver == receiver)
				{
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// Toggles a ready-made callback. With s true it adds cb unless an entry with the same
        /// receiver and action already exists. With s false it removes the first such entry.
        /// Returns false only for a null name, or for a removal under a name never registered; a
        /// removal that finds no match still returns true. Unlike eventUnsign, removing the last
        /// entry here leaves the empty list registered under the name.
        /// </summary>
        public bool eventSign(string name, bool s, LGCallback cb)
        {
            if (name == null)
            {
                return false;
            }
            lock (m_lock)
            {
                ArrayList l = (ArrayList)m_event[name];
                if (l == null)
                {
                    if (!s)
                    {
                        return false;
                    }
                    // add receiver
                    l = new ArrayList();
                    m_event.Add(name, l);
                }
                // seek receiver
                for (int i = 0; i < l.Count; i++)
                {
                    LGCallback cb1 = (LGCallback)l[i];
                    if ((cb1.m_receiver == cb.m_receiver) && (cb1.m_action == cb.m_action))
                    {
                        // add
                        if (s)
                        {
                            return true;
                        }
                        // remove
                        l.RemoveAt(i);
                        return true;
                    }
                }
                if (s)
                {
                    l.Add(cb);
                }
            }
            return true;
        }

        /// <summary>
        /// Registers a callback, creating the name's list on first use. A repeated receiver-action
        /// pair is ignored, so the receiver is called once per send. Returns true for every
        /// non-null name.
        /// </summary>
        public bool eventSign(object receiver, string name, Action<LGEvent> action)
        {
            if (name == null)
            {
                return false;
            }
            lock (m_lock)
            {
                // verify existing name
                ArrayList l = (ArrayList)m_event[name];
                if (l == null)
                {
                    // add receiver
                    l = new ArrayList();
                    m_event.Add(name, l);
                }
                // verify existing call back
                for (int i = 0; i < l.Count; i++)
                {
                    LGCallback cb1 = (LGCallback)l[i];
                    if ((cb1.m_receiver == receiver) && (cb1.m_action == action))
                    {
                        return true;
                    }
                }
                l.Add(LGCallback.lgCallback(receiver, action));
            }
            return true;
        }

        /// <summary>
        /// Removes the first matching receiver-action pair and drops the name once no callbacks
        /// remain, so eventSend then returns null for it. Returns false when the name or the pair
        /// is absent.
        /// </summary>
        public bool eventUnsign(object receiver, string name, Action<LGEvent> action)
        {
            if (name == null)
            {
                return false;
            }
            lock (m_lock)
            {
                // verify name exists
                ArrayList l = (ArrayList)m_event[name];
                if (l == null)
                {
                    return false;
                }
                // remove action
                for (int i = 0; i < l.Count; i++)
                {
                    LGCallback cb = (LGCallback)l[i];
                    if ((cb.m_receiver == receiver) && (cb.m_action == action))
                    {
                        l.RemoveAt(i);
                        // remove name if empty
                        if (l.Count < 1)
                        {
                            m_event.Remove(name);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks a copy of the names and removes every callback of this receiver, whatever its
        /// action. Stepping j back after each removal re-checks the entry that shifted into that
        /// slot. Example: a list [A, B, A] for receiver A loses two entries and keeps [B]. Any name
        /// whose list ends up empty is dropped, including lists that were empty before.
        /// </summary>
        public long eventUnsignAll(object receiver)
        {
            long result = 0;
            lock (m_lock)
            {
                // all name lists
                ArrayList key = new ArrayList(m_event.Keys);
                string name;
                ArrayList nameList;
                // all names
                for (int i = 0; i < key.Count; i++)
                {
                    name = (string)key[i];
                    // actions of name
                    nameList = (ArrayList)m_event[name];
                    for (int j = 0; j < nameList.Count; j++)
                    {
                        LGCallback cb = (LGCallback)nameList[j];
                        // remove action
                        if (cb.m_receiver != receiver)
                        {
                            continue;
                        }
                        nameList.RemoveAt(j);
                        result++;
                        j--;
                    }
                    // remove name if empty
                    if (nameList.Count < 1)
                    {
                        m_event.Remove(name);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Drops every callback for the name in one step.
        /// </summary>
        public void eventUnsignName(string name)
        {
            if (name == null)
            {
                return;
            }
            lock (m_lock)
            {
                m_event.Remove(name);
            }
        }

        public long eventSignCount(string name)
        {
            int result = 0;
            lock (m_lock)
            {
                ArrayList nameList = (ArrayList)m_event[name];
                if (nameList == null)
                {
                    // An unknown name counts as zero subscribers.
                    return 0;
                }
                result = nameList.Count;
            }
            return result;
        }

        /// SEND

        public LGEvent eventSend(LGEvent e)
        {
            // delay
            if (e.m_delay)
            {
                // A delayed event is queued with its flag cleared and returned at once. onUpdate
                // later sends it to whoever is subscribed at that moment.
                e.m_delay = false;
                lock (m_lock)
                {
                    m_eventOrder.Add(e);
                }
                return e;
            }
            // recipients by name
            ArrayList nameList = null;
            lock (m_lock)
            {
                nameList = (ArrayList)m_event[e.m_name];
            }
            if (nameList == null)
            {
                // Null means the name has no list at all. A registered but empty list still
                // returns the event, with no receiver called.
                return null;
            }
            // recipients by callback
            ArrayList cb = null;
            // Receivers are copied under the lock and called outside it. A callback may sign or
            // unsign during dispatch without disturbing this loop, and such changes apply from the
            // next send.
            lock (m_lock)
            {
                cb = new ArrayList(nameList);
            }
            // send to recipients
            for (int i = 0; i < cb.Count; i++)
            {
                // Receivers run in the order they were registered.
                LGCallback func = (LGCallback)cb[i];
                func.execute(e.m_name, e, false);
            }
            return e;
        }

        public LGEvent eventSend(object sender, string name, object data)
        {
            if (name == null)
            {
                return null;
            }
            // Built with error 0 and sent immediately.
            LGEvent e = LGEvent.lgEvent(name, 0, sender, data);
            return eventSend(e);
        }

        public LGEvent eventSend(object sender, string name, object data, long error)
        {
            if (name == null)
            {
                return null;
            }
            // Like the overload above, but carries the given error code, so receivers see isError
            // when it is non-zero.
            LGEvent e = LGEvent.lgEvent(name, error, sender, data);
            return eventSend(e);
        }

        public LGEvent eventDelay(object sender, string name, object data)
        {
            if (name == null)
            {
                return null;
            }
            LGEvent e = LGEvent.lgEvent(name, 0, sender, data);
            // Flagging the event as delayed makes receivers run on the next update rather than
            // during this call.
            e.m_delay = true;
            return eventSend(e);
        }

        public LGEvent eventDelay(object sender, string name, object data, long error)
        {
            if (name == null)
            {
                return null;
            }
            LGEvent e = LGEvent.lgEvent(name, error, sender, data);
            e.m_delay = true;
            return eventSend(e);
        }
    }
}
