// Stand-in for UNet's NetworkWriter and NetworkReader: in host mode a message never leaves the program, so the writer
// keeps the values in order (GameObjects as references) and a reader over it gives them back in the same order.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		internal readonly List<object> m_values = new List<object>();

		public void Write(short value)
		{
			m_values.Add(value);
		}

		public void Write(NetworkInstanceId value)
		{
			m_values.Add(value);
		}

		public void Write(GameObject value)
		{
			m_values.Add(value);
		}

		public void WritePackedUInt32(uint value)
		{
			m_values.Add(value);
		}
	}

	public class NetworkReader
	{
		private readonly List<object> m_values;
		private int m_position;

		public NetworkReader(NetworkWriter writer)
		{
			m_values = writer.m_values;
		}

		public short ReadInt16()
		{
			return (short)m_values[m_position++];
		}

		public uint ReadPackedUInt32()
		{
			return (uint)m_values[m_position++];
		}

		public NetworkInstanceId ReadNetworkId()
		{
			return (NetworkInstanceId)m_values[m_position++];
		}

		public GameObject ReadGameObject()
		{
			return (GameObject)m_values[m_position++];
		}
	}
}
