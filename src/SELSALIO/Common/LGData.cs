/*
 * Holds a tree of named elements, each with text data, an ordered child list and string
 * attributes, and converts it from and to XML. Dotted paths such as "a.b" walk children by name,
 * taking the first match at each step; attribute methods treat the last segment as the attribute
 * name. fromString feeds an XmlTextReader through WriteNodeInfo, beginElement and endElement,
 * which chain the open elements through m_current and m_parent until the root closes and its
 * contents move into this instance.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using UnityEngine;

namespace SELSALIO.Common {
	public class LGData : LGObject {
		private string     m_name;
		private string     m_data;
		/// <summary>
		/// Only used while parsing: m_current is the element still open, and each open node's
		/// m_parent is its enclosing element, null for the root.
		/// </summary>
		private LGData     m_current;
		private LGData     m_parent;
		private ArrayList  m_nodes = new ArrayList();
		/// <summary>
		/// m_keys keeps attribute names in insertion order, which a Hashtable does not; toString
		/// and attr(int) read attributes through it.
		/// </summary>
		private Hashtable  m_attrs = new Hashtable();
		private ArrayList  m_keys = new ArrayList();

		public LGData() {
			m_current = null;
			m_parent  = null;
			m_name    = string.Empty;
		}
		public LGData(string name) {
			m_current = null;
			m_parent  = null;
			m_name    = name;
		}

		public static LGData lgData() {
			return new LGData();
		}
		public static LGData lgData(string name) {
			return new LGData(name);
		}
		/// <summary>
		/// Returns null when parsing raises an XmlException, so callers must check the result.
		/// </summary>
		public static LGData lgDataFromString(string data) {
			LGData result = new LGData();
			if(!result.fromString(data)) {
				return null;
			}
			return result;
		}
		public static LGData lgDataFromResource(string path) {
			LGData result = new LGData();
			if(!result.fromResource(path)) {
				return null;
			}
			return result;
		}

		public bool isError() {
			return(error() == 0) ? false : true;
		}
		/// <summary>
		/// Nonzero only on a node named "error", preferring id over code: &lt;error id="3"
		/// code="5"/&gt; gives 3, &lt;error code="5"/&gt; gives 5, and a code of 0 counts as no
		/// error in isError.
		/// </summary>
		public int error() {
			if(!isName("error")) return 0;
			if(isAttr("id"))     return attrInt("id");
			return attrInt("code");
		}

		public bool isName(string name) {
			return(m_name == name);
		}
		public string name() {
			return m_name;
		}
		public void nameSet(string name) {
			m_name = name;
		}

		public string data() {
			return m_data;
		}
		public void dataSet(string data) {
			m_data = data;
		}

		public bool isNode(string name) {
			return node(name) == null ? false : true;
		}
		/// <summary>
		/// Each segment is looked up with nodeIndex, and node(-1) yields null, so any missing
		/// segment ends in null. For "a.b" the first pass moves to child a and the second returns
		/// a's child b.
		/// </summary>
		public LGData node(string name) {
			string[] ns = name.Split('.');
			LGData data = this;
			for(int i = 0; data != null && i < ns.Length; data = data.node(data.nodeIndex(ns[i])), i++)if(i == ns.Length - 1) {
				return data.node(data.nodeIndex(ns[i]));
			}
			return null;
		}
		/// <summary>
		/// Out-of-range indices, including the -1 nodeIndex gives for a missing name, return null
		/// rather than throwing.
		/// </summary>
		public LGData node(int i) {
			return(i >= 0 && i < m_nodes.Count) ? (LGData)m_nodes[i] : null;
		}
		public int nodeIndex(string name) {
			for(int i = 0; i < m_nodes.Count; i++) {
				if(((LGData)m_nodes[i]).name() == name) {
					return i;
				}
			}
			return -1;
		}
		public int nodeCount() {
			return m_nodes.Count;
		}

		/// <summary>
		/// A single name is added only when absent; otherwise the result is null, not the existing
		/// child. A dotted path reuses existing nodes and creates missing ones, returning the
		/// deepest: with a present, "a.b" creates only b.
		/// </summary>
		public LGData nodeAdd(string path) {
			string[] names = path.Split('.');
			if(names.Length == 1) {
				if(!isNode(path)) {
					LGData node = new LGData(path);
					m_nodes.Add(node);
					return node;
				}
			} else {
				LGData data = this;
				for(int i = 0; i < names.Length; i++) {
					LGData next = data.node(names[i]);
					if(next == null) {
						next = data.nodeAdd(names[i]);
					}
					data = next;
					if(data == null) {
						return null;
					}
				}
				return data;
			}
			return null;
		}
		public LGData nodeAdd(LGData node) {
			m_nodes.Add(node);
			return node;
		}
		public void nodeDel(string name) {
			LGData d = null;
			foreach(LGData data in m_nodes) {
				if(data.m_name != name) {
					continue;
				}
				d = data;
				break;
			}
			if(d != null) {
				m_nodes.Remove(d);
			}
		}
		/// <summary>
		/// Builds or reuses the path, then appends node beneath its deepest element under node's
		/// own name.
		/// </summary>
		public LGData nodeAdd(LGData node, string path) {
			string[] names = path.Split('.');
			LGData data = this;
			for(int i = 0; i < names.Length; i++) {
				LGData next = data.node(names[i]);
				if(next == null) {
					next = data.nodeAdd(names[i]);
				}
				data = next;
				if(data == null) {
					return null;
				}
			}
			return data.nodeAdd(node);
		}

		/// <summary>
		/// The last segment names an attribute on the reached node, so "en.title" checks attribute
		/// title of child en; a missing child along the path gives false.
		/// </summary>
		public bool isAttr(string path) {
			string[] ns = path.Split('.');
			LGData data = this;
			for(int i = 0; data != null && i < ns.Length; data = data.node(ns[i]), i++)if(i == ns.Length - 1) {
				return(data.m_attrs[ns[i]] == null) ? false : true;
			}
			return false;
		}
		public string attr(string path) {
			string[] ns = path.Split('.');
			LGData data = this;
			for(int i = 0; data != null && i < ns.Length; data = data.node(ns[i]), i++)if(i == ns.Length - 1) {
				return(string)data.m_attrs[ns[i]];
			}
			return null;
		}
		public string attrStr(string path) {
			string[] ns = path.Split('.');
			LGData data = this;
			for(int i = 0; data != null && i < ns.Length; data = data.node(ns[i]), i++)if(i == ns.Length - 1) {
				return(string)data.m_attrs[ns[i]];
			}
			return null;
		}
		/// <summary>
		/// The typed readers convert the stored string through LGCommon; when a child on the path
		/// is missing they return 0, or false for attrBool.
		/// </summary>
		public int attrInt(string path) {
			string[] ns = path.Split('.');
			LGData data = this;
			for(int i = 0; data != null && i < ns.Length; data = data.node(ns[i]), i++)if(i == ns.Length - 1) {
				return LGCommon.stringToInt((string)data.m_attrs[ns[i]]);
			}
			return 0;
		}
		public long attrLong(string path) {
			string[] ns = path.Split('.');
			LGData data = this;
			for(int i = 0; data != null && i < ns.Length; data = data.node(ns[i]), i++)if(i == ns.Length - 1) {
				return LGCommon.stringToLong((string)data.m_attrs[ns[i]]);
			}
			return 0;
		}
		public double attrDouble(string path) {
			string[] ns = path.Split('.');
			LGData data = this;
			for(int i = 0; data != null && i < ns.Length; data = data.node(ns[i]), i++)if(i == ns.Length - 1) {
				return LGCommon.stringToDouble((string)data.m_attrs[ns[i]]);
			}
			return 0;
		}
		public bool attrBool(string path) {
			string[] ns = path.Split('.');
			LGData data = this;
			for(int i = 0; data != null && i < ns.Length; data = data.node(ns[i]), i++)if(i == ns.Length - 1) {
				return LGCommon.stringToBool((string)data.m_attrs[ns[i]]);
			}
			return false;
		}
		public int attrCount() {
			return m_attrs.Count;
		}
		public string attr(int i) {
			return m_keys[i] as string;
		}

		/// <summary>
		/// Creates missing nodes on the path and stores the value's ToString text, so a null value
		/// throws. Adding an attribute that already exists makes Hashtable.Add throw
		/// ArgumentException; attrSet is the way to change one.
		/// </summary>
		public void attrAdd(string path, object data) {
			data = data.ToString();
			string[] ns = path.Split('.');
			LGData node = this;
			for(int i = 0; i < ns.Length; i++)if(i == ns.Length - 1) {
				if(node.m_attrs[ns[i]] == null) {
					node.m_keys.Add(ns[i]);
				}
				node.m_attrs.Add(ns[i], data);
			} else {
				if(!node.isNode(ns[i])) {
					node.nodeAdd(ns[i]);
				}
				node = node.node(ns[i]);
			}
		}
		public void attrAddStr(string path, string data) {
			string[] ns = path.Split('.');
			LGData node = this;
			for(int i = 0; i < ns.Length; i++)if(i == ns.Length - 1) {
				if(node.m_attrs[ns[i]] == null) {
					node.m_keys.Add(ns[i]);
				}
				node.m_attrs.Add(ns[i], data);
			} else {
				if(!node.isNode(ns[i])) {
					node.nodeAdd(ns[i]);
				}
				node = node.node(ns[i]);
			}
		}
		public void attrAddInt(string path, int data) {
			string[] ns = path.Split('.');
			LGData node = this;
			for(int i = 0; i < ns.Length; i++)if(i == ns.Length - 1) {
				if(node.m_attrs[ns[i]] == null) {
					node.m_keys.Add(ns[i]);
				}
				node.m_attrs.Add(ns[i], data.ToString());
			} else {
				if(!node.isNode(ns[i])) {
					node.nodeAdd(ns[i]);
				}
				node = node.node(ns[i]);
			}
		}
		public void attrAddLong(string path, long data) {
			string[] ns = path.Split('.');
			LGData node = this;
			for(int i = 0; i < ns.Length; i++)if(i == ns.Length - 1) {
				if(node.m_attrs[ns[i]] == null) {
					node.m_keys.Add(ns[i]);
				}
				node.m_attrs.Add(ns[i], data.ToString());
			} else {
				if(!node.isNode(ns[i])) {
					node.nodeAdd(ns[i]);
				}
				node = node.node(ns[i]);
			}
		}
		public void attrAddBool(string path, bool data) {
			string[] ns = path.Split('.');
			LGData node = this;
			for(int i = 0; i < ns.Length; i++)if(i == ns.Length - 1) {
				if(node.m_attrs[ns[i]] == null) {
					node.m_keys.Add(ns[i]);
				}
				node.m_attrs.Add(ns[i], data ? "1" : "0");
			} else {
				if(!node.isNode(ns[i])) {
					node.nodeAdd(ns[i]);
				}
				node = node.node(ns[i]);
			}
		}
		/// <summary>
		/// Only replaces an existing attribute and returns false when it is absent, though missing
		/// nodes on the path are still created; a null value throws first.
		/// </summary>
		public bool attrSet(string path, object data) {
			if(data == null) {
				data = null;
				throw new Exception();
			}
			data = data.ToString();
			string[] ns = path.Split('.');
			LGData node = this;
			for(int i = 0; i < ns.Length; i++)if(i == ns.Length - 1) {
				if(node.m_attrs[ns[i]] == null) {
					return false;
				}
				node.m_attrs[ns[i]] = data;
				return true;
			} else {
				if(!node.isNode(ns[i])) {
					node.nodeAdd(ns[i]);
				}
				node = node.node(ns[i]);
			}
			return false;
		}

		public bool fromResource(string path) {
			TextAsset asset = Resources.Load<TextAsset>(path);
			if(asset == null) {
				return false;
			}
			return fromString(asset.text);
		}
		public bool fromString(string data) {
			StringReader stringreader = new StringReader(data);
			XmlTextReader xmltextreader = new XmlTextReader(stringreader);
			// A null XmlResolver stops the reader from fetching external entities or DTDs.
			xmltextreader.XmlResolver = null;
			m_current = null;
			m_parent  = null;
			try {
				while(xmltextreader.Read()) {
					WriteNodeInfo(xmltextreader);
				}
			} catch(XmlException) {
				return false;
			}
			return true;
		}
		private void WriteNodeInfo(XmlReader xmlreader) {
			switch(xmlreader.NodeType) {
				case XmlNodeType.Element:
					// IsEmptyElement is captured before beginElement moves the reader onto
					// attribute nodes; a self-closing element like <a/> produces no EndElement
					// node, so it is closed here.
					bool isempty = xmlreader.IsEmptyElement;
					beginElement(xmlreader);
					if(isempty) {
						endElement(xmlreader);
					}
				break;
				case XmlNodeType.Text:
					// Text is appended, so pieces split by child elements are joined; CDATA
					// sections and the other node types are dropped.
					m_current.m_data += xmlreader.Value;
				break;
				case XmlNodeType.CDATA:
				break;
				case XmlNodeType.ProcessingInstruction:
				break;
				case XmlNodeType.Comment:
				break;
				case XmlNodeType.Document:
				break;
				case XmlNodeType.Whitespace:
				break;
				case XmlNodeType.SignificantWhitespace:
				break;
				case XmlNodeType.EndElement:
					endElement(xmlreader);
				break;
			}
		}
		/// <summary>
		/// Attributes go through attrAdd, so a dotted attribute name creates child nodes instead of
		/// a plain attribute. The new node joins its parent's child list only when endElement
		/// closes it.
		/// </summary>
		private void beginElement(XmlReader xmlreader) {
			LGData node = new LGData(xmlreader.Name);
			node.dataSet(xmlreader.Value);
			while(xmlreader.MoveToNextAttribute()) {
				node.attrAdd(xmlreader.Name, xmlreader.Value);
			}
			node.m_parent = m_current;
			m_current = node;
		}
		private void endElement(XmlReader xmlreader) {
			// Closing the root copies its name, data, attributes and children into this instance
			// and ends the chain; closing any other element appends it to its parent and makes the
			// parent current again.
			if(m_current.m_parent == null) {
				m_name    = m_current.m_name;
				m_data    = m_current.m_data;
				m_attrs   = m_current.m_attrs;
				m_keys    = m_current.m_keys;
				m_nodes   = m_current.m_nodes;
				m_current = null;
			} else {
				m_current.m_parent.m_nodes.Add(m_current);
				m_current = m_current.m_parent;
			}
		}

		/// <summary>
		/// Attributes are written in insertion order and escaped with SecurityElement.Escape, as is
		/// the text; a node with no children and no data is self-closing, so name a with x="1"
		/// gives &lt;a x="1"/&gt;.
		/// </summary>
		public string toString() {
			string result = string.Empty;
			result += "<" + m_name;
			int i;
			for(i = 0; i < m_attrs.Count; i++) {
				result += " " + m_keys[i] + "=\"" + System.Security.SecurityElement.Escape((string)m_attrs[m_keys[i]]) + "\"";
			}
			if(m_nodes.Count == 0) {
				if(m_data == null || m_data.Length == 0) {
					return result += "/>";
				}
			}
			result += ">" + ((m_data != null && m_data.Length > 0) ? System.Security.SecurityElement.Escape(m_data) : string.Empty);
			for(i = 0; i < m_nodes.Count; i++) {
				result += ((LGData)m_nodes[i]).toString();
			}
			return result += "</" + m_name + ">";
		}
		/// <summary>
		/// Same layout without escaping, each direct child on a new line after two spaces; children
		/// are written with toString, so deeper levels stay on one line.
		/// </summary>
		public string toPrettyString() {
			string result = string.Empty;
			result += "<" + m_name;
			int i;
			for(i = 0; i < m_attrs.Count; i++) {
				result += " " + m_keys[i] + "=\"" + (m_attrs[m_keys[i]]) + "\"";
			}
			if(m_nodes.Count == 0) {
				if(m_data == null || m_data.Length == 0) {
					return result += "/>";
				}
			}
			result += ">" + ((m_data != null && m_data.Length > 0) ? m_data : string.Empty);
			for(i = 0; i < m_nodes.Count; i++) {
				result += "\n  " + ((LGData)m_nodes[i]).toString();
			}
			return result += "</" + m_name + ">";
		}
	}
}
