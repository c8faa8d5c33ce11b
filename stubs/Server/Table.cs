// The stand-in for the game server: a table's part in a game. Bura is distributed: the clients run the rules, and the
// table seats them (context, waiter_to_watcher, watcher_to_player, player_to_watcher, with table_update pushes to the
// others), offers a game when every place is taken by a player who sent game_ready, begins it when every player
// accepted, shuffles (a random permutation of the deck's indices), relays every game packet to all at the table (the
// sender too), keeps the last save (save, load), counts votes (one passes when every player accepts; after a round_end
// the server asks for round_begin) and, when a finish or surrender passes or a player leaves the running game
// (Lobby.Leave), pushes game_end with each player's result and rating and moves the bets between the players' balances;
// then it offers the next game. Pushes go on the table's path as each user knows it (/<handle>/<room>/0 for a user who
// made it). For hosts (tests) only:
// GET /stand-in/shuffle?array=<i0,i1,..> makes that permutation the answer to the next shuffle.
using System.Xml.Linq;

namespace StandIn;

partial class Table
{
	// error codes of the client (Models/LGMError.cs)
	const long ErrorNotYourPlace = 9001018;
	const long ErrorWaiterToWatcher = 9001022;
	const long ErrorPlayerToWatcher = 9001023;
	const long ErrorWatcherToPlayer = 9001024;
	const long ErrorIncorrectSaveData = 9001026;
	const long ErrorNotGameWait = 9002003;
	const long ErrorNotRunning = 9002004;
	const long ErrorVotingSubject = 9011002;
	const long ErrorVotingActivated = 9011003;
	const long ErrorVotingNotActivated = 9011004;
	const long ErrorVotingVoted = 9011006;

	const int RatingStep = 10;
	static readonly string[] Subjects = { "voting_miss", "player_drop", "place_drop", "draw", "surrender", "finish", "round_end" };
	static readonly Dictionary<int, int> s_ratings = new();	// user id -> rating, one game
	static int[] s_nextShuffle;								// the next shuffle's answer, set by a host

	public HashSet<int> Zero = new();			// users who address the table as /<handle>/<room>/0
	HashSet<int> m_ready = new();				// players who sent game_ready
	HashSet<int> m_accepted = new();			// players who accepted the offer
	XElement m_save;							// <data id><RecoverData/></data>: the running game's last save
	int m_saveId;
	XElement m_vote;							// <data subject>results</data> of the open vote, null when none
	HashSet<int> m_votes = new();				// players who accepted it (the asker too)

	IEnumerable<int> All => Players.Concat(Watchers).Concat(Waiters).ToList();
	public bool Running => State == "round_run";

	public static int Rating(int uid) => s_ratings.GetValueOrDefault(uid);

	public static void Register(Dictionary<string, Func<HttpReq, HttpReply>> routes)
	{
		routes["/stand-in/shuffle"] = q => { s_nextShuffle = q.Query.Split('=', 2)[1].Split(',').Select(int.Parse).ToArray(); return HttpReply.Text(200, "ok"); };
		Lobby.TableCommand("context", Context);
		Lobby.TableCommand("waiter_to_watcher", WaiterToWatcher);
		Lobby.TableCommand("watcher_to_player", WatcherToPlayer);
		Lobby.TableCommand("player_to_watcher", PlayerToWatcher);
		Lobby.TableCommand("game_ready", GameReady);
		Lobby.TableCommand("game_accept", GameAccept);
		Lobby.TableCommand("shuffle", Shuffle);
		Lobby.TableCommand("game", Game);
		Lobby.TableCommand("save", SaveData);
		Lobby.TableCommand("load", Load);
		Lobby.TableCommand("voting_request", VotingRequest);
		Lobby.TableCommand("voting_accept", (c, t, q) => Answer(c, t, true));
		Lobby.TableCommand("voting_decline", (c, t, q) => Answer(c, t, false));
	}

	// ---- pushes

	// <cmd_stc path="<table path>/<name>">items</cmd_stc> to each user's connections
	void Tell(string name, IEnumerable<int> to, params XElement[] items)
	{
		foreach (int uid in to.ToList())
			if (Session.Users.TryGetValue(uid, out var u))
				foreach (var c in Session.Connections(u))
					c.Push((Zero.Contains(uid) ? "/" + Handle + "/" + Room + "/0" : Path) + "/" + name, items);
	}

	// table_update with the changes to all at the table but the user (0: all)
	public void Update(int except, params XElement[] changes) => Tell("table_update", All.Where(x => x != except), changes);

	XElement UserNode(int uid)
	{
		var places = Enumerable.Range(1, Places.Length).Where(p => Places[p - 1] == uid).ToList();
		return new XElement("user", new XAttribute("id", uid), places.Count > 0 ? new XAttribute("places", string.Join(",", places)) : null,
			new XAttribute("rating_total", Rating(uid)), new XAttribute("rating_game", Rating(uid)));
	}

	// <waiter_add|waiter_del|watcher_add|watcher_del|player_add|player_del><user id places rating_total rating_game/></..>
	public XElement Change(string kind, int uid) => new XElement(kind, UserNode(uid));

	// the change of the user leaving the table
	public XElement Del(int uid) => Change(Places.Contains(uid) ? "player_del" : Watchers.Contains(uid) ? "watcher_del" : "waiter_del", uid);

	// the user of the list takes the place <place pid/> asks for (-1: any free one) if it is free
	public bool Sit(int uid, List<int> from, Req q)
	{
		int pid = int.TryParse(q.Attr("place", "pid"), out int p) ? p : -1;
		if (pid < 1) pid = Array.IndexOf(Places, 0) + 1;
		if (!from.Contains(uid) || pid < 1 || pid > Places.Length || Places[pid - 1] != 0) return false;
		from.Remove(uid);
		Places[pid - 1] = uid;
		return true;
	}

	// a player leaves its place: no game until the places are taken again
	public void Stop(int uid)
	{
		m_ready.Remove(uid);
		m_accepted.Clear();
		m_vote = null;
		m_save = null;
		State = "user_wait";
	}

	// <table places players bet chpr chcn fee private observe ttm rtm custom replace><users/><watchers/><game state><exit/>
	// </game>[<data id><RecoverData/></data>]</table>; replace: the user is already seated or watching
	XElement TableNode(int uid) => new XElement("table", new XAttribute("places", Places.Length),
		new XAttribute("players", Players.Count), new XAttribute("bet", Bet), new XAttribute("chpr", ChipPrice),
		new XAttribute("chcn", ChipCount), new XAttribute("fee", 0), new XAttribute("private", Private ? 1 : 0),
		new XAttribute("observe", Observe ? 1 : 0), new XAttribute("ttm", TurnTime), new XAttribute("rtm", GameTime),
		new XAttribute("custom", Custom), new XAttribute("replace", Places.Contains(uid) || Watchers.Contains(uid) ? 1 : 0),
		new XElement("users", Players.Select(UserNode)),
		new XElement("watchers", Watchers.Select(w => new XElement("user", new XAttribute("id", w)))),
		new XElement("game", new XAttribute("state", State + (m_vote != null ? ";voting" : "")), new XElement("exit")),
		m_save);

	// ---- seating

	// none -> <table ..>
	static Reply Context(Client c, Table t, Req q) =>
		t.Has(c.User.Id) ? Reply.Ok(t.TableNode(c.User.Id)) : Reply.Fail(Lobby.ErrorTableJoin);

	// none -> <table ..>; watcher_add to the others
	static Reply WaiterToWatcher(Client c, Table t, Req q)
	{
		int uid = c.User.Id;
		if (!t.Waiters.Contains(uid) || !t.Observe) return Reply.Fail(ErrorWaiterToWatcher);
		t.Waiters.Remove(uid);
		t.Watchers.Add(uid);
		t.Update(uid, t.Change("waiter_del", uid), t.Change("watcher_add", uid));
		Lobby.Changed(t);
		return Reply.Ok(t.TableNode(uid));
	}

	// <place pid/> (-1: any free place) -> <table ..>; watcher_del + player_add to the others
	static Reply WatcherToPlayer(Client c, Table t, Req q)
	{
		int uid = c.User.Id;
		if (!t.Sit(uid, t.Watchers, q)) return Reply.Fail(ErrorWatcherToPlayer);
		t.Update(uid, t.Change("watcher_del", uid), t.Change("player_add", uid));
		Lobby.Changed(t);
		return Reply.Ok(t.TableNode(uid));
	}

	// none -> <table ..>; player_del + watcher_add to the others; not while a game runs
	static Reply PlayerToWatcher(Client c, Table t, Req q)
	{
		int uid = c.User.Id;
		if (!t.Places.Contains(uid) || t.Running) return Reply.Fail(ErrorPlayerToWatcher);
		var del = t.Change("player_del", uid);
		t.Stop(uid);
		for (int i = 0; i < t.Places.Length; i++)
			if (t.Places[i] == uid) t.Places[i] = 0;
		t.Watchers.Add(uid);
		t.Update(uid, del, t.Change("watcher_add", uid));
		Lobby.Changed(t);
		return Reply.Ok(t.TableNode(uid));
	}

	// ---- the game's start

	// none -> ok; game_offer to all when every place is taken by a ready player
	static Reply GameReady(Client c, Table t, Req q)
	{
		if (!t.Places.Contains(c.User.Id)) return Reply.Fail(ErrorNotYourPlace);
		t.m_ready.Add(c.User.Id);
		t.Offer();
		return Reply.Ok();
	}

	void Offer()
	{
		if (State != "user_wait" || Places.Contains(0) || !Players.All(m_ready.Contains)) return;
		State = "game_wait";
		m_accepted.Clear();
		Tell("game_offer", All);
	}

	// none -> ok; game_accept <user id/> to all, and game_begin when every player accepted
	static Reply GameAccept(Client c, Table t, Req q)
	{
		int uid = c.User.Id;
		if (!t.Places.Contains(uid)) return Reply.Fail(ErrorNotYourPlace);
		if (t.State != "game_wait" || !t.m_accepted.Add(uid)) return Reply.Fail(ErrorNotGameWait);
		t.Tell("game_accept", t.All, new XElement("user", new XAttribute("id", uid)));
		if (t.Players.All(t.m_accepted.Contains))
		{
			t.State = "round_run";
			t.m_save = null;
			t.Tell("game_begin", t.All);
		}
		return Reply.Ok();
	}

	// ---- the running game

	// <data size/> -> <data array="i,i,.."/>: the indices 0..size-1 in a random order
	static Reply Shuffle(Client c, Table t, Req q)
	{
		if (!t.Places.Contains(c.User.Id)) return Reply.Fail(ErrorNotYourPlace);
		if (!t.Running) return Reply.Fail(ErrorNotRunning);
		int[] deck = s_nextShuffle ?? Enumerable.Range(0, int.TryParse(q.Attr("data", "size"), out int n) ? n : 0).ToArray();
		if (s_nextShuffle == null) Random.Shared.Shuffle(deck);
		s_nextShuffle = null;
		return Reply.Ok(new XElement("data", new XAttribute("array", string.Join(",", deck))));
	}

	// <data><packet/></data> -> ok; the same to all at the table, the sender too
	static Reply Game(Client c, Table t, Req q)
	{
		if (!t.Has(c.User.Id)) return Reply.Fail(Lobby.ErrorTableJoin);
		t.Tell("game", t.All, new XElement(q.Child("data")));
		return Reply.Ok();
	}

	// <data><RecoverData/></data> -> ok; kept as the game's last save, save <data id/> to the others
	static Reply SaveData(Client c, Table t, Req q)
	{
		int uid = c.User.Id;
		if (!t.Places.Contains(uid)) return Reply.Fail(ErrorNotYourPlace);
		if (!t.Running || q.Child("data")?.Element("RecoverData") == null) return Reply.Fail(ErrorIncorrectSaveData);
		t.m_save = new XElement(q.Child("data"));
		t.m_save.SetAttributeValue("id", ++t.m_saveId);
		t.Tell("save", t.All.Where(x => x != uid), new XElement("data", new XAttribute("id", t.m_saveId)));
		return Reply.Ok();
	}

	// none -> <data id><RecoverData/></data>
	static Reply Load(Client c, Table t, Req q)
	{
		if (!t.Has(c.User.Id)) return Reply.Fail(Lobby.ErrorTableJoin);
		return t.m_save == null ? Reply.Fail(ErrorIncorrectSaveData) : Reply.Ok(new XElement(t.m_save));
	}

	// ---- votes

	// <data subject>results</data> -> ok; voting_request <user id><data subject>results</data><votes><user id/></votes>
	// </user> to the others
	static Reply VotingRequest(Client c, Table t, Req q)
	{
		int uid = c.User.Id;
		var data = q.Child("data");
		if (!t.Places.Contains(uid)) return Reply.Fail(ErrorNotYourPlace);
		if (!t.Running) return Reply.Fail(ErrorNotRunning);
		if (!Subjects.Contains((string)data?.Attribute("subject"))) return Reply.Fail(ErrorVotingSubject);
		if (t.m_vote != null) return Reply.Fail(ErrorVotingActivated);
		t.m_vote = new XElement(data);
		t.m_votes = new HashSet<int> { uid };
		t.Tell("voting_request", t.All.Where(x => x != uid), new XElement("user", new XAttribute("id", uid), new XElement(data),
			new XElement("votes", new XElement("user", new XAttribute("id", uid)))));
		t.Count();
		return Reply.Ok();
	}

	// <data subject/> -> ok; voting_accept|voting_decline <user id/> to the others; the vote passes when every player
	// accepted, fails when one declines
	static Reply Answer(Client c, Table t, bool accept)
	{
		int uid = c.User.Id;
		if (!t.Places.Contains(uid)) return Reply.Fail(ErrorNotYourPlace);
		if (t.m_vote == null) return Reply.Fail(ErrorVotingNotActivated);
		if (t.m_votes.Contains(uid)) return Reply.Fail(ErrorVotingVoted);
		t.Tell(accept ? "voting_accept" : "voting_decline", t.All.Where(x => x != uid), new XElement("user", new XAttribute("id", uid)));
		if (!accept) t.Close(0);
		else if (t.m_votes.Add(uid)) t.Count();
		return Reply.Ok();
	}

	void Count()
	{
		if (Players.All(m_votes.Contains)) Close(1);
	}

	// voting_close <data result/> to all; a round_end passed asks for round_begin (<server><data subject/></server>),
	// a finish or surrender ends the game
	void Close(int result)
	{
		var vote = m_vote;
		m_vote = null;
		Tell("voting_close", All, new XElement("data", new XAttribute("result", result)));
		if (result != 1) return;
		string subject = (string)vote.Attribute("subject");
		if (subject == "round_end")
		{
			m_vote = new XElement("data", new XAttribute("subject", "round_begin"));
			m_votes = new HashSet<int>();
			Tell("voting_request", All, new XElement("server", new XElement(m_vote), new XElement("votes")));
		}
		else if (subject == "finish" || subject == "surrender")
			End(vote.Element("result"));
	}

	// the agreed results <result [surrender=place]><user id score win/>..</result>: each player's cash is its win less
	// the bet; game_end <users><user id places rating_total rating_game><result cash rate_before rate_after result
	// [reason]/></user>..</users> to all, the balances follow, and the next game is offered; a leaver (already off the
	// table) has the reason leave
	public void End(XElement results, int leaver = 0)
	{
		int surrender = (int?)results?.Attribute("surrender") ?? 0;
		var users = new XElement("users");
		var cash = new Dictionary<int, int>();
		foreach (int uid in Players.Append(leaver).Where(u => u != 0))
		{
			var won = results?.Elements("user").FirstOrDefault(u => (int?)u.Attribute("id") == uid);
			cash[uid] = ((int?)won?.Attribute("win") ?? 0) - Bet;
			int before = Rating(uid);
			s_ratings[uid] = Math.Max(0, before + Math.Sign(cash[uid]) * RatingStep);
			var user = UserNode(uid);
			user.Add(new XElement("result", new XAttribute("cash", cash[uid]), new XAttribute("rate_before", before),
				new XAttribute("rate_after", Rating(uid)), new XAttribute("result", cash[uid] > 0 ? "win" : "lose"),
				uid == leaver ? new XAttribute("reason", "leave")
				: surrender > 0 && surrender <= Places.Length && Places[surrender - 1] == uid ? new XAttribute("reason", "surrender_offer") : null));
			users.Add(user);
		}
		Tell("game_end", All, users);
		foreach (var (uid, c) in cash)
		{
			var u = Session.Users[uid];
			u.Balance += c;
			Session.PushBalance(u);
		}
		State = "user_wait";
		m_save = null;
		Offer();
	}
}
