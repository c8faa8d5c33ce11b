/*
 * Exercises the program's contact list through the server. The user's own requests go through
 * contact.send, built as the profile screen builds them, and the other side is a RawUser pushing
 * raw contact, gift and award commands. Each test starts the program for a device and waits for
 * contacts to go online. It then collects every event published under the contact event name in a
 * list, which the tests filter by message type with of. Ignore lists are read back from the device
 * file contact/user_<id>/ignore.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Models;
using Xunit;

public class ContactTests
{
	static LGContact contact
	{
		get { return Host.app.contact(); }
	}

	// the program with its contacts online, and the contact events it publishes
	static List<LGEvent> start(string device)
	{
		Host.Start(device);
		Assert.True(Host.Run(() => contact.isOnline()));
		List<LGEvent> events = new List<LGEvent>();
		// The list itself is the subscription owner. It keeps collecting across a later offline
		// and reopen of the contacts, which the award test relies on.
		Host.app.manager().eventSign(events, contact.eventName(), e => events.Add(e));
		return events;
	}

	static List<LGContactMessage> of(List<LGEvent> events, int type)
	{
		// Every collected event is cast to LGContactMessage, so the list must hold only contact
		// events.
		return events.Select(e => (LGContactMessage)e.m_data).Where(m => m.m_type == type).ToList();
	}

	// a message of the program's user, made and sent as the profile screen does (LGVUserInfo)
	internal static void send(int type, int uid, int relation = 0, string text = "")
	{
		LGContactMessage m = LGContactMessage.message(type, LGMUser.lgUser(uid), text);
		m.m_relation = relation;
		// True means the request was accepted for sending; the server's answer is waited for
		// separately with Host.Run.
		Assert.True(contact.send(m));
	}

	internal static XElement contactEl(RawUser from, int to, params XAttribute[] more)
	{
		// The id attribute names the sender and user names the addressee, the shape the program
		// reads from /contact/send pushes.
		return new XElement("contact", new XAttribute("id", from.id), new XAttribute("user", to), more);
	}

	[Fact]
	public void ContactListFollowsAddChangeAndDelete()
	{
		start("contacts-list");
		RawUser b = new RawUser("contacts-list-b");
		RawUser c = new RawUser("contacts-list-c");

		send(LGContactMessage.typeUserContactAdd(), b.id, LGContact.relationFriend());
		send(LGContactMessage.typeUserContactAdd(), c.id, LGContact.relationNeutral());
		Assert.True(Host.Run(() => contact.user(b.id) != null && contact.user(c.id) != null));
		// The relation given at add is kept: friend for b, neutral for c.
		Assert.True(contact.user(b.id).isFriend() && contact.user(c.id).isNeutral());
		send(LGContactMessage.typeUserContactChange(), c.id, LGContact.relationEnemy());
		send(LGContactMessage.typeUserContactDel(), b.id, LGContact.relationFriend());
		Assert.True(Host.Run(() => contact.user(b.id) == null && contact.user(c.id).isEnemy()));
		// An add for an id with no user; after the restart it leaves no entry.
		send(LGContactMessage.typeUserContactAdd(), 99999, LGContact.relationFriend());

		// Restarting on the same device reloads the list from the server. Only c comes back, still
		// an enemy, so both b's deletion and c's change were stored.
		start("contacts-list");
		Assert.True(Host.Run(() => contact.user(c.id) != null));
		Assert.True(contact.user(c.id).isEnemy());
		Assert.Equal(new[] { c.id }, contact.m_usersContact.Keys);
	}

	[Fact]
	public void IgnoredUsersAreKeptOnTheDeviceAndTheirMessagesDropped()
	{
		List<LGEvent> events = start("contacts-ignore");
		RawUser b = new RawUser("contacts-ignore-b");
		int me = LGMUser.lgMe().m_id;
		int stranger = b.id + 1000;
		send(LGContactMessage.typeUserContactAdd(), b.id, LGContact.relationFriend());
		Assert.True(Host.Run(() => contact.user(b.id) != null));

		send(LGContactMessage.typeUserIgnoreAdd(), b.id);
		// A second ignore of the same user is not repeated in the file. The file holds ids in
		// order of addition: b, then the stranger.
		send(LGContactMessage.typeUserIgnoreAdd(), b.id);
		send(LGContactMessage.typeUserIgnoreAdd(), stranger);
		LGFileString file = new LGFileString();
		// Read back with no frames stepped, so the file is written by the time send returns.
		Assert.True(file.load("contact/user_" + me + "/ignore"));
		Assert.Equal(b.id + "," + stranger, file.contentString());
		Assert.True(LGMUser.lgUser(b.id).m_ignore);
		// Sent while b is ignored. The only user message event later is "kept", which shows this
		// one was dropped, while presence of an ignored user is still followed.
		b.send("/contact/send", contactEl(b, me, new XAttribute("message", "dropped")));
		b.send("/contact/online", new XElement("contact", new XAttribute("id", b.id)));
		Assert.True(Host.Run(() => contact.user(b.id).m_online));

		send(LGContactMessage.typeUserIgnoreDel(), b.id);
		send(LGContactMessage.typeUserIgnoreDel(), stranger);
		// Removing the ignore of a user who was never a contact leaves no contact behind, and b
		// keeps its friend relation.
		Assert.Null(contact.user(stranger));
		Assert.True(contact.user(b.id).isFriend());
		b.send("/contact/send", contactEl(b, me, new XAttribute("message", "kept")));
		Assert.True(Host.Run(() => contact.hasMessages()));
		Assert.Equal(new[] { "kept" }, of(events, LGContactMessage.typeUserMessage()).Select(m => m.m_text));
		Assert.True(file.load("contact/user_" + me + "/ignore"));
		// With both ignores removed, the file stays but is empty.
		Assert.Equal("", file.contentString());
	}

	[Fact]
	public void PrivateMessagesReachTheOtherUserAndAnEmptyOneIsRefused()
	{
		List<LGEvent> events = start("contacts-message");
		RawUser b = new RawUser("contacts-message-b");
		int me = LGMUser.lgMe().m_id;
		b.send("/contact/online", new XElement("contact", new XAttribute("id", b.id)));
		send(LGContactMessage.typeUserContactAdd(), b.id, LGContact.relationFriend());
		Assert.True(Host.Run(() => contact.user(b.id) != null));

		// The ampersand travels URL-encoded in the message attribute and is decoded back on b's
		// side.
		send(LGContactMessage.typeUserMessage(), b.id, 0, "hello b & co");
		Assert.True(Host.Run(() => b.pushed("/contact/message").Any()));
		XElement got = b.pushed("/contact/message").Single().Element("contact");
		Assert.Equal(me, (int)got.Attribute("userFrom"));
		Assert.Equal("hello b & co", WebUtility.UrlDecode((string)got.Attribute("message")));
		b.send("/contact/send", contactEl(b, me, new XAttribute("message", WebUtility.UrlEncode("_lang=en_hi a"))));
		Assert.True(Host.Run(() => contact.hasMessages()));
		Assert.Equal("hi a", contact.receive(LGMUser.lgUser(b.id)).m_text);
		// b's history holds three entries: one with empty text, the message sent and the one
		// received.
		Assert.Equal(new[] { "", "hello b & co", "hi a" }, contact.m_historyUser[b.id].Select(m => m.m_text));

		events.Clear();
		// An empty message is refused with errorUnknown in an event of type typeSend. History
		// stays at three, and b gets no second push.
		send(LGContactMessage.typeUserMessage(), b.id, 0, "");
		Assert.True(Host.Run(() => events.Any()));
		Assert.Equal(LGMError.errorUnknown, events.Single().m_error);
		Assert.Equal(LGContactMessage.typeSend(), ((LGContactMessage)events.Single().m_data).m_type);
		Assert.Equal(3, contact.m_historyUser[b.id].Count);
		Assert.Single(b.pushed("/contact/message"));
	}

	[Fact]
	public void PresenceOfAContactIsPushed()
	{
		List<LGEvent> events = start("contacts-presence");
		RawUser b = new RawUser("contacts-presence-b");
		send(LGContactMessage.typeUserContactAdd(), b.id, LGContact.relationEnemy());
		Assert.True(Host.Run(() => contact.user(b.id) != null));
		LGMUser u = contact.user(b.id);
		// u is the very object the contact list holds, so its m_online changes as presence pushes
		// arrive.
		Assert.False(u.m_online);

		b.send("/contact/online", new XElement("contact", new XAttribute("id", b.id)));
		Assert.True(Host.Run(() => u.m_online));
		b.send("/contact/offline", new XElement("contact", new XAttribute("id", b.id)));
		Assert.True(Host.Run(() => !u.m_online));
		// Each presence push publishes one event carrying u as its sender.
		Assert.Equal(u, of(events, LGContactMessage.typeUserOnline()).Single().m_sender);
		Assert.Equal(u, of(events, LGContactMessage.typeUserOffline()).Single().m_sender);
	}

	[Fact]
	public void AwardsAndGiftsAreChargedToTheSenderAndReachTheReceiver()
	{
		List<LGEvent> events = start("contacts-award");
		RawUser b = new RawUser("contacts-award-b");
		LGMUser me = LGMUser.lgMe();
		b.send("/contact/online", new XElement("contact", new XAttribute("id", b.id)));

		Assert.True(contact.send(LGContactMessage.messageAward(LGContactMessage.typeUserAward(), me, LGMUser.lgUser(b.id), "well done", 2, 1)));
		Assert.True(contact.send(LGContactMessage.messageGift(LGContactMessage.typeUserGift(), me, LGMUser.lgUser(b.id), "a rose", 3, 2)));
		// 100000 is a new user's balance; the award and the gift are charged 200 and 600, leaving
		// 99200.
		Assert.True(Host.Run(() => Host.app.session().balance() == 100000 - 200 - 600));
		Assert.True(Host.Run(() => b.pushed("/lobby/gift_add").Any()));
		XElement award = b.pushed("/lobby/award_add").Single().Element("award");
		Assert.Equal(new[] { "2", me.m_id.ToString(), b.id.ToString() },
			new[] { "award_id", "user_id_from", "user_id_to" }.Select(a => (string)award.Attribute(a)));
		Assert.Equal("3", (string)b.pushed("/lobby/gift_add").Single().Element("gift").Attribute("gift_id"));

		// info is form-encoded, so "for+you" reaches the event as "for you".
		b.send("/gift/buy", new XElement("gift", new XAttribute("gift", 5), new XAttribute("period", 1),
			new XAttribute("user_from", b.id), new XAttribute("user_to", me.m_id), new XAttribute("info", "for+you")));
		Assert.True(Host.Run(() => contact.hasGifts()));
		LGContactMessage got = of(events, LGContactMessage.typeUserGift()).Single();
		Assert.Equal("for you", got.m_text);
		Assert.Equal(b.id, got.m_sender.m_id);
	}

	// an award of b's to the program's user while its contacts are offline, then the contacts reopened
	static void awardOffline(RawUser b, string info)
	{
		Assert.True(contact.offline());
		Assert.True(Host.Run(() => !contact.isOnline()));
		b.send("/award/buy", new XElement("award", new XAttribute("award", 4), new XAttribute("period", 1),
			new XAttribute("user_from", b.id), new XAttribute("user_to", LGMUser.lgMe().m_id), new XAttribute("info", info)));
		// Reopening for the user brings the contacts back online, where awards bought meanwhile
		// are listed.
		Assert.True(contact.reopen(LGMUser.lgMe().m_id, true));
	}

	[Fact]
	public void PromotionsKeptWhileOfflineAreListedAtOnlineAndApproved()
	{
		List<LGEvent> events = start("contacts-promo");
		RawUser b = new RawUser("contacts-promo-b");
		LGMUser me = LGMUser.lgMe();

		awardOffline(b, "bravo");
		Assert.True(Host.Run(() => contact.hasAwards()));
		Assert.Equal("bravo", of(events, LGContactMessage.typeUserAward()).Single().m_text);
		// The award also goes to the user's award list, with b as its sender.
		Assert.Equal(b.id, me.m_awardList.Single().m_userFrom.m_id);

		awardOffline(b, "encore");
		// The list grows to two, and the first award is not published again as a new event.
		Assert.True(Host.Run(() => me.m_awardList.Count == 2));
		Assert.Equal(new[] { "bravo", "encore" }, of(events, LGContactMessage.typeUserAward()).Select(m => m.m_text));
	}
}
