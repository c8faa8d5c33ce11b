/*
 * Represents one command sent through a session, together with its reply message, error code,
 * completion flag and callback. Requests are created through lgRequest, either from a name and
 * path with an optional command body and reply, or from received data whose name decides whether
 * it fills the command side or the message side. Both sides carry the request id as an id
 * attribute, and onIndexChange rewrites that attribute. The name tests let LGSessionPack choose
 * which session counter numbers a command.
 */
using UnityEngine;
using System;

using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Session
{
	public class LGSessionRequest : LGMObject
	{
		protected LGCallback		m_cb;
		protected int				m_error;
		protected string			m_name;
		protected string			m_path;
		protected LGData			m_cmd;
		protected LGData			m_msg;
		protected bool				m_complete;

		protected LGSessionRequest (int id, string name, string path, LGData cmd, LGData msg) {
			m_cb = null;
			m_id = id;
			m_error = 0;
			m_name = name;
			m_path = path;
			m_cmd = null;
			m_msg = null;

			// set cmd
			if (cmd == null) {
				// The command is always a new node named after the request with id and path
				// attributes. From a given cmd only its child nodes are copied, not its own name
				// or attributes.
				m_cmd = LGData.lgData (m_name);
				m_cmd.attrAddInt ("id", m_id);
				m_cmd.attrAddStr ("path", m_path);
			} else {
				m_cmd = LGData.lgData (m_name);
				m_cmd.attrAddInt ("id", m_id);
				m_cmd.attrAddStr ("path", m_path);
				for (int i = 0; i < cmd.nodeCount (); i++) {
					m_cmd.nodeAdd (cmd.node (i));
				}
			}

			// set msg
			m_msg = msg;
			if (m_msg != null) {
				m_complete = true;
				// m_error is still 0 at this point, so a reply that is an error always sets the
				// request's error code. A supplied reply also marks the request complete.
				if (!isError () && m_msg.isError ()) {
					m_error = m_msg.error ();
				}
			} else {
				m_complete = false;
			}
		}

		protected LGSessionRequest (int id, LGData data) {
			if (data == null) {
				throw new System.Exception ("LGSessionRequest has no data");
			}

			m_cb = null;
			m_id = id;
			// Error, name and path come from the data's attributes, and an id attribute, when
			// present, replaces the id argument.
			m_error = data.attrInt ("error");
			m_name = data.name ();
			m_path = data.attrStr ("path");
			m_cmd = null;
			m_msg = null;

			// set id
			if (data.isAttr ("id")) {
				m_id = data.attrInt ("id");
			}

			// set cmd or msg
			if (isCmd ()) {
				m_cmd = LGData.lgData (m_name);
				m_cmd.attrAddInt ("id", m_id);
				m_cmd.attrAddStr ("path", m_path);
				for (int i =0; i < data.nodeCount (); i++) {
					m_cmd.nodeAdd (data.node (i));
				}
			} else {
				if (!isError () && data.isError ()) {
					m_error = data.error ();
				}
				m_msg = LGData.lgData (m_name);
				m_msg.attrAddInt ("id", m_id);
				if (m_path != null) {
					m_msg.attrAddStr ("path", m_path);
				}
				m_msg.attrAddInt ("error", m_error);
				for (int i = 0; i < data.nodeCount (); i++) {
					m_msg.nodeAdd (data.node (i));
				}
			}
		}

		public static LGSessionRequest lgRequest (LGData data) {
			// Every factory passes id 0, so a command stays unnumbered until
			// LGSessionPack.requestAdd assigns it an id.
			return new LGSessionRequest (0, data);
		}

		public static LGSessionRequest lgRequest (string name, string path) {
			return new LGSessionRequest (0, name, path, null, null);
		}

		public static LGSessionRequest lgRequest (string name, string path, LGData cmd) {
			return new LGSessionRequest (0, name, path, cmd, null);
		}

		public static LGSessionRequest lgRequest (string name, string path, LGData cmd, LGData msg) {
			return new LGSessionRequest (0, name, path, cmd, msg);
		}

		protected override void onIndexChange () {
			// Writes the current m_id into the id attribute of both the command and the message,
			// adding the attribute where it is missing.
			if (m_cmd != null) {
				if (m_cmd.isAttr ("id")) {
					m_cmd.attrSet ("id", m_id);
				} else {
					m_cmd.attrAdd ("id", m_id);
				}
			}
			if (m_msg != null) {
				if (m_msg.isAttr ("id")) {
					m_msg.attrSet ("id", m_id);
				} else {
					m_msg.attrAdd ("id", m_id);
				}
			}
		}

		public bool isOk () {
			return m_error == 0;
		}

		public bool isError () {
			return m_error != 0;
		}

		public int error () {
			return m_error;
		}

		public void error (int error) {
			m_error = error;
		}

		public LGCallback cb () {
			return m_cb;
		}

		public void cb (LGCallback cb) {
			m_cb = cb;
			// Links the callback back to this request through its m_data, so the callback can read
			// the result; a null callback is stored without linking.
			if (m_cb != null) {
				m_cb.m_data = this;
			}
		}

		public bool complete () {
			return m_complete;
		}

		public void complete (bool complete) {
			m_complete = complete;
		}

		public bool isServer () {
			return m_name == "cmd_cts" || m_name == "cmd_stc" || m_name == "msg_cts" || m_name == "msg_stc";
		}

		public bool isProxy () {
			return m_name == "cmd_ctr" || m_name == "cmd_ctp" || m_name == "msg_ptc" || m_name == "msg_rtc";
		}

		public bool isScript () {
			return m_name == "data";
		}

		public bool isCmd () {
			// A "data" name counts as both a script and a command, and a name can also match
			// neither isCmd nor isMsg.
			return m_name.StartsWith ("cmd", StringComparison.Ordinal) || m_name == "data";
		}

		public bool isMsg () {
			return m_name.StartsWith ("msg", StringComparison.Ordinal) || m_name == "ok" || m_name == "error";
		}

		public string name () {
			return m_name;
		}

		public string path () {
			return m_path;
		}

		public LGData cmd () {
			return m_cmd;
		}

		public LGData msg () {
			return m_msg;
		}

		public bool cmdSet (LGData cmd) {
			// Takes id, name and path from the given node's attributes and keeps that node itself,
			// instead of copying its children into a new node.
			m_id = cmd.attrInt ("id");
			m_name = cmd.name ();
			m_path = cmd.attrStr ("path");
			m_cmd = cmd;
			return true;
		}

		public bool cmdSet (int id, string name, string path, LGData data) {
			m_id = id;
			m_name = name;
			m_path = path;
			m_cmd = LGData.lgData (m_name);
			m_cmd.attrAdd ("id", m_id);
			m_cmd.attrAdd ("path", m_path);
			if (data != null) {
				for (int i = 0; i < data.nodeCount (); i++) {
					m_cmd.nodeAdd (data.node (i));
				}
			}
			return true;
		}

		public bool msgSet (LGData msg) {
			m_msg = msg;
			return true;
		}

		public bool msgSet (int id, string name, string path, LGData data) {
			// Unlike cmdSet, this builds only the message and leaves the request's own id, name
			// and path unchanged.
			m_msg = LGData.lgData (name);
			m_msg.attrAdd ("id", id);
			m_msg.attrAdd ("path", path);
			if (data != null) {
				for (int i = 0; i < data.nodeCount (); i++) {
					m_msg.nodeAdd (data.node (i));
				}
			}
			return true;
		}
	}
}
