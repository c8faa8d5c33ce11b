/*
 * Puts a string interface over the byte requests. queryStr converts the request text to bytes and
 * sends it as a POST, or sends a GET when no text is given. onReceive converts the response bytes
 * back to text before the receive event is raised. Both strings stay readable until clean or the
 * next query.
 */
using System;
using UnityEngine;
using BestHTTP;
using SELSALIO.Common.Events;

namespace SELSALIO.Common.Http
{
    public class LGHttpString : LGHttp
    {
        protected String m_requestStr;
        protected String m_responseStr;

        public LGHttpString()
        {
            m_requestStr = null;
            m_responseStr = null;
        }

        public String requestString()
        {
            return m_requestStr;
        }

        public String responseString()
        {
            return m_responseStr;
        }

        public void queryStr(String url, String request, Action<LGEvent> cb)
        {
            m_requestStr = request;
            m_responseStr = null;
            query(url, LGCommon.stringToBytes(request), cb);
        }

        public void queryStr(String url, Action<LGEvent> cb)
        {
            m_requestStr = null;
            m_responseStr = null;
            query(url, cb);
        }

        public void queryStr(String url, String request)
        {
            m_requestStr = request;
            m_responseStr = null;
            query(url, LGCommon.stringToBytes(m_requestStr));
        }

        override public void cancel()
        {
            base.cancel();
        }

        override public void clean()
        {
            base.clean();
            m_requestStr = null;
            m_responseStr = null;
        }

        /// <summary>
        /// Runs before the receive event, so callbacks can read responseString. It stays null after
        /// a failed request because this hook is skipped.
        /// </summary>
        override protected void onReceive(HTTPRequest request, HTTPResponse response)
        {
            m_responseStr = LGCommon.bytesToString(response.Data);
        }

    }

}
