/*
 * Holds one proxy entry from the session config: a socket address and an HTTP address, each with a
 * port. The values are read from a "proxy" data node.
 */
namespace SELSALIO.Session {
public class LGSessionProxy
	: SELSALIO.Common.LGObject
{
	////////////////////////////////////////////////////////////////////////////
	
	public string 						m_socketAddr;
	public int							m_socketPort;

	public string						m_httpAddr;
	public int							m_httpPort;

	public LGSessionProxy()
	{
		m_socketAddr					= null;
		m_socketPort					= 0;

		m_httpAddr						= null;
		m_httpPort						= 0;
	}
	public LGSessionProxy(SELSALIO.Common.LGData data)
	{
		m_socketAddr					= null;
		m_socketPort					= 0;

		m_httpAddr						= null;
		m_httpPort						= 0;

		fromData(data);
	}
	/// <summary>
	/// A null or non-"proxy" node returns false and leaves the earlier values in place.
	/// </summary>
	public bool fromData(SELSALIO.Common.LGData data)
	{
		if (data == null)
		{
			logMsg("config open failed - bad xml");
			return false;
		}
		
		if (data.name() != "proxy")
		{
			logMsg("config open failed - no proxy node");
			return false;
		}

		m_socketAddr					= data.attrStr("sock");
		// Both ports come from the same "port" attribute, so after a parse they are always equal.
		m_socketPort					= data.attrInt("port");

		m_httpAddr						= data.attrStr("http");
		m_httpPort						= data.attrInt("port");

		// A missing address, or a port of 0, makes this return false, and LGSessionConfig then
		// skips the proxy.
		return	m_socketAddr != null && m_socketPort > 0 && m_httpAddr != null && m_httpPort > 0;
	}

	////////////////////////////////////////////////////////////////////////////
}

} // namespace SELSALIO.Session
