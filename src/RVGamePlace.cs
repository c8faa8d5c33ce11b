/*
 * Acts as the view for one seat at the table and is linked both ways to its LGMGamePlace model.
 * create and onCreate connect the seat's hand and trick models to their view objects and read the
 * turn and game time limits. Lifecycle calls from the game (game and round begin or end, received
 * data, recovery) drive the glow animation, the round timer, touch input and the score display.
 * Most public methods only forward to a protected virtual hook of the same name so subclasses can
 * extend them. receive can call CancelTurn to pull this seat's cards back from the table into the
 * hand.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Card;
using System.Collections.Generic;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Bura.Place;
using System.Collections;
using SELSALIO.Game.Common;

public class RVGamePlace : MonoBehaviour, ILGVGamePlace {
    /// <summary>
    /// View used as the trick collection for this seat's model, assigned in onCreate.
    /// </summary>
    public RVCardTrick cardTrick;
    public ILGVGame m_game;
    public GameObject player;
    public RoundTimer timer;
    public RVScore aScore;
    public Animator glow;

    protected LGMGamePlace _m_model;
    private PlayerAvatar m_user;

    public bool spectator;
    public bool m_straight;

    /// <summary>
    /// Per-turn and per-game time limits copied from the game convention in onCreate and passed to
    /// timer.StartTimer in receive.
    /// </summary>
    private float timeTurn;
    private float timeGame;

    protected bool m_running = false;

    /// <summary>
    /// Resets the glow to the first frame of its animation and pauses it, so a seat starts without
    /// the turn highlight.
    /// </summary>
    void OnEnable()
    {
        glow.speed = 0;
        glow.Play("UserAnimation", 0, 0f);
    }

    /// <summary>
    /// Setting the model also points the model's m_view back at this place, keeping the link
    /// symmetric. Assigning null does not clear the old model's view, so destroy clears it
    /// explicitly first.
    /// </summary>
    public LGMGamePlace m_model
    {
        get { return _m_model; }
        set
        {
            _m_model = value;
            if (value != null && value.m_view != this)
                value.m_view = this;
        }
    }

    /// <summary>
    /// Order matters: the avatar must be fetched before playerEnter, which calls m_user.setUser.
    /// onCreate runs last and assumes the model is an LGMBuraPlace.
    /// </summary>
    public void create()
    {
        init();
        m_user = gameObject.GetComponent<PlayerAvatar>();

        if (m_model != null && m_model.m_user != null)
        {
            playerEnter();
        }
        else
        {
            update();
        }

        onCreate();
    }

    /// <summary>
    /// Links the hand model to the player's dealing component and the trick model to cardTrick. The
    /// seat named "Player_1" also supplies GameRevolver's own collection. The casts require the
    /// player object to carry an IDealCards component and the model to be an LGMBuraPlace.
    /// </summary>
    protected virtual void onCreate()
    {
        IDealCards cards = player.GetComponent<IDealCards>();

        ((m_model as LGMBuraPlace).m_hand.m_view) = cards as ILGVCardCollection;
        if (player.name == "Player_1") GameRevolver.instance.myCollection = cards as ILGVCardCollection;

        (m_model as LGMBuraPlace).m_trick.m_view = cardTrick;

        timeTurn = (GameRevolver.instance.m_model as LGMBura).m_convention.m_timeTurn;
        timeGame = (GameRevolver.instance.m_model as LGMBura).m_convention.m_timeGame;

        cards.SetPlace(m_model.m_id);
        cards.SetHand((m_model as LGMBuraPlace).m_hand);
    }

    /// <summary>
    /// Runs the subclass hook first, then drops all event subscriptions and scheduled calls for
    /// this object, unlinks the model and avatar, and hides the seat.
    /// </summary>
    public void destroy()
    {
        onDestroy();

        LGApplication.app().manager().eventUnsignAll(this);
        LGApplication.app().manager().eventUnscheduleAll(this);

        if (m_model != null)
        {
            m_model.m_view = null;
            m_model = null;
        }

        if (m_user != null)
        {
            m_user.destroy();
            m_user = null;
        }

        gameObject.SetActive(false);
    }

    protected virtual void onDestroy()
    {
    }

    public void clear()
    {
        onClear();
    }

    protected virtual void onClear()
    {
    }

    public void enterAsCreator()
    {
        onEnterAsCreator();
    }

    protected virtual void onEnterAsCreator()
    {
    }

    public void leaveAsCreator()
    {
        onLeaveAsCreator();
    }

    protected virtual void onLeaveAsCreator()
    {
    }

    public void enterAsWaiter()
    {
        onEnterAsWaiter();
    }

    protected virtual void onEnterAsWaiter()
    {
    }

    public void leaveAsWaiter()
    {
        onLeaveAsWaiter();
    }

    protected virtual void onLeaveAsWaiter()
    {
    }

    public void enterAsPlayer()
    {
        onEnterAsPlayer();
    }

    protected virtual void onEnterAsPlayer()
    {
    }

    public void leaveAsPlayer()
    {
        onLeaveAsPlayer();
    }

    protected virtual void onLeaveAsPlayer()
    {
    }

    public void enterAsWatcher()
    {
        onEnterAsWatcher();
    }

    protected virtual void onEnterAsWatcher()
    {
    }

    public void leaveAsWatcher()
    {
        onLeaveAsWatcher();
    }

    protected virtual void onLeaveAsWatcher()
    {
    }

    /// <summary>
    /// Requires m_user and m_model.m_user to be set; create calls it only when the model has a
    /// user.
    /// </summary>
    public void playerEnter()
    {
        m_user.setUser(m_model.m_user.m_user);

        update();
        onPlayerEnter();
    }

    protected virtual void onPlayerEnter()
    {
    }

    public void playerLeave()
    {
        if (m_user)m_user.setUser(null);

        update();
        onPlayerLeave();
    }

    protected virtual void onPlayerLeave()
    {
    }

    public void gameBeginOffer()
    {
        update();
        onGameBeginOffer();
    }

    protected virtual void onGameBeginOffer()
    {
    }

    public void gameBeginVote(bool vote)
    {
        update();
        onGameBeginVote(vote);
    }

    protected virtual void onGameBeginVote(bool vote)
    {
    }

    /// <summary>
    /// A new game resets both the game and round scores and tells the timer that a game is
    /// starting.
    /// </summary>
    public void gameBegin(bool begin)
    {
        aScore.ResetGameScore();
        aScore.ResetScore();
        timer.newGame = true;

        update();
        onGameBegin(begin);
    }

    protected virtual void onGameBegin(bool begin)
    {
    }

    /// <summary>
    /// Pauses the glow at its first frame, stops the timer and disables the surrender button for
    /// the finished game.
    /// </summary>
    public void gameEnd()
    {
        glow.speed = 0;
        glow.Play("UserAnimation", 0, 0f);

        timer.StopTimer();

        update();
        onGameEnd();

        MenuScript.instance.bSurrender.interactable = false;
    }

    protected virtual void onGameEnd()
    {
    }

    public void roundBeginOffer()
    {
        update();
        onRoundBeginOffer();
    }

    protected virtual void onRoundBeginOffer()
    {
    }

    public void roundBeginVote(bool vote)
    {
        update();
        onRoundBeginVote(vote);
    }

    protected virtual void onRoundBeginVote(bool vote)
    {
    }

    public void roundBegin(bool begin)
    {
        update();
        onRoundBegin(begin);
    }

    /// <summary>
    /// Touch input is enabled at each round start and disabled again in roundEnd.
    /// </summary>
    protected virtual void onRoundBegin(bool begin)
    {
        TouchScript.instance.touchEnabled = true;
        aScore.ResetScore();
    }

    /// <summary>
    /// The model's game score is added to the display after the hook runs, once per finished round.
    /// </summary>
    public void roundEnd()
    {
        timer.StopTimer();
        TouchScript.instance.touchEnabled = false;

        update();
        onRoundEnd();
        aScore.AddRoundScore(m_model.m_scoreGame);
    }

    protected virtual void onRoundEnd()
    {
    }

    public void surrenderOffer()
    {
        onSurrenderOffer();
    }

    protected virtual void onSurrenderOffer()
    {
    }

    public void surrenderVote(bool vote)
    {
        onSurrenderVote(vote);
    }

    protected virtual void onSurrenderVote(bool vote)
    {
    }

    public void surrender(bool surrender)
    {
        onSurrender(surrender);
    }

    protected virtual void onSurrender(bool surrender)
    {
    }

    public void drawOffer()
    {
        onDrawOffer();
    }

    protected virtual void onDrawOffer()
    {
    }

    public void drawVote(bool vote)
    {
        onDrawVote(vote);
    }

    protected virtual void onDrawVote(bool vote)
    {
    }

    public void draw(bool draw)
    {
        onDraw(draw);
    }

    protected virtual void onDraw(bool draw)
    {
    }

    public void turnOffer()
    {
        onTurnOffer();
    }

    protected virtual void onTurnOffer()
    {
    }

    public void turnOffer(LGMGamePlace place)
    {
        onTurnOffer(place);
    }

    protected virtual void onTurnOffer(LGMGamePlace place)
    {
    }

    public void turnOffers(System.Collections.ArrayList places)
    {
        onTurnOffers(places);
    }

    protected virtual void onTurnOffers(System.Collections.ArrayList places)
    {
    }

    public void turnMake(bool make)
    {
        onTurnMake(make);
    }

    protected virtual void onTurnMake(bool make)
    {
    }

    public void turnMake(bool make, LGMGamePlace place)
    {
        onTurnMake(make, place);
    }

    protected virtual void onTurnMake(bool make, LGMGamePlace place)
    {
    }

    /// <summary>
    /// Returns false when there is no model, unlike isSelf, which requires a model.
    /// </summary>
    public bool isMyPlace()
    {
        return m_model != null ? m_model.isMyPlace() : false;
    }

    public void setScoreGame(int score)
    {
    }

    public void setScoreRound(int score)
    {
    }

    protected void init()
    {
    }

    public bool isSelf()
    {
        return m_model.isMyPlace();
    }

    private void join()
    {
    }

    public void update()
    {
    }

    public void setState(LGMGamePlace.LGMGamePlaceState state, LGMGamePlace.LGMGamePlaceLight light)
    {
    }

    /// <summary>
    /// Handles a data packet for this seat. When the packet's 0-based "player" plus 1 equals this
    /// seat's id and the game's m_gameInfo flag is still false, the flag is set and the local
    /// non-watcher seat cancels its turn. For example, "player" 1 targets the seat with id 2. The
    /// flag makes this happen once until something clears it.
    /// </summary>
    public void receive(LGData data)
    {
        if (data.attrInt("player") + 1 == m_model.m_id && !(m_model.m_game as LGMBura).m_gameInfo)
        {
            if (Debug.isDebugBuild) Debug.LogError("<B><color=red>CANCEL TURN</color></B>" + gameObject.name);
            (GameRevolver.instance.m_model as LGMBura).m_gameInfo = true;
            if (!GameController.isWatcher && m_model.m_id == GameRevolver.instance.m_model.placeMy().m_id)
            {
                CancelTurn();
            }
        }

        onReceive(data);

        print("<B>DATA FOR PLACE :</B>" + data.name());

        // Setting timer
        if (data.name() == "TimerSet")
        {
            if (m_model.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive)
            {
                glow.speed = 1;
                glow.Play("UserAnimation");
                timer.SetTimer(m_model.m_place, true);
            }
            else
            {
                glow.Play("Init");
                timer.SetTimer(m_model.m_place, false);
            }
        }

        else
        {
            // Any other packet restarts timing. An active seat glows and starts a fresh turn and
            // game countdown, and the local player's seat also runs DropCheck. An inactive seat
            // shows the idle animation.
            timer.StopTimer();

            if (m_model.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive)
            {
                if (!GameController.isWatcher && m_model.m_id == GameRevolver.instance.m_model.placeMy().m_id)
                {
                    TouchScript.instance.DropCheck();
                }

                glow.speed = 1;
                glow.Play("UserAnimation");
                timer.StartTimer(timeTurn, timeGame);
            }
            else
            {
                glow.Play("Init");
                Debug.Log((GameRevolver.instance.m_model as LGMBura).m_field.cardCount());

                // When it is the local player's turn and the field has no cards, CheckMax is run
                // after a one-second delay.
                if (!GameController.isWatcher && GameRevolver.instance.IsMyTurn() && (GameRevolver.instance.m_model as LGMBura).m_field.cardCount() == 0)
                {
                    StartCoroutine(CheckMax());
                }
            }
        }

        // Every packet ends by adding the model's current round score to the display.
        aScore.AddScore(m_model.m_scoreRound);
    }

    IEnumerator CheckMax()
    {
        yield return new WaitForSeconds(1f);
        TouchScript.instance.CheckMax();
    }

    protected virtual void onReceive(LGData data)
    {
    }

    public void turnTimeIsUpForPlace()
    {
        onTurnTimeIsUpForPlace();
    }

    protected virtual void onTurnTimeIsUpForPlace()
    {
    }

    public void gameTimeIsUpForPlace()
    {
        onGameTimeIsUpForPlace();
    }

    protected virtual void onGameTimeIsUpForPlace()
    {
    }

    public void votingStarted(string subject)
    {
        onVotingStarted(subject);
    }

    protected virtual void onVotingStarted(string subject)
    {
    }

    public void votingAccept(string subject)
    {
        onVotingAccept(subject);
    }

    protected virtual void onVotingAccept(string subject)
    {
    }

    public void votingSuccessful(string subject)
    {
        onVotingSuccessful(subject);
    }

    protected virtual void onVotingSuccessful(string subject)
    {
    }

    public void votingFailed(string subject)
    {
        onVotingFailed(subject);
    }

    protected virtual void onVotingFailed(string subject)
    {
    }

    public void loadRecoverData(LGData data, bool immediate)
    {
        onLoadRecoverData(data, immediate);
    }

    /// <summary>
    /// Stops the timer at once and hides the seat half a second later.
    /// </summary>
    public void Destroy()
    {
        StartCoroutine(Quit());
    }

    System.Collections.IEnumerator Quit()
    {
        timer.StopTimer();
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns to this seat's hand every card lying in DeckController's child slots whose id is in
    /// the model hand. Card object names must start with a numeric id followed by '_', because
    /// int.Parse throws otherwise. Afterwards it repositions the hand, marks m_gameInfo as set and
    /// runs DropCheck.
    /// </summary>
    public void CancelTurn()
    {
        Debug.Log("<color=red>CancelTurn from RV GamePlace</color> " + gameObject.name);

        IDealCards cards = player.GetComponent<IDealCards>();
        List<LGMCard> hand = (m_model as LGMBuraPlace).m_hand.cards();

        // Убираем все карты из баланса
        for (int j = 0; j < DeckController.instance.transform.childCount; j++)
        {
            if (DeckController.instance.transform.GetChild(j).childCount > 0)
                for (int k = 0; k < DeckController.instance.transform.GetChild(j).childCount; k++)
                {
                    Transform balanceCard = DeckController.instance.transform.GetChild(j).GetChild(k);

                    string[] name = balanceCard.name.Split(new char[]{ '_' });

                    int id = int.Parse(name[0]);


                    // A card object can match at most one hand entry when hand ids are distinct,
                    // so each matching object is added back once.
                    foreach (LGMCard c in hand)
                    {
                        if (c.m_id == id)
                        {
                            StartCoroutine(cards.AddCard(balanceCard));
                        }
                    }
                }
        }

        cards.RepositionAllCards();
        (GameRevolver.instance.m_model as LGMBura).m_gameInfo = true;
        TouchScript.instance.DropCheck();
    }

    /// <summary>
    /// Rebuilds the hand view from recovered model data. It resets the card counter, links each
    /// hand card with its scene object from MixCards both ways, adds them to the hand, repositions
    /// them and then restores the game score display.
    /// </summary>
    protected virtual void onLoadRecoverData(LGData data, bool immediate)
    {
        List<LGMCard> hand = (m_model as LGMBuraPlace).m_hand.cards();

        gameObject.SetActive(true);

        IDealCards cards = player.GetComponent<IDealCards>();
        cards.ResetCardCount();

        foreach (LGMCard c in hand)
        {
            Transform item = null;
            // TryGetValue leaves item null when no scene object exists for this card id, and the
            // model is then not linked to any view.
            MixCards.instance.cards.TryGetValue(c.m_id, out item);

            if (item != null)
            {
                CardController crd = item.GetComponent<CardController>();
                c.m_view = crd;
                crd.m_model = c; 
            }

            StartCoroutine(cards.AddCard(item));
        }

        cards.RepositionAllCards();

        // само не добавляется t_t
        aScore.AddRoundScore(m_model.m_scoreGame);
    }
	}
