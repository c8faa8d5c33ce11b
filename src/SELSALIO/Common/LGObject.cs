/*
 * Base class that gives each instance a number and display name from a shared counter, forwards
 * localization and event scheduling, sending and subscription to the application's manager with
 * itself as owner, and runs a create/destroy lifecycle through the onCreate and onDestroy hooks.
 * create and destroy each act only once per cycle, guarded by m_create.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;

namespace SELSALIO.Common {
	public class LGObject {
		private static int m_idNext = 0;
		
		protected int      m_uniqueId;
		protected string   m_uniqueName;
		protected bool     m_create;
		
		public LGObject() {
			m_uniqueId = useNextId();
			m_uniqueName = "object (" + m_uniqueId + ")";
			m_create = false;
		}
		
		/// <summary>
		/// When the increment overflows to a non-positive value the counter restarts: from
		/// int.MaxValue it wraps to int.MinValue, is reset to 1, and 2 is returned.
		/// </summary>
		public static int useNextId() {
			int id = ++m_idNext;
			if(id > 0) {
				return id;
			}
			m_idNext = 1;
			return ++m_idNext;
		}
		
		public string localizable(string name) {
			return LGApplication.app().localizator().text(name);
		}
		public string localizable(string name, string empty) {
			return LGApplication.app().localizator().text(name, empty);
		}
		public LGEventSchedule eventSchedule(string name, long count, long period, long delay, object data) {
			return LGApplication.app().manager().eventSchedule(this, name, count, period, delay, data);
		}
		public bool eventUnschedule(string name) {
			return LGApplication.app().manager().eventUnschedule(this, name);
		}
		public bool eventUnscheduleAll() {
			return LGApplication.app().manager().eventUnscheduleAll(this) > 0;
		}
		public LGEvent eventDelay(string name, object data, long error) {
			return LGApplication.app().manager().eventDelay(this, name, data, error);
		}
		public LGEvent eventSend(string name, object data) {
			return eventSend(name, data, 0);
		}
		public LGEvent eventSend(string name, object data, long error) {
			return LGApplication.app().manager().eventSend(this, name, data, error);
		}
		public bool eventSign(string name, Action<LGEvent> action) {
			return LGApplication.app().manager().eventSign(this, name, action);
		}
		public bool eventUnsign(string name, Action<LGEvent> action) {
			return LGApplication.app().manager().eventUnsign(this, name, action);
		}
		public bool eventUnsignAll() {
			return LGApplication.app().manager().eventUnsignAll(this) > 0;
		}

		public bool isCreate() {
			return m_create;
		}
		/// <summary>
		/// m_create is set before onCreate so the hook already sees isCreate() true; a failing hook
		/// clears it again, and a second create on a live object returns false.
		/// </summary>
		public virtual bool create() {
			if(m_create) {
				return false;
			}
			m_create = true;
			if(!onCreate()) {
				m_create = false;
				return false;
			}
			return true;
		}
		protected virtual bool onCreate() {
			return true;
		}
		/// <summary>
		/// onDestroy runs while the object still counts as created; destroying an uncreated object
		/// does nothing.
		/// </summary>
		public virtual void destroy() {
			if(!m_create) {
				return;
			}
			onDestroy();
			m_create = false;
		}
		protected virtual void onDestroy() {
		}

		protected void logMsg(string log) {
			LGApplication.log(m_uniqueName, log);
		}
	}
}
