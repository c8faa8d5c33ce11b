/*
 * Shows a chat in a label, appending each pending message as a nick: text line whenever the chat's
 * event fires.
 */
using System;

namespace SELSALIO
{
namespace Chat
{

public class LGVChat : LGVObject
{
	public bool gameChat = false; // Chat of a game table
	protected LGChat m_chat = null; // Chat shown
	protected UILabel m_text = null; // Lines of the chat

	public void connect_to_chat(LGChat chat)
	{
		// Dropping the old subscription first keeps one handler after reconnecting.
		if (m_chat != null) eventUnsign(m_chat.eventName(), onChat);
		m_chat = chat;
		eventSign(m_chat.eventName(), onChat);
	}

	public void UpdateChat()
	{
		if (m_chat == null) return;
		if (m_text == null) m_text = find<UILabel>();
		if (m_text == null) return;

		// receive() runs until null, draining every waiting message.
		for (LGChatMessage message = m_chat.receive(); message != null; message = m_chat.receive())
		{
			// Messages without a sender or text are skipped.
			if (message.m_sender == null || String.IsNullOrEmpty(message.m_text)) continue;
			if (m_text.text.Length > 0) m_text.text += "\n";
			m_text.text += message.m_sender.m_nick + ": " + message.m_text;
		}
	}

	protected void onChat(Common.Events.LGEvent e)
	{
		UpdateChat();
	}

	void OnDestroy()
	{
		eventUnsignAll();
	}
}

} // Chat namespace

} // SELSALIO namespace
