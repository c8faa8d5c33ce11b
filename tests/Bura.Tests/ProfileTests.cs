/*
 * Checks the user profile models against a running host. Each test starts the host under its own
 * name, often adds a second user through RawUser, issues queries on LGMUser or the storage, and
 * waits for the named events they raise. wait signs a handler, runs the action, steps the host
 * until the event reports its error code, and then unsigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Storage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests
{
	static LGStorage storage
	{
		get { return Host.app.storage(); }
	}

	// runs the action and waits for the event it leads to; the event's error
	static long wait(string name, Action act)
	{
		// Starts at -1 so any reported code, including 0 for success, ends the wait. The receiver
		// object is used only to unsign this handler afterwards.
		long error = -1;
		object receiver = new object();
		Host.app.manager().eventSign(receiver, name, e => error = e.m_error);
		act();
		Assert.True(Host.Run(() => error >= 0), name);
		Host.app.manager().eventUnsignAll(receiver);
		return error;
	}

	[Fact]
	public void ProfileQueriesFillTheUserAndAnUnknownIdIsAnError()
	{
		Host.Start("profile-info");
		RawUser b = new RawUser("profile-info-b");
		LGMUser u = LGMUser.lgUser(b.id);
		LGMUser nobody = LGMUser.lgUser(99999);
		Dictionary<string, long> got = new Dictionary<string, long>();
		// Six events are signed before any query runs, one of them for user 99999, which must fail
		// with errorUnknown while every other event reports 0.
		foreach (string name in new[] { u.eventShort, u.eventMinimal, u.eventCommon, u.eventStat, u.eventPersonal, nobody.eventMinimal })
		{
			Host.app.manager().eventSign(got, name, e => got[e.m_name] = e.m_error);
		}

		u.queryShort();
		u.queryMinimal();
		nobody.queryMinimal();
		u.queryCommon();
		u.queryStat();
		storage.userPersonal(b.id);

		Assert.True(Host.Run(() => got.Count == 6));
		Assert.Equal(LGMError.errorUnknown, got[nobody.eventMinimal]);
		Assert.All(got.Where(p => p.Key != nobody.eventMinimal), p => Assert.Equal(0, p.Value));
		Assert.Equal("Guest" + b.id, u.m_nick);
		Assert.True(u.m_avatar > 0);
		Assert.Equal(89, u.m_projectAuth);
		// The short, minimal and personal data of the second user must all be valid.
		Assert.True(new[] { LGMUser.dataShort, LGMUser.dataMinimal, LGMUser.dataPersonal }.All(u.isValid));
	}

	[Fact]
	public void AwardAndGiftListsAndItemsOfAUser()
	{
		Host.Start("profile-lists");
		RawUser b = new RawUser("profile-lists-b");
		LGMUser me = LGMUser.lgMe();
		LGMUser u = LGMUser.lgUser(b.id);
		// Messages are sent only once the contact connection is online.
		Assert.True(Host.Run(() => Host.app.contact().isOnline()));
		// Award 1 and gift 2 go from the current user to the second user, with texts that are
		// compared at the end.
		Host.app.contact().send(LGContactMessage.messageAward(LGContactMessage.typeUserAward(), me, u, "well done", 1, 1));
		Host.app.contact().send(LGContactMessage.messageGift(LGContactMessage.typeUserGift(), me, u, "a rose", 2, 1));

		Assert.Equal(0, wait(u.eventAwardList, () => storage.userAwardList(b.id)));
		Assert.Equal(0, wait(u.eventGiftList, () => storage.userGiftList(b.id)));
		LGMUserAward award = u.m_awardList.Single();
		LGMUserGift gift = u.m_giftList.Single();
		Assert.Equal(0, wait(award.eventInfoName(), award.queryInfo));
		Assert.Equal(0, wait(gift.eventInfoName(), gift.queryInfo));
		Assert.Equal(new[] { 1, me.m_id }, new[] { award.m_award.m_id, award.m_userFrom.m_id });
		Assert.Equal(new[] { 2, me.m_id }, new[] { gift.m_gift.m_id, gift.m_userFrom.m_id });
		Assert.Equal(new[] { "well done", "a rose" }, new[] { award.m_info, gift.m_info });
	}

	[Fact]
	public void UploadedAvatarIsAPhotoOfTheAlbum()
	{
		Host.Start("profile-album");
		LGMUser me = LGMUser.lgMe();
		wait(me.eventMinimal, me.queryMinimal);
		LGImage image = new LGImage();
		image.imageSet(new Texture2D(32, 32));
		Assert.Equal(0, wait(me.eventAvatarUploaded, () => me.avatarUpload(image)));
		// The photo id is the part of the URL after the last underscore with ".jpg" removed, so a
		// URL ending in "_17.jpg" gives 17.
		int id = int.Parse(image.url().Split('_').Last().Replace(".jpg", ""));

		Assert.Equal(0, wait(me.eventAlbumName(), () => storage.userPhotoInfo(id)));
		LGMUserPhoto photo = me.m_photoList.Single();
		Assert.Equal(image.url(), photo.m_url);
		Assert.Equal(0, wait(me.eventPhotoList, () => storage.userPhotoList(me.m_id)));
		Assert.Equal(new[] { id }, me.m_photoList.Select(p => p.m_id));

		wait(me.eventMinimal, me.queryMinimal);
		// The user is queried again, and m_avatar is now expected to be 0.
		Assert.Equal(0, me.m_avatar);
		Assert.Equal(0, wait(me.eventAvatarDownloaded, me.avatarDownload));
		// The downloaded avatar is expected to be 64 pixels wide, although a 32-pixel texture was
		// uploaded.
		Assert.Equal(64, me.m_avatarImage.image().width);
	}

	[Fact]
	public void FindUserByNickAndPresence()
	{
		Host.Start("profile-find");
		RawUser b = new RawUser("profile-find-b");
		string nick = "Guest" + b.id;

		// Searches for the nick twice, once with the third argument false and once true. Each
		// result is fetched by the key built from the same arguments.
		storage.findUser(nick, 0, false, 0, 0);
		storage.findUser(nick, 0, true, 0, 0);
		LGMFindUser all = storage.find(LGMFindUser.makeKey(nick, 0, false, 0, 0));
		LGMFindUser online = storage.find(LGMFindUser.makeKey(nick, 0, true, 0, 0));
		Assert.True(Host.Run(() => all.m_users.Count > 0));
		Assert.Contains(LGMUser.lgUser(b.id), all.m_users);
		// The search with the true flag is repeated under wait, and the second user is expected to
		// be missing from that result.
		Assert.Equal(0, wait(online.eventFindUser, () => storage.findUser(nick, 0, true, 0, 0)));
		Assert.DoesNotContain(LGMUser.lgUser(b.id), online.m_users);
	}

	[Fact]
	public void GiftCatalogueListsAndPricesTheGifts()
	{
		Host.Start("profile-gifts");
		LGMUser me = LGMUser.lgMe();

		Assert.Equal(0, wait("/gift/info/3", () => storage.giftInfo(3)));
		// The gift list is asked for twice, each time waiting for the present-list event.
		wait(me.eventPresentList, () => storage.giftList(me.m_id));
		wait(me.eventPresentList, () => storage.giftList(me.m_id));

		// Gifts 1 to 8 are listed in order. The third one must be the object giftFind(3) returns,
		// with price 3, minimum 1 and maximum 30.
		Assert.Equal(Enumerable.Range(1, 8), me.m_presentList.Select(g => g.m_id));
		Assert.Same(storage.giftFind(3), me.m_presentList[2]);
		Assert.Equal(new[] { 3, 1, 30 }, new[] { me.m_presentList[2].m_unitPrice, me.m_presentList[2].m_unitMin, me.m_presentList[2].m_unitMax });

		// a gift that came with the list is asked for its price
		Assert.Equal(0, wait("/gift/info/5", () => storage.giftInfo(5)));
		Assert.Equal(5, storage.giftFind(5).m_unitPrice);
	}

	[Fact]
	public void PlayerAvatarShowsTheUsersNickLevelFlagAndAvatar()
	{
		Host.Start("profile-avatar");
		RawUser b = new RawUser("profile-avatar-b");
		// The flag texture is registered under the resource path the avatar loads for flag c0.
		UnityHost.RegisterResource("Skins/phone/sd/img/flags/c0", new Texture2D(16, 11));
		GameObject seat = new GameObject("Player_2");
		PlayerAvatar avatar = seat.AddComponent<PlayerAvatar>();
		avatar.userName = new GameObject("Name").AddComponent<Text>();
		avatar.userLevel = new GameObject("Level").AddComponent<Text>();
		avatar.userImage = new GameObject("Image").AddComponent<Image>();
		avatar.userFlag = new GameObject("Flag").AddComponent<Image>();
		// The seat starts inactive and is expected to become active once setUser has loaded the
		// user.
		Assert.False(seat.activeSelf);

		avatar.setUser(LGMUser.lgUser(b.id));

		Assert.True(Host.Run(() => avatar.userImage.overrideSprite != null));
		Assert.True(seat.activeSelf);
		Assert.Equal("Guest" + b.id, avatar.userName.text);
		Assert.Equal("0", avatar.userLevel.text);
		Assert.NotNull(avatar.userFlag.overrideSprite);
		Assert.Equal(64, LGMUser.lgUser(b.id).m_avatarImage.image().width);
	}
}
