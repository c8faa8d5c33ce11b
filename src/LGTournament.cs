/*
 * Manages the client side of a tournament table invite and its games. Start subscribes handlers to
 * lobby events through the application manager. An invite fills the order panel with one row per
 * invited user, starts a 30-second countdown and requests the tournament details over HTTP.
 * Accepting or declining posts an action that carries the orderId and tournamentId stored by the
 * invite or table-join handler. After a tournament table join the component also follows that
 * table's game_begin and game_end events, reports each to the server, and shows results and server
 * messages in the shared info panel; OnDestroy drops every subscription owned by this.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;
using SELSALIO.Session;

public class LGTournament : MonoBehaviour
{
    public GameObject tournamentOrder;
    public GameObject tournamentInfo;
    public Text tournamentInfoTitle;
    public Text tournamentInfoDesc;
    public Text acceptText;
    public Button bAccept;
    public Button bDecine;
    public Text tTournament;
    public Text tTour;
    public Text tInfoTour;
    public GameObject playerPrefab;
    public Transform content;

    /// <summary>
    /// Gates the countdown in Update; an invite sets it, and timeout, accept or cancel clears it.
    /// </summary>
    private bool startTimer;
    /// <summary>
    /// Seconds left on the invite countdown, reset to 30 by every invite.
    /// </summary>
    private float counter;

    /// <summary>
    /// Prefix for the per-tournament details XML; GetTournamentInfo appends the id and the rest of
    /// the path.
    /// </summary>
    private string url;
    private string actionUrl;
    /// <summary>
    /// tournamentURL receives game results from sendGameEnd, while actionUrl receives invite
    /// answers and game-start reports.
    /// </summary>
    private string tournamentURL;

    /// <summary>
    /// Set by onTournamentInvite and onTableJoin and sent with every action and result message, so
    /// a later invite or join replaces the values used by all following sends.
    /// </summary>
    private int orderId;
    private int tournamentId;

    /// <summary>
    /// sendGameEnd sends this as order.id in place of orderId when tournamentId is zero.
    /// </summary>
    private int tableIdReplace;

    private LGMTable tbl;
    /// <summary>
    /// Row of the local user in the invite list; accept and decline responses update its ready and
    /// loader markers and do nothing while it is null.
    /// </summary>
    private TournamentPlayerOrder playerOrder;
    private GameObject waitPanel = null;
    /// <summary>
    /// Cancels local notification 1 and picks the endpoint set from MenuOnline.testServer; Unity
    /// runs Awake before Start, so the URLs are set before any handler can send.
    /// </summary>
    private void Awake()
    {
        LocalNotification.CancelNotification(1);
        if (MenuOnline.testServer == true)
        {
            tournamentURL = "http://tournament-test.example/tools/tournament.php";
            url = "http://tournament-test.example/static/tournament/bkozel2/bkozel2_";
            actionUrl = "http://tournament-test.example/tools/action.php";
        }
        else
        {
            tournamentURL = "https://tournament.example/tools/tournament.php";
            url = "http://tournament.example/static/tournament/bkozel2/bkozel2_";
            actionUrl = "https://tournament.example/tools/action.php";
        }
    }

    private void Start()
    {
		// регистрациы обработчиков событий

		var mng = LGApplication.app().manager();

		// Each subscription is registered with this as owner, which lets OnDestroy remove all of
		// them in one call.
		mng.eventSign(this, "/lobby/table_invite", onTournamentInvite);
		mng.eventSign(this, "/lobby/room_join", onRoomJoin);
		mng.eventSign(this, "/lobby/table_join", onTableJoin);
		mng.eventSign(this, "/lobby/trn_start_notify", onStartNotify);
        mng.eventSign(this, "/lobby/trn_message", onMessage);
        mng.eventSign(this, "/lobby/trn_start", onStart);
        mng.eventSign(this, "/lobby/trn_start", onStart);
		mng.eventSign(this, "/lobby/trn_inout", onInOut);
        mng.eventSign(this, "/lobby/trn_game_result", onGameResult);
        mng.eventSign(this, "/lobby/trn_round_result", onRoundResult);
        mng.eventSign(this, "/lobby/trn_tournament_result", onTournamentResult);
        // Registers this component on GameGUI so code holding GameGUI.instance can reach it.
        GameGUI.instance.tournament = this;
    }

    private void Update()
    {
        if (startTimer)
        {
            counter -= Time.deltaTime;
            // The cast truncates toward zero, so 29.7 shows as 29 and t reaches 0 once counter
            // drops below 1, about 29 seconds after an invite sets it to 30.
            int t = (int)counter;
            acceptText.text = string.Format("Согласиться ({0})", t.ToString());
            if (t == 0)
            {
                startTimer = false;
                // A countdown that runs out accepts the invite rather than declining it.
                ButtonAccept();
            }
        }
    }

    private void onRoomJoin(LGEvent e)
    {
        Debug.Log("############## onRoomJoin ##############");
        if (e.m_error > 0)
        {
            return;
        }
        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
        Debug.Log(cmd.toPrettyString());
        Debug.Log("#########################################");
    }

    private void onTableJoin(LGEvent e)
    {
        Debug.Log("############## Заходим в стол после инвайта ##############");
        // The order panel is hidden before the error check, so a failed join closes it as well.
        tournamentOrder.SetActive(false);
        if (e.m_error > 0)
        {
            return;
        }
        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
        Debug.Log(cmd.toPrettyString());
        tournamentId = cmd.attrInt("order.tournament");
        // A zero tournament id ends the handler before orderId is overwritten or any table events
        // are subscribed.
        if (tournamentId == 0)
        {
            return;
        }
        orderId = cmd.attrInt("order.id");
        string handle = cmd.attrStr("order.table.handle");
        int room = cmd.attrInt("order.table.room");
        int tableId = cmd.attrInt("order.table.id");
        // The table model's m_path drives both the GUI navigation and the names of the per-table
        // game events subscribed below.
        LGMTable tbl = new LGMTable(handle, room, tableId);
        Debug.Log("<b>TABLE PATH: </b>" + tbl.m_path);
        GameGUI.isTournament = true;
        GameGUI.instance.location(tbl.m_path);
        LGApplication.app().manager().eventSign(this, tbl.m_path + "/game_end", onGameEnd);
        LGApplication.app().manager().eventSign(this, tbl.m_path + "/game_begin", onGameBegin);

        Debug.Log("#########################################");
    }

    private void onGameBegin(LGEvent e)
    {
        Debug.Log("############## onGameBegin ##############");
        // The event's error code is not checked here, so the start is reported for every
        // game_begin.
        sendGameBegin();
        Debug.Log("#########################################");
    }

    private void onGameEnd(LGEvent e)
    {
        Debug.Log("############## onGameEnd ##############");
        if (e.m_error > 0)
        {
            return;
        }
        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
        // The server's command is reported before the panel is built, and its users node is
        // embedded in the report unchanged.
        sendGameEnd(cmd);
        var result = cmd.node("users");
        Debug.Log(result.toPrettyString());

        tournamentInfoTitle.text = "Результаты турнирной игры";
        string desc = string.Empty;
        // One line per user; any result other than "win", an empty one included, is shown as a
        // loss. Each id must already be in local user storage, since its nick is read without a
        // check.
        for (int i = 0; i < result.nodeCount(); ++i)
        {
            var node = result.node(i);
            int userId = node.attrInt("id");
            string value = node.attrStr("result.result");
            LGMUser user = LGApplication.app().storage().userFind(userId);
            desc += "Игрок <b>" + user.m_nick + "</b> ";

            if (value == "win")
                desc += "выиграл";
            else
                desc += "проиграл";
            desc += "\n";
        }
        tournamentInfoDesc.text = desc;
        tournamentInfo.SetActive(true);

        Debug.Log("#########################################");
    }

	private void sendGameEnd(LGData result)
	{
		// Builds a data root with user and order nodes, the same shape as the invite actions, but
		// tagged gameresult.
		var msg = LGData.lgData("data");

		msg.nodeAdd("user");
		msg.attrAdd("user.key", LGApplication.app().session().key());
		msg.attrAdd("user.cm", "gameresult");

		msg.nodeAdd("order");

        // With a zero tournamentId, order.id falls back to tableIdReplace and tournament_id is
        // sent as an empty string.
        if (tournamentId != 0)
        {
            msg.attrAdd("order.id", orderId);
            msg.attrAdd("order.tournament_id", tournamentId);
        }
        else
        {
            msg.attrAdd("order.id", tableIdReplace);
            msg.attrAdd("order.tournament_id", string.Empty);
        }
        msg.attrAdd("order.uid", LGApplication.app().storage().me().m_id);

        // The game result node is appended to the message root beside user and order.
        msg.nodeAdd(result);

        Debug.Log("********sendGameEnd: " + msg.toPrettyString());

        var url = tournamentURL;

		LGApplication.app().session().urlSend(url, msg, onSendGameEnd);
	}

    private void onSendGameEnd(LGEvent e)
    {
        Debug.Log("############## onSendGameEnd ##############");
        if (e.m_error > 0)
        {
            return;
        }
        // Only when the GameTournament scene is loaded is the game dropped and the menu GUI camera
        // turned back on; otherwise a successful report has no visible effect.
        if (SceneManager.GetSceneByName("GameTournament").isLoaded)
        {
            GameRevolver.instance.m_adapterHelper.gameDrop();
            MenuOnline.instance.guiCamera.SetActive(true);
        }
        Debug.Log("#########################################");
    }

    private void onStartNotify(LGEvent e)
    {
        Debug.Log("############## onStartNotify ##############");
        if (e.m_error > 0)
        {
            return;
        }
        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
        Debug.Log(cmd.toPrettyString());
        Debug.Log("#########################################");
    }

    /// <summary>
    /// Прилетает сообщение турнира
    /// </summary>
    /// <param name="e"></param>
    private void onMessage(LGEvent e)
    {
        Debug.Log("############## onMessage ##############");
        if (e.m_error > 0)
        {
            return;
        }

        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
		var _ref = cmd.attrStr("data.ref");
      
		// Known ref codes map to fixed texts under an empty title; any other value, an empty one
		// included, is shown verbatim under a generic title, and the panel opens in every case.
		switch (_ref)
        {
		       case "opponent_playing":
			        tournamentInfoTitle.text = string.Empty;
			        tournamentInfoDesc.text = "Ваш соперник сейчас играет в другой турнирной игре.Если он не успеет закончить игру, Вам засчитается победа";
			        break;
		       case "none_trn":
			        tournamentInfoTitle.text = string.Empty;
			        tournamentInfoDesc.text = "В ближайшее время турниры по этой игре не запланированы";
			        break;
		       case "user_offline":
			        tournamentInfoTitle.text = string.Empty;
			        tournamentInfoDesc.text = "Соперника нет онлайн, если он не явится на игру вам будет засчитана победа";
			        break;
		       case "user_leave_trn":
			        tournamentInfoTitle.text = string.Empty;
			        tournamentInfoDesc.text = "Ваш соперник покинул турнир";
			        break;
		       case "swiss_not_enough_players":
			        tournamentInfoTitle.text = string.Empty;
			        tournamentInfoDesc.text = "Не сформирован полный стол с вашим участием. Вы проходите в следующий раунд со средним балом";
			        break;
		       case "trn_fill":
			        tournamentInfoTitle.text = string.Empty;
			        tournamentInfoDesc.text = "Турнир заполнен";
			        break;
		       case "trn_inout":
			        tournamentInfoTitle.text = string.Empty;
			        tournamentInfoDesc.text = "Начался турнир, в котором вы принимаете участие";
			        break;
		       case "trn_start":
			        tournamentInfoTitle.text = string.Empty;
			        tournamentInfoDesc.text = "Турнир начнется через {min} минут";
			        break;
		       case "trn_leave":
			        tournamentInfoTitle.text = string.Empty;
			        tournamentInfoDesc.text = "Вы покинули турнир";
			        break;
              case "trn_input_wait":
                  tournamentInfoTitle.text = string.Empty;
                  tournamentInfoDesc.text = "Подождите автоматической посадки за турнирный стол";
                  break;
              default:
			        tournamentInfoTitle.text = "Сообщение турнира";
			        tournamentInfoDesc.text = _ref;
			        break;
		}

        tournamentInfo.SetActive(true);

        Debug.Log(cmd.toPrettyString());
        Debug.Log("#########################################");
    }

    private void onStart(LGEvent e)
    {
        Debug.Log("############## onStart ##############");
        if (e.m_error > 0)
        {
            return;
        }
        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
        Debug.Log(cmd.toPrettyString());
        Debug.Log("#########################################");
    }

    private void onInOut(LGEvent e)
    {
        Debug.Log("############## onInOut ##############");
        if (e.m_error > 0)
        {
            return;
        }
        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
        Debug.Log(cmd.toPrettyString());
        Debug.Log("#########################################");
    }

    private void onGameResult(LGEvent e)
    {
        Debug.Log("############## onGameResult ##############");
        if (e.m_error > 0)
        {
            return;
        }
        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
        Debug.Log(cmd.toPrettyString());
        Debug.Log("#########################################");
    }

    private void onRoundResult(LGEvent e)
    {
        Debug.Log("############## onRoundResult ##############");
        if (e.m_error > 0)
        {
            return;
        }

        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
        var result = cmd.node("ok");
        var round = result.node("round_result");
        Debug.Log(cmd.toPrettyString());
        Debug.Log(round.toPrettyString());
        // Both attributes must be comma-separated integer ids: "12,40" splits into two entries. An
        // empty attribute splits into one empty string, which int.Parse rejects with an exception.
        string[] winUsers = round.attrStr("win").Split(',');
        string[] loseUsers = round.attrStr("lose").Split(',');
        Debug.Log(cmd.toPrettyString());
        string message = "В полуфинал вышли:\n<b>";

        for (int i = 0; i < winUsers.Length; ++i)
        {
            int userId = int.Parse(winUsers[i]);
            LGMUser user = LGApplication.app().storage().userFind(userId);
            // The separator goes before every name but the first, so two winners read "nickA,
            // nickB".
            if (i > 0)
            {
                message += ", ";
            }
            message += user.m_nick;
        }
        // Closes the bold winners list and opens the bold list of eliminated players.
        message += "</b>\n\nВыбыли из турнира:\n<b>";

        for (int i = 0; i < loseUsers.Length; ++i)
        {
            int userId = int.Parse(loseUsers[i]);
            LGMUser user = LGApplication.app().storage().userFind(userId);
            if (i > 0)
            {
                message += ", ";
            }
            message += user.m_nick;
        }
        message += "</b>";

        tournamentInfoDesc.text = message;
        tournamentInfoTitle.text = "Результаты раунда";
        tournamentInfo.SetActive(true);
        Debug.Log("#########################################");
    }

    private void onTournamentResult(LGEvent e)
    {
        Debug.Log("############## onTournamentResult ##############");
        if (e.m_error > 0)
        {
            return;
        }

        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();
        Debug.Log(cmd.toPrettyString());
        var result = cmd.node("ok");
        var round = result.node("tournament_result");
        // The winners attribute follows the same comma-separated id format as the round result and
        // is joined the same way.
        string[] users = round.attrStr("win").Split(',');

        string message = "Игроки <b>";
        for (int i = 0; i < users.Length; ++i)
        {
            int userId = int.Parse(users[i]);
            LGMUser user = LGApplication.app().storage().userFind(userId);
            if (i > 0)
            {
                message += ", ";
            }
            message += user.m_nick;
        }
        message += "</b> выиграли турнир";
        tournamentInfoDesc.text = message;
        tournamentInfoTitle.text = "Результаты турнира";
        tournamentInfo.SetActive(true);
        Debug.Log("#########################################");
    }

    /// <summary>
    /// Прилетает приглашение турнира
    /// </summary>
    /// <param name="e"></param>
    private void onTournamentInvite(LGEvent e)
    {
        Debug.Log("############## onTournamentInvite ##############");
        if (e.m_error > 0)
        {
            return;
        }

        Debug.ClearDeveloperConsole();
        // Re-enables the buttons that a previous ButtonAccept disabled.
        bAccept.interactable = true;
        bDecine.interactable = true;
        tournamentOrder.SetActive(true);
        // Starts the 30-second auto-accept countdown that Update runs.
        counter = 30f;
        startTimer = true;
        var srq = (LGSessionRequest)(e.m_data);
        var cmd = srq.cmd();

        Debug.Log(cmd.toPrettyString());

        tournamentId = cmd.attrInt("order.tournament");
        orderId = cmd.attrInt("order.id");
        int points = cmd.attrInt("order.table.convention.chpr");
        int cons = cmd.attrInt("order.table.convention.chcn");
        string handle = cmd.attrStr("order.table.handle");

        string[] usersStr = cmd.attrStr("order.table.users").Split(',');

        // Destroy takes effect at the end of the frame, so childCount stays the same during this
        // loop and every old row is removed; the new rows are added alongside them until then.
        for (int i = 0; i < content.childCount; ++i)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        // Ids are compared as strings, so each entry of order.table.users must match this ToString
        // form exactly, with no spaces around the commas.
        string me = LGApplication.app().storage().me().m_id.ToString();
        for (int i = 0; i < usersStr.Length; ++i)
        {
            GameObject newplayer = Instantiate<GameObject>(playerPrefab);
            if (usersStr[i] == me)
            {
                // Only the local user's row is kept; if the local id is missing from the list,
                // playerOrder keeps its earlier value.
                playerOrder = newplayer.GetComponent<TournamentPlayerOrder>();
            }
            newplayer.name = "Player_" + usersStr[i];
            newplayer.GetComponent<TournamentPlayerOrder>().Init(usersStr[i]);
            // SetParent keeps the world transform by default, so scale and local position are
            // reset after parenting.
            newplayer.transform.SetParent(content);
            newplayer.transform.localScale = Vector3.one;
            newplayer.transform.localPosition = Vector3.zero;
        }
        GetTournamentInfo(tournamentId);

        Debug.Log("#########################################");
    }

    public void GetTournamentInfo(int id)
    {
        // The time query makes the URL change every second: id 7 at 14:05:09 requests the prefix
        // plus "7_details_ru.xml?time=14:05:09".
        LGApplication.app().session().urlSend(url + id + "_details_ru.xml?time="+ System.DateTime.Now.ToString("HH:mm:ss"), onTournamentInfo);
    }

    private void onTournamentInfo(LGEvent e)
    {
        Debug.Log("############# onTournamentInfo ###############");
        if (e.m_error > 0)
        {
            return;
        }
        var data = e.m_data as LGHttpData;
        var cmd = data.responseData();
        Debug.Log(cmd.toPrettyString());
        var t = cmd.node("tournament");
        var r = t.node("standings");
        // The tournament name arrives URL-escaped and is unescaped for display.
        tTournament.text = WWW.UnEscapeURL(t.attrStr("name"));
        tInfoTour.text = TournamentController.StaticDescr;
        // Standings hold groups, each with a num attribute and user children. The first group that
        // contains the local id sets tTour to "num из rounds", for example num 2 and rounds 5 give
        // "2 из 5", and the method then returns; if no group matches, tTour keeps its old text.
        for (int i =0 ; i < r.nodeCount(); ++i)
        {
            var p = r.node(i);
            Debug.Log(orderId + " i  " + p.toPrettyString());
            for (int j = 0; j < p.nodeCount(); ++j)
            {
                var us = p.node(j);
                int userId = us.attrInt("id");
                Debug.Log(j + " j - " + userId);
                if (userId != LGApplication.app().storage().me().m_id)
                {
                    continue;
                }
                string num = p.attrStr("num");
                string rounds = r.attrStr("rounds");
                tTour.text = num + " из " + rounds;
                return;
            }
        }
    }

    /// <summary>
    /// Called by the button and by the countdown; both buttons are disabled first, so a second
    /// accept cannot be sent until the next invite re-enables them.
    /// </summary>
    public void ButtonAccept()
    {
        bAccept.interactable = false;
        bDecine.interactable = false;
        startTimer = false;
        // Removes the countdown number from the label.
        acceptText.text = "Согласиться";
        var msg = LGData.lgData("data");

        msg.nodeAdd("user");
        msg.attrAdd("user.key", LGApplication.app().session().key());
        msg.attrAdd("user.cm", "gameinvite");

        msg.nodeAdd("order");
        msg.attrAdd("order.id", orderId);
        msg.attrAdd("order.uid", LGApplication.app().storage().me().m_id);
        msg.attrAdd("order.action", "accept");
        msg.attrAdd("order.tournament_id", tournamentId);

        LGApplication.app().session().urlSend(actionUrl, msg, onAccept);
    }

    /// <summary>
    /// Carries the same order fields as an accept, but with cm gamestart, and its response goes to
    /// onGameStart.
    /// </summary>
    private void sendGameBegin()
    {
        var msg = LGData.lgData("data");

        msg.nodeAdd("user");
        msg.attrAdd("user.key", LGApplication.app().session().key());
        msg.attrAdd("user.cm", "gamestart");

        msg.nodeAdd("order");
        msg.attrAdd("order.id", orderId);
        msg.attrAdd("order.uid", LGApplication.app().storage().me().m_id);
        msg.attrAdd("order.action", "accept");
        msg.attrAdd("order.tournament_id", tournamentId);

        LGApplication.app().session().urlSend(actionUrl, msg, onGameStart);
    }

    private void onGameStart(LGEvent e)
    {
        Debug.Log("############## onGameStart ##############");
        // Hides the confirm panel whatever the response's error code.
        MenuScript.instance.confirmPanel.SetActive(false);
        Debug.Log("#########################################");
    }

    /// <summary>
    /// Unlike ButtonAccept, this leaves both buttons enabled and the label showing its last
    /// countdown value.
    /// </summary>
    public void ButtonCancel()
    {
        startTimer = false;
        var msg = LGData.lgData("data");

        msg.nodeAdd("user");
        msg.attrAdd("user.key", LGApplication.app().session().key());
        msg.attrAdd("user.cm", "gameinvite");

        msg.nodeAdd("order");
        msg.attrAdd("order.id", orderId);
        msg.attrAdd("order.uid", LGApplication.app().storage().me().m_id);
        msg.attrAdd("order.action", "decline");
        msg.attrAdd("order.tournament_id", tournamentId);

        LGApplication.app().session().urlSend(actionUrl, msg, onDecline);
    }

    private void onAccept(LGEvent e)
    {
        Debug.Log("############## onAccept ##############");
        if (e.m_error > 0)
        {
            return;
        }
        // The server response changes nothing on screen when no local row was found in the invite.
        if (playerOrder == null)
        {
            return;
        }
        playerOrder.ready.SetActive(true);
        playerOrder.loader.SetActive(false);

        Debug.Log("#########################################");
    }

    private void onDecline(LGEvent e)
    {
        Debug.Log("############## onAccept ##############");
        if (e.m_error > 0)
        {
            return;
        }
        if (playerOrder == null)
        {
            return;
        }
        // A successful decline closes the order panel; after an accept the panel stays open until
        // onTableJoin hides it.
        tournamentOrder.SetActive(false);
        playerOrder.ready.SetActive(true);
        playerOrder.loader.SetActive(false);

        Debug.Log("#########################################");
    }

    private void OnDestroy()
    {
        // Removes every subscription registered with this as owner, the per-table game events
        // included.
        LGApplication.app().manager().eventUnsignAll(this);
    }
}
