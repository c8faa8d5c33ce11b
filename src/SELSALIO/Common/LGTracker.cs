/*
 * Reports app usage and crash logs to a tracking server, then forwards the resulting report link
 * in a mail request. Server and mail settings start from built-in defaults and can be replaced
 * through setSupportData and setTrackerData. gaTrackInit sends an install request when no tracker
 * id is stored, and onSetInstall saves the returned id in PlayerPrefs under TrackerID, where the
 * enter and crash requests read it. When a crash report is answered, onCrashLog passes the
 * returned track.url to SendReport, which mails it under the subject held in logSubj.
 */
using System;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Models;
using SELSALIO.Common.Http;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
    public class LGTracker : MonoBehaviour
    {
        /// <summary>
        /// Subject of the latest crash report, set when the report is started and read only when
        /// the server replies. A second report started before the first reply changes the subject
        /// used for both mails.
        /// </summary>
        private string logSubj;

        public LGTracker()
        {
        }

        // METHODS

        // SUPPORT

        static private string g_pathSendEmail = "https://cgi.tracker.example/tools/sendemail.php?SendEmail";
        static private string g_emailBugReport = "bugs@tracker.example";
        static private string g_emailFromDefault = string.Empty;
        static private string g_emailBugReportCC = string.Empty;

        /// <summary>
        /// Replaces the mail endpoint and addresses with values from the support data's path and
        /// email nodes. The fields are static, so the change applies to every tracker instance.
        /// </summary>
        public void setSupportData(LGData support)
        {
            LGData pathData = support.node("path");
            g_pathSendEmail = pathData.attrStr("send_email");
            LGData emailData = support.node("email");
            g_emailBugReport = emailData.attrStr("bug_report");
            g_emailFromDefault = emailData.attrStr("from_default");
            g_emailBugReportCC = emailData.attrStr("bug_report_cc");
        }

        // TRACKER
        
        static private string g_trackerUrl = "https://cgi.tracker.example/tools/tracker.php";

        /// <summary>
        /// The tracker endpoint comes from the lg.url attribute and, being static, is shared by all
        /// instances.
        /// </summary>
        public void setTrackerData(LGData tracker)
        {
            g_trackerUrl = tracker.attrStr("lg.url");
        }

        private void setInstall()
        {
            LGApplication.log("*TRACKER: setInstall");
            // track.cm = "install"
            LGData data = LGData.lgData("data");
            data.nodeAdd("track");
            data.attrAdd("track.id", string.Empty);
            data.attrAdd("track.cm", "install");
            data.attrAdd("track.code", LGApplication.app().vendor());
            data.attrAdd("track.device", WWW.EscapeURL(LGApplication.app().system()));
            data.attrAdd("track.project", LGApplication.app().project());
            data.attrAdd("track.version", LGApplication.app().version());
            data.attrAdd("track.interface", LGApplication.app().language());
            LGApplication.app().session().urlSend(g_trackerUrl, data, new Action<LGEvent>(onSetInstall));
        }

        private void onSetInstall(LGEvent e)
        {
            // Only error codes above zero are treated as failure here.
            if (e.m_error > 0)
            {
                return;
            }
            LGHttpData data = e.m_data as LGHttpData;
            LGData tracker = data.responseData();
            string trackerId = tracker.attrStr("track.id");
            // The stored id is what gaTrackInit checks before sending another install, and what
            // later requests send as track.id.
            PlayerPrefs.SetString("TrackerID", trackerId);
            Debug.Log("*TRACKER ID IS: " + trackerId);
        }

        public void setEnter(string result)
        {
            // track.cm = "enter"
            // user.id
            LGData data = LGData.lgData("data");
            data.nodeAdd("track");
            data.attrAdd("track.device", LGApplication.app().system());
            data.attrAdd("track.interface", LGApplication.app().language());
            data.attrAdd("track.id", PlayerPrefs.GetString("TrackerID"));
            data.attrAdd("track.code", LGApplication.app().vendor());
            data.attrAdd("track.app", LGApplication.app().name());
            data.attrAdd("track.cm", "enter");
            data.attrAdd("track.project", LGApplication.app().project());
            data.attrAdd("track.error", "0");
            data.attrAdd("track.version", LGApplication.app().version());
            data.attrAdd("track.info", result);
            data.nodeAdd("user");
            data.attrAdd("user.id", LGMUser.lgMe().m_id);
            LGApplication.app().session().urlSend(g_trackerUrl, data, new Action<LGEvent>(onSetEnter));
        }

        private void onSetEnter(LGEvent e)
        {
            if (e.m_error > 0)
            {
                return;
            }
            LGHttpData data = e.m_data as LGHttpData;
            LGData tracker = data.responseData();
            // The reply is only logged.
            Debug.Log(tracker.toPrettyString());
        }

        public void setCrashLog(string logHeader)
        {
            // The subject is the first 80 characters of the header, upper-cased. A 120-character
            // header keeps characters 0 to 79.
            if (logHeader.Length > 80)
            {
                logSubj = logHeader.Substring(0, 80);
            }
            else
            {
                logSubj = logHeader;
            }
            logSubj = logSubj.ToUpper();
            LGApplication.log("*TRACKER: setCrashLog: " + logSubj);
            LGData data = LGData.lgData("data");
            data.attrAdd("log", "all");
            data.nodeAdd("track");
            data.attrAdd("track.device", WWW.EscapeURL(LGApplication.app().device()));
            data.attrAdd("track.interface", LGApplication.app().language());
            data.attrAdd("track.id", PlayerPrefs.GetString("TrackerID"));
            data.attrAdd("track.code", LGApplication.app().vendor());
            data.attrAdd("track.app", LGApplication.app().name());
            data.attrAdd("track.cm", "crash_full");
            data.attrAdd("track.project", LGApplication.app().project());
            data.attrAdd("track.error", "0");
            data.attrAdd("track.version", LGApplication.app().version());
            data.attrAdd("track.info", string.Empty);
            string userId = LGMUser.lgMe().m_id.ToString();
            data.nodeAdd("user");
            data.attrAdd("user.id", userId);
            data.nodeAdd("log");
            // The log text is a header line with the local time, the tracker id and the vendor,
            // followed by the contents of CrashLog.cl when that file exists. Both parts are
            // URL-escaped before being placed in the CDATA block.
            string text1 = String.Format("LOG DESCRIPTION: {0}\nNAVIGATOR STACK:{1}\nUSER DETAILS:{2}\n", DateTime.Now, PlayerPrefs.GetString("TrackerID"), LGApplication.app().vendor());
            string filePath = Application.persistentDataPath + "/CrashLog.cl";
            string text2 = string.Empty;
            if (System.IO.File.Exists(filePath)) text2 = System.IO.File.ReadAllText(filePath);
            string text = WWW.EscapeURL(text1);
            string url = WWW.EscapeURL(text2);
            string cData = String.Format("<log><![CDATA[{0}{1}]]></log>", text, url);
            string text3 = data.toString();
            // Replaces the text <log/> in the serialized data with the CDATA block. The request
            // therefore goes out as a raw string through urlSend2 instead of as LGData.
            text3 = text3.Replace("<log/>", cData);
            LGApplication.app().session().urlSend2(g_trackerUrl, text3, new Action<LGEvent>(onCrashLog));
        }

        public void setCrashLogFromUser(string userText)
        {
            // Builds the same request as setCrashLog, but with the user's text escaped and placed
            // ahead of the log.
            string userId = LGMUser.lgMe().m_id.ToString();
            if (userText.Length > 80)
            {
                logSubj = userText.Substring(0, 80);
            }
            else
            {
                logSubj = userText;
            }
            // An empty text gives a subject of LOG FROM USER plus the user id, instead of the
            // upper-cased text.
            if (userText == string.Empty)
            {
                logSubj = "LOG FROM USER " + userId;
            }
            else logSubj = logSubj.ToUpper();
            LGApplication.log("*TRACKER: setCrashLog: " + logSubj);
            LGData data = LGData.lgData("data");
            data.attrAdd("log", "all");
            data.nodeAdd("track");
            data.attrAdd("track.device", WWW.EscapeURL(LGApplication.app().device()));
            data.attrAdd("track.interface", LGApplication.app().language());
            data.attrAdd("track.id", PlayerPrefs.GetString("TrackerID"));
            data.attrAdd("track.code", LGApplication.app().vendor());
            data.attrAdd("track.app", LGApplication.app().name());
            data.attrAdd("track.cm", "crash_full");
            data.attrAdd("track.project", LGApplication.app().project());
            data.attrAdd("track.error", "0");
            data.attrAdd("track.version", LGApplication.app().version());
            data.attrAdd("track.info", string.Empty);
            data.nodeAdd("user");           
            data.attrAdd("user.id", userId);
            data.nodeAdd("log");
            string text1 = String.Format("LOG DESCRIPTION: {0}\nNAVIGATOR STACK:{1}\nUSER DETAILS:{2}\n", DateTime.Now, PlayerPrefs.GetString("TrackerID"), LGApplication.app().vendor());
            string filePath = Application.persistentDataPath + "/CrashLog.cl";
            string text2 = string.Empty;
            if (System.IO.File.Exists(filePath)) text2 = System.IO.File.ReadAllText(filePath);
            string text = WWW.EscapeURL(text1);
            string url = WWW.EscapeURL(text2);
            string cData = String.Format("<log><![CDATA[{0}{1}{2}]]></log>", WWW.EscapeURL(userText + "\n\n"), text, url);
            string text3 = data.toString();
            text3 = text3.Replace("<log/>", cData);
            LGApplication.app().session().urlSend2(g_trackerUrl, text3, new Action<LGEvent>(onCrashLog));
        }

        public void onCrashLog(LGEvent e)
        {
            if (e.m_error > 0)
            {
                return;
            }
            LGHttpData data = e.m_data as LGHttpData;
            LGData track = data.responseData();

            // The returned track.url becomes the body of the report mail.
            string url = track.attrStr("track.url");
            Debug.Log("onCrashLog: " + url);
            SendReport(url);
        }

        private void SendReport(string url)
        {
            // Assembles the message by string formatting. Recipients come from the static
            // settings, and the subject is *Bug Report*- followed by logSubj. The info line lists
            // device, name, project, version and language, separated by commas. Values are
            // inserted into CDATA sections without escaping.
            string text = "<message>";
            string userId = LGMUser.lgMe().m_id.ToString();
            string info = string.Format("{0},{1},{2},{3},{4}", LGApplication.app().device(), LGApplication.app().name(), LGApplication.app().project(), LGApplication.app().version(), LGApplication.app().language());
            string descr = string.Empty;
            text += string.Format("<email_to><![CDATA[{0}]]></email_to>", g_emailBugReport);
            text += string.Format("<email_from><![CDATA[{0}]]></email_from>", g_emailFromDefault);
            text += string.Format("<email_cc><![CDATA[{0}]]></email_cc>", g_emailBugReportCC);
            text += string.Format("<reply_to><![CDATA[{0}]]></reply_to>", string.Empty);
            text += string.Format("<userId><![CDATA[{0}]]></userId>", userId);
            text += string.Format("<subj><![CDATA[{0}]]></subj>", "*Bug Report*-" + logSubj);
            text += string.Format("<descr><![CDATA[{0}]]></descr>", descr);
            text += string.Format("<info><![CDATA[{0}]]></info>", info);
            text += string.Format("<body><![CDATA[{0}]]></body>", url);
            text += "</message>";
            LGApplication.app().session().urlSend2(g_pathSendEmail, text, new Action<LGEvent>(onSendReport));
        }

        public void onSendReport(LGEvent e)
        {
            // The error code is logged, and nothing further is done with the reply.
            Debug.Log("onSendReport: " + e.m_error);
            if (e.m_error > 0)
            {
                return;
            }
        }

        // GOOGLE ANALYTICS

        public string gaTrackKey()
        {
            return string.Empty;
        }

        public void gaTrackInit()
        {
            // An install is requested only while no tracker id is saved. If the install reply
            // fails, nothing is stored and the next call tries again.
            if (PlayerPrefs.GetString("TrackerID", string.Empty) == string.Empty)
            {
                 setInstall();
            }
        }

        public void gaTrackLaunch()
        {
        }

        public void gaTrackEvent(string ev, string info, int error)
        {
        }

        public void gaTrackBuy(string ev, string trId, string name, string purchase, string currency, string cash, string amount, int error)
        {
            if (ev == "buy_cash")
            {
            }
            else if (ev == "buy_free")
            {
            }
            if (ev == "buy_cash" && error == 0)
            {
            }
        }
    }
}
