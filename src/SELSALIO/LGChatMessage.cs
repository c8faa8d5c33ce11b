using UnityEngine;
using System;

namespace SELSALIO
{
namespace Chat
{

/// <summary>
/// One chat item of any kind. m_type holds one of the type values below, and fields that a type
/// does not use stay null or 0.
/// </summary>
public class LGChatMessage : Models.LGMObject
{
	/// <summary>
	/// These are plain static fields rather than constants, so they cannot serve as switch labels.
	/// LGChat compares them with ==.
	/// </summary>
	public static int typeNone = 0; // User type none

	public static int typeEnter = 1; // User enter after request from our user
	public static int typeLeave = 2; // User leaved after request from our user
	public static int typeInfo = 3; // User info after request from our user
	public static int typeSend = 4; // User send text after request from our user

	public static int typeRoomDel = 5; // Remove room and users on event from server
	public static int typeUserAdd = 6; // User added on event from server
	public static int typeUserDel = 7; // User deleted on event from server
	public static int typeRoomMessage = 8; // Room message on event from server
	public static int typeRoomInvite = 9; // Room invite from user on event from server
	public static int typeUserMessage = 10; // Room user message on event from server
	public static int typeRoomGift = 11; // Room gift message on event from server
	public static int typeUserGift = 12; // User gift message on event from server

	public int m_type; // Message type
	public Models.LGMUser m_sender; // Message sender
	public Models.LGMUser m_receiver; // Message receiver
	public string m_text; // Message text
	public int m_gift; // Gift type
	public string m_path; // Link to invite
	public long m_time;

	public LGChatMessage()
	{
		m_uniqueName = "chat.message";
	}

	static public LGChatMessage lgMessage()
	{
		LGChatMessage obj = new LGChatMessage();
		return obj;
	}

	static public LGChatMessage lgMessage(int type)
	{
		LGChatMessage obj = lgMessage(type, null, null, String.Empty);
		return obj;
	}

	static public LGChatMessage lgMessage(int type, string text)
	{
		// The sender is the local user, with no receiver.
		LGChatMessage obj = lgMessage(type, Models.LGMUser.lgMe(), null, text);
		return obj;
	}

	static public LGChatMessage lgMessage(int type, Models.LGMUser sender, Models.LGMUser receiver, string text)
	{
		LGChatMessage obj = lgMessage(type, sender, receiver, text, 0);
		return obj;
	}

	/// <summary>
	/// m_path is always null here. Only the overload that takes a path sets it. m_time is taken
	/// when the object is built.
	/// </summary>
	static public LGChatMessage lgMessage(int type, Models.LGMUser sender, Models.LGMUser receiver, string text, int gift)
	{
		LGChatMessage obj = lgMessage();
		obj.m_type = type;
		obj.m_sender = sender;
		obj.m_receiver = receiver;
		obj.m_text = text;
		obj.m_gift = gift;
		obj.m_path = null;
		obj.m_time = Common.LGCommon.now();
		return obj;
	}

	static public LGChatMessage lgMessage(int type, Models.LGMUser sender, Models.LGMUser receiver, string text, int gift, string path)
	{
		LGChatMessage obj = lgMessage();
		obj.m_type = type;
		obj.m_sender = sender;
		obj.m_receiver = receiver;
		obj.m_text = text;
		obj.m_gift = gift;
		obj.m_path = path;
		obj.m_time = Common.LGCommon.now();
		return obj;
	}

	protected override bool onCreate()
	{
		if (!base.onCreate()) return false;
		eventUnsignAll();

		return true;
	}

	protected override void onDestroy()
	{
		eventUnsignAll();
		base.onDestroy();
	}
}

} // Chat namespace

} // SELSALIO namespace
