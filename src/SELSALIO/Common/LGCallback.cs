/*
 * Bundles a receiver, one of two delegate kinds and an optional payload, so that a call can be
 * stored and run later. The static lgCallback factories pick the constructor by delegate type.
 * Each execute overload runs whichever delegate is set, passing either the stored data or the data
 * supplied to it, and the three-argument form can also replace the stored data.
 */
using System;

using UnityEngine;

using SELSALIO.Common;

using SELSALIO.Common.Events;


namespace SELSALIO.Common
{
	public class LGCallback : LGObject
    {
        /// <summary>
        /// Only checked for null; the delegates are never invoked on it, so a null receiver turns
        /// every execute into a no-op.
        /// </summary>
        public object m_receiver = null;
        public Action<object> m_method = null;
        /// <summary>
        /// Each constructor sets exactly one of m_method and m_action and leaves the other null.
        /// </summary>
        public Action<LGEvent> m_action = null;
        public object m_data = null;

        protected LGCallback(object receiver, Action<LGEvent> method, object data)
        {
            m_receiver = receiver;
            m_method = null;
            m_action = method;
            m_data = data;
        }

        protected LGCallback(object receiver, Action<object> method, object data)
        {
            m_receiver = receiver;
            m_method = method;
            m_action = null;
            m_data = data;
        }

        public static LGCallback lgCallback(object receiver, Action<LGEvent> method)
        {
            return lgCallback(receiver, method, null);
        }

        public static LGCallback lgCallback(object receiver, Action<LGEvent> method, object data)
        {
            return new LGCallback(receiver, method, data);
        }

        public static LGCallback lgCallback(object receiver, Action<object> method)
        {
            return lgCallback(receiver, method, null);
        }

        public static LGCallback lgCallback(object receiver, Action<object> method, object data)
        {
            return new LGCallback(receiver, method, data);
        }

        /// <summary>
        /// Returns false without calling anything when there is no receiver or delegate. On the
        /// event path m_data is cast to LGEvent, so a non-null payload of another type throws
        /// InvalidCastException, while null passes through.
        /// </summary>
        public bool execute()
        {
            if ((m_receiver == null) ||
                ((m_method == null) && (m_action == null)))
            {
                return false;
            }
            
            if (m_method != null)
            {
                m_method(m_data);
            }
            else if (m_action != null)
            {
                m_action((LGEvent)m_data);
            }

            return true;
        }

        /// <summary>
        /// Passes the argument instead of the stored data and leaves m_data unchanged, with the
        /// same LGEvent cast rule.
        /// </summary>
        public bool execute(object data)
        {
            if ((m_receiver == null) ||
                ((m_method == null) && (m_action == null)))
            {
                return false;
            }

            if (m_method != null)
            {
                m_method(data);
            }
            else if (m_action != null)
            {
                m_action((LGEvent)data);
            }

            return true;
        }

        public bool execute(String name, object data, bool store)
        {
            if ((m_receiver == null) ||
                ((m_method == null) && (m_action == null)))
            {
                return false;
            }

            // With store set, the data is also kept, so later calls to execute() without arguments
            // pass the same payload.
            if (store)
            {
                m_data = data;
            }

            if (m_method != null)
            {
                m_method(data);
            }
            else if (m_action != null)
            {
                m_action((LGEvent)data);
            }

            return true;
        }
	}
}
