/*
 * Adds an LGData layer over the string request. queryData serializes the given LGData with
 * toString and sends it through queryStr. After the string layer stores the response text,
 * onReceive parses it and turns a failed parse into error code 1, which the receive event then
 * reports. The accessors parse from the stored strings on first use when no object is cached.
 */
using System;
using UnityEngine;
using BestHTTP;
using SELSALIO.Common.Events;

namespace SELSALIO.Common.Http
{
    public class LGHttpData : LGHttpString
    {
        protected LGData m_requestXML;
        protected LGData m_responseXML;

        public LGHttpData()
        {
            m_requestXML = null;
            m_responseXML = null;
        }

        public LGData requestData()
        {
            // Builds the object from the sent string once and caches it; with no string it returns
            // null.
            if (m_requestXML == null && m_requestStr != null)
            {
                m_requestXML = new LGData();
                m_requestXML.fromString(m_requestStr);
            }
            return m_requestXML;
        }

        public LGData responseData()
        {
            if (m_responseXML == null && m_responseStr!=null)
            {
                m_responseXML = new LGData();
                m_responseXML.fromString(m_responseStr);
            }
            return m_responseXML;
        }

        /// <summary>
        /// The LGData is kept as given, so requestData returns it without reparsing; its text is
        /// sent as a POST body.
        /// </summary>
        public void queryData(String url, LGData request, Action<LGEvent> cb)
        {
            m_requestXML = request;
            queryStr(url, m_requestXML.toString(), cb);
        }

        public void queryData(String url, Action<LGEvent> cb)
        {
            m_requestXML = null;
            queryStr(url, cb);
        }

        public void queryData(String url, LGData request)
        {
            m_requestXML = request;
            queryStr(url, m_requestXML.toString());
        }

        override public void cancel()
        {
            base.cancel();
        }

        override public void clean()
        {
            base.clean();
            m_requestXML = null;
            m_responseXML = null;
        }

        /// <summary>
        /// base stores m_responseStr first. The parse result then overrides m_error, so a reply
        /// that does not parse is reported as an error even though receive already logged it as
        /// received.
        /// </summary>
        override protected void onReceive(HTTPRequest request, HTTPResponse response)
        {
            base.onReceive(request, response);

            m_responseXML = LGData.lgDataFromString(m_responseStr);
            if (m_responseXML == null)
                m_error = 1;
            else
                m_error = 0;

        }

    }
}
