/*
 * Drives the program's table chat against the server while a RawUser sits in the same room. Each
 * test restarts the program for a device of its own and steps frames with Host.Run until the
 * expected entries show. Sent and received messages, gifts and invites land in the static history
 * for the table, in arrival order, after the program's own enter and user-add entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

using SELSALIO.Chat;
using SELSALIO.Models;
using Xunit;

public class ChatTests
{
	// the program's chat of a table, opened as the game view does (LGVGame.chatCreate)
	static LGChat enter(int table)
	{
		LGChat chat = LGChat.lgChat();
		chat.open(table);
		chat.enter();
		Assert.True(Host.Run(() => chat.isEnter()), "entered");
		return chat;
	}

	static List<LGChatMessage> history(int table)
	{
		// History is keyed by the table number as a string, so table 201 is read under "201".
		return LGChat.s_chatHistory[table.ToString()];
	}

	static string text(string s)
	{
		// Raw users send text in this form: a language prefix plus the URL-encoded text. The
		// program strips the prefix, so "hello a" sent this way is kept as "hello a".
		return "_lang=en_" + WebUtility.UrlEncode(s);
	}

	[Fact]
	public void TwoUsersInARoomSeeEachOthersMessagesGiftsAndInvites()
	{
		Host.Start("chat-room-a");
		LGChat chat = enter(201);
		RawUser b = new RawUser("chat-room-b", 201);
		Assert.True(Host.Run(() => chat.user(b.id) != null));

		Assert.True(chat.send(LGChatMessage.lgMessage(LGChatMessage.typeRoomMessage, "hello b")));
		// Three entries: the enter, b's arrival and the program's own message, which is kept as
		// typeSend.
		Assert.True(Host.Run(() => history(201).Count == 3));
		b.send("/chat/room_message", b.message(text("hello a")));
		b.send("/chat/room_gift", b.message(text("for you"), new XAttribute("gift_id", 3)));
		b.send("/chat/room_message", b.message(WebUtility.UrlEncode("<data><invite handle=\"bura\" room=\"1\" count=\"2\" bet=\"500\" id=\"7\"/></data>")));

		Assert.True(Host.Run(() => history(201).Count == 6));
		List<LGChatMessage> h = history(201);
		Assert.Equal(new[] { LGChatMessage.typeEnter, LGChatMessage.typeUserAdd, LGChatMessage.typeSend,
			LGChatMessage.typeRoomMessage, LGChatMessage.typeRoomGift, LGChatMessage.typeRoomMessage }, h.Select(m => m.m_type));
		Assert.Equal("hello b", h[2].m_text);
		Assert.Equal(new[] { b.id, b.id, b.id }, h.Skip(3).Select(m => m.m_sender.m_id));
		Assert.Equal("hello a", h[3].m_text);
		Assert.Equal(3, h[4].m_gift);
		// The invite's handle, room and id give the path "/bura/1/7"; its count and bet do not
		// appear in it.
		Assert.Equal("/bura/1/7", h[5].m_path);

		Assert.True(Host.Run(() => b.pushed("/chat/room_message").Any()));
		Assert.Equal(text("hello b"), (string)b.pushed("/chat/room_message").Single().Element("message").Attribute("text"));
	}

	[Fact]
	public void PrivateMessageReachesTheAddressee()
	{
		Host.Start("chat-private-a");
		LGChat chat = enter(202);
		RawUser b = new RawUser("chat-private-b", 202);
		Assert.True(Host.Run(() => chat.user(b.id) != null));

		LGChatMessage message = LGChatMessage.lgMessage(LGChatMessage.typeUserMessage, "psst");
		message.m_receiver = chat.user(b.id);
		Assert.True(chat.send(message));

		Assert.True(Host.Run(() => b.pushed("/chat/user_message").Any()));
		Assert.Equal(text("psst"), (string)b.pushed("/chat/user_message").Single().Element("message").Attribute("text"));
		Assert.True(Host.Run(() => history(202).Count == 3));
		Assert.Equal(b.id, history(202)[2].m_receiver.m_id);
	}

	[Fact]
	public void EmptyMessageIsRefusedAndNotKept()
	{
		Host.Start("chat-empty-a");
		LGChat chat = enter(203);
		// Starts below any error code, so error >= 0 shows that the event has arrived.
		long error = -1;
		Host.app.manager().eventSign(this, chat.eventName(), e => error = e.m_error);

		Assert.True(chat.send(LGChatMessage.lgMessage(LGChatMessage.typeRoomMessage, "")));

		Assert.True(Host.Run(() => error >= 0));
		Assert.Equal(LGMError.errorUnknown, error);
		// Only the enter entry stays; the refused message is not kept.
		Assert.Single(history(203));
	}
}
