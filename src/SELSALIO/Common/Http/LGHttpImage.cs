/*
 * Sends a request with an optional string body and turns the reply into an LGImage. The string is
 * converted to bytes and sent as a POST, a missing body gives a GET, and onReceive builds the
 * image from the response texture. The image is reset to null at each query and stays null until a
 * successful reply arrives.
 */
using System;
using UnityEngine;
using BestHTTP;
using SELSALIO.Common.Events;

namespace SELSALIO.Common.Http
{
    public class LGHttpImage : LGHttp
    {
        protected String m_requestStr;
        protected LGImage m_responseImage;

        public LGHttpImage()
        {
            m_requestStr = null;
            m_responseImage = null;
        }

        public String requestString()
        {
            return m_requestStr;
        }

        public LGImage responseImage()
        {
            return m_responseImage;
        }

        public void queryImage(String url, String request, Action<LGEvent> cb)
        {
            m_requestStr = request;
            m_responseImage = null;
            query(url, LGCommon.stringToBytes(request), cb);
        }

        public void queryImage(String url, Action<LGEvent> cb)
        {
            m_requestStr = null;
            m_responseImage = null;
            query(url, cb);
        }

        public void queryImage(String url, String request)
        {
            m_requestStr = request;
            m_responseImage = null;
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
            m_responseImage = null;
        }

        /// <summary>
        /// Does not call base and never changes m_error, so the event reports success whenever a
        /// response arrived, whatever texture it held.
        /// </summary>
        override protected void onReceive(HTTPRequest request, HTTPResponse response)
        {
            m_responseImage = new LGImage();
            m_responseImage.imageSet(response.DataAsTexture2D);
        }

    }
}
