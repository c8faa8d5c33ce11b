/*
 * Holds the state of a lobby table: its places, the users waiting, playing, watching or exiting,
 * and settings such as bet, chip price and count, fee and timers. A table is filled from a
 * semicolon-separated string in one of two layouts, or from an LGData tree. Per-user LGData
 * updates then attach nodes and timers to places, and toXml and toXmlFull read those nodes back.
 * Each place's id equals its list position plus one; placeById, swapPlace and changeOrder depend
 * on that, and changeOrder renumbers to restore it. Handle, room and id are kept in step with a
 * "/handle/room/id" path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELSALIO.Common;

namespace SELSALIO.Models
{
	// Model for Table in the Lobby.
	public class LGMTable : LGMObject
	{
		/// <summary>
		/// Backing field for m_path; it is rebuilt by updatePath whenever handle, room or index
		/// change, so it should not be assigned alone.
		/// </summary>
		protected string _m_path;
		protected string _m_handle;
		protected int _m_room;

		#region STRUCT

		public System.Boolean m_wantToWatch;
		/// <summary>
		/// Place number the local user asked to sit at; -1 means no place requested.
		/// </summary>
		public System.Int32 m_wantToPlayOnPlace;
		/// <summary>
		/// Ordered so that m_places[k] has m_id k + 1; lookups by id index straight into this list.
		/// </summary>
		public List<LGMPlace> m_places;
		
		public List<LGMUser> m_waiters;
		public List<LGMUser> m_players;
		public List<LGMUser> m_watchers;
		public List<LGMUser> m_exiters;

		/// <summary>
		/// m_placeFree and m_placeOccupied are derived counts, with occupied = places - free; they
		/// are recomputed by the update methods and updatePlaceFree.
		/// </summary>
		public System.Int32 m_placeOccupied, m_placeFree, m_bet, m_chipPrice, m_chipCount, m_fee;
		public System.Boolean m_private, m_observe;
		public System.Int32 m_turnTime, m_gameTime;

		public System.String m_expandCustom;
		/// <summary>
		/// m_customs2 holds the raw comma-split custom field, m_expandCustoms2 its expansion by
		/// m_convention.
		/// </summary>
		public System.String[] m_customs2, m_expandCustoms2;

		public LGMConvention m_convention;

		public System.String m_password;

		public LGData m_data;

		/// <summary>
		/// Kept so that toXmlFull can return it alongside the users.
		/// </summary>
		public LGData m_gameNode;

		#endregion

		/// <summary>
		/// Empty table with no places; the path stays empty until handle, room or index change.
		/// </summary>
		public LGMTable ()
		{
			this.m_id = 0;
			_m_path = string.Empty;
			_m_handle = string.Empty;
			_m_room = 0;
			m_wantToWatch = false;
			m_wantToPlayOnPlace = -1;
			m_placeFree = 0;
			m_placeOccupied = 0;
			this.m_places = new List<LGMPlace>();
			this.m_waiters = new List<LGMUser>();
			this.m_players = new List<LGMUser>();
			this.m_exiters = new List<LGMUser>();
			this.m_watchers = new List<LGMUser>();
			m_bet = 0;
			m_chipPrice = 0;
			m_chipCount = 0;
			m_fee = 0;
			m_private = false;
			m_observe = true;
			m_turnTime = 0;
			m_gameTime = 0;
			
			m_expandCustom = string.Empty;
			m_customs2 = new string[0];
			m_expandCustoms2 = new string[0];

			m_convention = new LGMConvention(this);

			m_password = string.Empty;

			m_data = null;
			m_gameNode = null;
		}

		/// <summary>
		/// Handle, room and id come from the path setter; a path that does not split into four
		/// slash-separated parts is ignored by that setter.
		/// </summary>
		public LGMTable (string path)
		{
			m_path = path;

			m_wantToWatch = false;
			m_wantToPlayOnPlace = -1;
			m_placeFree = 0;
			m_placeOccupied = 0;
			this.m_places = new List<LGMPlace>();
			this.m_waiters = new List<LGMUser>();
			this.m_players = new List<LGMUser>();
			this.m_exiters = new List<LGMUser>();
			this.m_watchers = new List<LGMUser>();
			m_bet = 0;
			m_chipPrice = 0;
			m_chipCount = 0;
			m_fee = 0;
			m_private = false;
			m_observe = true;
			m_turnTime = 0;
			m_gameTime = 0;
			
			m_expandCustom = string.Empty;
			m_customs2 = new string[0];
			m_expandCustoms2 = new string[0];

			m_convention = new LGMConvention(this);

			m_password = string.Empty;

			m_data = null;
			m_gameNode = null;
		}

		/// <summary>
		/// Builds the path from the given parts, e.g. handle "h", room 3, id 17 gives "/h/3/17".
		/// </summary>
		public LGMTable (string handle, int room, int id)
		{
			this.m_id = id;
			_m_handle = handle;
			_m_room = room;
			updatePath();

			m_wantToWatch = false;
			m_wantToPlayOnPlace = -1;
			m_placeFree = 0;
			m_placeOccupied = 0;
			this.m_places = new List<LGMPlace>();
			this.m_waiters = new List<LGMUser>();
			this.m_players = new List<LGMUser>();
			this.m_exiters = new List<LGMUser>();
			this.m_watchers = new List<LGMUser>();
			m_bet = 0;
			m_chipPrice = 0;
			m_chipCount = 0;
			m_fee = 0;
			m_private = false;
			m_observe = true;
			m_turnTime = 0;
			m_gameTime = 0;
			
			m_expandCustom = string.Empty;
			m_customs2 = new string[0];
			m_expandCustoms2 = new string[0];

			m_convention = new LGMConvention(this);

			m_password = string.Empty;

			m_data = null;
			m_gameNode = null;
		}

		/// <summary>
		/// Resets the table for reuse while keeping the same list instances. The m_path assignment
		/// is ignored because an empty string splits into one part, but the m_handle and m_room
		/// setters rebuild the path, which ends as "//0/0".
		/// </summary>
		public void clean ()
		{
			this.m_id = 0;
			m_path = string.Empty;
			m_handle = string.Empty;
			m_room = 0;
			m_wantToWatch = false;
			m_wantToPlayOnPlace = -1;
			m_placeFree = 0;
			m_placeOccupied = 0;
			this.m_places.Clear();
			this.m_waiters.Clear();
			this.m_players.Clear();
			this.m_exiters.Clear();
			this.m_watchers.Clear();
			m_bet = 0;
			m_chipPrice = 0;
			m_chipCount = 0;
			m_fee = 0;
			m_private = false;
			m_observe = true;
			m_turnTime = 0;
			m_gameTime = 0;
			
			m_expandCustom = string.Empty;
			m_customs2 = null;
			m_expandCustoms2 = null;

			m_convention.clean();
			
			m_password = string.Empty;

			m_data = null;
			m_gameNode = null;
		}

		#region STRUCT

		/// <summary>
		/// Rebuilds the path from handle, room and id whenever this hook is invoked.
		/// </summary>
		protected override void onIndexChange ()
		{
			updatePath ();
		}

		public string m_path {
			get {
				return _m_path;
			}
			// Parses "/h/3/17" into ["", "h", "3", "17"]: handle "h", room 3, id 17, then stores
			// the text as given. Any other part count leaves every field unchanged.
			set
			{
				string s = (string)value;
				string[] p = s.Split('/');
				if (p.Length != 4) return;
				_m_handle = p[1];
				_m_room = p[2].stringToInt();
				m_id = p[3].stringToInt();
				_m_path = (string)value;
			}
		}

		public string m_handle {
			get {
				return _m_handle;
			}
			// Setting handle or room rebuilds the path so it never goes out of step.
			set {
				_m_handle = value;
				updatePath ();
			}
		}

		public int m_room {
			get {
				return _m_room;
			}
			set {
				_m_room = value;
				updatePath ();
			}
		}

		private void updatePath()
		{
			_m_path = "/" + m_handle + "/" + m_room + "/" + m_id;
		}
		
		#endregion

		#region UPDATE_METHODS

		/// <summary>
		/// Parses the first string layout, with fields split on ';': 0 waiter ids, 1 place count, 2
		/// player count, 3 player ids, 4 exiter ids, 5 watcher ids, 6 bet, 7 chip price, 8 chip
		/// count, 9 private, 10 observe, 11 turn time, 12 game time, 13 ratings, 15 game rates and
		/// optional 16 custom. Field 14 is not read.
		/// </summary>
		public void updateTableModelByStringData(System.String desc)
		{
			var data = desc.Split(';');
			m_waiters.Clear();
			if (data[0].Length > 0)
			{
				var wtrs = data[0].Split(',');
				foreach(var wtr in wtrs)
					waiterAdd(wtr.stringToInt());
			}
			var pls = data[1].stringToInt();
			// Places are created only on the first update; later updates keep the existing place
			// objects and their count.
			if (m_places.Count == 0)
			{
				for (int i = 0; i < pls; i++)
					m_places.Add(new LGMPlace(i + 1));
			}
			var players = data[2].stringToInt();
			m_players.Clear();
			if (data[3].Length > 0)
			{
				var plrs = data[3].Split(',');
				foreach(var plr in plrs)
					playerAdd(plr.stringToInt());
			}
			m_exiters.Clear();
			if (data[4].Length > 0)
			{
				var exrs = data[4].Split(',');
				foreach(var exr in exrs)
					exiterAdd(exr.stringToInt());
			}
			m_watchers.Clear();
			if (data[5].Length > 0)
			{
				var wtchrs = data[5].Split(',');
				foreach(var wtchr in wtchrs)
					watcherAdd(wtchr.stringToInt());					
			}
			
			// Replaces the counts updatePlaceFree set during exiterAdd. With 6 places, 4 players
			// and 1 exiter, free is 1 and occupied 5; with 7 players free clamps to 0 and occupied
			// becomes 6.
			m_placeFree = m_places.Count - players - m_exiters.Count;
			if (m_placeFree < 0)
				m_placeFree = 0;
			m_placeOccupied = m_places.Count - m_placeFree;
			m_bet = data[6].stringToInt();
			m_chipPrice = data[7].stringToInt();
			m_chipCount = data[8].stringToInt();
			m_private = data[9].stringToBool();
			m_observe = data[10].stringToBool();
			m_turnTime = data[11].stringToInt();
			m_gameTime = data[12].stringToInt();
			// The ith rating goes to the ith user in m_players order, so it relies on the ids in
			// field 3 being in the same order.
			if (data[13].Length > 0)
			{
				var rtngs = data[13].Split(',');
				for (var i = 0; i < rtngs.Length; i++)
				{
					var user = player(i);
					user.m_online = true;
					user.m_rating = rtngs[i].stringToInt();
				}
			}
			// Game id comes from the handle and selects which per-game stat receives the rates in
			// field 15.
			var gid = gameId();
			if (data[15].Length > 0)
			{
				var rtngs = data[15].Split(',');
				for (var i = 0; i < rtngs.Length; i++)
				{
					var user = player(i);
					user.m_online = true;
					user.stat(gid).m_rate = rtngs[i].stringToInt();
				}
			}
			
			// A present but empty field 16 leaves m_expandCustom as it was; only a missing field
			// resets it to the expansion of an empty string.
			if (data.Length > 16)
			{
				if (data[16].Length > 0)
				{
					m_expandCustom = m_convention.expandCustomField(data[16]);
				}
			}
			else
				m_expandCustom = m_convention.expandCustomField(string.Empty);
		}

		/// <summary>
		/// Same layout as updateTableModelByStringData, except that field 3 maps places to users
		/// and field 16 also fills m_customs2 and m_expandCustoms2.
		/// </summary>
		public void updateTableModelByStringData2(System.String desc2)
		{
			var data = desc2.Split(';');
			m_waiters.Clear();
			if (data[0].Length > 0)
			{
				var wtrs = data[0].Split(',');
				foreach(var wtr in wtrs)
					waiterAdd(wtr.stringToInt());
			}
			var pls = data[1].stringToInt();
			if (m_places.Count == 0)
			{
				for (int i = 0; i < pls; i++)
					m_places.Add(new LGMPlace(i + 1));
			}
			var players = data[2].stringToInt();
			m_players.Clear();
			// Seats are emptied first so that only the pairs in this update hold places
			// afterwards.
			foreach(var plc in m_places)
				plc.m_user = null;
			if (data[3].Length > 0)
			{
				// ALTERADO PARA UM MAPA DE PARES orderPlaces=idUser,...,idUsers:...
				var plrs = data[3].Split(':');
				foreach(var plr in plrs)
				{
					// "1,3=42" seats user 42 at places 1 and 3; "=7" or a bare "7" adds user 7 as
					// a player without a place. A place that is missing or already taken is
					// skipped by playerAdd.
					var mir = plr.Split('=');
					if (mir.Length == 2)
					{
						if (mir[0] == string.Empty)
						{
							var uid = mir[1].stringToInt();
							playerAdd(uid);
						}
						else
						{
							var plcsids = mir[0].Split(',');
							var uid = mir[1].stringToInt();
							foreach(var plcid in plcsids)
							{
								var added = playerAdd(uid, plcid.stringToInt());
							}
						}
					}
					else
					{
						var uid = mir[0].stringToInt();
						playerAdd(uid);
					}
				}
			}
			m_exiters.Clear();
			if (data[4].Length > 0)
			{
				var exrs = data[4].Split(',');
				foreach(var exr in exrs)
					exiterAdd(exr.stringToInt());
			}
			m_watchers.Clear();
			if (data[5].Length > 0)
			{
				var wtchrs = data[5].Split(',');
				foreach(var wtchr in wtchrs)
					watcherAdd(wtchr.stringToInt());
			}
			
			m_placeFree = m_places.Count - players - m_exiters.Count;
			if (m_placeFree < 0)
				m_placeFree = 0;
			m_placeOccupied = m_places.Count - m_placeFree;
			m_bet = data[6].stringToInt();
			m_chipPrice = data[7].stringToInt();
			m_chipCount = data[8].stringToInt();
			m_private = data[9].stringToBool();
			m_observe = data[10].stringToBool();
			m_turnTime = data[11].stringToInt();
			m_gameTime = data[12].stringToInt();
			if (data[13].Length > 0)
			{
				var rtngs = data[13].Split(',');
				for (var i = 0; i < rtngs.Length; i++)
				{
					var user = player(i);
					user.m_online = true;
					user.m_rating = rtngs[i].stringToInt();
				}
			}
			var gid = gameId();
			if (data[15].Length > 0)
			{
				var rtngs = data[15].Split(',');
				for (var i = 0; i < rtngs.Length; i++)
				{
					var user = player(i);
					user.m_online = true;
					user.stat(gid).m_rate = rtngs[i].stringToInt();
				}
			}
			
			if (data.Length > 16)
			{
				if (data[16].Length > 0)
				{
					m_expandCustom = m_convention.expandCustomField(data[16]);
					m_expandCustoms2 = m_convention.expandCustomField2(data[16]);
					m_customs2 = data[16].Split(',');
				}
				else
				{
					m_expandCustom = m_convention.expandCustomField(string.Empty);
					m_expandCustoms2 = m_convention.expandCustomField2(string.Empty);
				}
			}
			else
			{
				m_expandCustom = m_convention.expandCustomField(string.Empty);
				m_expandCustoms2 = m_convention.expandCustomField2(string.Empty);
			}
		}

		/// <summary>
		/// Reads attributes, users, watchers, the game node and its exiters from the tree. Places
		/// are built only when none exist yet, and seats are re-filled from the users node.
		/// </summary>
		public void updateTableModelByXmlData(LGData info)
		{
			var plcs = info.attrInt("places");
			if (m_places.Count == 0)
			{
				for (int i = 0; i < plcs; i++)
					m_places.Add(new LGMPlace(i + 1));
			}
			var players = info.attrInt("players");
			m_bet = info.attrInt("bet");
			m_chipPrice = info.attrInt("chpr");
			m_chipCount = info.attrInt("chcn");
			m_fee = info.attrInt("fee");
			m_private = info.attrBool("private");
			m_observe = info.attrBool("observe");
			m_turnTime = info.attrInt("ttm");
			m_gameTime = info.attrInt("rtm");
			// A custom2 attribute takes precedence over custom; only custom2 also fills
			// m_customs2.
			if (info.isAttr("custom2"))
			{
				m_expandCustom = m_convention.expandCustomField(info.attr("custom2"));
				m_expandCustoms2 = m_convention.expandCustomField2(info.attr("custom2"));
				m_customs2 = info.attr("custom2").Split(',');
			}
			else
			{
				m_expandCustom = m_convention.expandCustomField(info.attr("custom"));
				m_expandCustoms2 = m_convention.expandCustomField2(info.attr("custom"));
			}
			if (info.isAttr("info"))
				m_convention.fromString(info.attr("info"));
			var users = info.node("users");
			m_players.Clear();
			foreach(var plc in m_places)
				plc.m_user = null;
			if (users != null)
			{
				for (int i = 0; i < users.nodeCount(); i++)
				{
					var usr = users.node(i);
					var uid = usr.attrInt("id");
					// A user with no place children, or with a timer child, lists its places in a
					// comma-separated places attribute; otherwise each place child carries its own
					// id.
					if (usr.isNode("place") == false || usr.isNode("timer") == true)
					{
						var plsid = usr.attrStr("places").Split(',');
						foreach(var pid in plsid)
						{
							playerAdd(uid, pid.stringToInt());
						}
					}
					else
					{
						for (int j = 0; j < usr.nodeCount(); j++)
						{
							var plc = usr.node(j);
							var pid = plc.attrInt("id");
							var added = playerAdd(uid, pid);
						}
					}
				}
			}
			// Cleared after seating because the per-user nodes are attached later by
			// updateUserDataByXmlDataWithTimeUpdate.
			foreach(var plc in m_places)
				plc.m_data = null;
			var watchers = info.node("watchers");
			m_watchers.Clear();
			if (watchers != null)
			{
				for (int i = 0; i < watchers.nodeCount(); i++)
				{
					watcherAdd(watchers.node(i).attrInt("id"));
				}
			}
			
			// The exiters are read from the game node's exit child, so the tree is expected to
			// contain a game node.
			m_gameNode = info.node("game");
			var exits = m_gameNode.node("exit");
			m_exiters.Clear();
			if (exits != null)
			{
				for (int i = 0; i < exits.nodeCount(); i++)
				{
					exiterAdd(exits.node(i).attrInt("id"));
				}
			}
			
			// Same free and occupied arithmetic and clamping as in the string parsers.
			m_placeFree = m_places.Count - players - m_exiters.Count;
			if (m_placeFree < 0)
				m_placeFree = 0;
			m_placeOccupied = m_places.Count - m_placeFree;
			m_data = info.node("data");
		}

		/// <summary>
		/// Applies one user node: it updates ratings if the user is a player, sets timers on their
		/// places when time is true, and then stores the node on every place they hold.
		/// </summary>
		public void updateUserDataByXmlDataWithTimeUpdate(LGData user, System.Boolean time)
		{	
			var uid = user.attrInt("id");
			var usr = playerById(uid);
			if (usr != null)
			{
				usr.setRating(user.attrInt("rating_total"));
				var sta = usr.stat(gameId());
				sta.m_rate = user.attrInt("rating_game");
			}
			// Places are looked up before any changes; both the timer loop and the places rewrite
			// use this list.
			var plcs = placesForPlayerWithId(uid);
			if (user.isNode("place") == false || user.isNode("timer") == true)
			{
				if (time == true)
				{
					var timer = user.node("timer");
					var ttime = timer.attrInt("turntime");
					var rtime = timer.attrInt("roundtime");
					foreach(var plc in plcs)
					{
						plc.setUpCurrentTurnTimerAndGameTimer(ttime, rtime);
					}
				}
				// Rewrites the node's places attribute to the current seats in place order, e.g.
				// "2,5", so the node matches this table after reordering.
				if (user.isAttr("places"))
				{
					var arr = new string[plcs.Count];
					foreach(var plc in plcs)
						arr[plcs.IndexOf(plc)] = plc.m_id.ToString();
					var ids = string.Join(",", arr);
					user.attrSet("places", ids);
				}
			}
			else
			{
				// In the place-child form, each child's own timer goes to the place with that
				// child's id.
				if (time == true)
				{
					for (int j = 0; j < user.nodeCount(); j++)
					{
						var plc = user.node(j);
						var pid = plc.attrInt("id");
						var usrplc = placeById(pid);
						var timer = plc.node("timer");
						var ttime = timer.attrInt("turntime");
						var rtime = timer.attrInt("roundtime");
						usrplc.setUpCurrentTurnTimerAndGameTimer(ttime, rtime);
					}
				}
			}
			// These nodes are what toXml collects; a user with two places has the same node stored
			// on both.
			foreach(var plc in plcs)
				plc.m_data = user;
		}
		
		/// <summary>
		/// Applies each child of users in turn, with the same time flag for all.
		/// </summary>
		public void updateUsersDataByXmlDataWithTimeUpdate(LGData users, System.Boolean time)
		{	
			for (int i = 0; i < users.nodeCount(); i++)
			{
				var usr = users.node(i);
				updateUserDataByXmlDataWithTimeUpdate(usr, time);
			}
		}

		/// <summary>
		/// Collects the stored user nodes in place order and skips empty seats; a node shared by
		/// two places is added once per place.
		/// </summary>
		public LGData toXml()
		{
			var data = new LGData("users");
			foreach(var plc in m_places)
			{
				var usr = plc.m_data;
				if (usr != null)
				{
					data.nodeAdd(usr);
				}
			}
			return data;
		}

		/// <summary>
		/// Wraps the users node and the stored game node under a "data" node.
		/// </summary>
		public LGData toXmlFull()
		{
			var data = new LGData("data");
			data.nodeAdd(toXml());
			data.nodeAdd(m_gameNode);
			return data;
		}
		
		#endregion

		#region ITEMS 

		// LGMUser, LGMPlace

		public LGMUser user(int uid)
		{
        	// Searched in the order waiters, players, watchers, exiters; the first match wins if
        	// one id is in several lists.
        	var a = waiterById(uid);
			if (a != null) return a;
			var b = playerById(uid);
			if (b != null) return b;
			var c = watcherById(uid);
			if (c != null) return c;
			var d = exiterById(uid);
			if (d != null) return d;
			return null;
		}

		public LGMRoom room()
		{
			// A new LGMRoom is built on each call from the current handle and room.
			return new LGMRoom {m_handle = m_handle, m_id = m_room};
		}

		public int gameId()
		{
			return LGCommon.gameId(m_handle);
		}
		
		#region WAITERS
		
		public LGMUser waiter(int index)
		{
			// An index at or past the end gives null.
			return index < m_waiters.Count ? m_waiters[index] : null;
        }
		
		public LGMUser waiterById(int uid)
		{
			foreach (var w in m_waiters)
        	{
				if (w.m_id == uid) return w;
			}
			return null;
		}

		/// <summary>
		/// Unlike playerAdd, no duplicate check is made, so adding the same id twice lists the user
		/// twice.
		/// </summary>
		public LGMUser waiterAdd(int uid)
		{
			var u = LGMUser.lgUser(uid);
			m_waiters.Add(u);
			return u;
		}
		
		/// <summary>
		/// Returns null and changes nothing when the id is not a waiter.
		/// </summary>
		public LGMUser waiterDel(int uid)
		{
			var u = waiterById(uid);
			m_waiters.Remove(u);
			return u;
		}
		
		#endregion
		
		#region PLAYERS
		
		public LGMUser player(int index)
		{
			return index < m_players.Count ? m_players[index] : null;
        }
		
		public LGMUser playerById(int uid)
		{
			foreach (var p in m_players)
        	{
				if (p.m_id == uid) return p;
			}
			return null;
		}

		public LGMUser playerByPlaceId(int pid)
		{
			var plc = placeById(pid);
			if (plc == null) return null;
			return plc.m_user;
		}

		/// <summary>
		/// Returns the existing player when the id is already listed, so repeated calls do not add
		/// duplicates.
		/// </summary>
		public LGMUser playerAdd(int uid)
		{
			var p = playerById(uid);
			if (p != null) return p;
			p = LGMUser.lgUser(uid);
			m_players.Add(p);
			return p;
		}
		
		/// <summary>
		/// Seats the user only if the place exists and is empty; otherwise the existing player, or
		/// null, is returned unseated. A new player is created only when a seat is actually given.
		/// The place's stored node is cleared because it belonged to the previous occupant.
		/// </summary>
		public LGMUser playerAdd(int uid, int pid)
		{
			var p = playerById(uid);
			var plc = placeById(pid);
			if (plc == null || plc.m_user != null) return p;
			if (p == null)
			{
				p = LGMUser.lgUser(uid);
				m_players.Add(p);
			}
			plc.m_user = p;
			plc.m_data = null;
			updatePlaceFree();
			return p;
		}

		public LGMUser playerDelFromPlaceId(int uid, int pid)
		{
			var plc = placeById(pid);
			if (plc == null) return null;
			return playerDelFromPlace(uid, plc);
		}
		
		/// <summary>
		/// Places are counted before the seat is cleared: the user leaves m_players only when this
		/// was their last place, so a user with places 2 and 4 stays a player after leaving place
		/// 2.
		/// </summary>
		public LGMUser playerDelFromPlace(int uid, LGMPlace place)
		{
			var p = playerById(uid);
			if (p == null) return null;
			if (m_places.Contains(place) == false) return null;
			var plcs = placesForPlayerWithId(uid);
			if (plcs.Count == 1) m_players.Remove(p);
			place.m_user = null;
			place.m_data = null;
			updatePlaceFree();
			return p;
		}
		
		/// <summary>
		/// Removes the player and empties every place they held.
		/// </summary>
		public LGMUser playerDel(int uid)
		{
			var p = playerById(uid);
			if (p == null) return null;
			var plcs = placesForPlayerWithId(uid);
			m_players.Remove(p);
			foreach (var plc in plcs)
			{
				plc.m_user = null;
				plc.m_data = null;
			}
			updatePlaceFree();
			return p;
		}
		
		#endregion
		
		#region PLACES
		
		/// <summary>
		/// Both places must belong to this table; otherwise nothing changes and false is returned.
		/// </summary>
		public bool swapPlace(LGMPlace oldPlace, LGMPlace newPlace)
		{
			if (m_places.Contains(oldPlace) == false)
				return false;
			if (m_places.Contains(newPlace) == false)
				return false;
			doSwapPlace(oldPlace, newPlace);
			return true;
		}

		private void doSwapPlace(LGMPlace oldPlace, LGMPlace newPlace)
		{
			// Exchanges ids and list slots so that id = position + 1 still holds; places with ids
			// 2 and 5 trade slots 1 and 4.
			var i = oldPlace.m_id; var j = newPlace.m_id;
			oldPlace.m_id = j; newPlace.m_id = i;
			var tmp = m_places[j - 1]; m_places[j - 1] = m_places[i - 1]; m_places[i - 1] = tmp;
		}
		
		/// <summary>
		/// The order maps each current place id to its new 1-based position, and every place id
		/// must be a key. A place found out of position is swapped to its target and the scan
		/// restarts from the start. With {1:2, 2:3, 3:1}, [1,2,3] becomes [2,1,3] and then [3,1,2];
		/// the ids are then renumbered to 1, 2, 3.
		/// </summary>
		public void changeOrder(System.Collections.Generic.Dictionary<int, int> order)
		{
			if (order == null) return ;
			for (var i = 0; i < m_places.Count; i++)
			{
				var j = i;
				var plc = place(j);
				var f = order[plc.m_id] - 1;
				if (j != f)
				{
					var tmp = m_places[f]; m_places[f] = m_places[j]; m_places[j] = tmp;
					// Set to -1 so that the loop increment restarts the scan at 0 after each swap.
					i = -1;
				}
			}
			for (var i = 0; i < m_places.Count; i++)
				place(i).m_id = i + 1;
		}
		
		public LGMPlace place(int index)
		{
			return index < m_places.Count ? m_places[index] : null;
        }

		public LGMPlace placeById(int pid)
		{
			// Relies on id = position + 1; ids of 0 or less, or past the count, give null.
			return pid > 0 && pid <= m_places.Count ? m_places[pid - 1] : null;
        }

		/// <summary>
		/// Returns the player's places in table order; the list is empty if they hold none.
		/// </summary>
		public System.Collections.Generic.List<LGMPlace> placesForPlayerWithId(int uid)
		{
			var pls = new System.Collections.Generic.List<LGMPlace>();
			foreach (var p in m_places)
        	{
				if (p.m_user != null)
				{
					if (p.m_user.m_id == uid) pls.Add(p);
				}
			}
			return pls;
		}

		public LGMPlace lastPlaceForPlayerWithId(int uid)
		{
			// Last throws InvalidOperationException when the player holds no place.
			return placesForPlayerWithId(uid).Last();
		}

		/// <summary>
		/// Counts empty seats minus exiters: 6 places with 2 empty and 1 exiter give free 1 and
		/// occupied 5. Unlike the parsers, the result is not clamped at zero.
		/// </summary>
		public void updatePlaceFree()
		{
			m_placeFree = 0;
			foreach (var place in m_places)
			{
				if (place.m_user == null) m_placeFree++;
			}
			m_placeFree -= m_exiters.Count;
			m_placeOccupied = m_places.Count - m_placeFree;
		}
		#endregion
		
		#region EXITERS
		
		public LGMUser exiter(int index)
		{
			return index < m_exiters.Count ? m_exiters[index] : null;
        }
		
		public LGMUser exiterById(int uid)
		{
			foreach (var e in m_exiters)
        	{
				if (e.m_id == uid) return e;
			}
			return null;
		}

		/// <summary>
		/// Each exiter added or removed recomputes the free and occupied counts.
		/// </summary>
		public LGMUser exiterAdd(int uid)
		{
			var u = LGMUser.lgUser(uid);
			m_exiters.Add(u);
			updatePlaceFree();
			return u;
		}
		
		public LGMUser exiterDel(int uid)
		{
			var u = exiterById(uid);
			m_exiters.Remove(u);
			updatePlaceFree();
			return u;
		}
		#endregion
		
		#region WATCHERS
		
		public LGMUser watcher(int index)
		{
			return index < m_watchers.Count ? m_watchers[index] : null;
        }
		
		public LGMUser watcherById(int uid)
		{
			foreach (var w in m_watchers)
        	{
				if (w.m_id == uid) return w;
			}
			return null;
		}

		/// <summary>
		/// No duplicate check, as with waiterAdd.
		/// </summary>
		public LGMUser watcherAdd(int uid)
		{
			var u = LGMUser.lgUser(uid);
			m_watchers.Add(u);
			return u;
		}
		
		public LGMUser watcherDel(int uid)
		{
			var u = watcherById(uid);
			m_watchers.Remove(u);
			return u;
		}
		
		#endregion
		
		#endregion
	}
}
