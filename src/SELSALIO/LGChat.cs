/*
 * Client side of one chat room, driven by server requests and pushed session events. open records
 * the room name and subscribes to session sleep, wake, open, close and logout events. enter then
 * sends /chat/user_add, and onEnter fills m_users and subscribes to the room's push events. Each
 * reply or push handler builds an LGChatMessage, stores it with messageToHistory and broadcasts it
 * on eventName() with the request's error. receive pops queued messages in arrival order. leave,
 * onRoomDel and close undo the subscriptions. The static s_chatHistory keeps recent messages per
 * room name across instances.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SELSALIO
{
namespace Chat
{

public class LGChat : Common.LGObject
{
	public string m_name; // Chat identifier
	protected string m_password; // Chat password
	/// <summary>
	/// Set to the current time by onSleep and reset to 0 by onWake.
	/// </summary>
	protected long m_sleep; // Sleep time in ms
	protected bool m_enter; // We are in chat
	protected List<LGChatMessage> m_receive; // List of messages to receive
	protected List<LGChatMessage> m_history; // List of messages to history
	protected int m_historyLength; // Size of history
	public Dictionary<int, Models.LGMUser> m_users; // List of users in chat
	/// <summary>
	/// True once a user list has been loaded by onEnter or onInfo. onWake and onLeave clear it so
	/// that info() may request the list again.
	/// </summary>
	protected bool m_info = false;
	/// <summary>
	/// True while a /chat/room_info request is waiting for its reply. It stops info() from sending
	/// a second request.
	/// </summary>
	protected bool m_infoRun = false;

	public LGChat()
	{
		// m_uniqueId comes from the LGObject base and is assumed to be set before this constructor
		// body runs.
		m_uniqueName = "chat (" + m_uniqueId + ")";
		if (s_chatHistory == null)
		{
			s_chatHistory = new Dictionary<string, List<LGChatMessage>>();
		}
		m_receive = new List<LGChatMessage>();
		m_history = new List<LGChatMessage>();
		m_sleep = 0L;
	}

	/// <summary>
	/// Shared by every LGChat, keyed by room name, and capped at m_historyLength per room by
	/// messageToHistory. close does not clear it; only historyClear does. A later enter on the same
	/// room copies it into the new m_history.
	/// </summary>
	static public Dictionary<string, List<LGChatMessage>> s_chatHistory = null;
	static public void historyClear()
	{
		if (s_chatHistory != null) s_chatHistory.Clear();
	}

	static public LGChat lgChat()
	{
		LGChat obj = new LGChat();
		return obj;
	}

	static public LGChat chat(string name, string password)
	{
		LGChat obj = lgChat();
		if (obj == null) return null;
		// A fresh object has no name, so this open call succeeds unless open is changed.
		if (!obj.open(name, password)) return null;
		return obj;
	}

	protected override bool onCreate()
	{
		if (!base.onCreate()) return false;
		// Drops any subscriptions left from the base creation so that open and onEnter add the
		// only handlers.
		eventUnsignAll();

		return true;
	}

	protected override void onDestroy()
	{
		eventUnsignAll();
		base.onDestroy();
	}

	public string eventName()
	{
		// Listeners subscribe to this topic to get every LGChatMessage this instance produces. The
		// unique id keeps two instances on the same room on separate topics.
		string name = "/event/chat/" + m_name + "/" + m_uniqueId;
		return name;
	}

	public string eventName(string name)
	{
		string nameAll = "/event/chat/" + m_name + "/" + m_uniqueId + "/" + name;
		return nameAll;
	}

	public bool isOpen()
	{
		if (m_name == null) return false;
		if (m_name.Length <= 0) return false;
		return true;
	}

	public bool open(int roomId)
	{
		string name = roomId.ToString();
		return open(name, String.Empty);
	}

	public bool open(string name, string password)
	{
		// An object already bound to one room refuses a different name. Reopening the same name
		// resets the flags and signs the session events again.
		if (m_name != null && m_name.Length > 0 &&
			m_name != name) return false;

		m_name = name;
		m_password = password;
		m_enter = false;
		m_info = false;
		m_infoRun = false;

		// Cap used by all three lists in messageToHistory. A value of 0 keeps nothing, and a
		// negative value disables trimming.
		m_historyLength = 50;

		eventSign(Session.LGSession.eventSleep, onSleep);
		eventSign(Session.LGSession.eventWake, onWake);
		eventSign(Session.LGSession.eventOpen, onOpen);
		eventSign(Session.LGSession.eventClose, onClose);
		eventSign(Session.LGSession.eventLogout, onClose);

		return true;
	}

	public bool close()
	{
		m_name = null;
		m_password = null;

		m_enter = false;
		m_info = false;
		m_infoRun = false;

		m_history.Clear();
		m_receive.Clear();

		if (m_users != null) m_users.Clear();

		// Removes the session subscriptions made in open as well as the room ones, so the object
		// ignores session events until it is opened again.
		eventUnsignAll();
		eventUnscheduleAll();

		return true;
	}

	protected void onSleep(Common.Events.LGEvent e)
	{
		double now = Common.LGCommon.now();
		m_sleep = (long)now;
	}

	protected void onWake(Common.Events.LGEvent e)
	{
		m_sleep = 0L;
		m_info = false;
		m_infoRun = false;
	}

	protected void onOpen(Common.Events.LGEvent e)
	{
	}

	protected void onClose(Common.Events.LGEvent e)
	{
		// A close or logout event that carries an error leaves the chat open.
		if (e.isError()) return;
		close();
	}

	public Models.LGMUser user(int userId)
	{
		Models.LGMUser user = null;
		// m_users is created by enter, so this lookup must run after enter.
		if (m_users.ContainsKey(userId)) user = m_users[userId];
		return user;
	}

	/// <summary>
	/// Each message goes into the receive queue, into this instance's history and into the shared
	/// per-room list. Each list is trimmed from the front, oldest first. With the cap of 50, the
	/// 51st message removes index 0.
	/// </summary>
	public void messageToHistory(LGChatMessage message)
	{
		m_receive.Add(message);
		m_history.Add(message);
		while (m_receive.Count > m_historyLength &&
			m_historyLength >= 0)
		{
			m_receive.RemoveAt(0);
		}
		while (m_history.Count > m_historyLength &&
			m_historyLength >= 0)
		{
			m_history.RemoveAt(0);
		}
		// Indexing throws if no list exists for m_name. onEnter creates that list before its first
		// call to this method, so this method needs onEnter to have run first.
		List<LGChatMessage> list = s_chatHistory[m_name];
		list.Add(message);
		while (list.Count > m_historyLength &&
			m_historyLength >= 0)
		{
			list.RemoveAt(0);
		}
	}

	public bool isEnter()
	{
		return m_enter;
	}

	/// <summary>
	/// Returns true as soon as the request is sent. The outcome arrives later in onEnter. The lists
	/// are replaced here so that nothing from a previous stay carries over.
	/// </summary>
	public bool enter()
	{
		if (!isOpen()) return false;
		if (isEnter()) return false;

		m_users = new Dictionary<int, Models.LGMUser>();
		m_receive = new List<LGChatMessage>();
		m_history = new List<LGChatMessage>();

		Common.LGData data = Common.LGData.lgData("data");
		data.nodeAdd("room");
		data.attrAddStr("room.id", m_name);
		// The password is URL-escaped before it goes into the request.
		data.attrAddStr("room.password", WWW.EscapeURL(m_password));
		data.attrAddInt("room.user_id", Models.LGMUser.lgMe().m_id);

		logMsg("enter " + m_name);
		Common.LGApplication.app().session().sendServer("/chat/user_add", data, this, onEnter);

		return true;
	}

	protected void onEnter(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (isEnter()) return;

		// The reply handlers read the command that was sent back from request.cmd() and the
		// server's answer from request.msg(). The room id check drops replies that belong to
		// another room.
		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;
		Common.LGData cmd = request.cmd();

		string roomId = cmd.attrStr("room.id");
		int userId = cmd.attrInt("room.user_id");

		if (m_name != roomId) return;

		// lgUser is used here because m_users is still empty at this point.
		Models.LGMUser user = Models.LGMUser.lgUser(userId);
		if (user == null) return;

		Common.LGData msg = request.msg();
		LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeEnter, user, null, String.Empty);

		List<LGChatMessage> history = null;
		// Any shared history for this room is copied in before the enter message is added, so
		// m_history begins with earlier messages. The receive queue starts empty.
		if (s_chatHistory.ContainsKey(m_name)) history = s_chatHistory[m_name];
		if (history != null)
		{
			for (int i = 0; i < history.Count; i++)
			{
				m_history.Add(history[i]);
			}
		}
		else
		{
			// Creates the shared list that messageToHistory indexes later.
			s_chatHistory.Add(m_name, history = new List<LGChatMessage>());
		}

		if (request.isOk())
		{
			messageToHistory(message);
			m_enter = true;
			m_info = true;

			Common.LGData users = msg.node("room.users");
			if (users != null)
			{
				for (int i = 0; i < users.nodeCount(); i++)
				{
					Common.LGData ud = users.node(i);
					Models.LGMUser us = Models.LGMUser.lgUser(ud.attrInt("id"));

					m_users.Add(us.m_id, us);
				}
			}

			eventSign("/chat/user_add", onUserAdd);
			eventSign("/chat/user_del", onUserDel);
			eventSign("/chat/room_message", onRoomMessage);
			eventSign("/chat/user_message", onUserMessage);
			eventSign("/chat/room_gift", onRoomGift);
			eventSign("/chat/user_gift", onUserGift);
			eventSign("/chat/room_del", onRoomDel);
		}

		// The event is sent even when the request failed, with the error attached, so listeners
		// learn the outcome either way.
		eventSend(eventName(), message, request.error());
	}

	public bool info()
	{
		// A request already in flight counts as success. When the list is already loaded, m_info
		// makes this return false.
		if (m_infoRun) return true;

		if (!isOpen()) return false;
		if (!isEnter()) return false;
		if (m_info) return false;

		m_infoRun = true;

		Common.LGData data = Common.LGData.lgData("data");
		data.nodeAdd("room");
		data.attrAddStr("room.id", m_name);

		logMsg("info " + m_name + data.ToString());
		Common.LGApplication.app().session().sendServer("/chat/room_info", data, this, onInfo);

		return true;
	}

	protected void onInfo(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;
		Common.LGData cmd = request.cmd();

		string roomId = cmd.attrStr("room.id");
		if (m_name != roomId) return;

		// The flag is cleared only after the room id matches, so a reply for another room leaves
		// the request marked as running.
		m_infoRun = false;

		Common.LGData msg = request.msg();
		LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeInfo, null, null, String.Empty);
		// The user list is emptied even when the request fails, and it is refilled only on
		// success.
		m_users.Clear();

		if (request.isOk())
		{
			messageToHistory(message);

			m_enter = true;
			m_info = true;

			Common.LGData users = msg.node("room.users");
			if (users != null)
			{
				for (int i = 0; i < users.nodeCount(); i++)
				{
					Common.LGData ud = users.node(i);
					Models.LGMUser us = Models.LGMUser.lgUser(ud.attrInt("id"));

					m_users.Add(us.m_id, us);
				}
			}
		}

		eventSend(eventName(), message, request.error());
	}

	public bool leave()
	{
		if (!isOpen()) return false;
		if (!isEnter()) return false;

		Common.LGData data = Common.LGData.lgData("data");
		data.nodeAdd("room");
		data.attrAddStr("room.id", m_name);
		data.attrAddInt("room.user_id", Models.LGMUser.lgMe().m_id);

		logMsg("leave " + m_name);
		Common.LGApplication.app().session().sendServer("/chat/user_del", data, this, onLeave);

		return true;
	}

	protected void onLeave(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;
		Common.LGData cmd = request.cmd();

		string roomId = cmd.attrStr("room.id");
		int userId = cmd.attrInt("room.user_id");

		if (m_name != roomId) return;

		// The user is looked up among the room members. An unknown user id drops the reply with no
		// event.
		Models.LGMUser user = this.user(userId);
		if (user == null) return;

		Common.LGData msg = request.msg();
		LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeLeave, user, null, String.Empty);

		if (request.isOk())
		{
			messageToHistory(message);

			// This teardown mirrors the subscriptions added in onEnter. The session subscriptions
			// from open stay, so the object is still open and can enter again.
			eventUnsign("/chat/user_add", onUserAdd);
			eventUnsign("/chat/user_del", onUserDel);
			eventUnsign("/chat/room_message", onRoomMessage);
			eventUnsign("/chat/user_message", onUserMessage);
			eventUnsign("/chat/room_gift", onRoomGift);
			eventUnsign("/chat/user_gift", onUserGift);
			eventUnsign("/chat/room_del", onRoomDel);
			m_enter = false;
			m_info = false;
		}

		eventSend(eventName(), message, request.error());
	}

	public bool send(LGChatMessage message)
	{
		if (!isOpen()) return false;
		if (!isEnter()) return false;

		// The sender is always replaced by the current user's entry in m_users. If the current
		// user is not listed, nothing is sent.
		message.m_sender = user(Models.LGMUser.lgMe().m_id);
		if (message.m_sender == null) return false;

		// Text is cut to 768 characters before it is escaped and given the language prefix.
		if (message.m_text != null && message.m_text.Length > 768) message.m_text = message.m_text.Substring(0, 768);

		Common.LGData data = Common.LGData.lgData("data");
		if (message.m_type == LGChatMessage.typeRoomGift)
		{
			data.nodeAdd("message");
			data.attrAddStr("message.room_id", m_name);
			data.attrAddInt("message.user_from_id", message.m_sender.m_id);
			data.attrAddInt("message.personal", 0);
			data.attrAddInt("message.gift_id", message.m_gift);
			// The text goes out as "_lang=<language>_" followed by the escaped text. The receiving
			// handlers unescape it and strip that prefix.
			data.attrAddStr("message.text", "_lang=" + Common.LGApplication.app().language() + "_" + WWW.EscapeURL(message.m_text));

			logMsg("send gift to room " + m_name);
			Common.LGApplication.app().session().sendServer("/chat/room_gift", data, this, onSend);
		}
		else if (message.m_type == LGChatMessage.typeRoomMessage)
		{
			data.nodeAdd("message");
			data.attrAddStr("message.room_id", m_name);
			data.attrAddInt("message.user_from_id", message.m_sender.m_id);
			data.attrAddInt("message.personal", 0);
			data.attrAddStr("message.text", "_lang=" + Common.LGApplication.app().language() + "_" + WWW.EscapeURL(message.m_text));

			logMsg("send to room " + m_name);
			Common.LGApplication.app().session().sendServer("/chat/room_message", data, this, onSend);
		}
		else if (message.m_type == LGChatMessage.typeUserGift)
		{
			data.nodeAdd("message");
			data.attrAddStr("message.room_id", m_name);
			data.attrAddInt("message.user_from_id", message.m_sender.m_id);
			// User-targeted types need message.m_receiver to be set by the caller.
			data.attrAddInt("message.user_to_id", message.m_receiver.m_id);
			data.attrAddInt("message.personal", 0);
			data.attrAddInt("message.gift_id", message.m_gift);
			data.attrAddStr("message.text", "_lang=" + Common.LGApplication.app().language() + "_" + WWW.EscapeURL(message.m_text));

			logMsg("send to room " + m_name);

			Common.LGApplication.app().session().sendServer("/chat/user_gift", data, this, onSend);
		}
		else if (message.m_type == LGChatMessage.typeUserMessage)
		{
			data.nodeAdd("message");
			data.attrAddStr("message.room_id", m_name);
			data.attrAddInt("message.user_from_id", message.m_sender.m_id);
			data.attrAddInt("message.user_to_id", message.m_receiver.m_id);
			data.attrAddInt("message.personal", 0);
			data.attrAddStr("message.text", "_lang=" + Common.LGApplication.app().language() + "_" + WWW.EscapeURL(message.m_text));

			logMsg("send to room " + m_name);
			Common.LGApplication.app().session().sendServer("/chat/user_message", data, this, onSend);
		}
		else return false;

		return true;
	}

	protected void onSend(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;
		Common.LGData cmd = request.cmd();

		string roomId = cmd.attrStr("message.room_id");
		if (m_name != roomId) return;

		int userFromId = cmd.attrInt("message.user_from_id");
		int userToId = cmd.attrInt("message.user_to_id");
		string text = cmd.attrStr("message.text");
		text = WWW.UnEscapeURL(text);

		Models.LGMUser sender = user(userFromId);
		if (sender == null) return;

		Models.LGMUser receiver = user(userToId);
		// A missing receiver is accepted only when userToId is 0, which is the case for room
		// messages and room gifts.
		if (receiver == null && userToId != 0) return;

		// Strips the language prefix. For example, "_lang=en_hello" becomes "en_hello" after
		// Substring(6); IndexOf("_") returns 2, so the result is "hello". Text without a later
		// underscore keeps the part after "_lang=".
		if (text.Length > 6 && text.IndexOf("_lang=", 0) == 0)
		{
			text = text.Substring(6);
			int indexLanguage = text.IndexOf("_", 0);
			text = indexLanguage >= 0 ? text.Substring(indexLanguage + 1) : text;
		}

		// Echoes of our own sends are stored as typeSend, whatever type was sent.
		LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeSend, sender, receiver, text);

		if (request.isOk())
		{
			messageToHistory(message);
		}

		eventSend(eventName(), message, request.error());
	}

	/// <summary>
	/// Pops the oldest queued message, or returns null when the queue is empty. messageToHistory
	/// also trims this queue to m_historyLength, so unread messages beyond the cap are lost.
	/// </summary>
	public LGChatMessage receive()
	{
		if (!isOpen()) return null;
		if (!isEnter()) return null;

		if (m_receive.Count < 1) return null;

		LGChatMessage message = m_receive[0];
		m_receive.RemoveAt(0);
		return message;
	}

	protected void onUserAdd(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;

		if (request.isMsg()) return;
		Common.LGData cmd = request.cmd();

		string roomId = cmd.attrStr("user.room_id");
		int userId = cmd.attrInt("user.id");

		if (m_name != roomId) return;

		Models.LGMUser user = this.user(userId);
		// A user who is already listed is ignored, so duplicate add pushes create no message.
		if (user != null) return;

		user = Models.LGMUser.lgUser(userId);
		m_users.Add(user.m_id, user);

		LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeUserAdd, user, null, String.Empty);

		if (request.isOk())
		{
			messageToHistory(message);
		}

		eventSend(eventName(), message, request.error());
	}

	protected void onUserDel(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;

		if (request.isMsg()) return;
		Common.LGData cmd = request.cmd();

		string roomId = cmd.attrStr("user.room_id");
		int userId = cmd.attrInt("user.id");

		if (m_name != roomId) return;

		Models.LGMUser user = this.user(userId);
		if (user == null) return;

		// The user is removed before the message is built, but the message still refers to the
		// removed user.
		m_users.Remove(user.m_id);
		LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeUserDel, user, null, String.Empty);

		if (request.isOk())
		{
			messageToHistory(message);
		}

		eventSend(eventName(), message, request.error());
	}

	protected void onRoomMessage(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;

		if (request.isMsg()) return;
		Common.LGData cmd = request.cmd();

		string roomId = cmd.attrStr("message.room_id");
		int userId = cmd.attrInt("message.user_from_id");

		if (m_name != roomId) return;

		Models.LGMUser user = this.user(userId);
		if (user == null) return;

		string text = cmd.attrStr("message.text");
		text = WWW.UnEscapeURL(text);

		string path = null;

		// A room message can carry a language-tagged text or a serialized "<data>" invite.
		// Anything else, or anything of 6 characters or fewer, passes through unchanged.
		if (text.Length > 6)
		{
			if (text.IndexOf("_lang=", 0) == 0)
			{
				text = text.Substring(6);
				int indexLanguage = text.IndexOf("_", 0);
				text = indexLanguage >= 0 ? text.Substring(indexLanguage + 1) : text;
			}
			else if (text.IndexOf("<data>") == 0)
			{
				Common.LGData invite = Common.LGData.lgData();
				if (invite.fromString(text))
				{
					Models.LGMRoom room = Models.LGMRoom.lgRoom();
					room.setPath("/" + invite.attrStr("invite.handle") + "/" + invite.attrStr("invite.room"));

					text = localizable("chat.invite");
					// The bet value is divided by 100 before formatting, and literal "\n"
					// sequences in the localized template become real newlines.
					text = String.Format(text, room.m_name, invite.attrStr("invite.count"), invite.attrDouble("invite.bet") / 100);
					text = text.Replace("\\n", "\n");

					// The invite link is a "/handle/room/id" path stored on the message. Without a
					// parsed invite, path stays null and the shorter overload is used.
					path = "/" + invite.attrStr("invite.handle") + "/" + invite.attrStr("invite.room") + "/" + invite.attrStr("invite.id");
				}
			}
		}

		// Messages from ignored users are neither stored nor broadcast.
		if (!user.m_ignore)
		{
			LGChatMessage message;
			if (path != null)
			{
				message = LGChatMessage.lgMessage(LGChatMessage.typeRoomMessage, user, null, text, 0, path);
			}
			else
			{
				message = LGChatMessage.lgMessage(LGChatMessage.typeRoomMessage, user, null, text);
			}

			if (request.isOk())
			{
				messageToHistory(message);
			}

			eventSend(eventName(), message, request.error());
		}
	}

	protected void onRoomGift(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;

		if (request.isMsg()) return;
		Common.LGData cmd = request.cmd();

		string roomId = cmd.attrStr("message.room_id");
		int userId = cmd.attrInt("message.user_from_id");

		if (m_name != roomId) return;

		Models.LGMUser user = this.user(userId);
		if (user == null) return;

		string text = cmd.attrStr("message.text");
		text = WWW.UnEscapeURL(text);
		int gift = cmd.attrInt("message.gift_id");

		if (text.Length > 6 && text.IndexOf("_lang=", 0) == 0)
		{
			text = text.Substring(6);
			int indexLanguage = text.IndexOf("_", 0);
			text = indexLanguage >= 0 ? text.Substring(indexLanguage + 1) : text;
		}

		if (!user.m_ignore)
		{
			LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeRoomGift, user, null, text, gift);

			if (request.isOk())
			{
				messageToHistory(message);
			}

			eventSend(eventName(), message, request.error());
		}
	}

	protected void onUserMessage(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;
		Common.LGData cmd = request.cmd();

		if (request.isMsg()) return;

		string roomId = cmd.attrStr("message.room_id");
		int userFromId = cmd.attrInt("message.user_from_id");
		int userToId = cmd.attrInt("message.user_to_id");

		if (m_name != roomId) return;

		Models.LGMUser sender = user(userFromId);
		if (sender == null) return;

		Models.LGMUser receiver = user(userToId);
		// Unlike onSend, both the sender and the receiver must be current room members.
		if (receiver == null) return;

		string text = cmd.attrStr("message.text");
		text = WWW.UnEscapeURL(text);

		if (text.Length > 6 && text.IndexOf("_lang=", 0) == 0)
		{
			text = text.Substring(6);
			int indexLanguage = text.IndexOf("_", 0);
			text = indexLanguage >= 0 ? text.Substring(indexLanguage + 1) : text;
		}

		if (!sender.m_ignore)
		{
			LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeUserMessage, sender, receiver, text);

			if (request.isOk())
			{
				messageToHistory(message);
			}

			eventSend(eventName(), message, request.error());
		}
	}

	protected void onUserGift(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;
		Common.LGData cmd = request.cmd();

		if (request.isMsg()) return;

		string roomId = cmd.attrStr("message.room_id");
		int userFromId = cmd.attrInt("message.user_from_id");
		int userToId = cmd.attrInt("message.user_to_id");

		if (m_name != roomId) return;

		Models.LGMUser sender = user(userFromId);
		if (sender == null) return;

		Models.LGMUser receiver = user(userToId);
		if (receiver == null) return;

		string text = cmd.attrStr("message.text");
		text = WWW.UnEscapeURL(text);

		if (text.Length > 6 && text.IndexOf("_lang=", 0) == 0)
		{
			text = text.Substring(6);
			int indexLanguage = text.IndexOf("_", 0);
			text = indexLanguage >= 0 ? text.Substring(indexLanguage + 1) : text;
		}

		int gift = cmd.attrInt("message.gift_id");

		// Ignoring is checked on the sender only.
		if (!sender.m_ignore)
		{
			LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeUserGift, sender, receiver, text, gift);

			if (request.isOk())
			{
				messageToHistory(message);
			}

			eventSend(eventName(), message, request.error());
		}
	}

	protected void onRoomDel(Common.Events.LGEvent e)
	{
		if (!isOpen()) return;
		if (!isEnter()) return;

		Session.LGSessionRequest request = (Session.LGSessionRequest)e.m_data;
		Common.LGData cmd = request.cmd();

		if (request.isMsg()) return;
		string roomId = cmd.attrStr("room.id");

		if (m_name != roomId) return;

		// The room-deleted message has no sender or text.
		LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeRoomDel);

		if (request.isOk())
		{
			messageToHistory(message);

			// Unsubscribes from the room push events and leaves the room, the same as a successful
			// leave, but keeps the room name so isOpen stays true.
			eventUnsign("/chat/user_add", onUserAdd);
			eventUnsign("/chat/user_del", onUserDel);
			eventUnsign("/chat/room_message", onRoomMessage);
			eventUnsign("/chat/user_message", onUserMessage);
			eventUnsign("/chat/room_gift", onRoomGift);
			eventUnsign("/chat/user_gift", onUserGift);
			eventUnsign("/chat/room_del", onRoomDel);
			m_enter = false;
			m_info = false;
		}

		eventSend(eventName(), message, request.error());
	}
}

} // Chat namespace

} // SELSALIO namespace
