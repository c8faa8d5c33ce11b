/*
 * Carries one contact or chat event: a numeric type code, the sending and receiving users,
 * relation and ignore flags, text, gift or award numbers with a period, and a timestamp. Instances
 * come from the static message overloads: the parameterless one sets every field to a neutral
 * value, the typed overloads start from it and fill type, users, text and the current time, and
 * the gift and award variants add their number and period on top.
 */
using UnityEngine;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;

namespace SELSALIO.Common {
	public class LGContactMessage : LGObjectUpdate {
		public int     m_type;
		public LGMUser m_sender;
		public LGMUser m_receiver;
		public int     m_relation;
		public bool    m_ignore;
		public string  m_text;
		public int     m_gift;
		public int     m_award;
		public int     m_period;
		public long    m_time;

		/// <summary>
		/// Type codes are exposed as static methods; the parameterless message() leaves the type at
		/// 0, which none of them return.
		/// </summary>
		public static int typeOnline()           { return 1; }
		public static int typeOffline()          { return 2; }

		public static int typeInfo()             { return 3; }
		public static int typeSend()             { return 4; }
		public static int typeUserContactAdd()   { return 5; }
		public static int typeUserContactChange(){ return 6; }
		public static int typeUserContactDel()   { return 7; }
		public static int typeUserIgnoreAdd()    { return 8; }
		public static int typeUserIgnoreDel()    { return 9; }
		public static int typeUserOnline()       { return 10; }
		public static int typeUserOffline()      { return 11; }
		public static int typeUserMessage()      { return 12; }
		public static int typeUserAward()        { return 13; }
		public static int typeUserGift()         { return 14; }

		public LGContactMessage() {
		}

		public static LGContactMessage message() {
			LGContactMessage m = new LGContactMessage();
			m.m_type     = 0;
			m.m_sender   = null;
			m.m_receiver = null;
			m.m_relation = LGContact.relationNobody();
			m.m_ignore   = false;
			m.m_text     = string.Empty;
			m.m_time     = 0;
			m.m_award    = 0;
			m.m_gift     = 0;
			m.m_period   = 0;
			return m;
		}
		/// <summary>
		/// Gives a message with no sender or receiver and empty text, but still time-stamped by the
		/// four-argument overload.
		/// </summary>
		public static LGContactMessage message(int type) {
			return message(type, null, null, string.Empty);
		}
		public static LGContactMessage message(int type, LGMUser receiver, string text) {
			return message(type, LGMUser.lgMe(), receiver, text);
		}
		/// <summary>
		/// Starts from message() so gift, award and period stay 0; relation and ignore are reset
		/// again and the time is taken from LGCommon.now().
		/// </summary>
		public static LGContactMessage message(int type, LGMUser sender, LGMUser receiver, string text) {
			LGContactMessage m = message();
			m.m_type     = type;
			m.m_sender   = sender;
			m.m_receiver = receiver;
			m.m_relation = LGContact.relationNobody();
			m.m_ignore   = false;
			m.m_text     = text;
			m.m_time     = LGCommon.now();
			return m;
		}
		public static LGContactMessage messageGift(int type, LGMUser sender, LGMUser receiver, string text, int gift, int period) {
			LGContactMessage m = message(type, LGMUser.lgMe(), receiver, text);
			m.m_gift   = gift;
			m.m_period = period;
			return m;
		}
		public static LGContactMessage messageAward(int type, LGMUser sender, LGMUser receiver, string text, int award, int period) {
			LGContactMessage m = message(type, LGMUser.lgMe(), receiver, text);
			m.m_award  = award;
			m.m_period = period;
			return m;
		}
	}
}
