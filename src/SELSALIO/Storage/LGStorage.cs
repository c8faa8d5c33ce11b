/*
 * Caches user-related model objects in hashtables and batches requests for user data into proxy
 * calls on the session. The public request methods check the model first: if it is already valid,
 * they send its events at once. Otherwise they record the item in an in-flight table and a queue.
 * Each onUpdate tick drains every non-empty queue into a request whose comma-joined ids are echoed
 * back in the command. Response handlers read those ids back, fill the models, clear the in-flight
 * entries and send per-kind and update events, with errorUnknown for ids the server skipped. Photo
 * info and gift list requests bypass the queues, and all containers exist only after onCreate.
 */
namespace SELSALIO.Storage
{
	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	using SELSALIO.Models;
	using SELSALIO.Session;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Storage component whose update tick, started in onCreate, turns queued lookups into server
	/// requests.
	/// </summary>
	public class LGStorage : LGObjectUpdate
	{
		/// <summary>
		/// LGMPrise objects keyed by id, filled by prise() and priseAdd().
		/// </summary>
		protected Hashtable		m_prises;
		/// <summary>
		/// LGMGift objects keyed by id, filled by onGiftInfoEnd and onGiftListEnd and read by
		/// gift() and giftFind().
		/// </summary>
		protected Hashtable		m_presents;
		/// <summary>
		/// LGMUser objects keyed by id, written only by userAdd and read only by userFind; user()
		/// does not consult this table.
		/// </summary>
		protected Hashtable		m_users;
		/// <summary>
		/// LGMUserAward objects keyed by id; award info requests and responses look their
		/// notification targets up here.
		/// </summary>
		protected Hashtable		m_awards;
		/// <summary>
		/// LGMUserGift objects keyed by id, used the same way as the award table.
		/// </summary>
		protected Hashtable		m_gifts;
		/// <summary>
		/// LGMUserPhoto objects keyed by photo id; onUserPhotoInfoEnd overwrites the entry under
		/// the id it receives.
		/// </summary>
		protected Hashtable		m_photos;
		/// <summary>
		/// LGMFindUser searches keyed by the string built by LGMFindUser.makeKey, so identical
		/// criteria share one entry.
		/// </summary>
		protected Hashtable		m_finds;
		protected Hashtable		m_userPhotos;
		
		protected ArrayList		m_queuePriseList;
		/// <summary>
		/// These queues hold requests waiting for the next tick; the user queues hold LGMUser
		/// objects and m_queueFind holds LGMFindUser objects. Each is cleared as its request is
		/// built, so items added while a response is pending go into the next batch.
		/// </summary>
		protected ArrayList		m_queueAwardList;
		protected ArrayList		m_queueGiftList;
		protected ArrayList		m_queueShort;
		protected ArrayList		m_queueMinimal;
		protected ArrayList		m_queueCommon;
		protected ArrayList		m_queueStat;
		protected ArrayList		m_queuePersonal;
		protected ArrayList		m_queuePhotoList;
		protected ArrayList		m_queueFind;
		/// <summary>
		/// These three queues hold plain integer ids and have no in-flight table, so the same id
		/// can be queued and sent more than once.
		/// </summary>
		protected ArrayList		m_userAwardQueue;
		protected ArrayList		m_userGiftQueue;
		protected ArrayList		m_giftQueue;

		/// <summary>
		/// These tables map a user id, or a search key for m_queryFind, to the object whose request
		/// is queued or awaiting a response. An entry blocks a second enqueue of the same id until
		/// the handler removes it on success, error or a missing reply.
		/// </summary>
		protected Hashtable 	m_queryAwardList;
		protected Hashtable 	m_queryGiftList;
		protected Hashtable		m_queryShort;
		protected Hashtable		m_queryMinimal;
		protected Hashtable		m_queryCommon;
		protected Hashtable		m_queryStat;
		protected Hashtable		m_queryPersonal;
		protected Hashtable		m_queryPhotoList;
		protected Hashtable		m_queryFind;

		/// <summary>
		/// Only the unique name is set here; all containers are built in onCreate.
		/// </summary>
		public LGStorage()
		{
			m_uniqueName = "storage";
		}

		/// <summary>
		/// Runs base creation first and returns false without allocating anything if it fails. All
		/// containers are allocated before start(50) is called, and a failed start also makes
		/// creation return false.
		/// </summary>
		protected override bool	onCreate()
		{
			logMsg("create...");
			if(! base.onCreate())
			{
				logMsg("create failed");
				return false;
			}
			m_prises		= new Hashtable();
			m_presents		= new Hashtable();
			m_users			= new Hashtable();
			m_awards		= new Hashtable();
			m_gifts			= new Hashtable();
			m_photos		= new Hashtable();
			m_finds			= new Hashtable();
			m_queuePriseList		= new ArrayList();
			m_queueAwardList		= new ArrayList();
			m_queueGiftList			= new ArrayList();
			m_queueShort			= new ArrayList();
			m_queueMinimal			= new ArrayList();
			m_queueCommon			= new ArrayList();
			m_queueStat				= new ArrayList();
			m_queuePersonal			= new ArrayList();
			m_queuePhotoList		= new ArrayList();
			m_queueFind				= new ArrayList();
			m_userAwardQueue		= new ArrayList();
			m_userGiftQueue			= new ArrayList();
			m_giftQueue				= new ArrayList();

			m_queryAwardList 		= new Hashtable();
			m_queryGiftList 		= new Hashtable();
			m_queryShort			= new Hashtable();
			m_queryMinimal			= new Hashtable();
			m_queryCommon			= new Hashtable();
			m_queryStat				= new Hashtable();
			m_queryPersonal			= new Hashtable();
			m_queryPhotoList		= new Hashtable();
			m_queryFind				= new Hashtable();
			if(! start(50))
			{
				logMsg("create failed");
				return false;
			}

			logMsg("create ok");
			return true;
		}

		/// <summary>
		/// stop() is called before the containers are cleared, and base.onDestroy runs last. The
		/// containers are emptied but kept, not set to null.
		/// </summary>
		protected override void	onDestroy()
		{
			logMsg("destroy...");
			stop();
			m_prises.Clear();
			m_presents.Clear();
			m_users.Clear();
			m_awards.Clear();
			m_gifts.Clear();
			m_photos.Clear();
			m_finds.Clear();
			m_queuePriseList.Clear();
			m_queueAwardList.Clear();
			m_queueGiftList.Clear();
			m_queueShort.Clear();
			m_queueMinimal.Clear();
			m_queueCommon.Clear();
			m_queueStat.Clear();
			m_queuePersonal.Clear();
			m_queuePhotoList.Clear();
			m_queueFind.Clear();
			m_queryAwardList.Clear();
			m_queryGiftList.Clear();
			m_queryShort.Clear();
			m_queryMinimal.Clear();
			m_queryCommon.Clear();
			m_queryStat.Clear();
			m_queryPersonal.Clear();
			m_queryPhotoList.Clear();
			m_queryFind.Clear();
			m_userAwardQueue.Clear();
			m_userGiftQueue.Clear();
			m_giftQueue.Clear();
			base.onDestroy();
			logMsg("destroy ok");
		}

		/// <summary>
		/// Pausing and resuming leave the queues, in-flight tables and caches untouched.
		/// </summary>
		protected override void onPause()
		{
		}

		protected override void onResume()
		{
		}

		/// <summary>
		/// Does nothing until created. Each tick sends at most one batched request per non-empty
		/// user or id queue, in this fixed order. The find queue is the exception and sends one
		/// request per queued search.
		/// </summary>
		protected override void	onUpdate(long now)
		{
			if(! isCreate())
				return;

			if(m_queueShort.Count > 0)
				queryUserShort();

			if(m_queueMinimal.Count > 0)
				queryUserMinimal();

			if(m_queueCommon.Count > 0)
				queryUserCommon();

			if(m_queueStat.Count > 0)
				queryUserStat();

			if(m_queuePersonal.Count > 0)
				queryUserPersonal();

			if(m_queuePhotoList.Count > 0)
				queryUserPhotoList();

			if(m_queueFind.Count > 0)
				queryFindUser();

			if(m_queueAwardList.Count > 0)
				queryUserAwardList();

			if(m_userAwardQueue.Count > 0)
				userAwardInfo();
			
			if(m_queueGiftList.Count > 0)
				queryUserGiftList();

			if(m_userGiftQueue.Count > 0)
				userGiftInfo();

			if(m_giftQueue.Count > 0)
				giftInfo();
		}

		/// <summary>
		/// Resolves the session's user id through user(), so a session id below 1 gives null.
		/// </summary>
		public LGMUser me()
		{
			return user(LGApplication.app().session().id());
		}

		/// <summary>
		/// Ids of 0 or less return null; any other id is handed to LGMUser.lgUser, and m_users is
		/// not involved.
		/// </summary>
		public LGMUser user(int id)
		{
			if(id < 1) return null;
			LGMUser u = LGMUser.lgUser(id);
			return u;
		}
		
		/// <summary>
		/// Looks only in m_users and returns null when the id is absent.
		/// </summary>
		public LGMUser userFind(int id)
		{
			return (LGMUser)m_users[id];
		}
		
		/// <summary>
		/// The first object stored for an id wins. A later add with the same id returns the stored
		/// instance and drops the argument, so callers should keep the return value.
		/// </summary>
		public LGMUser userAdd(LGMUser u)
		{
			if(m_users[u.m_id] == null)
				m_users.Add(u.m_id, u);
			else
				return (LGMUser)m_users[u.m_id];
			return u;
		}
		/// <summary>
		/// The index is used as a photo id key. The result is null when the table is missing, the
		/// key is absent or the entry is not an LGMUserPhoto.
		/// </summary>
		public LGMUserPhoto userPhoto(int index)
		{
			if (m_photos!=null && m_photos[index] != null)
				return m_photos[index] as LGMUserPhoto;
			return null;
		}

		/// <summary>
		/// Get-or-create: ids below 1 give null. The owner u is used only when the object is first
		/// created, so later calls with another user return the first object unchanged.
		/// </summary>
		public LGMPrise prise(int id, LGMUser u)
		{
			if(id < 1) return null;
			LGMPrise p = priseFind(id);
			if(p == null) {
				p = LGMPrise.lgPrise(id, u);
				m_prises[id] = p;
			}
			return p;
		}

		/// <summary>
		/// Returns null when no prise is stored under the id.
		/// </summary>
		public LGMPrise priseFind(int id)
		{
			return (LGMPrise)m_prises[id];
		}

		/// <summary>
		/// First-wins add with the same contract as userAdd.
		/// </summary>
		public LGMPrise priseAdd(LGMPrise p)
		{
			if(m_prises[p.m_id] == null)
				m_prises.Add(p.m_id, p);
			else
				return (LGMPrise)m_prises[p.m_id];			
			return p;
		}

		/// <summary>
		/// Get-or-create for awards. Ids below 1 give null, and u matters only on first creation.
		/// </summary>
		public LGMUserAward userAward(int id, LGMUser u)
		{
			if(id < 1) return null;
			LGMUserAward a = userAwardFind(id);
			if(a == null) {
				a = LGMUserAward.lgAward(id, u);
				m_awards[id] = a;
			}
			return a;
		}

		/// <summary>
		/// Returns null when the id is not cached.
		/// </summary>
		public LGMUserAward userAwardFind(int id)
		{
			return (LGMUserAward)m_awards[id];
		}

		/// <summary>
		/// First-wins add; use the returned object.
		/// </summary>
		public LGMUserAward userAwardAdd(LGMUserAward a)
		{
			if(m_awards[a.m_id] == null)
				m_awards.Add(a.m_id, a);
			else
				return (LGMUserAward)m_awards[a.m_id];			
			return a;
		}
		

		/// <summary>
		/// Get-or-create for user gifts with the same rules as userAward.
		/// </summary>
		public LGMUserGift userGift(int id, LGMUser u)
		{
			if(id < 1) return null;
			LGMUserGift g = userGiftFind(id);
			if(g == null) {
				g = LGMUserGift.lgGift(id, u);
				m_gifts[id] = g;
			}
			return g;
		}

		/// <summary>
		/// Returns null when the id is not cached.
		/// </summary>
		public LGMUserGift userGiftFind(int id)
		{
			return (LGMUserGift)m_gifts[id];
		}

		/// <summary>
		/// First-wins add; use the returned object.
		/// </summary>
		public LGMUserGift userGiftAdd(LGMUserGift g)
		{
			if(m_gifts[g.m_id] == null)
				m_gifts.Add(g.m_id, g);
			else
				return (LGMUserGift)m_gifts[g.m_id];			
			return g;
		}		
		

		/// <summary>
		/// Get-or-create for photos keyed by photo id; u matters only on first creation.
		/// </summary>
		public LGMUserPhoto userPhoto(int id, LGMUser u)
		{
			if(id < 1) return null;
			LGMUserPhoto p = userPhotoFind(id);
			if(p == null) {
				p = LGMUserPhoto.lgPhoto(id, u);
				m_photos[id] = p;
			}
			return p;
		}

		/// <summary>
		/// Returns null when the id is not cached.
		/// </summary>
		public LGMUserPhoto userPhotoFind(int id)
		{
			return (LGMUserPhoto)m_photos[id];
		}

		/// <summary>
		/// First-wins add; use the returned object.
		/// </summary>
		public LGMUserPhoto userPhotoAdd(LGMUserPhoto p)
		{
			if(m_photos[p.m_id] == null)
				m_photos.Add(p.m_id, p);
			else
				return (LGMUserPhoto)m_photos[p.m_id];			
			return p;
		}

		/// <summary>
		/// An empty key gives null. Otherwise it returns the cached search for the key, creating
		/// and storing one with LGMFindUser.lgFind if absent.
		/// </summary>
		public LGMFindUser find(String key)
		{
			if(key.Length < 1) return null;
			LGMFindUser f = findFind(key);
			if(f == null) {
				f = LGMFindUser.lgFind(key);
				m_finds[key] = f;
			}
			return f;
		}

		/// <summary>
		/// Returns null when no search is stored under the key.
		/// </summary>
		public LGMFindUser findFind(String key)
		{
			return (LGMFindUser)m_finds[key];
		}

		/// <summary>
		/// First-wins add keyed by the search's m_key.
		/// </summary>
		public LGMFindUser findAdd(LGMFindUser f)
		{
			if(m_finds[f.m_key] == null)
				m_finds.Add(f.m_key, f);
			else
				return (LGMFindUser)m_finds[f.m_key];			
			return f;
		}

		/// <summary>
		/// If the short data is already valid, both events fire synchronously and nothing is
		/// queued. If the id is already in flight, the pending response will deliver the events.
		/// Otherwise the user is recorded in both the table and the queue. Calling userShort(7)
		/// twice before a tick therefore queues 7 only once.
		/// </summary>
		public void userShort(int userId)
		{
			LGMUser u = user(userId);
			if(u.isValid(LGMUser.dataShort)) {
				eventSend(u.eventShort, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if(m_queryShort[u.m_id] != null)
				return;
			m_queryShort.Add(u.m_id, u);
			m_queueShort.Add(u);
		}

		/// <summary>
		/// Joins the queued ids with commas, so users 7, 12 and 31 give "7,12,31". The list travels
		/// as "user.about" and is read back from r.cmd() by the handler, which is how the handler
		/// knows what was asked. "user.id" carries the current user's id.
		/// </summary>
		protected void queryUserShort()
		{
			string sa = string.Empty;
			for(int i=0; i<m_queueShort.Count; ++i) {
				LGMUser u = (LGMUser)m_queueShort[i];
				if(sa.Length > 0) sa += ",";
				sa += u.m_id;
			}
			m_queueShort.Clear();

			LGData d = LGData.lgData("data");
			d.nodeAdd("user");

			d.attrAddInt("user.id", me().m_id);
			d.attrAddStr("user.about", sa);
			logMsg("user short " + d.ToString());
			LGApplication.app().session().sendProxy("/user/info/short",
				d, this, new Action<LGEvent>(onQueryUserShort));
		}

		/// <summary>
		/// On error, every requested id leaves the in-flight table and gets both events with the
		/// error code. On success, ul starts with every requested user and loses each one the
		/// server returns; the users left over get errorUnknown. With "7,12,31" requested and only
		/// 7 and 31 returned, user 12 gets errorUnknown. ul.Remove matches by LGMUser equality
		/// against the objects user() returned earlier.
		/// </summary>
		protected void onQueryUserShort(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] sa = r.cmd().attrStr("user.about").Split(new char[]{','});
			if(r.isError()) {
				logMsg("short query failed, error = " + r.error());
				for(int i=0; i<sa.Length; ++i) {
					int uid = LGCommon.stringToInt(sa[i]);
					m_queryShort.Remove(uid);
					LGMUser u = user(uid);
					eventSend(u.eventShort, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}

			List<LGMUser> ul = new List<LGMUser>(sa.Length);
			for(int i=0; i<sa.Length; ++i) {
				int uid = LGCommon.stringToInt(sa[i]);
				LGMUser u = user(uid);
				ul.Add(u);
			}

			LGData msg = r.msg().node("users");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				int uid = d.attrInt("id");
				LGMUser u = user(uid);
				// The nick arrives URL-escaped and is unescaped; the counters are stored as plain
				// ints.
				u.m_nick = WWW.UnEscapeURL(d.attrStr("nick"));

                u.m_awardCount = d.attrInt("award_count");
                u.m_giftCount = d.attrInt("gift_count");
                u.m_photoCount = d.attrInt("photo_count");
				u.m_gameCount = d.attrInt("game_count");
				u.m_statCount = d.attrInt("stat_count");
				ul.Remove(u);
				m_queryShort.Remove(u.m_id);
				eventSend(u.eventShort, u);
				eventSend(u.eventUpdate, u);
			}

			for(int i=0; i<ul.Count; ++i) {
				LGMUser u = ul[i];
				m_queryShort.Remove(u.m_id);
				eventSend(u.eventShort, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Same cache, in-flight and queue pattern as userShort, checked against dataMinimal.
		/// </summary>
		public void userMinimal(int userId)
		{
			LGMUser u = user(userId);
			if(u.isValid(LGMUser.dataMinimal)) {
				eventSend(u.eventMinimal, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if(m_queryMinimal[u.m_id] != null)
				return;
			m_queryMinimal.Add(u.m_id, u);
			m_queueMinimal.Add(u);
		}

		/// <summary>
		/// Same batching as queryUserShort, sent to the list endpoint.
		/// </summary>
		protected void queryUserMinimal()
		{
			string sa = string.Empty;
			for(int i=0; i<m_queueMinimal.Count; ++i) {
				LGMUser u = (LGMUser)m_queueMinimal[i];
				if(sa.Length > 0) sa += ",";
				sa += u.m_id;
			}
			m_queueMinimal.Clear();

			LGData d = LGData.lgData("data");
			d.nodeAdd("user");

			d.attrAddInt("user.id", me().m_id);
			d.attrAddStr("user.about", sa);
			logMsg("user minimal " + d.ToString());
			LGApplication.app().session().sendProxy("/user/info/list",
				d, this, new Action<LGEvent>(onQueryUserMinimal));
		}

		/// <summary>
		/// Same error, success and leftover handling as onQueryUserShort, filling the minimal field
		/// set and sending eventMinimal.
		/// </summary>
		protected void onQueryUserMinimal(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] sa = r.cmd().attrStr("user.about").Split(new char[]{','});
			if(r.isError()) {
				logMsg("minimal query failed, error = " + r.error());
				for(int i=0; i<sa.Length; ++i) {
					int uid = LGCommon.stringToInt(sa[i]);
					m_queryMinimal.Remove(uid);
					LGMUser u = user(uid);
					eventSend(u.eventMinimal, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}

			List<LGMUser> ul = new List<LGMUser>(sa.Length);
			for(int i=0; i<sa.Length; ++i) {
				int uid = LGCommon.stringToInt(sa[i]);
				LGMUser u = user(uid);
				ul.Add(u);
			}

			LGData msg = r.msg().node("users");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				int uid = d.attrInt("id");
				LGMUser u = user(uid);
				// Only the nick is URL-unescaped; birthday and color are stored as the raw
				// strings.
				u.m_nick = WWW.UnEscapeURL(d.attrStr("nick"));
				u.m_avatar = d.attrInt("avatar");
				u.m_country = d.attrInt("country");
				u.m_countryGeo = d.attrInt("place_country");
				u.m_projectAuth = d.attrInt("auth_project");
				u.m_birthday = d.attrStr("birthday");
				u.m_gender = d.attrInt("gender");
				u.m_status = d.attrInt("status");
				u.m_online = d.attrBool("online");
				u.m_rating = d.attrInt("rating");
				u.m_language = d.attrInt("language");
				u.m_languageGeo = d.attrInt("place_language");
				u.m_color = d.attrStr("color");

				ul.Remove(u);
				m_queryMinimal.Remove(u.m_id);
				eventSend(u.eventMinimal, u);
				eventSend(u.eventUpdate, u);
			}

			for(int i=0; i<ul.Count; ++i) {
				LGMUser u = ul[i];
				m_queryMinimal.Remove(u.m_id);
				eventSend(u.eventMinimal, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Same pattern as userShort, checked against dataCommon.
		/// </summary>
		public void userCommon(int userId)
		{
			LGMUser u = user(userId);
			if(u.isValid(LGMUser.dataCommon)) {
				eventSend(u.eventCommon, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if(m_queryCommon[u.m_id] != null)
				return;
			m_queryCommon.Add(u.m_id, u);
			m_queueCommon.Add(u);
		}

		/// <summary>
		/// Same batching as queryUserShort, sent to the common endpoint.
		/// </summary>
		protected void queryUserCommon()
		{
			string sa = string.Empty;
			for(int i=0; i<m_queueCommon.Count; ++i) {
				LGMUser u = (LGMUser)m_queueCommon[i];
				if(sa.Length > 0) sa += ",";
				sa += u.m_id;
			}
			m_queueCommon.Clear();

			LGData d = LGData.lgData("data");
			d.nodeAdd("user");

			d.attrAddInt("user.id", me().m_id);
			d.attrAddStr("user.about", sa);
			logMsg("user common " + d.ToString());
			LGApplication.app().session().sendProxy("/user/info/common",
				d, this, new Action<LGEvent>(onQueryUserCommon));
		}

		/// <summary>
		/// Same error, success and leftover handling as onQueryUserShort, filling the common field
		/// set and sending eventCommon.
		/// </summary>
		protected void onQueryUserCommon(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] sa = r.cmd().attrStr("user.about").Split(new char[]{','});
			if(r.isError()) {
				logMsg("common query failed, error = " + r.error());
				for(int i=0; i<sa.Length; ++i) {
					int uid = LGCommon.stringToInt(sa[i]);
					m_queryCommon.Remove(uid);
					LGMUser u = user(uid);
					eventSend(u.eventCommon, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}

			List<LGMUser> ul = new List<LGMUser>(sa.Length);
			for(int i=0; i<sa.Length; ++i) {
				int uid = LGCommon.stringToInt(sa[i]);
				LGMUser u = user(uid);
				ul.Add(u);
			}

			LGData msg = r.msg().node("users");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				int uid = d.attrInt("id");
				LGMUser u = user(uid);
				u.m_nick = WWW.UnEscapeURL(d.attrStr("nick"));
				u.m_avatar = d.attrInt("avatar");
				u.m_birthday = d.attrStr("birthday");
				u.m_gender = d.attrInt("gender");
				u.m_status = d.attrInt("status");
				u.m_online = d.attrBool("online");
				u.m_rating = d.attrInt("rate_fun");

				u.m_country = d.attrInt("country");
				u.m_countryGeo = d.attrInt("place_country");
				u.m_language = d.attrInt("language");
				u.m_languageGeo = d.attrInt("place_language");
				u.m_rating = d.attrInt("rate_fun");
				u.m_color = d.attrStr("color");

				// The registration and last-enter values are kept as the strings received.
				u.m_projectReg = d.attrInt("reg_project");
				u.m_projectAuth = d.attrInt("auth_project");
				u.m_enterFirst = d.attrStr("register");
				u.m_enterLast = d.attrStr("last_enter");
				u.m_cityGeo = d.attrInt("place_city");
				// The city name comes from place_city_ru when the app language is "ru" and from
				// place_city_en otherwise.
				u.m_cityGeoName = LGApplication.app().isLanguage("ru") ?
					WWW.UnEscapeURL(d.attrStr("place_city_ru")) : WWW.UnEscapeURL(d.attrStr("place_city_en"));

				ul.Remove(u);
				m_queryCommon.Remove(u.m_id);
				eventSend(u.eventCommon, u);
				eventSend(u.eventUpdate, u);
			}

			for(int i=0; i<ul.Count; ++i) {
				LGMUser u = ul[i];
				m_queryCommon.Remove(u.m_id);
				eventSend(u.eventCommon, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Same pattern as userShort, checked against dataStatList.
		/// </summary>
		public void userStat(int userId)
		{
			LGMUser u = user(userId);
			if(u.isValid(LGMUser.dataStatList)) {
				eventSend(u.eventStat, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if(m_queryStat[u.m_id] != null)
				return;
			m_queryStat.Add(u.m_id, u);
			m_queueStat.Add(u);
		}

		/// <summary>
		/// Same batching as queryUserShort, sent to the stat endpoint.
		/// </summary>
		protected void queryUserStat()
		{
			string sa = string.Empty;
			for(int i=0; i<m_queueStat.Count; ++i) {
				LGMUser u = (LGMUser)m_queueStat[i];
				if(sa.Length > 0) sa += ",";
				sa += u.m_id;
			}
			m_queueStat.Clear();

			LGData d = LGData.lgData("data");
			d.nodeAdd("user");

			d.attrAddInt("user.id", me().m_id);
			d.attrAddStr("user.about", sa);
			logMsg("user stat " + d.ToString());
			LGApplication.app().session().sendProxy("/user/info/stat",
				d, this, new Action<LGEvent>(onQueryUserStat));
		}

		/// <summary>
		/// Same error, success and leftover handling as onQueryUserShort; on success each user's
		/// whole statistics table is rebuilt.
		/// </summary>
		protected void onQueryUserStat(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] sa = r.cmd().attrStr("user.about").Split(new char[]{','});
			if(r.isError()) {
				logMsg("stat query failed, error = " + r.error());
				for(int i=0; i<sa.Length; ++i) {
					int uid = LGCommon.stringToInt(sa[i]);
					m_queryStat.Remove(uid);
					LGMUser u = user(uid);
					eventSend(u.eventStat, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}

			List<LGMUser> ul = new List<LGMUser>(sa.Length);
			for(int i=0; i<sa.Length; ++i) {
				int uid = LGCommon.stringToInt(sa[i]);
				LGMUser u = user(uid);
				ul.Add(u);
			}

			LGData msg = r.msg().node("users");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				int uid = d.attrInt("id");
				LGMUser u = user(uid);

				// A fresh Hashtable of LGMUserStat keyed by m_gameId replaces u.m_statList.
				// Hashtable.Add throws if two game nodes yield the same key.
				LGData g = d.node("games");
				Hashtable h = new Hashtable();
				for(int j=0; j<g.nodeCount(); ++j) {
					LGData t = g.node(j);
					LGMUserStat s = LGMUserStat.lgStat(t.attrInt("id"));
					s.m_rate = t.attrInt("rate");
					s.m_win = t.attrInt("win");
					s.m_draw = t.attrInt("draw");
					// The server's "loss" attribute is stored in m_lose.
					s.m_lose = t.attrInt("loss");
					h.Add(s.m_gameId, s);
				}
				u.m_statList = h;
				ul.Remove(u);
				m_queryStat.Remove(u.m_id);
				eventSend(u.eventStat, u);
				eventSend(u.eventUpdate, u);
			}

			for(int i=0; i<ul.Count; ++i) {
				LGMUser u = ul[i];
				m_queryStat.Remove(u.m_id);
				eventSend(u.eventStat, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Same pattern as userShort, checked against dataPersonal.
		/// </summary>
		public void userPersonal(int userId)
		{
			LGMUser u = user(userId);
			if(u.isValid(LGMUser.dataPersonal)) {
				eventSend(u.eventPersonal, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if(m_queryPersonal[u.m_id] != null)
				return;
			m_queryPersonal.Add(u.m_id, u);
			m_queuePersonal.Add(u);
		}

		/// <summary>
		/// Same batching as queryUserShort, sent to the personal endpoint.
		/// </summary>
		protected void queryUserPersonal()
		{
			string sa = string.Empty;
			for(int i=0; i<m_queuePersonal.Count; ++i) {
				LGMUser u = (LGMUser)m_queuePersonal[i];
				if(sa.Length > 0) sa += ",";
				sa += u.m_id;
			}
			m_queuePersonal.Clear();

			LGData d = LGData.lgData("data");
			d.nodeAdd("user");

			d.attrAddInt("user.id", me().m_id);
			d.attrAddStr("user.about", sa);
			logMsg("user common " + d.ToString());
			LGApplication.app().session().sendProxy("/user/info/personal",
				d, this, new Action<LGEvent>(onQueryUserPersonal));
		}

		/// <summary>
		/// Same error, success and leftover handling as onQueryUserShort; all five personal text
		/// fields arrive URL-escaped.
		/// </summary>
		protected void onQueryUserPersonal(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] sa = r.cmd().attrStr("user.about").Split(new char[]{','});
			if(r.isError()) {
				logMsg("personal query failed, error = " + r.error());
				for(int i=0; i<sa.Length; ++i) {
					int uid = LGCommon.stringToInt(sa[i]);
					m_queryPersonal.Remove(uid);
					LGMUser u = user(uid);
					eventSend(u.eventPersonal, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}

			List<LGMUser> ul = new List<LGMUser>(sa.Length);
			for(int i=0; i<sa.Length; ++i) {
				int uid = LGCommon.stringToInt(sa[i]);
				LGMUser u = user(uid);
				ul.Add(u);
			}

			LGData msg = r.msg().node("users");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				int uid = d.attrInt("id");
				LGMUser u = user(uid);

				u.m_name = WWW.UnEscapeURL(d.attrStr("name"));
				u.m_city = WWW.UnEscapeURL(d.attrStr("address"));
				u.m_hobby = WWW.UnEscapeURL(d.attrStr("hobby"));
				u.m_credo = WWW.UnEscapeURL(d.attrStr("credo"));
				u.m_meet = WWW.UnEscapeURL(d.attrStr("meet"));
				ul.Remove(u);
				m_queryPersonal.Remove(u.m_id);
				eventSend(u.eventPersonal, u);
				eventSend(u.eventUpdate, u);
			}

			for(int i=0; i<ul.Count; ++i) {
				LGMUser u = ul[i];
				m_queryPersonal.Remove(u.m_id);
				eventSend(u.eventPersonal, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Same cache, in-flight and queue pattern as userShort, checked against dataAwardList.
		/// </summary>
		public void userAwardList(int userId)
		{
			LGMUser u = user(userId);

			if(u.isValid(LGMUser.dataAwardList)) {
				eventSend(u.eventAwardList, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if(m_queryAwardList[u.m_id] != null)
				return;
			m_queryAwardList.Add(u.m_id, u);
			m_queueAwardList.Add(u);
		}

		/// <summary>
		/// Uses a "users" node, so the ids travel as "users.about" and the caller's id as
		/// "users.user". The handler reads the ids back from "users.about" to match.
		/// </summary>
		protected void queryUserAwardList()
		{
			string sa = string.Empty;
			for(int i=0; i<m_queueAwardList.Count; ++i) {
				LGMUser u = (LGMUser)m_queueAwardList[i];
				if(sa.Length > 0) sa += ",";
				sa += u.m_id;
			}
			m_queueAwardList.Clear();

			LGData d = LGData.lgData("data");
			d.nodeAdd("users");

			d.attrAddInt("users.user", me().m_id);
			d.attrAddStr("users.about", sa);
			logMsg("user common " + d.ToString());
			LGApplication.app().session().sendProxy("/user/award/list",
				d, this, new Action<LGEvent>(onQueryUserAwardList));
		}

		/// <summary>
		/// On success, each returned user gets a new list with one LGMUserAward per award node,
		/// replacing u.m_awardList. These awards are not stored in m_awards here. Missing users get
		/// errorUnknown and errors are spread to every requested id, as in the other list handlers.
		/// </summary>
		protected void onQueryUserAwardList(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] sa = r.cmd().attrStr("users.about").Split(new char[]{','});
			if(r.isError()) {
				logMsg("award list query failed, error = " + r.error());
				for(int i=0; i<sa.Length; ++i) {
					int uid = LGCommon.stringToInt(sa[i]);
					m_queryAwardList.Remove(uid);
					LGMUser u = user(uid);
					eventSend(u.eventAwardList, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}

			List<LGMUser> ul = new List<LGMUser>(sa.Length);
			for(int i=0; i<sa.Length; ++i) {
				int uid = LGCommon.stringToInt(sa[i]);
				LGMUser u = user(uid);
				ul.Add(u);
			}

			LGData msg = r.msg().node("users");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				int uid = d.attrInt("id");
				LGMUser u = user(uid);
				LGData wd = d.node("awards");
				List<LGMUserAward> p = new List<LGMUserAward>(wd.nodeCount());
				for(int j=0; j<wd.nodeCount(); ++j) {
					LGData pd = wd.node(j);
					LGMUserAward w = LGMUserAward.lgAward(pd.attrInt("id"), u);
					p.Add(w);
				}
				u.m_awardList = p;
				ul.Remove(u);
				m_queryAwardList.Remove(u.m_id);
				eventSend(u.eventAwardList, u);
				eventSend(u.eventUpdate, u);
			}

			for(int i=0; i<ul.Count; ++i) {
				LGMUser u = ul[i];
				m_queryAwardList.Remove(u.m_id);
				eventSend(u.eventAwardList, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Same pattern as userAwardList, checked against dataGiftList.
		/// </summary>
		public void userGiftList(int userId)
		{
			LGMUser u = user(userId);

			if(u.isValid(LGMUser.dataGiftList)) {
				eventSend(u.eventGiftList, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if(m_queryGiftList[u.m_id] != null)
				return;
			m_queryGiftList.Add(u.m_id, u);
			m_queueGiftList.Add(u);
		}

		/// <summary>
		/// Same "users" layout as queryUserAwardList, sent to the gift list endpoint.
		/// </summary>
		protected void queryUserGiftList()
		{
			string sa = string.Empty;
			for(int i=0; i<m_queueGiftList.Count; ++i) {
				LGMUser u = (LGMUser)m_queueGiftList[i];
				if(sa.Length > 0) sa += ",";
				sa += u.m_id;
			}
			m_queueGiftList.Clear();

			LGData d = LGData.lgData("data");
			d.nodeAdd("users");

			d.attrAddInt("users.user", me().m_id);
			d.attrAddStr("users.about", sa);
			logMsg("userGiftList " + d.ToString());
			LGApplication.app().session().sendProxy("/user/gift/list",
				d, this, new Action<LGEvent>(onQueryUserGiftList));
		}

		/// <summary>
		/// Builds one LGMUserGift per gift node and replaces u.m_giftList; m_gifts is not filled
		/// here.
		/// </summary>
		protected void onQueryUserGiftList(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] sa = r.cmd().attrStr("users.about").Split(new char[]{','});
			if(r.isError()) {
				logMsg("gift list query failed, error = " + r.error());
				for(int i=0; i<sa.Length; ++i) {
					int uid = LGCommon.stringToInt(sa[i]);
					m_queryGiftList.Remove(uid);
					LGMUser u = user(uid);
					eventSend(u.eventGiftList, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}

			List<LGMUser> ul = new List<LGMUser>(sa.Length);
			for(int i=0; i<sa.Length; ++i) {
				int uid = LGCommon.stringToInt(sa[i]);
				LGMUser u = user(uid);
				ul.Add(u);
			}

			LGData msg = r.msg().node("users");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				int uid = d.attrInt("id");
				LGMUser u = user(uid);
				LGData wd = d.node("gifts");
				List<LGMUserGift> p = new List<LGMUserGift>(wd.nodeCount());
				for(int j=0; j<wd.nodeCount(); ++j) {
					LGData pd = wd.node(j);
					LGMUserGift w = LGMUserGift.lgGift(pd.attrInt("id"), u);
					p.Add(w);
				}
				u.m_giftList = p;
				ul.Remove(u);
				m_queryGiftList.Remove(u.m_id);
				eventSend(u.eventGiftList, u);
				eventSend(u.eventUpdate, u);
			}

			for(int i=0; i<ul.Count; ++i) {
				LGMUser u = ul[i];
				m_queryGiftList.Remove(u.m_id);
				eventSend(u.eventGiftList, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Same pattern as userAwardList, checked against dataPhotoList.
		/// </summary>
		public void userPhotoList(int userId)
		{
			LGMUser u = user(userId);

			if(u.isValid(LGMUser.dataPhotoList)) {
				eventSend(u.eventPhotoList, u);
				eventSend(u.eventUpdate, u);
				return;
			}
			if(m_queryPhotoList[u.m_id] != null)
				return;
			m_queryPhotoList.Add(u.m_id, u);
			m_queuePhotoList.Add(u);
		}

		/// <summary>
		/// Same "users" layout as queryUserAwardList, sent to the photo list endpoint.
		/// </summary>
		protected void queryUserPhotoList()
		{
			string sa = string.Empty;
			for(int i=0; i<m_queuePhotoList.Count; ++i) {
				LGMUser u = (LGMUser)m_queuePhotoList[i];
				if(sa.Length > 0) sa += ",";
				sa += u.m_id;
			}
			m_queuePhotoList.Clear();

			LGData d = LGData.lgData("data");
			d.nodeAdd("users");

			d.attrAddInt("users.user", me().m_id);
			d.attrAddStr("users.about", sa);
			logMsg("user photo list " + d.ToString());
			LGApplication.app().session().sendProxy("/user/photo/list",
				d, this, new Action<LGEvent>(onQueryUserPhotoList));
		}

		/// <summary>
		/// Builds one LGMUserPhoto per photo node and replaces u.m_photoList; m_photos is not
		/// filled here.
		/// </summary>
		protected void onQueryUserPhotoList(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string[] sa = r.cmd().attrStr("users.about").Split(new char[]{','});
			if(r.isError()) {
				logMsg("photo list query failed, error = " + r.error());
				for(int i=0; i<sa.Length; ++i) {
					int uid = LGCommon.stringToInt(sa[i]);
					m_queryPhotoList.Remove(uid);
					LGMUser u = user(uid);
					eventSend(u.eventPhotoList, u, r.error());
					eventSend(u.eventUpdate, u, r.error());
				}
				return;
			}

			List<LGMUser> ul = new List<LGMUser>(sa.Length);
			for(int i=0; i<sa.Length; ++i) {
				int uid = LGCommon.stringToInt(sa[i]);
				LGMUser u = user(uid);
				ul.Add(u);
			}

			LGData msg = r.msg().node("users");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				int uid = d.attrInt("id");
				LGMUser u = user(uid);
				LGData wd = d.node("photos");
				List<LGMUserPhoto> p = new List<LGMUserPhoto>(wd.nodeCount());
				for(int j=0; j<wd.nodeCount(); ++j) {
					LGData pd = wd.node(j);
					LGMUserPhoto w = LGMUserPhoto.lgPhoto(pd.attrInt("id"), u);
					p.Add(w);
				}
				u.m_photoList = p;
				ul.Remove(u);
				m_queryPhotoList.Remove(u.m_id);
				eventSend(u.eventPhotoList, u);
				eventSend(u.eventUpdate, u);
			}

			for(int i=0; i<ul.Count; ++i) {
				LGMUser u = ul[i];
                m_queryPhotoList.Remove(u.m_id);
				eventSend(u.eventPhotoList, u, LGMError.errorUnknown);
				eventSend(u.eventUpdate, u, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Not batched: a cached photo whose skipQuery() is true gets its event at once. Otherwise
		/// a request for this single photo id is sent immediately, with no in-flight check, so
		/// repeated calls send repeated requests.
		/// </summary>
		public void userPhotoInfo(int index)
		{
			LGMUserPhoto up = userPhoto(index);
			if (up!=null && up.skipQuery())
			{
				eventSend(up.eventInfoName(), up);
				return;
			}

			LGData d = LGData.lgData("data");
			d.nodeAdd("photos");

			d.attrAddInt("photos.user", LGMUser.lgMe().m_id);
			d.attrAddInt("photos.about", index);
			LGApplication.app().session().sendProxy("/user/photo/info",
				d, this, new Action<LGEvent>(onUserPhotoInfoEnd));
		}
		
		/// <summary>
		/// Failure is tested with error() &gt; 0, and an error reaches listeners only if the photo
		/// is already cached. On success, a new photo built from "photos.photo" replaces any cached
		/// entry under its own m_id and is added to its user through photoAdd(up, false) before the
		/// event is sent.
		/// </summary>
		protected void onUserPhotoInfoEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			int index = r.cmd().attrInt("photos.about");
			LGMUserPhoto up = userPhoto(index);

			if(r.error() > 0) {
				if (up != null) eventSend(up.eventInfoName(), up, r.error());
				return;
			}

			LGData msg = r.msg();
			up = LGMUserPhoto.photoFromData(msg.node("photos.photo"));
			m_photos[up.m_id] = up;
			up.m_user.photoAdd(up, false);
			eventSend(up.eventInfoName(), up);
		}

		/// <summary>
		/// The key combines all five criteria, so repeating a search returns the same LGMFindUser.
		/// A valid result answers at once, and a key already in flight is not queued again.
		/// </summary>
		public void findUser(string nick, int gender, bool online, int country, int countryGeo)
		{
			string k = LGMFindUser.makeKey(nick, gender, online, country, countryGeo);
			LGMFindUser f = find(k);
			if(f.isValid()) {
				eventSend(f.eventFindUser, f);
				return;
			}
			if(m_queryFind[f.m_key] != null)
				return;
			m_queryFind.Add(f.m_key, f);
			m_queueFind.Add(f);
		}

		/// <summary>
		/// Unlike the user queues, each queued search is sent as its own request. The key travels
		/// as "user.fq" so the handler can find the search. Zero or false criteria are sent as
		/// empty strings: gender 0 gives "" and online true gives "1". The nick is URL-escaped.
		/// </summary>
		protected void queryFindUser()
		{
			for(int i=0; i<m_queueFind.Count; ++i) {
				LGMFindUser f = (LGMFindUser)m_queueFind[i];

				LGData d = LGData.lgData("data");
				d.nodeAdd("user");

				d.attrAddStr("user.fq", f.m_key);
				d.attrAddStr("user.nick", WWW.EscapeURL(f.m_nick));
				d.attrAddStr("user.gender",	f.m_gender > 0 ? f.m_gender.ToString() : string.Empty);
				d.attrAddStr("user.presense", f.m_online ? "1" : string.Empty);
				d.attrAddStr("user.country", f.m_country > 0 ? f.m_country.ToString() : string.Empty);
				d.attrAddStr("user.place_country", f.m_countryGeo > 0 ? f.m_countryGeo.ToString() : string.Empty);
				logMsg("user find " + d.ToString());
				LGApplication.app().session().sendProxy("/user/find",
					d, this, new Action<LGEvent>(onQueryFindUser));
			}
			m_queueFind.Clear();
		}

		/// <summary>
		/// The search is recovered by the echoed key, and find() recreates it if it is no longer
		/// cached. On success, f.m_users is replaced by the returned users in response order; an
		/// empty reply yields an empty list rather than an error.
		/// </summary>
		protected void onQueryFindUser(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			string key = r.cmd().attrStr("user.fq");
			LGMFindUser f = find(key);
			if(r.isError()) {
				logMsg("user list query failed, error = " + r.error());
				m_queryFind.Remove(key);
				eventSend(f.eventFindUser, f, r.error());
				return;
			}

			List<LGMUser> ul = new List<LGMUser>();

			LGData msg = r.msg().node("users");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				int uid = d.attrInt("id");
				LGMUser u = user(uid);
				ul.Add(u);
			}

			m_queryFind.Remove(key);
			f.m_users = ul;
			eventSend(f.eventFindUser, f);
		}

		/// <summary>
		/// A cached award whose skipQuery() is true answers immediately. Otherwise the id is
		/// appended to the queue, without deduplication.
		/// </summary>
		public void userAwardInfo(int index)
		{
			LGMUserAward up = userAwardFind(index);
			if (up!=null && up.skipQuery())
			{
				eventSend(up.eventInfoName(), up);
				return;
			}
			else
			{
				m_userAwardQueue.Add(index);
			}
		}

		/// <summary>
		/// Commas go only between items, so a queue of 5 and 9 gives "5,9". The joined string is
		/// attached with attrAdd under "awards.about".
		/// </summary>
		void userAwardInfo()
		{			
			string ids = string.Empty;
			for(int i=0; i<m_userAwardQueue.Count; ++i) {
				ids += m_userAwardQueue[i].ToString();
				if (i<m_userAwardQueue.Count-1) ids+=",";
			}
			m_userAwardQueue.Clear();
			LGData d = new LGData("data");
			d.nodeAdd("awards");

			d.attrAddInt("awards.user", LGMUser.lgMe().m_id);
			d.attrAdd("awards.about", ids);
			LGApplication.app().session().sendProxy("/user/award/info",
				d, this, new Action<LGEvent>(onUserAwardInfoEnd));
		}		

		/// <summary>
		/// Failure is read from e.m_error. On error or for ids the reply omits, only ids with a
		/// cached award in m_awards are notified. Each returned node is parsed by awardFromData and
		/// its id string removed from ids. List.Remove drops one occurrence, so an id queued twice
		/// and returned once still gets errorUnknown if cached.
		/// </summary>
		public void onUserAwardInfoEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			List<string> ids = new List<string>(r.cmd().attrStr("awards.about").Split(new char[]{','}));

			if(e.m_error > 0)
			{
				for (int i=0; i<ids.Count; i++)
				{
					int id = LGCommon.stringToInt(ids[i]);
					LGMUserAward upr = userAwardFind(id);
					if (upr != null) eventSend(upr.eventInfoName(), upr, e.m_error);
				}
				return;
			}

			LGData msg = r.msg();			
			msg = msg.node("awards");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				LGMUserAward up = LGMUserAward.awardFromData(d);
				ids.Remove(up.m_id.ToString());
				eventSend(up.eventInfoName(), up);
			}

			for (int i=0; i<ids.Count; i++)
			{
				int id = LGCommon.stringToInt(ids[i]);
				LGMUserAward upr = userAwardFind(id);
				if (upr != null) eventSend(upr.eventInfoName(), upr, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Same immediate-or-queue rule as userAwardInfo, using the m_gifts cache.
		/// </summary>
		public void userGiftInfo(int index)
		{
			LGMUserGift up = userGiftFind(index);
			if (up != null && up.skipQuery())
			{
				eventSend(up.eventInfoName(), up);
				return;
			}
			else
			{
				m_userGiftQueue.Add(index);
			}
		}

		/// <summary>
		/// Builds the comma list the same way as the award batch and sends it to the user gift info
		/// endpoint.
		/// </summary>
		void userGiftInfo()
		{			
			string ids = string.Empty;
			for(int i=0; i<m_userGiftQueue.Count; ++i) {
				ids += m_userGiftQueue[i].ToString();
				if (i<m_userGiftQueue.Count-1) ids+=",";
			}
			m_userGiftQueue.Clear();
			LGData d = new LGData("data");
			d.nodeAdd("gifts");

			d.attrAddInt("gifts.user", LGMUser.lgMe().m_id);
			d.attrAdd("gifts.about", ids);
			LGApplication.app().session().sendProxy("/user/gift/info",
				d, this, new Action<LGEvent>(onUserGiftInfoEnd));
		}		

		/// <summary>
		/// Mirrors onUserAwardInfoEnd: gifts parsed by giftFromData are announced, and only cached
		/// gifts get error notifications.
		/// </summary>
		public void onUserGiftInfoEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			List<string> ids = new List<string>(r.cmd().attrStr("gifts.about").Split(new char[]{','}));

			if(e.m_error > 0)
			{
				for (int i=0; i<ids.Count; i++)
				{
					int id = LGCommon.stringToInt(ids[i]);
					LGMUserGift upr = userGiftFind(id);
					if (upr != null) eventSend(upr.eventInfoName(), upr, e.m_error);
				}
				return;
			}

			LGData msg = r.msg();			
			msg = msg.node("gifts");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
				LGMUserGift up = LGMUserGift.giftFromData(d);
				ids.Remove(up.m_id.ToString());
				eventSend(up.eventInfoName(), up);
			}

			for (int i=0; i<ids.Count; i++)
			{
				int id = LGCommon.stringToInt(ids[i]);
				LGMUserGift upr = userGiftFind(id);
				if (upr != null) eventSend(upr.eventInfoName(), upr, LGMError.errorUnknown);
			}
		}


		/// <summary>
		/// Reads m_presents with "as", giving null for a missing key or a non-LGMGift entry.
		/// </summary>
		LGMGift gift(int index)
		{
			return m_presents[index] as LGMGift;
		}

        /// <summary>
        /// Batches queued catalog gift ids into one comma-joined request to the gift info endpoint.
        /// </summary>
        void giftInfo()
        {
            string ids = string.Empty;
            for (int i = 0; i < m_giftQueue.Count; ++i)
            {
                ids += m_giftQueue[i].ToString();
                if (i < m_giftQueue.Count - 1) ids += ",";
            }
            m_giftQueue.Clear();

            LGData d = LGData.lgData("data");
            d.nodeAdd("gifts");

            d.attrAddInt("gifts.user", LGMUser.lgMe().m_id);
            d.attrAdd("gifts.about", ids);
            LGApplication.app().session().sendProxy("/gift/info",
                d, this, new Action<LGEvent>(onGiftInfoEnd));
        }

		/// <summary>
		/// A cached gift whose skipQuery() is true answers immediately; otherwise the id is queued
		/// for giftInfo().
		/// </summary>
		public void giftInfo(int index)
		{
			LGMGift g = giftFind(index);
			if (g != null && g.skipQuery())
			{
				eventSend(g.eventInfoName(), g);
				return;
			}
			else
			{
				m_giftQueue.Add(index);
			}
		}

        public LGMGift giftFind(int id)
        {
            return (LGMGift)m_presents[id];
        }

		/// <summary>
		/// Unlike the award and user-gift handlers, this one creates any missing LGMGift and stores
		/// it in m_presents before filling it, so every returned gift is cached afterward. Error
		/// and leftover notifications still reach only gifts that were already cached.
		/// </summary>
		public void onGiftInfoEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			List<string> ids = new List<string>(r.cmd().attrStr("gifts.about").Split(new char[]{','}));
			if(e.m_error > 0) {
				for (int i=0; i<ids.Count; i++) {
					int id = LGCommon.stringToInt(ids[i]);
					LGMGift g = giftFind(id);
					if (g != null) eventSend(g.eventInfoName(), g, e.m_error);
				}
				return;
			}
			LGData msg = r.msg();			
			msg = msg.node("gifts");
			for(int i=0; i<msg.nodeCount(); ++i) {
				LGData d = msg.node(i);
                int id = d.attrInt("id");
				// Casting to long before ToString yields the same digits as the int, which matches
				// the text ids in the echoed list.
				ids.Remove(((long)id).ToString());
                LGMGift g = giftFind(id);
                if (g == null)
                {
                    g = LGMGift.gift(d.attrInt("id"));
                    m_presents.Add(g.m_id, g);
                }
				g.m_avlFrom = d.attrInt("avl_from");
				g.m_avlUser = d.attrInt("avl_user");
				g.m_avlTill = d.attrInt("avl_till");
				g.m_exsFrom = d.attrInt("exs_from");
				g.m_exsTill = d.attrInt("exs_till");
                g.m_unit = d.attrInt("unit");
				g.m_unitDef = d.attrInt("unit_def");
				g.m_unitMax = d.attrInt("unit_max");
				g.m_unitMin = d.attrInt("unit_min");
				// Integer division drops the remainder, so a unit_price of 1999 is stored as 19.
				g.m_unitPrice = d.attrInt("unit_price")/100;

				eventSend(g.eventInfoName(), g);
			}

			for (int i=0; i<ids.Count; i++) {
				int id = LGCommon.stringToInt(ids[i]);
				LGMGift g = gift(id);
				if (g != null) eventSend(g.eventInfoName(), g, LGMError.errorUnknown);
			}
		}

		/// <summary>
		/// Sent immediately with the user's id and the app's project, without queueing or in-flight
		/// tracking.
		/// </summary>
		public void giftList(int index)
		{
			LGMUser u = user(index);
			LGData d = LGData.lgData("data");
			d.nodeAdd("gifts");

			d.attrAddInt("gifts.user", u.m_id);
			d.attrAdd("gifts.project",LGApplication.app().project());
			LGApplication.app().session().sendProxy("/gift/list", 
				d, this, new Action<LGEvent>(onGiftListEnd));
		}
		
		/// <summary>
		/// The user is recovered from the echoed "gifts.user". Both the error and success events
		/// carry null data, so listeners must read u.m_presentList themselves.
		/// </summary>
		void onGiftListEnd(LGEvent e)
		{
			LGSessionRequest r = (LGSessionRequest)e.m_data;
			int id = r.cmd().attrInt("gifts.user");
			LGMUser u = user(id);
			
			if(e.m_error > 0) {
				eventSend(u.eventPresentList, null, e.m_error);
				return;
			}
			
			List<LGMGift> gl = new List<LGMGift>();
			
			LGData msg = r.msg();
			LGData d = msg.node("gifts");
			for(int i=0; i<d.nodeCount(); ++i) {
				LGData pd = d.node(i);
				LGMGift g = giftFind(pd.attrInt("id"));
                if (g == null)
                {
                    // Missing gifts are created empty, given their id and cached in m_presents.
                    g = LGMGift.gift();
					g.m_id = pd.attrInt("id");
                    m_presents.Add(g.m_id, g);
                }
				gl.Add(g);
				// m_order records the position in the reply, so the third node gets 2.
				g.m_order = i;
			}

			// The new list replaces any earlier one for this user.
			u.m_presentList = gl;
			eventSend(u.eventPresentList, null);
		}
	}
}
