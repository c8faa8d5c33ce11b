/*
 * cell() loads the view and stores its table and owner; the labels and the two child views are
 * found only in onStart, which then applies the state and fills the labels. Before Start, update()
 * does nothing and showState finds no children, so early state changes take effect at Start.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Models;

// a table on a page of the room: bet, time, places taken and its info, or what is left of a deleted table
public class LGVQuickTableCell : LGVObject
{
    public enum LGVQuickTableCellState
    {
        Destroyed,  // the table was deleted
        Places,     // the table
    }

    protected LGVQuickCollection m_owner = null;
    protected LGMTable m_table = null;
    protected LGVQuickTableCellState m_state = LGVQuickTableCellState.Places;

    /// <summary>
    /// Child views named Destroyed and Places; exactly one of them is active after showState.
    /// </summary>
    protected LGVObject m_destroyed = null;
    protected LGVObject m_places = null;

    protected UILabel m_betLabel;
    protected UILabel m_timeLabel;
    protected UILabel m_placesLabel;
    protected UILabel m_infoLabel;

    // init
    public static LGVQuickTableCell cell( UIWidget place, LGMTable table, LGVQuickCollection owner )
    {
        LGVQuickTableCell c = viewLoad<LGVQuickTableCell>( place, "LGVQuickTableCell" );

        c.m_table = table;
        c.m_owner = owner;

        return c;
    }

    // state
    public LGVQuickTableCellState state
    {
        get
        {
            return m_state;
        }
        set
        {
            m_state = value;

            showState();
        }
    }

    protected void showState()
    {
        if ( m_destroyed ) m_destroyed.gameObject.SetActive( m_state == LGVQuickTableCellState.Destroyed );
        if ( m_places ) m_places.gameObject.SetActive( m_state == LGVQuickTableCellState.Places );
    }

    // update from the table model
    public void update()
    {
        // A Destroyed cell keeps its last texts; the labels are not touched until the state
        // returns to Places and update runs again.
        if ( !m_started || m_state == LGVQuickTableCellState.Destroyed )
        {
            return;
        }

        // A bet of 250000 shows as "2 500".
        m_betLabel.text = LGCommon.moneyFormatted( m_table.m_bet / 100 );

        int time = m_table.m_gameTime;

        // Without a game clock the turn time is shown: game 0 and turn 30 give "0:30".
        if ( time == 0 )
        {
            time = m_table.m_turnTime;
        }

        m_timeLabel.text = LGCommon.timeFormatted( time );
        // Places taken over total seats, for example "2/4".
        m_placesLabel.text = m_table.m_placeOccupied.ToString() + "/" + m_table.m_places.Count.ToString();
        m_infoLabel.text = m_table.m_expandCustom;
    }

    // init
    public override void onStart()
    {
        base.onStart();

        m_destroyed = find<LGVObject>( "Destroyed" );
        m_places = find<LGVObject>( "Places" );

        m_betLabel = m_places.find<UILabel>( "Bet" );
        m_timeLabel = m_places.find<UILabel>( "Time" );
        m_placesLabel = m_places.find<UILabel>( "PlaceCount" );
        m_infoLabel = m_places.find<UILabel>( "Info" );

        showState();
        update();
    }
}
