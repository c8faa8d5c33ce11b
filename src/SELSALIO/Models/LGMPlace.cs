/*
 * Holds one place's state: the user on it, a running flag, turn and game time limits with their
 * countdowns, and attached LGData. Countdowns are stored in thousandths of the public unit, so
 * whole values set through the properties can be lowered by finer deltas and read back truncated.
 * isMyPlace links the place to the local user by comparing user ids.
 */
using System.Xml.Serialization;
using SELSALIO.Common;

namespace SELSALIO.Models
{
  public class LGMPlace : LGMObject
  {
    public LGMPlace()
    {
      m_id = 0;
      m_user = null;
      m_running = false;
      m_turnTime = 0;
      m_currentTurnTime = 0;
      m_gameTime = 0;
      m_currentGameTime = 0;
      m_data = null;
    }

    public LGMPlace(int pid)
    {
      m_id = pid;
      m_user = null;
      m_running = false;
      m_turnTime = 0;
      m_currentTurnTime = 0;
      m_gameTime = 0;
      m_currentGameTime = 0;
      m_data = null;
    }

    public LGMPlace(int pid, LGMUser user)
    {
      m_id = pid;
      m_user = user;
      m_running = false;
      m_turnTime = 0;
      m_currentTurnTime = 0;
      m_gameTime = 0;
      m_currentGameTime = 0;
      m_data = null;
    }

    public LGMUser m_user;

    public bool m_running;
    public int m_turnTime;
    /// <summary>
    /// The public value is the backing field divided by 1000 with truncation; setting 30 stores
    /// 30000.
    /// </summary>
    public int m_currentTurnTime
    {
      get { return (int)_m_currentTurnTime / 1000; }
      set { _m_currentTurnTime = value * 1000L; }
    }
    public int m_gameTime;
    public int m_currentGameTime
    {
      get { return (int)_m_currentGameTime / 1000; }
      set { _m_currentGameTime = value * 1000L; }
    }

    private long _m_currentTurnTime;
    private long _m_currentGameTime;

    public LGData m_data;


    public void clear()
    {
      m_user = null;
      m_data = null;
      clearAllTimers();
    }

    public void setUpTurnTimerAndGameTimer(int turnTime, int gameTime)
    {
      m_turnTime = turnTime;
      m_currentTurnTime = turnTime;
      m_gameTime = gameTime;
      m_currentGameTime = gameTime;
    }

    public void setUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime)
    {
      m_currentTurnTime = turnTime;
      m_currentGameTime = gameTime;
    }

    /// <summary>
    /// delta is in the backing field's finer unit: from 30 (stored 30000), a delta of 250 leaves
    /// 29750, which reads as 29. A read below zero is reset to 0.
    /// </summary>
    public void reduceCurrentTurnTimer(int delta)
    {
      _m_currentTurnTime -= delta;
      if (m_currentTurnTime < 0)
      {
        m_currentTurnTime = 0;
      }
    }

    public void reduceCurrentGameTimer(int delta)
    {
      _m_currentGameTime -= delta;
      if (m_currentGameTime < 0)
      {
        m_currentGameTime = 0;
      }
    }

    public void clearAllTimers()
    {
      m_running = false;
      m_turnTime = 0;
      m_currentTurnTime = 0;
      m_gameTime = 0;
      m_currentGameTime = 0;
    }

    /// <summary>
    /// Unlike clearAllTimers, this keeps the configured m_turnTime and m_gameTime limits while
    /// stopping and zeroing the countdowns.
    /// </summary>
    public void clearCurrentTimers()
    {
      m_running = false;
      m_currentTurnTime = 0;
      m_currentGameTime = 0;
    }

    public bool isMyPlace()
    {
      // A place with no user never counts as the local user's.
      if (m_user == null) { return false; }
      return m_user.m_id == LGMUser.lgMe().m_id;
    }
  }
}
