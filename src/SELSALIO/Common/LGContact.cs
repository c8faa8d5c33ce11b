/*
 * Keeps the local user's contact list, per-contact message history and unread messages, awards and
 * gifts in step with the game server's contact channel. A shared instance comes from contact().
 * open() binds it to a user id and subscribes to session sleep, wake, open, close and logout
 * events. online() subscribes to server push channels and sends a request; its reply, onOnline,
 * calls info() to fetch the full list and notifyRequest() to poll for pending awards and gifts.
 * Most push handlers update the cached LGMUser objects, file an LGContactMessage through
 * messageToHistory and re-broadcast it on eventName(). send() turns outgoing messages into server
 * or proxy requests, except ignore changes, which are applied locally and saved to a file; close()
 * tears everything down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SELSALIO.Models;
using SELSALIO.Session;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
    public class LGContact : LGObjectUpdate
    {
        //-----------------------------------------------------------------------
        public static int relationNobody()
        {
            // Relation codes are plain ints from 0 to 5, stored in LGMUser.m_relation and
            // LGContactMessage.m_relation. 0 means no relation and is also the fallback for any
            // string relationInt does not recognise.
            return 0;
        }

        public static int relationSelf()
        {
            // Self (1) is given to the local user in onInfo. It has no string form, so
            // relationStr(1) yields "nobody" and relationInt never returns 1.
            return 1;
        }

        public static int relationNeutral()
        {
            return 2;
        }

        public static int relationFriend()
        {
            return 3;
        }

        public static int relationEnemy()
        {
            return 4;
        }

        public static int relationIgnore()
        {
            // onUserAdd never stores 5 on a user: an "ignore" add becomes relation 0 plus the
            // m_ignore flag. onUserChange, by contrast, stores 5 directly.
            return 5;
        }

        //-----------------------------------------------------------------------
        public static int relationInt(string r)
        {
            // Exact, case-sensitive match on the strings carried in contact.type. Any other value,
            // including "Friend" or "self", maps to relationNobody().
            if(r == "friend" )  return relationFriend();
            if (r == "enemy")   return relationEnemy();
            if (r == "neutral") return relationNeutral();
            if (r == "ignore")  return relationIgnore();

            return relationNobody();
        }

        //-----------------------------------------------------------------------
        public static string relationStr(int r)
        {
            // Inverse of relationInt. Codes 0 and 2 to 5 survive a round trip through relationInt;
            // 1 and any out-of-range number come back as "nobody" and then 0.
            if (r == relationFriend())  return "friend";
            if (r == relationEnemy())   return "enemy";
            if (r == relationNeutral()) return "neutral";
            if (r == relationIgnore())  return "ignore";

            return "nobody";
        }

        //-----------------------------------------------------------------------
        static LGContact        s_contact  = null;
        //-----------------------------------------------------------------------
        static long              s_sleep    = 0;

        //-----------------------------------------------------------------------
        public bool m_online = false;

        //-----------------------------------------------------------------------
        public Dictionary<int, LGContactMessage> m_receiveUser;
        /// <summary>
        /// Latest unread item of each kind, keyed by sender id. messageToHistory overwrites the
        /// entry, so only the newest award or gift from a given sender is held until receiveAwards
        /// or receiveGifts clears the map.
        /// </summary>
        public Dictionary<int, LGContactMessage> m_receiveAward;
        public Dictionary<int, LGContactMessage> m_receiveGift;

        //-----------------------------------------------------------------------
        public Dictionary<int, List<LGContactMessage>>   m_historyUser;
        /// <summary>
        /// Cap on entries per history list, set to 50 by open(). messageToHistory drops the oldest
        /// entries beyond it, and a negative value turns trimming off.
        /// </summary>
        public int m_historyLength;

        //-----------------------------------------------------------------------
        public Dictionary<int, LGMUser>    m_usersContact;
        /// <summary>
        /// Users on the local ignore list, keyed by id. ignoreLoad fills it from a per-user file,
        /// send() adds and removes entries for ignore messages, and ignoreSave writes it back.
        /// user() falls back to this map after m_usersContact.
        /// </summary>
        public Dictionary<int, LGMUser>    m_usersIgnore;

        //-----------------------------------------------------------------------
        protected LGMUser           m_user     = null; // user self
        //-----------------------------------------------------------------------
        protected bool m_info    = false;
        /// <summary>
        /// info() returns early while m_infoRun is true. onInfo, onWake, open and close all set it
        /// back to false; m_info is reset on the same paths and also after a successful online or
        /// offline reply.
        /// </summary>
        protected bool m_infoRun = false;
        //-----------------------------------------------------------------------
        protected Dictionary<string, string>  m_awards;
        //=======================================================================
        public LGContact()
        {
        }

        //-----------------------------------------------------------------------
        public static LGContact contact()
        {
            // Lazily creates the process-wide instance. It is not opened here, so isOpen() stays
            // false until open() runs.
            if(s_contact == null) {
                s_contact = new LGContact();
            }

            return s_contact;
        }

        //-----------------------------------------------------------------------
        public static LGContact contact(int uid)
        {
            // Returns the shared instance, opening it for uid if it is not yet open. An instance
            // that is already open is returned as is, even when it is bound to a different uid.
            if (s_contact == null) {
                s_contact = LGContact.contact();
            }

            if (s_contact == null) {
                return null;
            }

            if (!s_contact.isOpen()) {
                // If opening fails, the shared instance is discarded, so the next call starts from
                // a new object.
                if (!s_contact.open(uid)) {
                    s_contact = null;

                    return null;
                }
            }

            return s_contact;
        }

        //-----------------------------------------------------------------------
        public string eventName()
        {
            // Per-user channel name; for user id 42 it is "/e/contact/42". Every local broadcast
            // from this class goes here, and because the name reads m_user it is only valid
            // between open() and close().
            string ret = "/e/contact/" + m_user.m_id.ToString();

            return ret;
        }

        //-----------------------------------------------------------------------
        protected void onSleep(LGEvent e)
        {
            // Stores the time of the session's sleep event in the static s_sleep.
            s_sleep = LGCommon.now();
        }

        //-----------------------------------------------------------------------
        protected void onWake(LGEvent e)
        {
            // Clearing both flags lets the next info() call, such as the one onOpen makes, send a
            // fresh /contact/obtain request.
            m_info    = false;
            m_infoRun = false;
        }

        //-----------------------------------------------------------------------
        protected void onOpen(LGEvent e)
        {
            // Runs on the session's open event and re-requests the contact list. info()
            // dereferences m_user, and this subscription is made inside open(), so m_user is set
            // whenever this runs, unless close() is racing it.
            info();
        }

        //-----------------------------------------------------------------------
        protected void onClose(LGEvent e)
        {
            // A close or logout event that carries an error code above zero is ignored; only a
            // clean close tears down the contact state.
            if(e.m_error > 0) {
                return;
            }

            close();
        }

        //-----------------------------------------------------------------------
        public bool isOpen()
        {
            // Open means bound to a real user. A null user and a user with id 0 both count as
            // closed.
            if(m_user == null) {
                return false;
            }

            if(m_user.m_id == 0) {
                return false;
            }

            return true;
        }

        //-----------------------------------------------------------------------
        public bool open(int uid)
        {
            // Refuses to rebind an instance that is already open. Callers must close() first, as
            // reopen() does.
            if(isOpen()) {
                return false;
            }

            // Resets the per-session flags and the award map. The contact, ignore, history and
            // receive dictionaries are left as they are until online() replaces them: null on a
            // new instance, or emptied by an earlier close().
            m_user     = LGMUser.lgUser(uid);
            m_online   = false;
            m_info     = false;
            m_infoRun  = false;
            m_awards   = new Dictionary<string, string>();
            m_historyLength = 50;

            // These session subscriptions last until close() or a successful onOffline calls
            // eventUnsignAll, which drops them along with the push ones.
            eventSign(LGSession.eventSleep,     onSleep);
            eventSign(LGSession.eventWake,      onWake);
            eventSign(LGSession.eventOpen,      onOpen);
            eventSign(LGSession.eventClose,     onClose);
            eventSign(LGSession.eventLogout,    onClose);

            return true;
        }

        //-----------------------------------------------------------------------
        public bool reopen(int uid, bool online)
        {
            // Same user: only toggles the online state to match the flag, without rebinding. It
            // returns true even if offline() or online() declines.
            if(m_user != null && m_user.m_id == uid) {
                if (m_online) {
                    if (!online) {
                        offline();
                    }
                }
                else {
                    if(online) {
                        this.online();
                    }
                }

                return true;
            }

            // Different user: closes the old binding, which broadcasts an offline message if it
            // was online, then opens for uid. When online is requested it returns online()'s
            // result.
            if(isOpen()) {
                this.close();
            }

            if (!this.open(uid)) {
                return false;
            }

            if(online) {
                return this.online();
            }

            return true;
        }

        //-----------------------------------------------------------------------
        public bool close()
        {
            // Announces the local user going offline on eventName() before m_user is cleared,
            // since eventName() reads m_user.
            if (this.isOnline()) {
                LGContactMessage m = LGContactMessage.message(LGContactMessage.typeOffline(), m_user, null, "");

                this.eventSend(this.eventName(), m, 0);
            }

            m_user     = null;
            m_online   = false;
            m_info     = false;
            m_infoRun  = false;

            // The collections are cleared rather than set to null. Any reference obtained earlier
            // sees them empty, and online() later swaps in new instances.
            if (m_historyUser != null)  m_historyUser.Clear();
            if (m_receiveUser != null)  m_receiveUser.Clear();
            if (m_receiveAward != null) m_receiveAward.Clear();
            if (m_receiveGift != null)  m_receiveGift.Clear();

            if (m_usersContact != null) m_usersContact.Clear();
            if (m_usersIgnore != null)  m_usersIgnore.Clear();

            if (m_awards != null) m_awards.Clear();

            // Drops scheduled callbacks and every subscription, including the session ones made in
            // open(). A later open() subscribes again.
            this.eventUnscheduleAll();
            this.eventUnsignAll();

            return true;
        }

        //-----------------------------------------------------------------------
        public bool isOnline()
        {
            return m_online;
        }

        //-----------------------------------------------------------------------
        public bool isOnline(int uid)
        {
            // True only when online and bound to exactly this uid.
            if(!m_online) {
                return false;
            }

            if(m_user == null) {
                return false;
            }

            return m_user.m_id == uid;
        }

        //-----------------------------------------------------------------------
        public bool online()
        {
            // Needs an open instance that is not yet online. m_online stays false until onOnline
            // receives a successful reply, so push handlers and send() stay inert until then.
            if(!isOpen()) {
                return false;
            }

            if(isOnline()) {
                return false;
            }

            // Push channels are subscribed before the request goes out, so pushes arriving after
            // the reply are not missed. The handlers still ignore them until m_online is true.
            eventSign("/contact/online",    onUserOnline);
            eventSign("/contact/offline",   onUserOffline);
            eventSign("/contact/add",       onUserAdd);
            eventSign("/contact/change",    onUserChange);
            eventSign("/contact/del",       onUserDel);
            eventSign("/contact/message",   onUserMessage);
            eventSign("/lobby/award_add",   onUserAward);
            eventSign("/lobby/gift_add",    onUserGift);
            eventSign(LGMUser.lgMe().eventStat, onUserStat);

            // New collections replace whatever close() cleared, so history from an earlier online
            // period is not carried over.
            m_usersContact      = new Dictionary<int, LGMUser>();
            m_usersIgnore       = new Dictionary<int, LGMUser>();

            this.m_historyUser  = new Dictionary<int, System.Collections.Generic.List<LGContactMessage>>();

            this.m_receiveUser  = new Dictionary<int, LGContactMessage>();
            this.m_receiveAward = new Dictionary<int, LGContactMessage>();
            this.m_receiveGift  = new Dictionary<int, LGContactMessage>();

            // The payload is a "contact" node whose contact.id is the local user id. onOnline
            // checks the reply's contact.id against it.
            LGData data = LGData.lgData("data");
            data.nodeAdd("contact");
            data.attrAddInt("contact.id", m_user.m_id);
            LGApplication.log("contact online: " + m_user.m_id.ToString());
            LGApplication.app().session().sendServer("/contact/online", data, this, onOnline);

            return true;
        }

        //-----------------------------------------------------------------------
        protected void messageToHistory(LGContactMessage message)
        {
            // Files a message in up to two places: the per-contact history list, and the
            // per-sender unread slot for inbound chat messages, awards and gifts.
            List<LGContactMessage> messages = null;

            // Messages whose sender reports isSelf() go into the receiver's history, with the list
            // created on demand. A message without a receiver has nowhere to go and is dropped.
            if(message.m_sender.isSelf()) {
                if(message.m_receiver == null) {
                    return;
                }

                if(m_historyUser == null) {
                    m_historyUser = new Dictionary<int, List<LGContactMessage>>();
                }

                if(!m_historyUser.ContainsKey(message.m_receiver.m_id)) {
                    m_historyUser.Add(message.m_receiver.m_id, new List<LGContactMessage>());
                }

                messages = m_historyUser[message.m_receiver.m_id];
            }
            else {
                // Inbound: the matching per-sender slot is overwritten, so a second chat message
                // from sender 7 replaces the first in m_receiveUser[7].
                if(message.m_type == LGContactMessage.typeUserMessage()) {
                    Dictionary<int, LGContactMessage> rmessages = this.m_receiveUser;;

                    rmessages[message.m_sender.m_id] = message;
                }
                else if(message.m_type == LGContactMessage.typeUserAward()) {
                    Dictionary<int, LGContactMessage> rmessages = this.m_receiveAward;;

                    rmessages[message.m_sender.m_id] = message;
                }
                else if(message.m_type == LGContactMessage.typeUserGift()) {
                    Dictionary<int, LGContactMessage> rmessages = this.m_receiveGift;;

                    rmessages[message.m_sender.m_id] = message;
                }

                // Awards and gifts only reach the unread slots, never history. Other inbound types
                // are appended only if the sender already has a history list; onInfo, onUserAdd
                // and the ignore branches of send() create those lists.
                if (message.m_type != LGContactMessage.typeUserAward() && message.m_type != LGContactMessage.typeUserGift())
                {
                    m_historyUser.TryGetValue(message.m_sender.m_id, out messages);
                }
            }

            // Appends, then trims from the front, keeping the newest m_historyLength entries. With
            // the default of 50, the 51st message evicts the oldest.
            if(messages != null) {
                messages.Add(message);

                while(messages.Count > m_historyLength && m_historyLength >= 0) {
                    messages.RemoveAt(0);
                }
            }
        }

        //-----------------------------------------------------------------------
        protected void onUserOnline(LGEvent e)
        {
            // Push saying a contact came online. The contact must already resolve through user(),
            // otherwise the push is ignored. The cached LGMUser is marked online, and a
            // user-online message with the local user as second party is filed and broadcast.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = (LGSessionRequest)e.m_data;
            LGData data = rq.cmd();

            // relation = self
            int      uid    = m_user.m_id;
            // The contact id comes from the push; the owner is looked up through user() with the
            // local id, which resolves to m_user itself.
            int      cuid   = data.attrInt("contact.user");
            int      relation = m_user.m_id;

            LGMUser c      = LGMUser.lgUser(uid);
            if(c == null) return;

            LGMUser contact = user(cuid);
            if (contact == null) return;

            LGMUser owner = user(relation);
            if (owner == null) return;

            if (m_user.m_id != c.m_id && m_user.m_id != contact.m_id && m_user.m_id != owner.m_id) return;

            contact.m_online = true;

            LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserOnline(), contact, owner, "");

            // History is written only when the request succeeded, but the broadcast always goes
            // out and carries rq.error(), so listeners can tell the two apart.
            if (!rq.isError()) {
                messageToHistory(message);
            }

            eventSend(eventName(), message, rq.error());
        }

        //-----------------------------------------------------------------------
        protected void onUserOffline(LGEvent e)
        {
            // Mirror of onUserOnline: it clears the contact's online flag and files and broadcasts
            // a user-offline message.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData data = rq.cmd();

            // relation = self
            int      uid   = m_user.m_id;
            int      cuid  = data.attrInt("contact.user");
            int      relation = m_user.m_id;

            LGMUser c      = LGMUser.lgUser(uid);
            if(c == null) return;

            LGMUser contact = user(cuid);
            if (contact == null) return;

            LGMUser owner = user(relation);
            if (owner == null) return;

            if (m_user.m_id != c.m_id && m_user.m_id != contact.m_id && m_user.m_id != owner.m_id) return;

            contact.m_online = false;

            LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserOffline(), contact, owner, "");

            if (!rq.isError()) {
                messageToHistory(message);
            }

            eventSend(eventName(), message, rq.error());
        }

        //-----------------------------------------------------------------------
        protected void onUserAdd(LGEvent e)
        {
            // Push saying a contact was added. If the contact is already cached with the same
            // relation, the push changes nothing.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData data = rq.cmd();

            // relation = self
            int      uid     = data.attrInt("contact.id");
            int      cuid    = data.attrInt("contact.user");
            // contact.type is parsed with relationInt, so an unknown string becomes relation 0.
            // contact.state sets the online flag only when it equals "online".
            int      relation = relationInt(data.attrStr("contact.type"));
            bool     online  = (data.attrStr("contact.state") == "online");
            int      owner   = m_user.m_id;

            LGMUser c      = LGMUser.lgUser(uid);
            if(c == null) return;

            LGMUser contact = user(cuid);
            if(contact != null && contact.m_relation == relation) return;

            // The contact is taken from LGMUser.lgUser rather than user(), so unlike the change
            // and delete handlers this one accepts users that are not yet cached.
            contact = LGMUser.lgUser(cuid);

            LGMUser o = user(owner);
            if (o == null) return;

            if (m_user.m_id != c.m_id && m_user.m_id != contact.m_id && m_user.m_id != o.m_id) return;

            // Registers the contact and gives it an empty history, discarding any earlier list for
            // that id.
            m_usersContact[contact.m_id]    = contact;
            m_historyUser[contact.m_id]     = new List<LGContactMessage>();

            // An "ignore" add is stored as no relation plus the m_ignore flag. The message keeps
            // the raw relation 5, so listeners still see it as an ignore.
            if (relation == relationIgnore()) {
                contact.m_relation = relationNobody();
                contact.m_ignore   = true;
            }
            else {
                contact.m_relation = relation;
            }

            contact.m_online   = online;

            LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserContactAdd(), contact, o, "");
            message.m_relation = relation;

            if (!rq.isError()) {
                messageToHistory(message);
            }

            eventSend(eventName(), message, rq.error());
        }

        //-----------------------------------------------------------------------
        protected void onUserChange(LGEvent e)
        {
            // Push saying a contact's relation or state changed. The contact must already be
            // cached. Relation and online flag are overwritten from the push, and an "ignore" type
            // is stored here as relation 5.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData data = rq.cmd();

            // relation = self
            int      uid    = data.attrInt("contact.id");
            int      cuid   = data.attrInt("contact.user");
            int      relation = relationInt(data.attrStr("contact.type"));
            bool     online = (data.attrStr("contact.state") == "online");
            int      owner  = m_user.m_id;

            LGMUser c      = LGMUser.lgUser(uid);
            if(c == null) return;

            LGMUser contact = user(cuid);
            if (contact == null) return;

            LGMUser o = user(owner);
            if (o == null) return;

            if (m_user.m_id != c.m_id && m_user.m_id != contact.m_id && m_user.m_id != o.m_id) return;

            contact.m_relation = relation;
            contact.m_online   = online;

            LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserContactChange(), contact, o, "");
            message.m_relation = relation;

            if (!rq.isError()) {
                messageToHistory(message);
            }

            eventSend(eventName(), message, rq.error());
        }

        //-----------------------------------------------------------------------
        protected void onUserDel(LGEvent e)
        {
            // Push saying a contact was deleted. The contact leaves m_usersContact and its history
            // is removed; an entry in m_usersIgnore stays. Its relation becomes 0, and the delete
            // message is broadcast without being filed.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData data = rq.cmd();

            // relation = self
            int      uid    = data.attrInt("contact.id");
            int      cuid   = data.attrInt("contact.user");
            int      relation = relationInt(data.attrStr("contact.type"));
            int      owner  = m_user.m_id;

            LGMUser c      = LGMUser.lgUser(uid);
            if(c == null) return;

            LGMUser contact = user(cuid);
            if (contact == null) return;

            LGMUser o = user(owner);
            if (o == null) return;

            if (m_user.m_id != c.m_id && m_user.m_id != contact.m_id && m_user.m_id != o.m_id) return;

            m_usersContact.Remove(contact.m_id);
            m_historyUser.Remove(contact.m_id);

            contact.m_relation = relationNobody();

            LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserContactDel(), contact, o, "");
            // The message carries the relation string from the push, not the relation 0 just set
            // on the user.
            message.m_relation = relation;

            eventSend(eventName(), message, rq.error());
        }

        //-----------------------------------------------------------------------
        protected void onUserMessage(LGEvent e)
        {
            // Inbound chat message. Sender and receiver must both resolve through user(), so
            // messages involving users outside the contact and ignore lists are dropped.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData data = rq.cmd();

            // relation = self
            int      uid    = m_user.m_id;
            int      from   = data.attrInt("contact.userFrom");
            int      to     = data.attrInt("contact.userTo");

            LGMUser c      = LGMUser.lgUser(uid);
            if(c == null) return;

            LGMUser contactFrom = user(from);

            if (contactFrom == null) return;

            LGMUser contactTo = user(to);
            if (contactTo == null) return;

            if (m_user.m_id != c.m_id && m_user.m_id != contactFrom.m_id && m_user.m_id != contactTo.m_id) return;

            // Messages from senders flagged m_ignore are dropped without a broadcast. Otherwise
            // the sender is flagged m_notify and the text is URL-unescaped.
            if (!contactFrom.m_ignore) {
                contactFrom.m_notify = true;

                string message = WWW.UnEscapeURL(data.attrStr("contact.message") );
                // A text starting with "_lang=" loses that prefix and everything up to the first
                // underscore: "_lang=ab_hi" becomes "hi". With no underscore, IndexOf returns -1
                // and everything after the prefix is kept. A text of six characters or fewer is
                // never stripped.
                if (message.Length > 6)
                {
                    if (message.Substring(0, 6) == "_lang=")
                    {
                        string sZhHk = message.Substring(6);
                        int idx = sZhHk.IndexOf("_");
                        message = sZhHk.Substring(idx + 1);
                    }
                }
                LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserMessage(), contactFrom, contactTo, message);

                if (!rq.isError()) {
                    messageToHistory(m);
                }

                eventSend(eventName(), m, rq.error());
            }
        }

        //-----------------------------------------------------------------------
        protected void onOnline(LGEvent e)
        {
            // Reply to the /contact/online request. It is ignored if the instance was closed or
            // rebound meanwhile, or is already online. On success m_online becomes true, which
            // every push handler and send() require.
            if(!isOpen())   return;
            if(isOnline())  return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData cmd = rq.cmd();
            int    uid = cmd.attrInt("contact.id");

            LGMUser c = LGMUser.lgUser(uid);
            if(c == null) return;

            // A reply for another user id, for example after reopen() switched users, is
            // discarded.
            if(m_user.m_id != c.m_id) {
                return;
            }

            LGData resp = rq.msg();
            LGContactMessage m = LGContactMessage.message(LGContactMessage.typeOnline(), c, null, "");

            if(!rq.isError()) {
                messageToHistory(m);
                m_online    = true;
                m_info      = false;
            }

            // info() and notifyRequest() run after the broadcast whatever the reply's error. After
            // a failure notifyRequest sends nothing because m_online is still false, and onInfo
            // drops its reply for the same reason.
            eventSend(eventName(), m, rq.error());

            info();
            notifyRequest();
        }

        //-----------------------------------------------------------------------
        protected void onUserStat(LGEvent ev)
        {
            // Walks the local user's stats, adding up wins. Each stat for a game that
            // LGCommon.isGameSupported accepts triggers an achievement check with that stat's own
            // win count, not the running total.
            LGMUser c = LGMUser.lgMe();

            LGMUserStat stat = null;
            int win = 0;

            System.Collections.IDictionaryEnumerator keyValuePairs = c.m_statList.GetEnumerator();

            while (keyValuePairs.MoveNext()) {
                stat = keyValuePairs.Value as LGMUserStat;
                win += stat.m_win;

                // Make sure the game we are playing is supported
                if (LGCommon.isGameSupported(stat.m_gameId))
                {
                    AchievementCheck(stat.m_win);
                }
            }
        }

        /// <summary>
        /// Unlocks every win tier up to win and every club tier up to the local user's m_level.
        /// Tiers are cumulative: win 60 unlocks the 3, 10 and 50 tiers, and level 4 unlocks club 1
        /// to 4. The same unlock calls repeat each time a stat event arrives.
        /// </summary>
        private void AchievementCheck(int win)
        {
            // Nothing is unlocked while the stored FirstRun preference is above zero.
            // PlayerPrefs.GetInt returns 0 for a missing key, so an absent key allows unlocking.
            int FreeClub = LGMUser.lgMe().m_level;
            // do not save achievements if game is first run
            if (PlayerPrefs.GetInt("FirstRun") > 0)
                return;

            // Win Achievements

            if (win >= 3)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_WINS_3");
            }
            if (win >= 10)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_WINS_10");
            }
            if (win >= 50)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_WINS_50");
            }
            if (win >= 100)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_WINS_100");
            }
            if (win >= 500)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_WINS_500");
            }
            if (win >= 1000)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_WINS_1000");
            }

            // Free Club Achievements
            if (FreeClub >= 1)
            {
                // Club tiers 1 to 15 compare against the level read at the top of the call; any
                // level of 15 or more unlocks all fifteen.
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_1");
            }
            if (FreeClub >= 2)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_2");
            }
            if (FreeClub >= 3)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_3");
            }
            if (FreeClub >= 4)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_4");
            }
            if (FreeClub >= 5)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_5");
            }
            if (FreeClub >= 6)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_6");
            }
            if (FreeClub >= 7)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_7");
            }
            if (FreeClub >= 8)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_8");
            }
            if (FreeClub >= 9)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_9");
            }
            if (FreeClub >= 10)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_10");
            }
            if (FreeClub >= 11)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_11");
            }
            if (FreeClub >= 12)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_12");
            }
            if (FreeClub >= 13)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_13");
            }
            if (FreeClub >= 14)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_14");
            }
            if (FreeClub >= 15)
            {
                MenuOnline.instance.UnlockAchievement("ACHIEVEMENT_ID_CLUB_15");
            }
        }

        //-----------------------------------------------------------------------
        protected void onUserAward(LGEvent e)
        {
            // Push of a single award. It parses the "award" node and hands the result to
            // userAward, which does the filing and broadcast.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData data = rq.cmd();

            LGMUserAward award = LGMUserAward.awardFromData(data.node("award"));

            this.userAward(award);
        }

        //-----------------------------------------------------------------------
        protected void onUserGift(LGEvent e)
        {
            // Push of a single gift, parsed from the "gift" node and handled by userGift.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData data = rq.cmd();

            LGMUserGift gift = LGMUserGift.giftFromData(data.node("gift"));

            this.userGift(gift);
        }

        //-----------------------------------------------------------------------
        public bool info()
        {
            // Sends /contact/obtain for the local user, with the reply handled by onInfo. It needs
            // m_user set, and it returns true both when it sends and when it skips because
            // m_infoRun is set.
            if (m_infoRun) {
                return true;
            }

            m_info = true;

            LGData data = LGData.lgData("data");
            data.nodeAdd("contact");
            data.attrAddInt("contact.id", m_user.m_id);
            logMsg("contact info: " + m_user.m_id.ToString());
            LGApplication.app().session().sendServer("/contact/obtain", data, this, onInfo);

            return true;
        }

        //-----------------------------------------------------------------------
        void onInfo(LGEvent e)
        {
            // Rebuilds the contact list from the /contact/obtain reply. The collections are
            // emptied and a new history map is started before the error check, so a failed reply
            // leaves the contact and ignore lists empty.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData resp = rq.msg();
            int    uid = resp.attrInt("contact.id");

            LGMUser c = LGMUser.lgUser(uid);
            if(c == null) return;

            if(m_user.m_id != c.m_id) {
                return;
            }

            m_infoRun = false;

            LGContactMessage m = LGContactMessage.message(LGContactMessage.typeInfo(), c, null, "");

            m_usersContact.Clear();
            m_usersIgnore.Clear();

            // The old history map is kept aside so that contacts still listed in the reply keep
            // their messages. Contacts missing from the reply lose theirs.
            var history = m_historyUser;
            m_historyUser = new Dictionary<int, List<LGContactMessage>>();

            if(!rq.isError()) {
                this.messageToHistory(m);

                m_online    = true;
                m_info      = true;

                // Marks the local user's relation as self (1).
                LGMUser.lgMe().m_relation = relationSelf();

                LGData friends = resp.node("contact.friends");

                // Friends, neutrals and enemies are loaded the same way, each with its own
                // relation code. A user listed in more than one group ends up with the relation of
                // the last group processed, in the order friends, neutrals, enemies.
                if(friends != null) {
                    for(int nIndex = 0; nIndex < friends.nodeCount(); nIndex++) {
                        LGData   data = friends.node(nIndex);
                        LGMUser  user = LGMUser.lgUser(data.attrInt("user") );

                        user.m_online            = (data.attrStr("state") == "online");

                        m_usersContact[user.m_id] = user;
                        user.m_relation            = relationFriend();

                        List<LGContactMessage> messages = null;

                        if(history.ContainsKey(user.m_id)) {
                            messages = history[user.m_id];
                        } else {
                            messages = new System.Collections.Generic.List<LGContactMessage>();
                        }

                        m_historyUser[user.m_id]   = messages;
                    }
                }

                LGData neutrals = resp.node("contact.neutrals");

                if(neutrals != null) {
                    for(int nIndex = 0; nIndex < neutrals.nodeCount(); nIndex++) {
                        LGData  data = neutrals.node(nIndex);
                        LGMUser user = LGMUser.lgUser(data.attrInt("user") );

                        user.m_online = (data.attrStr("state") == "online");
                        user.m_relation = relationNeutral();

                        m_usersContact[user.m_id]  = user;

                        List<LGContactMessage> messages = null;

                        if(history.ContainsKey(user.m_id)) {
                            messages = history[user.m_id];
                        } else {
                            messages = new System.Collections.Generic.List<LGContactMessage>();
                        }

                        m_historyUser[user.m_id]   = messages;
                    }
                }

                LGData enemies = resp.node("contact.enemies");

                if(enemies != null) {
                    for(int nIndex = 0; nIndex < enemies.nodeCount(); nIndex++) {
                        LGData  data = enemies.node(nIndex);
                        LGMUser user = LGMUser.lgUser(data.attrInt("user") );

                        user.m_online = (data.attrStr("state") == "online");
                        user.m_relation = relationEnemy();

                        m_usersContact[user.m_id]  = user;

                        List<LGContactMessage> messages = null;

                        if(history.ContainsKey(user.m_id)) {
                            messages = history[user.m_id];
                        } else {
                            messages = new System.Collections.Generic.List<LGContactMessage>();
                        }

                        m_historyUser[user.m_id]   = messages;
                    }
                }

                // The ignore list is read from the local file after the server lists. Each ignored
                // user gets a new empty history, replacing any list carried over above.
                this.ignoreLoad();

                var keyValuePairs = m_usersIgnore.GetEnumerator();
                LGMUser  ignored = null;

                while(keyValuePairs.MoveNext()) {
                    ignored = keyValuePairs.Current.Value;

                    if(m_usersContact.ContainsKey(ignored.m_id) && m_usersContact[ignored.m_id] == null) {
                        m_usersContact[ignored.m_id]  = ignored;
                    }

                    m_historyUser[ignored.m_id]   = new System.Collections.Generic.List<LGContactMessage>();
                }
            }

            // The info message is broadcast whether or not the reply succeeded, with rq.error()
            // attached.
            eventSend(eventName(), m, rq.error());
        }

        //-----------------------------------------------------------------------
        protected void ignoreLoad()
        {
            // Reads a comma-separated id list from "contact/user_<id>/ignore"; "12,40" gives users
            // 12 and 40. Each user is flagged m_ignore and added to the m_usersIgnore of the
            // instance that LGApplication.app().contact() returns. A missing or empty file leaves
            // the map untouched.
            string content = string.Empty;

            SELSALIO.Common.File.LGFileString fs = new SELSALIO.Common.File.LGFileString();

            if(fs.load("contact/user_" + m_user.m_id.ToString() + "/ignore")) {
                content = fs.contentString();
            }

            if(content == null) { return; }

            if(content.Length < 1) {
                return;
            }

            string[] list = content.Split(',');

            if(list == null) {
                return;
            }

            for(uint nIndex = 0; nIndex < list.Length; nIndex++) {
                string  id = list[nIndex];
                // Empty entries, as in "12,,40", are skipped.
                if(id == null || id.Length <= 0) continue;

                LGMUser user = LGMUser.lgUser(LGCommon.stringToInt(id));

                user.m_ignore = true;

                if(!LGApplication.app().contact().m_usersIgnore.ContainsKey(user.m_id)) {
                    LGApplication.app().contact().m_usersIgnore.Add(user.m_id, user);
                }
            }
        }

        //-----------------------------------------------------------------------
        protected void ignoreSave()
        {
            // Writes the keys of m_usersIgnore back in the comma-separated form ignoreLoad reads,
            // under the local user's path. An empty map writes an empty string.
            string ids = string.Empty;

            foreach(int uid in LGApplication.app().contact().m_usersIgnore.Keys) {
                if(ids.Length > 0) {
                    ids += ",";
                }

                ids += uid.ToString();
            }

            SELSALIO.Common.File.LGFileString fs = new SELSALIO.Common.File.LGFileString();

            fs.contentStringSet(ids);
            fs.save("contact/user_" + m_user.m_id.ToString() + "/ignore");
        }

        //-----------------------------------------------------------------------
        public bool offline()
        {
            // Asks the server to take the local user offline. The local state only changes when
            // onOffline sees a successful reply.
            if(!isOpen())   return false;
            if(!isOnline()) return false;

            LGData data = LGData.lgData("data");
            data.nodeAdd("contact");
            data.attrAddInt("contact.id", m_user.m_id);
            logMsg("contact offline: " + m_user.m_id.ToString());
            LGApplication.app().session().sendServer("/contact/offline", data, this, onOffline);

            return true;
        }

        //-----------------------------------------------------------------------
        protected void userAward(LGMUserAward a)
        {
            // Records an award arriving by push or by the notify poll. The award is added to its
            // recipient, and unless the sender is ignored a user-award message is filed in the
            // sender's unread-award slot and broadcast. Users are looked up with LGMUser.lgUser,
            // so senders outside the contact list are accepted.
            if (!isOpen()) return;
            if (!isOnline()) return;

            // m_awards maps the award id string to itself and works as a set, so an award that
            // arrives twice keeps a single entry.
            m_awards[a.m_id.ToString()] = a.m_id.ToString();

            if (a.m_userTo != null)
            {
                a.m_userTo.awardAdd(a, 0, false);
            }

            int uid = m_user.m_id;
            // Without a recipient, nothing beyond the m_awards entry happens.
            if (a.m_userTo == null) return;

            int from = a.m_userFrom.m_id;
            int to = a.m_userTo.m_id;

            LGMUser user = LGMUser.lgUser(uid);
            if (user == null) return;

            LGMUser contactFrom = LGMUser.lgUser(from);

            if (contactFrom == null) return;

            LGMUser contactTo = LGMUser.lgUser(to);
            if(contactTo == null) return;

            if (m_user.m_id != user.m_id && m_user.m_id != contactFrom.m_id && m_user.m_id != contactTo.m_id) return;

            if (!contactFrom.m_ignore)
            {
                contactFrom.m_notify = true;

                // The same "_lang=" prefix stripping as in onUserMessage, applied to the award's
                // info text.
                string message = a.m_info;
                if (message.Length > 6)
                {
                    if (message.Substring(0, 6) == "_lang=")
                    {
                        string sZhHk = message.Substring(6);
                        int idx = sZhHk.IndexOf("_");
                        message = sZhHk.Substring(idx + 1);
                    }
                }

                LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserAward(), contactFrom, contactTo, message);
                m.m_award = a.m_id;

                // Filed unconditionally, since no request error applies here. For this type
                // messageToHistory only updates m_receiveAward.
                messageToHistory(m);
                eventSend(eventName(), m, 0);
            }
        }

        //-----------------------------------------------------------------------
        protected void userGift(LGMUserGift g)
        {
            // Same flow as userAward for gifts, except that nothing is recorded in m_awards. The
            // gift is added to its recipient before any lookups.
            if (!isOpen()) return;
            if (!isOnline()) return;

            g.m_userTo.giftAdd(g, 0, false);

            int uid = m_user.m_id;
            int from = g.m_userFrom.m_id;
            int to = g.m_userTo.m_id;

            LGMUser user = LGMUser.lgUser(uid);
            if (user == null) return;

            LGMUser contactFrom = LGMUser.lgUser(from);

            if (contactFrom == null) return;

            LGMUser contactTo = LGMUser.lgUser(to);
            if (contactTo == null) return;

            if (m_user.m_id != user.m_id && m_user.m_id != contactFrom.m_id && m_user.m_id != contactTo.m_id) return;

            if (!contactFrom.m_ignore)
            {
                contactFrom.m_notify = true;

                string message = g.m_info;
                if (message.Length > 6)
                {
                    if (message.Substring(0, 6) == "_lang=")
                    {
                        string sZhHk = message.Substring(6);
                        int idx = sZhHk.IndexOf("_");
                        message = sZhHk.Substring(idx + 1);
                    }
                }
                LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserGift(), contactFrom, contactTo, message);
                m.m_gift = g.m_id;

                messageToHistory(m);
                eventSend(eventName(), m, 0);
            }
        }

        //-----------------------------------------------------------------------
        protected void onOffline(LGEvent e)
        {
            // Reply to /contact/offline. On success every subscription is dropped, including the
            // session events from open(), and the instance stays open but offline. The offline
            // message is broadcast either way.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData resp = rq.msg();
            int    uid = resp.attrInt("contact.id");

            LGMUser c = LGMUser.lgUser(uid);
            if(c == null) return;

            if(m_user.m_id != c.m_id) {
                return;
            }

            LGContactMessage m = LGContactMessage.message(LGContactMessage.typeOffline(), c, null, "");

            if(!rq.isError()) {
                messageToHistory(m);

                eventUnsignAll();

                m_online    = false;
                m_info      = false;
            }

            eventSend(eventName(), m, rq.error());
        }

        //-----------------------------------------------------------------------
        public bool send(LGContactMessage message)
        {
            // Routes an outgoing message by type. Chat and contact add, change and delete go to
            // the game server, and awards and gifts go through the proxy; onSend handles all of
            // their replies. Ignore add and delete never leave the device and are applied and
            // broadcast at once. Unknown types return false.
            if(!isOpen())   return false;
            if(!isOnline()) return false;

            // Whatever sender the caller set is replaced by the local user.
            message.m_sender = m_user;
            if(message.m_sender == null) return false;

            LGData data = LGData.lgData("data");

            // Text longer than 768 characters is cut to 768 before escaping, so the escaped
            // payload can still be longer than that.
            if(message.m_text!=null)
                if (message.m_text.Length > 768)
                {
                    message.m_text = message.m_text.Substring(0, 768);

                }
            if (message.m_type == LGContactMessage.typeUserMessage())
            {
                data.nodeAdd("contact");
                data.attrAddInt("contact.id", message.m_sender.m_id);
                data.attrAddInt("contact.user", message.m_receiver.m_id);
                // Text goes out URL-escaped; onUserMessage and onSend unescape it.
                data.attrAddStr("contact.message", WWW.EscapeURL(message.m_text));

                logMsg("send to " + message.m_receiver.m_id.ToString() + " contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendServer("/contact/send", data, this, onSend);
            }
            else if (message.m_type == LGContactMessage.typeUserAward())
            {
                data.nodeAdd("award");
                data.attrAddInt("award.award", message.m_award);
                // Award and gift purchases carry the message's m_period along with the item id and
                // both user ids.
                data.attrAddInt("award.period", message.m_period);
                data.attrAddInt("award.user_from", message.m_sender.m_id);
                data.attrAddInt("award.user_to", message.m_receiver.m_id);
                data.attrAddStr("award.info", WWW.EscapeURL(message.m_text));

                logMsg("send award to " + message.m_receiver.m_id.ToString() + " contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendProxy("/award/buy", data, this, onSend);
            }
            else if (message.m_type == LGContactMessage.typeUserGift())
            {
                data.nodeAdd("gift");
                data.attrAddInt("gift.gift", message.m_gift);
                data.attrAddInt("gift.period", message.m_period);
                data.attrAddInt("gift.user_from", message.m_sender.m_id);
                data.attrAddInt("gift.user_to", message.m_receiver.m_id);
                data.attrAddStr("gift.info", WWW.EscapeURL(message.m_text));

                logMsg("send gift to " + message.m_receiver.m_id.ToString() + " contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendProxy("/gift/buy", data, this, onSend);
            }
            else if (message.m_type == LGContactMessage.typeUserIgnoreAdd())
            {
                // The receiver must not be the local user. Its history is reset, it is put into
                // m_usersIgnore and flagged, and the ignore list is saved before any broadcast.
                LGMUser           owner       = m_user;
                LGMUser           receiver    = message.m_receiver;

                if(receiver.isSelf()) {
                    return false;
                }

                // True when the receiver has no entry in m_usersContact. In that case it is added,
                // and a contact-add message with relation 0 is broadcast before the ignore-add
                // message.
                bool              not_ignored = !m_usersContact.ContainsKey(receiver.m_id);

                if(not_ignored) {
                    m_usersContact.Add(receiver.m_id, receiver);
                    m_historyUser[receiver.m_id] = new System.Collections.Generic.List<LGContactMessage>();
                }
                else {
                    m_historyUser[receiver.m_id] = new System.Collections.Generic.List<LGContactMessage>();
                }

                m_usersIgnore[receiver.m_id] = receiver;
                receiver.m_ignore = true;

                ignoreSave();

                if(not_ignored) {
                    LGContactMessage mi = LGContactMessage.message(LGContactMessage.typeUserContactAdd(), receiver, owner, "");
                    mi.m_relation = relationNobody();

                    this.messageToHistory(mi);
                    eventSend(eventName(), mi, 0);
                }

                LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserIgnoreAdd(), receiver, owner, "");
                m.m_ignore = true;

                this.messageToHistory(m);
                eventSend(eventName(), m, 0);
            }
            else if (message.m_type == LGContactMessage.typeUserIgnoreDel())
            {
                LGMUser         owner         = m_user;
                LGMUser         receiver      = message.m_receiver;
                // Taken from receiver.isNobody() before anything changes. When true, the user is
                // dropped from the contact list and its history, and a contact-delete message goes
                // out before the ignore-delete one; otherwise the user stays with a reset history.
                bool            was_ignored   = receiver.isNobody();

                m_usersIgnore.Remove(receiver.m_id);

                if(was_ignored) {
                    m_usersContact.Remove(receiver.m_id);
                    m_historyUser.Remove(receiver.m_id);
                }
                else {
                    m_historyUser[receiver.m_id] = new System.Collections.Generic.List<LGContactMessage>();
                }

                receiver.m_ignore = false;

                ignoreSave();

                if(was_ignored) {
                    LGContactMessage md = LGContactMessage.message(LGContactMessage.typeUserContactDel(), receiver, owner, "");
                    md.m_relation = relationNobody();

                    this.messageToHistory(md);
                    eventSend(eventName(), md, 0);
                }

                LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserIgnoreDel(), receiver, owner, "");
                m.m_ignore = false;

                this.messageToHistory(m);
                eventSend(eventName(), m, 0);
            }
            else if (message.m_type == LGContactMessage.typeUserContactAdd())
            {
                data.nodeAdd("contact");
                data.attrAddInt("contact.id", message.m_sender.m_id);
                data.attrAddInt("contact.user", message.m_receiver.m_id);
                // The relation is sent as its string form, so relation 1 goes out as "nobody".
                data.attrAddStr("contact.type", relationStr(message.m_relation) );
                logMsg("add " + message.m_receiver.m_id.ToString() + " to contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendServer("/contact/add", data, this, onSend);
            }
            else if (message.m_type == LGContactMessage.typeUserContactChange())
            {
                data.nodeAdd("contact");
                data.attrAddInt("contact.id", message.m_sender.m_id);
                data.attrAddInt("contact.user", message.m_receiver.m_id);
                data.attrAddStr("contact.type", relationStr(message.m_relation) );
                logMsg("change " + message.m_receiver.m_id.ToString() + " for contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendServer("/contact/change", data, this, onSend);
            }
            else if (message.m_type == LGContactMessage.typeUserContactDel())
            {
                data.nodeAdd("contact");
                data.attrAddInt("contact.id", message.m_sender.m_id);
                data.attrAddInt("contact.user", message.m_receiver.m_id);
                data.attrAddStr("contact.type", relationStr(message.m_relation) );
                logMsg("del " + message.m_receiver.m_id.ToString() + " from contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendServer("/contact/del", data, this, onSend);
            }
            else {
                return false;
            }

            return true;
        }

        //-----------------------------------------------------------------------
        protected void onNotifyApproveQuery(LGEvent e)
        {
            logMsg("SESSION: notify error=" + e.m_error.ToString());

            if(e.m_error > 0) {
                return;
            }

            SELSALIO.Common.Http.LGHttpData h = e.m_data as SELSALIO.Common.Http.LGHttpData;
            LGData resp = h.responseData();

            if (resp.error() > 0) {
                return;
            }
        }

        //-----------------------------------------------------------------------
        protected void onSend(LGEvent e)
        {
            // Reply to any request made by send(). contact.id must resolve to the local user and
            // contact.user must resolve through user(); a typeSend message from the first to the
            // second is then filed and broadcast.
            if(!isOpen())   return;
            if(!isOnline()) return;

            LGSessionRequest rq = e.m_data as LGSessionRequest;
            LGData resp = rq.msg();

            int      uid   = resp.attrInt("contact.id");
            // cuid equals uid, so the message's sender is the user named by contact.id, which the
            // check below requires to be the local user.
            int      cuid  = uid;
            int      owner = resp.attrInt("contact.user");
            string   message = WWW.UnEscapeURL(resp.attrStr("contact.message"));
            int      relation = relationInt(resp.attrStr("contact.type"));

            LGMUser c      = LGMUser.lgUser(uid);
            if(c == null) return;

            LGMUser contact = user(cuid);
            if (contact == null) return;

            LGMUser o = user(owner);
            if (o == null) return;

            if(m_user.m_id != c.m_id) {
                return;
            }

            LGData cmd = rq.cmd();
            LGContactMessage m = LGContactMessage.message(LGContactMessage.typeSend(), contact, o, message);
            m.m_relation = relation;

            // On success the filed message goes into the other user's history when the local user
            // reports isSelf().
            if(!rq.isError()) {
                messageToHistory(m);
            }

            eventSend(eventName(), m, rq.error());
        }

        //-----------------------------------------------------------------------
        public LGContactMessage receive()
        {
            // Returns the first unread chat message in the dictionary's enumeration order without
            // removing it; that order is not guaranteed. Returns null when closed, offline or
            // empty. receive(user) is the call that consumes a message.
            if(!isOpen()) return null;
            if(!isOnline()) return null;

            if(m_receiveUser.Count == 0) {
                return null;
            }

            Dictionary<int, LGContactMessage>.Enumerator keyValuePairs = m_receiveUser.GetEnumerator();
            LGContactMessage             message = null;

            while(keyValuePairs.MoveNext()) {
                message = keyValuePairs.Current.Value;

                return message;
            }

            return message;
        }

        //-----------------------------------------------------------------------
        public LGContactMessage receive(LGMUser user)
        {
            // Takes and removes the unread message from this sender, so a second call for the same
            // user returns null until another message arrives.
            if(!isOpen()) return null;
            if(!isOnline()) return null;
            if(user == null) return null;

            if(m_receiveUser.Count == 0) {
                return null;
            }

            if(!m_receiveUser.ContainsKey(user.m_id)) {
                return null;
            }

            LGContactMessage message = m_receiveUser[user.m_id];
            m_receiveUser.Remove(user.m_id);

            return message;
        }

        //-----------------------------------------------------------------------
        protected void onNotifyRequestQuery(LGEvent e)
        {
            // Handles the reply to the promotion poll. Each award in notify.awards and each gift
            // in notify.gifts is applied through userAward or userGift and collected, and the
            // collected ids are then sent back for approval. A transport error or a response error
            // above zero stops before anything is applied.
            this.logMsg("contacts: notify error= " + e.m_error.ToString());

            if(e.m_error > 0) {
                return;
            }

            SELSALIO.Common.Http.LGHttpData h = e.m_data as SELSALIO.Common.Http.LGHttpData;
            LGData resp = h.responseData();

            if(resp.error() > 0) {
                return;
            }

            // awards buffer
            List<LGMUserAward> as0 = new List<LGMUserAward>();
            LGData awards  = resp.node("notify.awards");

            for(int nIndex = 0; nIndex < awards.nodeCount(); nIndex++) {
                LGData a = awards.node(nIndex);
                LGMUserAward award = LGMUserAward.awardFromData(a);

                this.userAward(award);
                as0.Add(award);
            }

            // gifts buffer
            List<LGMUserGift> gs0 = new List<LGMUserGift>();
            LGData gifts  = resp.node("notify.gifts");

            for(int nIndex = 0; nIndex < gifts.nodeCount(); nIndex++) {
                LGData g = gifts.node(nIndex);
                LGMUserGift gift = LGMUserGift.giftFromData(g);

                this.userGift(gift);
                gs0.Add(gift);
            }

            // notify approve
            this.notifyApproveAwards(as0, gs0);
        }

        //-----------------------------------------------------------------------
        public bool notifyRequest()
        {
            // Polls an HTTP promotion endpoint for pending awards and gifts, sending the session
            // key. MenuOnline.testServer picks the test endpoint instead. Needs the instance
            // online.
            if(!isOnline()) return false;

            LGData data = LGData.lgData("data");
            data.nodeAdd("notify");
            data.attrAdd("notify.cm",  "list_mobile");
            data.attrAdd("notify.key", LGApplication.app().session().m_key);

            string server = @"https://cgi.promotions.example/tools/promotion.php";
            if(MenuOnline.testServer) {
                server = @"http://cgi.promotions-test.example/tools/promotion.php";
            }

            LGApplication.app().session().urlSend(server, data, this.onNotifyRequestQuery);

            return true;
        }

        //-----------------------------------------------------------------------
        public bool notifyApproveAwards(List<LGMUserAward> awards, List<LGMUserGift> gifts )
        {
            // Reports back the ids of the awards and gifts just applied as comma-separated lists;
            // awards 5 and 9 give award.ids "5,9". Nothing is sent when both lists are empty, and
            // one empty list yields an empty ids string.
            if(!isOnline()) return false;

            if(awards.Count == 0 && gifts.Count == 0) {
                return false;
            }

            string aids = string.Empty;

            for(int nIndex = 0; nIndex < awards.Count; nIndex++) {
                LGMUserAward award = awards[nIndex];

                if(aids.Length > 0) {
                    aids += "," + award.m_id.ToString();
                }
                else {
                    aids += award.m_id.ToString();
                }
            }

            string gids = string.Empty;

            for(int nIndex = 0; nIndex < gifts.Count; nIndex++) {
                LGMUserGift gift = gifts[nIndex];

                if(gids.Length > 0) {
                    gids += "," + gift.m_id.ToString();
                }
                else {
                    gids += gift.m_id.ToString();
                }
            }

            LGData data = LGData.lgData("data");
            data.nodeAdd("notify");
            data.attrAdd("notify.cm",  "add_approve_mobile");
            data.attrAdd("notify.key", LGApplication.app().session().m_key);

            // The award and gift nodes are nested under the notify node.
            data.node("notify").nodeAdd("award");
            data.node("notify").attrAddStr("award.ids",   aids);

            data.node("notify").nodeAdd("gift");
            data.node("notify").attrAddStr("gift.ids",   gids);

            string server = @"https://cgi.promotions.example/tools/promotion.php";
            if(MenuOnline.testServer) {
                server = @"http://cgi.promotions-test.example/tools/promotion.php";
            }

            LGApplication.app().session().urlSend(server, data, this.onNotifyApproveQuery);

            return true;
        }

        //-----------------------------------------------------------------------
        public void receiveMessages()
        {
            // Marks all unread chat messages as read. These clear calls need online() to have run
            // at least once on this instance, because the dictionaries are created there.
            m_receiveUser.Clear();
        }

        //-----------------------------------------------------------------------
        public void receiveAwards()
        {
            m_receiveAward.Clear();
        }

        //-----------------------------------------------------------------------
        public void receiveGifts()
        {
            m_receiveGift.Clear();
        }

        //-----------------------------------------------------------------------
        public bool hasMessages()
        {
            // True when at least one sender has an unread chat message; false when closed or
            // offline.
            if(!isOpen())   return false;
            if(!isOnline()) return false;

            return m_receiveUser.Count > 0;
        }

        //-----------------------------------------------------------------------
        public bool hasAwards()
        {
            if(!isOpen())   return false;
            if(!isOnline()) return false;

            return m_receiveAward.Count > 0;
        }

        //-----------------------------------------------------------------------
        public bool hasGifts()
        {
            if(!isOpen())   return false;
            if(!isOnline()) return false;

            return m_receiveGift.Count > 0;
        }

        //-----------------------------------------------------------------------
        public LGMUser user(int uid)
        {
            // Resolves an id against the local user, then the contacts, then the ignored users,
            // and returns null for anyone else, which is why the push handlers drop events about
            // unknown users. Needs m_user set, and online() to have created both dictionaries.
            if(m_user.m_id == uid) {
                return m_user;
            }

            if(m_usersContact.ContainsKey(uid)) {
                return m_usersContact[uid];
            }

            if(m_usersIgnore.ContainsKey(uid)) {
                return m_usersIgnore[uid];
            }

            return null;
        }
    }
}
