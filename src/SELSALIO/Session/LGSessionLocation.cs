/*
 * Holds the client's IP address and its language, country and city ids. The values come either
 * from the constructor arguments or from the attributes of a data node.
 */
namespace SELSALIO.Session {

public class LGSessionLocation
	: SELSALIO.Common.LGObject
{	
	////////////////////////////////////////////////////////////////////////////

	public string						m_ip;
	public int							m_language;
	public int							m_country;
	public int							m_city;
	
	public LGSessionLocation()
	{
		m_ip							= null;
		m_country						= 0;
		m_city							= 0;
		m_language						= 0;
	}
	public LGSessionLocation(string ip, int language, int country, int city)
	{
		m_ip							= ip;
		m_language						= language;
		m_country						= country;
		m_city							= city;
	}
	/// <summary>
	/// Reads the four attributes and returns true whatever they contain.
	/// </summary>
	public bool fromData(SELSALIO.Common.LGData data)
	{
		m_ip							= data.attrStr("ip");
		m_country						= data.attrInt("country");
		m_city							                       = data.attrInt("city");
		m_language						= data.attrInt("language");	
		return true;
	}

	////////////////////////////////////////////////////////////////////////////
}

} // namespace SELSALIO.Session
