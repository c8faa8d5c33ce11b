/*
 * Remembers the chosen bet state for each mars state, so switching mars states restores the bet
 * picked for each one.
 */
using UnityEngine;
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Models;

// the bet chosen is kept for each state of the mars filter
public class LGVFilterNardidBets : LGVFilterBets
{
    protected Hashtable m_betStates;

    public LGVFilterNardidBets(int[] bets) : base(bets)
    {
        m_betStates = new Hashtable();
    }

    public void changeBetContent(int marsState)
    {
        // Stores the current bet under the given mars state.
        m_betStates[marsState] = m_currentStateOfTheContent;
    }

    public void changeBetStateWhenMoveFromPreviousStateToCurrentState(int previousState, int currentState)
    {
        m_betStates[previousState] = m_currentStateOfTheContent;
        // Moving from state 1 to 2 saves the bet under 1 and restores the bet of 2. A state seen
        // for the first time starts at 0, which is any bet.
        m_currentStateOfTheContent = m_betStates.ContainsKey(currentState) ? (int)m_betStates[currentState] : 0;
    }
}
