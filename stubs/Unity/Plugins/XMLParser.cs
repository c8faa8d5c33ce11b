// Stand-in for the XMLParser plug-in (XMLParser, XMLNode, XMLNodeList), in the shape its callers read it: Parse gives
// a root node holding the top-level elements (one or several); paths go "tag>index>tag>...>@attribute", a tag giving
// the list of the child elements of that name and an index one of them. System.Xml reads the text; what follows a
// malformed part is left out. A path that leads nowhere gives null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class XMLParser
{
	public XMLNode Parse(string content)
	{
		XMLNode root = new XMLNode();
		Stack<XMLNode> open = new Stack<XMLNode>();
		open.Push(root);
		XmlReaderSettings settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment, DtdProcessing = DtdProcessing.Ignore };
		try
		{
			using (XmlReader r = XmlReader.Create(new StringReader(content ?? ""), settings))
			{
				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.EndElement)
					{
						open.Pop();
						continue;
					}
					if (r.NodeType != XmlNodeType.Element)
						continue;
					XMLNode node = new XMLNode();
					open.Peek().Add(r.Name, node);
					bool empty = r.IsEmptyElement;
					for (bool a = r.MoveToFirstAttribute(); a; a = r.MoveToNextAttribute())
						node.m_attributes[r.Name] = r.Value;
					if (!empty)
						open.Push(node);
				}
			}
		}
		catch (XmlException)
		{
		}
		return root;
	}
}

public class XMLNode
{
	internal readonly Dictionary<string, string> m_attributes = new Dictionary<string, string>();
	private readonly Dictionary<string, XMLNodeList> m_children = new Dictionary<string, XMLNodeList>();

	internal void Add(string name, XMLNode child)
	{
		XMLNodeList list;
		if (!m_children.TryGetValue(name, out list))
			m_children[name] = list = new XMLNodeList();
		list.Add(child);
	}

	public XMLNodeList GetNodeList(string path)
	{
		return Find(path) as XMLNodeList;
	}

	public string GetValue(string path)
	{
		return Find(path) as string;
	}

	private object Find(string path)
	{
		object at = this;
		foreach (string step in path.Split('>'))
		{
			XMLNode node = at as XMLNode;
			XMLNodeList list = at as XMLNodeList;
			int index;
			string value = null;
			XMLNodeList children = null;
			if (node != null && step.StartsWith("@") && node.m_attributes.TryGetValue(step.Substring(1), out value))
				at = value;
			else if (node != null && node.m_children.TryGetValue(step, out children))
				at = children;
			else if (list != null && int.TryParse(step, out index) && index >= 0 && index < list.Count)
				at = list[index];
			else
				return null;
		}
		return at;
	}
}

public class XMLNodeList : List<XMLNode>
{
}
