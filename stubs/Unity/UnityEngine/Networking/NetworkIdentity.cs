// Stand-in for UNet's NetworkIdentity and NetworkInstanceId: each identity gets a new id when first asked;
// isLocalPlayer is set by the host (the stand-in's own setter).
namespace UnityEngine.Networking
{
	public struct NetworkInstanceId
	{
		private readonly uint m_value;

		public NetworkInstanceId(uint value)
		{
			m_value = value;
		}

		public uint Value
		{
			get { return m_value; }
		}
	}

	public class NetworkIdentity : MonoBehaviour
	{
		private static uint s_last;
		private uint m_id;

		public bool isLocalPlayer { get; set; }

		public NetworkInstanceId netId
		{
			get
			{
				if (m_id == 0)
					m_id = ++s_last;
				return new NetworkInstanceId(m_id);
			}
		}
	}
}
