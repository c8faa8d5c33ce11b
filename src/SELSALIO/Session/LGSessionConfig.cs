/*
 * Reads a "config" data node into announcement flags and a list of proxies, and stamps the time it
 * was read. The "support" and "tracker" subnodes go on to the application's tracker. isExpire and
 * isValid compare that stamp plus m_configTimeout with LGApplication.now(). proxySelect stores the
 * first proxy as the one that proxyActive returns.
 */
using System.Collections;

namespace SELSALIO.Session {
public class LGSessionConfig
	: SELSALIO.Common.LGObject
{
	////////////////////////////////////////////////////////////////////////////

	public const long					m_configTimeout			= 30000;

	////////////////////////////////////////////////////////////////////////////

	public long							m_configTime;

	public ArrayList					m_proxyList;
	public LGSessionProxy 				m_proxy;

	public bool							m_announceShow;
	public long							m_announcePeriod;
	public bool							m_emergencyShow;
	
	public LGSessionConfig()
	{
		m_uniqueName					= "session config";

		m_configTime					= 0;

		m_proxyList						= new ArrayList();

		m_announceShow					= false;
		m_announcePeriod				= 0;
		m_emergencyShow					= false;
	}
	public LGSessionConfig(SELSALIO.Common.LGData data)
	{
		m_uniqueName					= "session config";

		m_configTime					= 0;

		m_proxyList						= new ArrayList();

		m_announceShow					= false;
		m_announcePeriod				= 0;
		m_emergencyShow					= false;

		fromData(data);
	}
	public bool fromData(SELSALIO.Common.LGData data)
	{
		if (data == null)
		{
			logMsg("config open failed - bad xml");
			return false;
		}
		if (data.name() != "config")
		{
			logMsg("config open failed - no config node");
			return false;
		}
		
		// The stamp is set before any proxy is parsed, so a config without proxies still counts as
		// valid until it times out.
		m_configTime					= SELSALIO.Common.LGApplication.now();

		m_announceShow					= data.attrStr("show.announce") == "yes";
		m_announcePeriod				= data.attrInt("show.announce_period");
		m_emergencyShow					= data.attrStr("show.emergency") == "yes";

		SELSALIO.Common.LGData proxies		= data.node("proxies");
		if (proxies != null)
		{
			// Proxies that fail their own fromData are skipped. The list is appended to and never
			// cleared, so a second call adds to the first.
			for (int i = 0; i < proxies.nodeCount(); ++i)
			{
				SELSALIO.Common.LGData proxyData	= proxies.node(i);
				LGSessionProxy proxy		= new LGSessionProxy();
				if (!proxy.fromData(proxyData))
					continue;
				m_proxyList.Add(proxy);
			}
		}

		SELSALIO.Common.LGData supportData	= data.node("support");
		if (supportData != null)
			SELSALIO.Common.LGApplication.app().tracker().setSupportData(supportData);

		SELSALIO.Common.LGData trackerData	= data.node("tracker");
		if (trackerData != null)
			SELSALIO.Common.LGApplication.app().tracker().setTrackerData(trackerData);

		// Returns true when the list holds at least one proxy, including proxies from earlier
		// calls.
		return m_proxyList.Count > 0;
	}
	public bool isExpire()
	{
		// With m_configTime 100000, a now of 130000 is not yet expired, but 130001 is. A stamp of
		// 0 or 1 counts as expired.
		return 								m_configTime <= 1 ? true : SELSALIO.Common.LGApplication.now() > (m_configTime + m_configTimeout);
	}
	public bool isValid()
	{
		// Mirrors isExpire, except that a stamp of exactly 1 goes on to the time test instead of
		// failing at once.
		return								m_configTime < 1 ? false : SELSALIO.Common.LGApplication.now() > (m_configTime + m_configTimeout) ? false : true;
	}

	public LGSessionProxy proxyActive()
	{
		return m_proxy;
	}

	public LGSessionProxy proxySelect()
	{
		UnityEngine.Debug.Log ("proxySelect");
		// With no proxies, the active proxy is reset to null.
		if(m_proxyList.Count < 1)
		{
			UnityEngine.Debug.Log ("proxySelect is NULL");
			return m_proxy						= null;
		}
		
		// Always picks the first proxy in the list.
		return					m_proxy		= (LGSessionProxy)m_proxyList[0];
	}
	
	////////////////////////////////////////////////////////////////////////////
}

} // namespace SELSALIO.Session
