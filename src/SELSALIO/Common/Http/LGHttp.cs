/*
 * Runs one BestHTTP request at a time. A query overload records the URL and optional body, and the
 * private query() builds a GET (no body) or POST (body) with the stored headers and sends it.
 * BestHTTP later calls receive, which marks the call finished and sets the error flag when no
 * response arrived. It passes successful responses to the virtual onReceive hook, where subclasses
 * decode the data and may change m_error, and then raises LGEventHTTPReceive with the final error
 * code. All request state lives in fields, so clean must reset an instance before reuse.
 */
using System;
using System.Collections;
using UnityEngine;
using BestHTTP;
using SELSALIO.Common.Events;

namespace SELSALIO.Common.Http
{
    public delegate void lgCallbackUrl(Uri url);

    public delegate void lgCallbackHttp(HTTPRequest request, HTTPResponse response);

    /// <summary>
    /// Handler type for LGEventHTTPReceive; the Action&lt;LGEvent&gt; overloads of query wrap their
    /// callback in it.
    /// </summary>
    public delegate void lgCallback(LGEvent e);


    public class LGHttp : LGObjectUpdate
    {
        /// <summary>
        /// Request last built by query(); replaced on every query and set to null by clean.
        /// </summary>
        protected HTTPRequest m_httpRequest;
        protected String m_url;
        protected byte[] m_request;
        protected byte[] m_response;
        /// <summary>
        /// Set false when a query starts and true in receive, whether the request succeeded or not.
        /// </summary>
        protected Boolean m_finished;
        /// <summary>
        /// Zero means success. receive sets 1 when no response arrived, and a subclass's onReceive
        /// may set it to 1 or back to 0 after decoding.
        /// </summary>
        protected int m_error;
        /// <summary>
        /// Stays false unless a subclass changes it, so off WebGL every request is sent with
        /// caching disabled.
        /// </summary>
        protected Boolean m_cache;

        /// <summary>
        /// Headers copied onto every request. Keys are compared case-sensitively, so the
        /// Content-Type and Content-Length checks in query() only match those exact spellings.
        /// </summary>
        protected Hashtable m_headers = new Hashtable();

        public event lgCallback LGEventHTTPReceive;

        public LGHttp()
        {
            m_httpRequest = null;
            m_url = null;
            m_request = null;
            m_response = null;
            m_finished = false;
            m_error = 0;
            m_cache = false;
        }

        public String url()
        {
            return m_url;
        }

        public void headerAdd(String name,String value)
        {
            // Hashtable.Add throws ArgumentException when the name is already present, so
            // replacing a header needs headerDel first.
            m_headers.Add(name,value);
        }

        public void headerAdd(Hashtable header)
        {
            // Values are cast to String, so a non-string value throws InvalidCastException, and a
            // duplicate key throws as in the single-header overload.
            foreach(String key in header.Keys)
            {
                m_headers.Add(key, (String)header[key]);
            }
        }

        public void headerDel(String name)
        {
            m_headers.Remove(name);
        }

        public void headerClear()
        {
            m_headers.Clear();
        }

        public void headerAddStandart()
        {
            m_headers.Add("X-Meps", "0x5FC3");
        }
        
        public byte[] request()
        {
            return m_request;
        }

        public byte[] response()
        {
            return m_response;
        }

        public Boolean isFinish()
        {
            return m_finished;
        }

        public Boolean isError()
        {
            return (m_error==0)?false:true;
        }

        /// <summary>
        /// Each call adds another subscriber, and none is removed until clean. Reusing an instance
        /// with a new callback therefore makes the earlier callbacks fire as well.
        /// </summary>
        public void query(String url, byte[] request, Action<LGEvent> cb)
        {
            LGEventHTTPReceive += new lgCallback(cb);
            query(url, request);
        }
        public void query(String url, Action<LGEvent> cb)
        {
            LGEventHTTPReceive += new lgCallback(cb);
            query(url);
        }
        
        public void query(String url, byte[] request)
        {
            m_request = request;
            m_url = url;
            query();
        }

        public void query(String url)
        {
            m_request = null;
            m_url = url;
            query();
        }

        /// <summary>
        /// Does nothing here. clean calls it first, so an override can stop a running request
        /// before the state is cleared.
        /// </summary>
        virtual public void cancel()
        {
        }

        /// <summary>
        /// Resets the request state and drops subscribers and headers; m_url and m_cache keep their
        /// values.
        /// </summary>
        virtual public void clean()
        {
            cancel();
            LGEventHTTPReceive = null;
            m_httpRequest = null;
            m_request = null;
            m_response = null;
            m_finished = false;
            m_error = 0;
            m_headers.Clear();
        }

        /// <summary>
        /// Resets the result state first, so isFinish reads false until receive runs for this
        /// request.
        /// </summary>
        private void query()
        {
            m_finished = false;
            m_error = 0;
            m_response = null;

            // No body means GET with a form-encoded Content-Type default. A body means POST with
            // the bytes as raw data and a text/xml default.
            if (m_request == null)
            {
                LGApplication.log("Sending: " + m_url);
                m_httpRequest = new HTTPRequest(new Uri(m_url), HTTPMethods.Get, receive);
                foreach (String key in m_headers.Keys)
                {
                    m_httpRequest.AddHeader(key, (String)m_headers[key]);
                }
                if (m_headers["Content-Type"] == null)
                    m_httpRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            }
            else
            {
                String str = LGCommon.bytesToString(m_request);
                LGApplication.log("Sending: " + str);
                m_httpRequest = new HTTPRequest(new Uri(m_url), HTTPMethods.Post, receive);
                // The length is in bytes, not characters: a 12-byte body gives "12".
                String len = ("" + m_request.Length);
                m_httpRequest.RawData = m_request;
                foreach (String key in m_headers.Keys)
                {
                    m_httpRequest.AddHeader(key, (String)m_headers[key]);
                }
                if (m_headers["Content-Length"] == null)
                    m_httpRequest.AddHeader("Content-Length", len);
                if (m_headers["Content-Type"] == null)
                    m_httpRequest.AddHeader("Content-Type", "text/xml");
            }
            LGApplication.log("Send data: " + m_request);

            // Cache and alternate-SSL settings are applied only off WebGL.
            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                m_httpRequest.DisableCache = !m_cache;
                m_httpRequest.UseAlternateSSL = true;
            }

            m_httpRequest.Send();
        }

        /// <summary>
        /// Callback handed to BestHTTP. A null response marks the error, and any non-null response
        /// counts as success here, whatever its status code.
        /// </summary>
        private void receive(HTTPRequest request, HTTPResponse response)
        {
            if (response==null)
            {
                m_error = 1;
            }
            else
            {
                m_response = response.Data;
            }
            m_finished = true;

            // Only successful responses reach onReceive, so the hook can read response without a
            // null check. Failures call GameGUI's ConnectionLost instead.
            if (isError() == true)
            {
                GameGUI.instance.ConnectionLost();
                LGApplication.log("Request Finished! Request failed!");
            }
            else
            {
                LGApplication.log("Request Finished! Data received: " + response.DataAsText);
                onReceive(request, response);
            }

            // Raised after onReceive, so subscribers see the decoded data and the error code as
            // the subclass left it.
            if (LGEventHTTPReceive != null)
            {
                LGEvent evt = LGEvent.lgEvent("LGEventHTTPReceive", m_error, this, this);
                LGEventHTTPReceive(evt);
            }
        }

        /// <summary>
        /// Hook for subclasses to decode the response; it runs after m_response and m_finished are
        /// set.
        /// </summary>
        virtual protected void onReceive(HTTPRequest request, HTTPResponse response)
        {
        }

    }
}
