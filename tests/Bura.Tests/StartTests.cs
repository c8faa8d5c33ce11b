/*
 * Starts the host as a named user and checks the session it opens with the server. A plain start
 * opens it and brings the contacts online; an application pause closes it and the resume logs the
 * same user in with a new key while a contact added before the pause still reaches it; a login the
 * server refuses closes the session with errorUserLogon.
 */
using System.Linq;
using System.Xml.Linq;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Session;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartOpensSessionAndContactsGoOnline()
	{
		Host.Start("start");
		LGSession session = Host.app.session();

		Assert.True(Host.Run(() => Host.app.contact().isOnline()));
		// A fresh start gives a positive user id, a balance of 100000, an 8-character sid and a
		// 128-character key.
		Assert.True(session.id() >= 1);
		Assert.Equal(100000, session.balance());
		Assert.Equal(8, session.sid().Length);
		Assert.Equal(128, session.key().Length);
		Assert.Equal(1, Host.app.launchCount());
	}

	[Fact]
	public void SleepClosesAndWakeLogsInAgainAsTheSameUser()
	{
		Host.Start("sleep");
		LGSession session = Host.app.session();
		int id = session.id();
		string key = session.key();
		// A second user outside the program goes online and adds this one as a friend, giving a
		// contact to follow through the pause.
		RawUser b = new RawUser("sleep-b");
		b.send("/contact/online", new XElement("contact", new XAttribute("id", b.id)));
		b.send("/contact/add", ContactTests.contactEl(b, id, new XAttribute("type", "friend")));
		Assert.True(Host.Run(() => Host.app.contact().isOnline()));
		ContactTests.send(LGContactMessage.typeUserContactAdd(), b.id, LGContact.relationFriend());
		Assert.True(Host.Run(() => Host.app.contact().user(b.id) != null));

		UnityHost.SendApplicationPause(true);
		Assert.False(session.isOpen());

		UnityHost.SendApplicationPause(false);
		Assert.True(Host.Run(() => session.isOpen()));
		Assert.Equal(id, session.id());
		// The resume logs in again with the same id but a new key.
		Assert.NotEqual(key, session.key());

		// the other user sees the woken user online again, and his message reaches him
		Assert.True(Host.Run(() => b.pushed("/contact/online").Any() && Host.app.contact().user(b.id) != null));
		b.send("/contact/send", ContactTests.contactEl(b, id, new XAttribute("message", "back")));
		Assert.True(Host.Run(() => Host.app.contact().hasMessages()));
	}

	[Fact]
	public void RefusedLoginClosesTheSession()
	{
		long error = 0;
		Host.Start("", false);
		// The close handler is signed before the server is started, so the close that follows the
		// refused login is caught.
		Host.app.manager().eventSign(this, LGSession.eventClose, e => error = e.m_error);
		Host.StartServer();

		Assert.True(Host.Run(() => error != 0, 20));
		Assert.Equal(LGMError.errorUserLogon, error);
		Assert.False(Host.app.session().isOpen());
	}
}
