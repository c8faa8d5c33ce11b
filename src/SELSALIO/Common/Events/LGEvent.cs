/*
 * Defines the event object passed from senders to subscribers. It carries a name used to look up
 * receivers, a numeric error code where zero means success, the sender, a payload, a spare info
 * slot and a delay flag. Instances come only from the static lgEvent overloads. Those fill any
 * omitted argument with zero or null and end in the protected constructor.
 */
namespace SELSALIO.Common.Events
{
    public class LGEvent : LGObject
    {
        // VARIVABLES

        public string m_name;
        /// <summary>
        /// Zero means success. isOk and isError test only this value, so any non-zero code,
        /// negative ones included, counts as an error.
        /// </summary>
        public long m_error;
        public object m_sender;
        public object m_data;
        // will be lgObject that manage this
        public object m_info;
        /// <summary>
        /// When true, LGEventManager.eventSend queues the event for the next update instead of
        /// dispatching it at once. The constructor always starts it false.
        /// </summary>
        public bool m_delay;

        // CONSTRUCTORS

        protected LGEvent(string name, long error, object sender, object data, object info)
            : base()
        {
            m_name = name;
            m_error = error;
            m_sender = sender;
            m_data = data;
            m_info = info;
            m_delay = false;
        }

        // METHODS

        public static LGEvent lgEvent(string name)
        {
            // Shortest form: error 0 and no sender, data or info, so isOk returns true.
            return lgEvent(name, 0, null, null, null);
        }

        public static LGEvent lgEvent(string name, long error)
        {
            return lgEvent(name, error, null, null, null);
        }

        public static LGEvent lgEvent(string name, long error, object sender)
        {
            return lgEvent(name, error, sender, null, null);
        }

        public static LGEvent lgEvent(string name, long error, object sender, object data)
        {
            return lgEvent(name, error, sender, data, null);
        }

        public static LGEvent lgEvent(string name, long error, object sender, object data, object info)
        {
            return new LGEvent(name, error, sender, data, info);
        }

        public bool isOk()
        {
            return m_error == 0;
        }

        public bool isError()
        {
            return m_error != 0;
        }

        public bool isDelay()
        {
            return m_delay;
        }
    }
}
