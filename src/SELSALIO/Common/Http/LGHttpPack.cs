/*
 * Sends an LGSessionPack and reports the outcome through the pack's own request object. queryPack
 * replaces all headers with the pack's parameters and posts the pack's bytes. onReceive parses the
 * reply, stores the error code and message on the pack request and calls the stored LGCallback
 * once. The callback runs only when a response is received, because receive skips onReceive when
 * none arrived.
 */
using System;
using UnityEngine;
using BestHTTP;
using SELSALIO.Common.Events;
using SELSALIO.Session;

namespace SELSALIO.Common.Http
{
    public class LGHttpPack : LGHttp
    {
        protected LGSessionPack m_pack;
        protected LGCallback m_cb;

        public LGHttpPack()
        {
            m_pack = null;
            m_cb = null;
        }

        public LGSessionPack pack()
        {
            return m_pack;
        }

        public void queryPack(String url, LGSessionPack pack,LGCallback cb)
        {
            m_pack = pack;
            m_cb = cb;
            // Clears headers from earlier queries so only the pack's parameters are sent.
            headerClear();
            headerAdd(pack.toHttpParam());
            query(url, m_pack.toHttpBytes());
        }

        override public void cancel()
        {
            base.cancel();
        }

        override public void clean()
        {
            base.clean();
            m_pack = null;
            m_cb = null;
        }

        override protected void onReceive(HTTPRequest request, HTTPResponse response)
        {
            // receive set m_response before this hook runs. A reply that does not parse, or that
            // parses with isError true, gives error 1.
            LGData data = LGData.lgDataFromString(LGCommon.bytesToString(m_response));
            if (data == null)
                m_error = 1;
            else
                if (data.isError() == true)
                    m_error = 1;
                else
                    m_error = 0;

            m_pack.request().error(m_error);
            // data is null here when the parse failed.
            m_pack.request().msgSet(data);

            m_cb.execute(LGEvent.lgEvent(String.Empty,m_pack.request().error(), this, m_pack.request()));

            // Dropped after one call, so a later reply cannot reuse it.
            m_cb = null;
        }

    }
}
