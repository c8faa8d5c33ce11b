using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Models;

// a table on a page of the room: bet, time, places taken and the play/watch buttons, or what is left of a deleted table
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

    protected LGVObject m_destroyed = null;
    protected LGVObject m_places = null;

    protected UISprite m_highlight;
    protected UILabel m_betLabel;
    protected UILabel m_timeLabel;
    protected UILabel m_placesLabel;
    protected UILabel m_infoLabel;

    protected UISprite m_buttonPlay;
    protected UISprite m_buttonPlayPass;
    protected UISprite m_buttonPlayLock;
    protected UISprite m_buttonWatch;
    protected UISprite m_buttonWatchPass;
    protected UISprite m_buttonWatchLock;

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
        if ( !m_started || m_state == LGVQuickTableCellState.Destroyed )
        {
            return;
        }

        m_betLabel.text = LGCommon.moneyFormatted( m_table.m_bet / 100 );

        int time = m_table.m_gameTime;

        if ( time == 0 )
        {
            time = m_table.m_turnTime;
        }

        m_timeLabel.text = LGCommon.timeFormatted( time );
        m_placesLabel.text = m_table.m_placeOccupied.ToString() + "/" + m_table.m_places.Count.ToString();
        m_infoLabel.text = m_table.m_expandCustom;

        // full table or not enough money: lock
        long balance = LGApplication.app().session().balance();
        bool locked = m_table.m_placeFree == 0 || m_table.m_bet > balance;

        m_buttonPlay.gameObject.SetActive( !m_table.m_private && !locked );
        m_buttonPlayPass.gameObject.SetActive( m_table.m_private && !locked );
        m_buttonPlayLock.gameObject.SetActive( locked );
        m_buttonWatch.gameObject.SetActive( !m_table.m_private && m_table.m_observe );
        m_buttonWatchPass.gameObject.SetActive( m_table.m_private && m_table.m_observe );
        m_buttonWatchLock.gameObject.SetActive( !m_table.m_observe );
    }

    // touches
    public void onTouch()
    {
        m_owner.onCellTouch( m_table );

        m_highlight.alpha = 1.0f;
    }

    public void onPlayTouch()
    {
        m_owner.onCellPlayTouch( m_table );
    }

    public void onPlayPassTouch()
    {
        m_owner.onCellPlayPassTouch( m_table );
    }

    public void onWatchTouch()
    {
        m_owner.onCellWatchTouch( m_table );
    }

    public void onWatchPassTouch()
    {
        m_owner.onCellWatchPassTouch( m_table );
    }

    public void onLockTouch()
    {
        m_owner.onCellLockTouch( m_table );
    }

    // init
    public override void onStart()
    {
        base.onStart();

        m_destroyed = find<LGVObject>( "Destroyed" );
        m_places = find<LGVObject>( "Places" );

        m_highlight = find<UISprite>( "BackHighlight" );
        m_highlight.alpha = 0.0f;

        m_betLabel = m_places.find<UILabel>( "Bet" );
        m_timeLabel = m_places.find<UILabel>( "Time" );
        m_placesLabel = m_places.find<UILabel>( "PlaceCount" );
        m_infoLabel = m_places.find<UILabel>( "Info" );

        m_buttonPlay = m_places.find<UISprite>( "Play" );
        m_buttonPlayPass = m_places.find<UISprite>( "PlayPassword" );
        m_buttonPlayLock = m_places.find<UISprite>( "PlayLock" );
        m_buttonWatch = m_places.find<UISprite>( "Watch" );
        m_buttonWatchPass = m_places.find<UISprite>( "WatchPassword" );
        m_buttonWatchLock = m_places.find<UISprite>( "WatchLock" );

        showState();
        update();
    }
}
