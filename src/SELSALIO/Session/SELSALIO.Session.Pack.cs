/*
 * Groups session requests into a numbered pack and serializes the pack for either sockets or HTTP.
 * A pack is either built fresh, taking its id from the session, or built from received data, whose
 * seq attribute becomes the id and whose child nodes become requests. Adding a request gives an
 * unnumbered command an id from one of two session counters. For sockets, every request's command
 * is wrapped in a pack element that carries the length, sequence, session hash and a sign from
 * signMake. For HTTP, exactly one request is sent as its own command text, and the same values
 * move into headers.
 */
using UnityEngine;
using System;
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Session
{
	public class LGSessionPack : LGMObject
	{
		protected LGSession			m_session;		// pack session
		/// <summary>
		/// Holds LGSessionRequest objects in the order they were added; index 0 is the one
		/// request() and the HTTP methods use.
		/// </summary>
		protected ArrayList			m_request;		// request array

		protected LGSessionPack (LGSession session, int id) {
			m_session = session;
			// Fails at once without a session, because requestAdd and every serializer read the
			// counters, hash, sid and key from it.
			if (m_session == null) {
				throw new System.Exception ("LGSessionPack has no session");
			}
			m_id = id;
			m_request = new ArrayList ();
		}

		protected LGSessionPack (LGSession session, LGData data) {
			m_session = session;
			if (m_session == null) {
				throw new System.Exception ("LGSessionPack has no session");
			}
			if (data == null) {
				throw new System.Exception ("LGSessionPack has no data");
			}

			m_request= new ArrayList ();
			// The pack id comes from the seq attribute. Each child node is parsed into a request
			// and passed through requestAdd, so a command whose parsed id is below 1 gets a fresh
			// one.
			m_id = data.attrInt ("seq");
			for (int i = 0; i < data.nodeCount (); i++) {
				LGSessionRequest request = LGSessionRequest.lgRequest (data.node (i));
				requestAdd (request);
			}
		}

		public static LGSessionPack lgPack () {
			// The pack id is the session's seq(true) value.
			return new LGSessionPack (LGApplication.app ().session (), LGApplication.app ().session ().seq (true));
		}

		public static LGSessionPack lgPack (LGData data) {
			return new LGSessionPack (LGApplication.app ().session (), data);
		}

		/// <summary>
		/// Returns the 16-character all-zero sign when sid or key is null, when seq is negative, or
		/// when sid is not exactly 8 characters or key not exactly 128. Otherwise the work runs
		/// over 8 slots, one per sid character, and each slot is written as at least two hex
		/// digits. With characters below 256 the result is 16 characters.
		/// </summary>
		public static string signMake (int len, int seq, string sid, string key) {
			if (sid == null || key == null) {
				return "0000000000000000";
			}

			// sign length check
			if (seq < 0 || sid.Length != 8 || key.Length != 128) {
				return "0000000000000000";
			}

			// xor operation
			int[]	sign = new int[16];
			string	sLen = len.ToString ("00000000");
			string	sSeq = seq.ToString ("00000000");
			int		dsid = sid.Length;
			int		dlen = sLen.Length;
			int		dseq = sSeq.Length;
			int		dkey = key.Length;
			int		max, i;

			// Seeds each slot with its sid character XORed with the code of the last digit of the
			// zero-padded seq; for seq 42 that digit is '2'.
			int		shove = (int)sSeq [dseq - 1];
			for (i = 0; i < dsid; i++) {
				sign [i] = (int)sid [i] ^ shove;
			}
			// Each XOR loop runs max(source length, 8) times and folds the source into the slots
			// by index modulo 8. The 8-digit len and seq strings touch each slot once, while the
			// 128-character key touches each slot 16 times.
			if (dlen > 0) {
				max = dlen > dsid ? dlen : dsid;
				for (i = 0; i < max; i++) {
					sign [i % dsid] ^= sLen [i % dlen];
				}
			}
			if (dseq > 0) {
				max = dseq > dsid ? dseq : dsid;
				for (i = 0; i < max; i++) {
					sign [i % dsid] ^= sSeq [i % dseq];
				}
			}
			if (dkey > 0) {
				max = dkey > dsid ? dkey : dsid;
				for (i = 0; i < max; i++) {
					sign [i % dsid] ^= key [i % dkey];
				}
			}

			// sign as hex string
			string str = string.Empty;
			for (i = 0; i < dsid; i++) {
				// Values below 16 get a leading zero so every slot has at least two digits; for
				// example, 10 becomes "0A".
				max = sign [i];
				str += (max < 16 ? "0" : string.Empty) + max.ToString ("X");
			}
			return str.ToUpper ();
		}

		public static bool signCheck (int len, int seq, string sid, string key, string sign) {
			// Checks by recomputing the sign, so a sign that differs only in letter case fails,
			// since signMake returns uppercase.
			return signMake (len, seq, sid, key) == sign;
		}

		public int requestCount () {
			return m_request.Count;
		}

		public LGSessionRequest request () {
			return m_request.Count > 0 ? (LGSessionRequest) m_request[0] : null;
		}

		public LGSessionRequest request (int i) {
			return i >= 0 && i < m_request.Count ? (LGSessionRequest) m_request[i] : null;
		}

		public void requestAdd (LGSessionRequest request) {
			m_request.Add (request);
			// Only commands with an id below 1 are numbered. Server-type names draw from
			// cmdServer(true) and all others from cmdProxy(true); messages keep their id.
			if (request.isCmd () && request.m_id < 1) {
				request.m_id = request.isServer () ? m_session.cmdServer (true) : m_session.cmdProxy (true);
			}
		}

		public byte[] toSocketBytes () {
			string str = toSocketString ();
			if (str == null) {
				return null;
			}

			byte[] buffer = LGCommon.stringToBytes (str);
			return buffer;
		}

		public string toSocketString () {
			// An empty pack serializes to null, and toSocketBytes then returns null as well.
			if (m_request.Count < 1) {
				return null;
			}

			LGData pack = new LGData ("pack");
			// Placeholder attributes are added before the first serialization so the text measured
			// for len and the sign already contains them; they are overwritten afterwards.
			pack.attrAdd ("len", "00000000");
			pack.attrAdd ("seq", "00000000");
			pack.attrAdd ("hsh", "00000000");
			pack.attrAdd ("sgn", "0000000000000000");
			
			for (int i = 0; i < m_request.Count; i++) {
				LGSessionRequest request = (LGSessionRequest) m_request[i];
				pack.nodeAdd (request.cmd ());
			}

			string xml = pack.toString ();

			// set info
			string len = xml.Length.ToString ("00000000");
			string seq = m_id.ToString ("00000000");
			string hsh = m_session.hsh () != null ? m_session.hsh () : "00000000";
			// The sign covers the length of the placeholder-filled text and the pack id, keyed by
			// the session sid and key. A missing session hash is sent as eight zeros.
			string sgn = signMake (xml.Length, m_id, m_session.sid (), m_session.key ());

			pack.attrSet ("len", len);
			pack.attrSet ("seq", seq);
			pack.attrSet ("hsh", hsh);
			pack.attrSet ("sgn", sgn);

			xml = pack.toString ();
			return xml;
		}

		public Hashtable toSocketParam () {
			if (m_request.Count < 1) {
				return null;
			}

			// Here len and sgn are computed from the final socket text, which already carries its
			// own len and sgn attributes, so these values can differ from the ones inside that
			// text.
			string xml = toSocketString ();

			// set info
			string len = xml.Length.ToString ("00000000");
			string seq = m_id.ToString ("00000000");
			string hsh = m_session.hsh () != null ? m_session.hsh () : "00000000";
			string sgn = signMake (xml.Length, m_id, m_session.sid (), m_session.key ());

			// create param
			Hashtable param = new Hashtable ();
			param ["len"] = len;
			param ["seq"] = seq;
			param ["hsh"] = hsh;
			param ["sgn"] = sgn;

			return param;
		}

		public byte[] toHttpBytes () {
			string str = toHttpString ();
			if (str == null) {
				return null;
			}

			byte[] buffer = LGCommon.stringToBytes (str);
			return buffer;
		}

		public string toHttpString () {
			// HTTP carries exactly one request; zero requests or several give null.
			if (m_request.Count != 1) {
				return null;
			}

			LGSessionRequest request = (LGSessionRequest) m_request[0];
			string xml = request.cmd().toString();
			return xml;
		}

		public Hashtable toHttpParam () {
			if (m_request.Count != 1) {
				return null;
			}

			string xml = toHttpString ();
			if (xml == null) {
				return null;
			}

			// set info
			string len = xml.Length.ToString ("00000000");
			string seq = m_id.ToString ("00000000");
			string hsh = m_session.hsh () != null ? m_session.hsh () : "00000000";
			string sgn = signMake (xml.Length, m_id, m_session.sid (), m_session.key ());

			// add header
			Hashtable table = new Hashtable ();
			// Content-Length is the plain character count of the command text, while x-mepspacklen
			// is the same count zero-padded to eight digits.
			table.Add ("Content-Length", xml.Length.ToString ());
			table.Add ("Content-Type", "text/xml");
			table.Add ("X-Meps", "0x5FC3");
			table.Add ("x-mepspacklen", len);
			table.Add ("x-mepspackseq", seq);
			table.Add ("x-mepspackhsh", hsh);
			table.Add ("x-mepspacksgn", sgn);

			LGSessionRequest request = (LGSessionRequest) m_request[0];
			// The request's name, id and path are copied into headers alongside the pack values.
			table.Add ("x-mepscmd", request.name ());
			table.Add ("x-mepscmdid", request.m_id.ToString ());
			table.Add ("x-mepscmdpath", request.path ());
			return table;
		}
	}
}
