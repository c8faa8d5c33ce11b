/*
 * Base model of a game table: it owns the list of places, the convention, an adapter helper and an
 * optional view. Most public event methods follow one order: each place (or the one place
 * concerned) is told first, then a protected virtual on-hook runs for subclasses, then the view if
 * one is set. The enter-as methods create the game, build places from a context and notify them.
 * The leave-as methods notify places, hook and view, and end with destroy. A delayed clear uses a
 * scheduled event named after this instance's guid.
 */
using System.Collections;
using System.Collections.Generic;

using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common.Data;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Place;


namespace SELSALIO.Game.Common
{
public class LGMGame : LGMActiveObject
{
  /// <summary>
  /// Per-instance number taken from the shared counter below; it keeps each game's delayed-clear
  /// event name distinct.
  /// </summary>
  private int m_guid = 0;
  /// <summary>
  /// Shared by all instances and incremented on each construction, so the first game gets guid 1.
  /// </summary>
  public static int g_gameGuid = 0;
  public LGGameBase            m_adapterHelper;
  /// <summary>
  /// Optional; every forwarding call checks it for null before use.
  /// </summary>
  public ILGVGame              m_view;
  public LGMGameConvention     m_convention;
  /// <summary>
  /// placeById and placeOrder treat index n-1 as the place with id n.
  /// </summary>
  public List<LGMGamePlace>    m_places = new List<LGMGamePlace>();
public LGMGame()
{
  m_guid = ++g_gameGuid;
}

public int gameId()
{
  return m_adapterHelper.gameId();
}

public int userCount()
{
  // Counts places that have a user, so empty seats are left out.
  int c = 0;
  foreach(LGMGamePlace p in m_places)
  {
    if(p.m_user!=null) c++;
  }
  
  return c;
}

/// <summary>
/// The current user's own place becomes an LGMGamePlaceMy and the others a plain LGMGamePlace.
/// Subclasses may override this to make their own place type. The result is linked back to this
/// game in every case.
/// </summary>
public virtual LGMGamePlace placeNew(LGMPlace place)
{
  LGMGamePlace gplace;
  if(place != null) {
    if(place.isMyPlace()) {
      gplace = new LGMGamePlaceMy(place.m_id, place, place.m_user);
    }
    else {
      gplace = new LGMGamePlace(place.m_id, place, place.m_user);
    }
  }
  else {//for testing only
    gplace = new LGMGamePlace(0, place, null);
  }//else
  
  {
  gplace.m_game  = this;
  }
  return gplace;
}

public int placeCount()
{
  return m_places.Count;
}

//NOTE! id==[1, placeCount]!!
public LGMGamePlace placeById(int pid)
{
    // No range check: an id of 0 or above placeCount() makes the List indexer throw
    // ArgumentOutOfRangeException.
    return m_places[pid-1] as LGMGamePlace;
}

public LGMGamePlace placeByUserId(int uid)
{
  // Returns the first place whose user has this id. When none matches it logs a message and
  // returns null.
  foreach(LGMGamePlace p in m_places)
  {
    if(p.m_user != null && p.m_user.m_id == uid)
    {
      return p;
    }
  }
  logMsg("Player with ID "+uid+" NOT FOUND!!!");
  return null;
}

public void printPlacesAndUserIds()
{
    logMsg("Places at the table now are:");
    foreach(LGMGamePlace p in m_places)
    {
        if(p.m_user!=null)
        {
            logMsg("Place with id = "+p.m_id+ " is occupied by user = " 
                + p.m_user.m_id + " and his score is " + p.m_scoreGame);
        }
        else
        {
            logMsg("Place with id = "+p.m_id+ " is empty and his score is " 
                + p.m_scoreGame);
        }
    }
}
public LGMGamePlace placeAt(int i)
{
  // Only indices at or past the end return null.
  if(i>=m_places.Count) return null;
  return m_places[i] as LGMGamePlace;
}

public LGMGamePlace placeMy()
{
  foreach(LGMGamePlace p in m_places)
  {
    // Gives null when no place belongs to the current user.
    if(p.isMyPlace()) return p;
  }
  
  return null;
}

public void create()
{
  onCreate();
}

protected override bool onCreate()
{
  return true;
}

/// <summary>
/// Places are destroyed and the list is emptied before the hook and the view run. Event
/// subscriptions for this object are dropped last.
/// </summary>
public void destroy()
{
  foreach(LGMGamePlace place in m_places)
  {
    place.destroy();
  }
  
  m_places.Clear();

  onDestroy();
  
  if(m_view != null) m_view.destroy();
  
//эта команда не должно быть здесь но иначе в обычной новой игре сообшения от стола не приходят
  LGApplication.app().manager().eventUnsignAll(this);
}

protected override void onDestroy()
{
}

/// <summary>
/// Cancels any pending delayed clear, then runs onClear right away.
/// </summary>
public void clear()
{
  string sname      = "LGMGame"+m_guid+"::clear:delay";
  eventUnsign(sname, new System.Action<LGEvent>(this.onClearSchedule));
  eventUnschedule(sname);
  
  onClear();
}

/// <summary>
/// Any earlier scheduled clear is cancelled first, so only the latest delay is in effect. The delay
/// is converted from seconds to milliseconds, so 1.5 gives 1500. When the handler fires it calls
/// clear(), which removes the subscription.
/// </summary>
public void clear(float delay)
{
  string sname      = "LGMGame"+m_guid+"::clear:delay";
  eventUnsign(sname, new System.Action<LGEvent>(this.onClearSchedule));
  eventUnschedule(sname);
  
  eventSign(sname, new System.Action<LGEvent>(this.onClearSchedule));
  eventSchedule(sname, 1, 1, (long)(delay*1000), this);
}


protected virtual void onClearSchedule(LGEvent e)
{
  clear();
}

protected virtual void onClear()
{
}
//***
public void context(LGMGameContext context)
{
  {//update place.context
  // One game place is built per table place, in table order, and appended to m_places.
  for(int i=0; i<context.m_table.m_places.Count; i++)
  {
    LGMPlace place      = context.m_table.place(i);    
    LGMGamePlace gplace = placeNew(place);
    
    m_places.Add(gplace);
  }
  
  // Places are created only after all of them are in the list, so each create sees the full table.
  foreach(LGMGamePlace p in m_places)
  {
    p.create();
  }
  }

  onContext(context);
  
  if(m_view != null) m_view.context(context);
}

 protected virtual void onContext(LGMGameContext context)
{
}
//***
public void enterAsCreator(LGMGameContext c)
{
  // Order matters: create, then build places from the context, then let each place enter, then the
  // hook and the view.
  create();
  context(c);
  
  foreach(LGMGamePlace p in m_places)
  {
    p.enterAsCreator();
  }
  
  onEnterAsCreator(c);
  
  if(m_view != null) m_view.enterAsCreator();
}

 protected virtual void onEnterAsCreator(LGMGameContext c)
{
}

public void leaveAsCreator()
{
  foreach(LGMGamePlace p in m_places)
  {
    p.leaveAsCreator();
  }
  
  onLeaveAsCreator();
  
  if(m_view != null) m_view.leaveAsCreator();
  
  // destroy runs last, so the places and the view get their leave calls while they still exist.
  destroy();
}

 protected virtual void onLeaveAsCreator()
{
}
//***
public void enterAsWaiter(LGMGameContext c)
{
  create();
  context(c);
  
  foreach(LGMGamePlace p in m_places)
  {
    p.enterAsWaiter();
  }
  
  // When the convention's balance check passes, every seat without a user becomes joinable for
  // this waiter.
  if(m_convention.checkBalance())//not register, not qualis, so balance is OK
  {
    foreach(LGMGamePlace p in m_places){
      if(p.m_user==null) p.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmptyJoin;
    }
  }

  onEnterAsWaiter(c);
  
  if(m_view != null) m_view.enterAsWaiter();
}

 protected virtual void onEnterAsWaiter(LGMGameContext c)
{
}

public void leaveAsWaiter()
{
  foreach(LGMGamePlace p in m_places)
  {
    p.leaveAsWaiter();
  }
  
  onLeaveAsWaiter();
  
  if(m_view != null) m_view.leaveAsWaiter();
  
  destroy();
}

 protected virtual void onLeaveAsWaiter()
{
}
//***
public void enterAsPlayer(LGMGameContext c)
{
  create();
  context(c);
  
  foreach(LGMGamePlace p in m_places)
  {
    p.enterAsPlayer();
  }
  
  onEnterAsPlayer(c);
  
  if(m_view != null) m_view.enterAsPlayer();
}

 protected virtual void onEnterAsPlayer(LGMGameContext c)
{
}

public void leaveAsPlayer()
{
  foreach(LGMGamePlace p in m_places)
  {
    p.leaveAsPlayer();
  }
  
  onLeaveAsPlayer();
  
  if(m_view != null) m_view.leaveAsPlayer();
  
  destroy();
}

 protected virtual void onLeaveAsPlayer()
{
}
//***
public void enterAsWatcher(LGMGameContext c)
{
  if(m_view != null) m_view.enterAsWatcher();//placeMy is null, can't call LGMGame.create()

  create();  
  context(c);
    
  foreach(LGMGamePlace p in m_places)
  {
    p.enterAsWatcher();
  }
  
  onEnterAsWatcher(c);

  // Unlike the other enter paths, the view is told first and created last, after the places exist.
  if(m_view != null) m_view.create();
}

 protected virtual void onEnterAsWatcher(LGMGameContext c)
{
}

public void leaveAsWatcher()
{
  foreach(LGMGamePlace p in m_places)
  {
    p.leaveAsWatcher();
  }
  
  onLeaveAsWatcher();
  
  if(m_view != null) m_view.leaveAsWatcher();
  
  destroy();
}

 protected virtual void onLeaveAsWatcher()
{
}
//***
public void waiterEnter(LGMGameUser user)
{
  onWaiterEnter(user);
  
  if(m_view != null) m_view.waiterEnter(user);
}

 protected virtual void onWaiterEnter(LGMGameUser user)
{
}

public void waiterLeave(LGMGameUser user)
{
  onWaiterLeave(user);
  
  if(m_view != null) m_view.waiterLeave(user);
}

 protected virtual void onWaiterLeave(LGMGameUser user)
{
}
//***
public void playerEnter(LGMGameUser user, LGMGamePlace place)
{
  place.playerEnter(user);
  
  onPlayerEnter(user, place);
  
  if(m_view != null) m_view.playerEnter(user, place);
}

 protected virtual void onPlayerEnter(LGMGameUser user, LGMGamePlace place)
{
}

public void playerLeave(LGMGameUser user, LGMGamePlace place)
{
  place.playerLeave(user);
  
  onPlayerLeave(user, place);
  
  if(m_view != null) m_view.playerLeave(user, place);
}

 protected virtual void onPlayerLeave(LGMGameUser user, LGMGamePlace place)
{
}
//***
public void watcherEnter(LGMGameUser user)
{
  onWatcherEnter(user);
  
  if(m_view != null) m_view.watcherEnter(user);
}

 protected virtual void onWatcherEnter(LGMGameUser user)
{
}

public void watcherLeave(LGMGameUser user)
{
  onWatcherLeave(user);
  
  if(m_view != null) m_view.watcherLeave(user);
}

 protected virtual void onWatcherLeave(LGMGameUser user)
{
}
//***
public void placeOrder(Dictionary<int, int> order)
{
  // A null order skips reordering, but the hook and the view are still called.
  if(order!=null)
  {
    // Works on a copy, so placeById in the loop still reads the old order while slots in the copy
    // are overwritten.
    ArrayList places    = new ArrayList(m_places);
    foreach(int uid in order.Keys)
    {
      // Each key is looked up as a place id and its value is a 1-based target slot. For example,
      // with two places, {1:2, 2:1} puts old place 2 first and old place 1 second.
      int pos           = order[uid];
      int id            = uid;
      LGMGamePlace p    = placeById(id);
      
      places[pos-1]     = p;
    }

    m_places.Clear();    
    // Reset so the value stays 0 when no place belongs to the current user after renumbering.
    m_adapterHelper.m_myPlace = 0;
    for(int i=0; i<places.Count; i++)
    {
      LGMGamePlace place    = places[i] as LGMGamePlace;
      // Ids are renumbered from the new positions, which keeps id n at index n-1.
      place.m_id            = i+1;
      m_places.Add(place);
      if(place.isMyPlace()) m_adapterHelper.m_myPlace = place.m_id;
    }
  }
  
  onPlaceOrder(order);
  
  if(m_view != null) m_view.placeOrder(order);
}

 protected virtual void onPlaceOrder(Dictionary<int, int> order)
{
}
//***
public void gameBeginOffer()
{
  foreach(LGMGamePlace p in m_places)
  {
    p.gameBeginOffer();
  }
  
  onGameBeginOffer();
  
  if(m_view != null) m_view.gameBeginOffer();
}

 protected virtual void onGameBeginOffer()
{
}
//***
public void gameBeginVote(LGMGamePlace place, bool vote)
{
  place.gameBeginVote(vote);
  
  onGameBeginVote(place, vote);
  
  if(m_view != null) m_view.gameBeginVote(place, vote);
}

 protected virtual void onGameBeginVote(LGMGamePlace place, bool vote)
{
}
//***
public void gameBegin(bool begin)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.gameBegin(begin);
  }
  
  onGameBegin(begin);
  
  if(m_view != null) m_view.gameBegin(begin);
}

 protected virtual void onGameBegin(bool begin)
{
}
//***
public void gameEnd(LGMGameResult result)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.gameEnd();
  }
  
  onGameEnd(result);
  
  if(m_view != null) m_view.gameEnd(result);
}

 protected virtual void onGameEnd(LGMGameResult result)
{
}

public bool isGameRun()
{
  return m_adapterHelper.isGameRun();
}
//***
public void roundBeginOffer()
{
  foreach(LGMGamePlace p in m_places)
  {
    p.roundBeginOffer();
  }

  onRoundBeginOffer();
  
  if(m_view != null) m_view.roundBeginOffer();
}

 protected virtual void onRoundBeginOffer()
{
}
//***
public void roundBeginVote(LGMGamePlace place, bool vote)
{
  place.roundBeginVote(vote);
  
  onRoundBeginVote(place, vote);
  
  if(m_view != null) m_view.roundBeginVote(place, vote);
}

 protected virtual void onRoundBeginVote(LGMGamePlace place, bool vote)
{
}
//***
public void roundBegin(bool begin)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.roundBegin(begin);
  }
  

  onRoundBegin(begin);
  
  if(m_view != null) m_view.roundBegin(begin);
}

 protected virtual void onRoundBegin(bool begin)
{
}
//***
public void roundEnd(LGMGameRoundResult result)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.roundEnd();
  }
  
  onRoundEnd(result);
  
  if(m_view != null) m_view.roundEnd(result);
}

 protected virtual void onRoundEnd(LGMGameRoundResult result)
{
}

public bool isRoundRun()
{
  return m_adapterHelper.isRoundRun();
}
//***
public void surrenderOffer()
{
  foreach(LGMGamePlace p in m_places)
  {
    p.surrenderOffer();
  }
  
  onSurrenderOffer();
  
  if(m_view != null) m_view.surrenderOffer();
}

 protected virtual void onSurrenderOffer()
{
}
//***
public void surrenderVote(LGMGamePlace place, bool vote)
{
  place.surrenderVote(vote);
  
  onSurrenderVote(place, vote);
  
  if(m_view != null) m_view.surrenderVote(place, vote);
}

 protected virtual void onSurrenderVote(LGMGamePlace place, bool vote)
{
}
//***
public void surrender(bool surrender)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.surrender(surrender);
  }
  
  onSurrender(surrender);
  
  if(m_view != null) m_view.surrender(surrender);
}

 protected virtual void onSurrender(bool surrender)
{
}
//***
public void drawOffer(bool offer)
{
  // The offer flag reaches only the view; places and the hook are called without it.
  foreach(LGMGamePlace p in m_places)
  {
    p.drawOffer();
  }
  
  onDrawOffer();
  
  if(m_view != null) m_view.drawOffer(offer);
}

 protected virtual void onDrawOffer()
{
}
//***
public void drawVote(LGMGamePlace place, bool vote)
{
  place.drawVote(vote);
  
  onDrawVote(place, vote);
  
  if(m_view != null) m_view.drawVote(place, vote);
}

 protected virtual void onDrawVote(LGMGamePlace place, bool vote)
{
}
//***
public void draw(bool draw)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.draw(draw);
  }
  
  onDraw(draw);
  
  if(m_view != null) m_view.draw(draw);
}

 protected virtual void onDraw(bool draw)
{
}
//***
public void turnOffers(ArrayList places)
{
  // Every place refreshes its timer. Places in the list get turnOffer(), and the others get the
  // whole list so they know who is moving.
  foreach(LGMGamePlace p in m_places)
  {
    p.timerUpdate();
    if(places.Contains(p))
    {
      p.turnOffer();
    }
    else
    {
      p.turnOffers(places);
    }
  }
  
  onTurnOffers(places);
  
  if(m_view != null) m_view.turnOffers(places);
}

 protected virtual void onTurnOffers(ArrayList places)
{
}
//***
public void turnOffer(LGMGamePlace place)
{
  // The moving place is matched by id, not by reference. It gets turnOffer(), and each other place
  // is told which place is moving.
  foreach(LGMGamePlace p in m_places)
  {
    p.timerUpdate();
    if(p.m_id == place.m_id)
    {
      p.turnOffer();
    }
    else
    {
      p.turnOffer(place);
    }
  }
  
  onTurnOffer(place);
  
  if(m_view != null) m_view.turnOffer(place);
}

 protected virtual void onTurnOffer(LGMGamePlace place)
{
}
//***
public void turnOfferCancel(bool cancel, LGMGamePlace place)
{
  // Only timers are refreshed and the hook called; places and the view get no cancel call here.
  foreach(LGMGamePlace p in m_places)
  {
    p.timerUpdate();
  }
  
  onTurnOfferCancel(cancel, place);
}

 protected virtual void onTurnOfferCancel(bool cancel, LGMGamePlace place)
{
}
//***
public void turnMake(bool make)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.timerUpdate();
    p.turnMake(make);
  }
  
  onTurnMake(make);
  
  if(m_view != null) m_view.turnMake(make);
}

 protected virtual void onTurnMake(bool make)
{
}
//***
public void turnMake(bool make, LGMGamePlace place)
{
  // The acting place gets turnMake(make); every other place also receives the acting place.
  foreach(LGMGamePlace p in m_places)
  {
    p.timerUpdate();
    if(p.m_id == place.m_id)
    {
      p.turnMake(make);
    }
    else
    {
      p.turnMake(make, place);
    }
  }
  
  onTurnMake(make, place);
  
  if(m_view != null) m_view.turnMake(make, place);
}

 protected virtual void onTurnMake(bool make, LGMGamePlace place)
{
}
//***

public bool canEnter()
{
  // True only when the join type is 2 or the user is a waiter, no game is running, and the balance
  // check passes. For example, a waiter at an idle table with enough balance may enter.
  return (m_adapterHelper.m_joinType == 2 
            || m_adapterHelper.m_waiter)
          && !isGameRun()
          && m_convention.checkBalance()
          ;
}

public void receive(LGMError error, LGData data)
{
  // Unlike the other forwarding methods, the hook runs before the places and the view. The error
  // goes only to the hook.
  onReceive(error, data);
  
  foreach(LGMGamePlace p in m_places)
  {
    p.receive(data);
  }
  
  if(m_view != null) m_view.receive(data);
}

 protected virtual void onReceive(LGMError error, LGData data)
{
}

public void turnTimeIsUpForPlace(LGMGamePlace place)
{
  place.turnTimeIsUpForPlace();
  
  onTurnTimeIsUpForPlace(place);
  
  if(m_view != null) m_view.turnTimeIsUpForPlace(place);
}

 protected virtual void onTurnTimeIsUpForPlace(LGMGamePlace place)
{
}

public void gameTimeIsUpForPlace(LGMGamePlace place)
{
  place.gameTimeIsUpForPlace();
  
  onGameTimeIsUpForPlace(place);
  
  if(m_view != null) m_view.gameTimeIsUpForPlace(place);
}

 protected virtual void onGameTimeIsUpForPlace(LGMGamePlace place)
{
}
//***

public void votingStarted(string subject)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.votingStarted(subject);
  }
  
  onVotingStarted(subject);
  
  if(m_view != null) m_view.votingStarted(subject);
}

 protected virtual void onVotingStarted(string subject)
{
}
//***
public void votingAccept(string subject, LGMGamePlace place)
{
  place.votingAccept(subject);
  
  onVotingAccept(subject, place);
  
  if(m_view != null) m_view.votingAccept(subject, place);
}

 protected virtual void onVotingAccept(string subject, LGMGamePlace place)
{
}

public void votingSuccessful(string subject)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.votingSuccessful(subject);
  }
  
  onVotingSuccessful(subject);
  
  if(m_view != null) m_view.votingSuccessful(subject);
}
 protected virtual void onVotingSuccessful(string subject)
{
}

public void votingFailed(string subject)
{
  foreach(LGMGamePlace p in m_places)
  {
    p.votingFailed(subject);
  }
  
  onVotingFailed(subject);
  
  if(m_view != null) m_view.votingFailed(subject);
}

 protected virtual void onVotingFailed(string subject)
{
}

public void saveRecoverData(LGMError error, int sid)
{
  // Saving, random and shuffle results go only to the hook, not to places or the view.
  onSaveRecoverData(error, sid);
}

 protected virtual void onSaveRecoverData(LGMError error, int sid)
{
}

//Для LGVGame
public void loadRecoverData(LGMError error, LGData data, bool immediate)
{
  // Places rebuild their own state before the game hook and the view see the same data.
  foreach(LGMGamePlace p in m_places)
  {
    p.loadRecoverData(data, immediate);
  }
  
  onLoadRecoverData(error, data, immediate);
  
  if(m_view != null) m_view.loadRecoverData(data, immediate);
}

 protected virtual void onLoadRecoverData(LGMError error, LGData data, bool immediate)
{
}

public void random(LGMError error, string data)
{
  onRandom(error, data);
}

 protected virtual void onRandom(LGMError error, string data)
{
}

public void shuffle(LGMError error, string data)
{
  onShuffle(error, data);
}

 protected virtual void onShuffle(LGMError error, string data)
{
}

//Consts for Model
public int getWinForPlace(LGMGamePlace place)
{
  return onGetWinForPlace(place);
}
 /// <summary>
 /// The base game reports 0 unless a subclass overrides this.
 /// </summary>
 protected virtual int onGetWinForPlace(LGMGamePlace place)
{
  return 0;
}

public int getWinPointsForPlace(LGMGamePlace place)
{
  return onGetWinPointsForPlace(place);
}
 protected virtual int onGetWinPointsForPlace(LGMGamePlace place)
{
  return 0;
}

/// <summary>
/// These send hooks are empty. The non-virtual ones can only be hidden by a subclass; the surrender
/// and draw ones are virtual and can be overridden.
/// </summary>
public void onSendGameEndBefore()
{
}
public void onSendGameEndAfter()
{
}

public void onSendRoundEndBefore()
{
}
public void onSendRoundEndAfter()
{
}

public virtual void onSendSurrenderBefore(LGMGamePlace place)
{
}
public virtual void onSendSurrenderAfter(LGMGamePlace place)
{
}

public virtual void onSendDrawBefore()
{
}
public virtual void onSendDrawAfter()
{
}

public void onSendPlayerDropBefore(LGMGamePlace place)
{
}
public void onSendPlayerDropAfter(LGMGamePlace place)
{
}

public void onSendPlaceDropBefore(LGMGamePlace place)
{
}
public void onSendPlaceDropAfter(LGMGamePlace place)
{
}

public void onSendMissBefore(LGMGamePlace place)
{
}
public void onSendMissAfter(LGMGamePlace place)
{
}

}//class
}
