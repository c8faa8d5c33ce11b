/*
 * Shows a room's tables in a fixed set of on-screen "place" widgets and pages through them. Tables
 * sit in three pools: m_tablesBefore holds pages already passed, m_tables holds what is on screen,
 * and m_tablesAfter holds what waits beyond the current page, while m_presentedTables maps each
 * shown table to its place index. setRoom builds the room's filters and loads their saved states,
 * update rebuilds the pools from the room's tables, and nextPage and prevPage shift tables between
 * pools with slide animations. The update overload with flags routes a single table change to
 * addItem, deleteItem or updateItem. onStart must have collected the places before any paging or
 * filling runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Models;

/// <summary>
/// Cells are created and destroyed as children of the place widgets, so a place's child count is
/// used throughout as the test for whether it is occupied.
/// </summary>
public class LGVQuickCollection : LGVObject
{
    /// <summary>
    /// Stays null until onStart fills it; placeCount and removeAllTables check for null, the paging
    /// and filling methods do not.
    /// </summary>
    protected List<UIWidget> places=null;
    protected LGSQuick m_scene = null;
    protected bool isAnim = false;

    // pool of tables
    public List<LGMTable> m_tablesBefore = new List<LGMTable>();
    /// <summary>
    /// Order matters: nextPage takes these from the front, and prevPage takes them from the end so
    /// that the after pool keeps the original order.
    /// </summary>
    public List<LGMTable> m_tables = new List<LGMTable>();
    public List<LGMTable> m_tablesAfter = new List<LGMTable>();

    /// <summary>
    /// Value is the place index a table is drawn in; insertTableToPositionWithOffset refuses an
    /// index already used, so each index belongs to at most one table.
    /// </summary>
    public Dictionary<LGMTable, int> m_presentedTables = new Dictionary<LGMTable, int>();

    // room
    private LGMRoom m_room = null;

    // selected table for current room
    public Hashtable m_idSelectedTableForRoom = new Hashtable();

    // sort column
    public string m_sortColumn = string.Empty;

    // sort order
    public bool m_sortAscendingOrder = true;

    // filters
    public List<LGVFilter> m_filters = null;

    // constructor
    protected LGVQuickCollection()
    {

    }

    // room
    public void setRoom( LGMRoom room )
    {
        // Set first because the filter constructors below read m_room.m_bets and readFilter reads
        // m_room.m_handle.
        m_room = room;

        // create filters
        if ( room.m_handle == "nardid" )
        {
            // The list index of each filter is part of its save path in readFilter and saveFilter,
            // so changing the order here makes saved states load into the wrong filters.
            m_filters = new List<LGVFilter>();

            m_filters.Add( ( LGVFilter )new LGVFilterNardidMars( new int[] { 1, 2 } ) );
            m_filters.Add( ( LGVFilter )new LGVFilterSuitable() );
            m_filters.Add( ( LGVFilter )new LGVFilterNardidBets( m_room.m_bets ) );
        }
        else
        if ( room.m_handle == "nardik" )
        {
            m_filters = new List<LGVFilter>();

            m_filters.Add( ( LGVFilter )new LGVFilterSuitable() );
            m_filters.Add( ( LGVFilter )new LGVFilterBets( m_room.m_bets ) );
        }
        else
        if ( room.m_handle == "preference" )
        {
            m_filters = new List<LGVFilter>();

            m_filters.Add( ( LGVFilter )new LGVFilterSuitable() );
            m_filters.Add( ( LGVFilter )new LGVFilterBets( m_room.m_bets ) );
        }
        else
        if ( room.m_handle == "thousand" )
        {
            m_filters = new List<LGVFilter>();

            m_filters.Add( ( LGVFilter )new LGVFilterSuitable() );
            m_filters.Add( ( LGVFilter )new LGVFilterBets( m_room.m_bets ) );
        }
        else
        if ( room.m_handle == "shashki" )
        {
            m_filters = new List<LGVFilter>();

            m_filters.Add( ( LGVFilter )new LGVFilterSuitable() );
            m_filters.Add( ( LGVFilter )new LGVFilterBets( m_room.m_bets ) );
        }
        else
        if ( room.m_handle == "shahmati" )
        {
            m_filters = new List<LGVFilter>();

            m_filters.Add( ( LGVFilter )new LGVFilterSuitable() );
            m_filters.Add( ( LGVFilter )new LGVFilterBets( m_room.m_bets ) );
        }
        else
        if ( room.m_handle == "poddavki" )
        {
            m_filters = new List<LGVFilter>();

            m_filters.Add( ( LGVFilter )new LGVFilterSuitable() );
            m_filters.Add( ( LGVFilter )new LGVFilterBets( m_room.m_bets ) );
        }
        else
        if ( room.m_handle == "ugolki" )
        {
            m_filters = new List<LGVFilter>();

            m_filters.Add( ( LGVFilter )new LGVFilterSuitable() );
            m_filters.Add( ( LGVFilter )new LGVFilterBets( m_room.m_bets ) );
        }
        else
        {
            // Any handle not matched above gets an extra places filter in front of the usual two,
            // which shifts the saved-state index of the other filters by one.
            m_filters = new List<LGVFilter>();

            m_filters.Add( ( LGVFilter )new LGVFilterPlaces( m_room.m_places ) );
            m_filters.Add( ( LGVFilter )new LGVFilterSuitable() );
            m_filters.Add( ( LGVFilter )new LGVFilterBets( m_room.m_bets ) );
        }

        // read filter
        readFilter();
    }

    // read filter
    public void readFilter()
    {
        for ( int i = 0; i < m_filters.Count; i++ )
        {
            LGVFilter filter = m_filters[ i ];

            // Path is per user and per room, for example user id 42, handle "thousand", index 1
            // gives "userData/user42/thousandfilter1".
            string path = "userData/user" + LGApplication.app().session().id().ToString() + "/" + m_room.m_handle + "filter" + i.ToString();

            LGFileString fileString = new LGFileString();

            fileString.load( path );

            string content = fileString.contentString();

            // Reset before loading so a missing or empty file leaves the filter at state 0 instead
            // of a value from a previous room.
            filter.m_currentStateOfTheContent = 0;

            if ( content != null && content.Length > 0 )
            {
                filter.m_currentStateOfTheContent = LGCommon.stringToInt( content );
            }
        }

        // check mars
        if ( m_room.m_handle != "nardid" )
        {
            // Only the "nardid" room couples the mars filter to the bets filter; other rooms are
            // done here.
            return;
        }

        // Stays 0 if no mars filter is found in the list.
        int marsContentIndex = 0;

        foreach ( LGVFilter filter in m_filters )
        {
            if ( filter.GetType() == typeof( LGVFilterNardidMars ) )
            {
                marsContentIndex = filter.m_currentStateOfTheContent;

                break;
            }
        }

        // The bets filter's content is rebuilt from the loaded mars state, so the two match right
        // after loading.
        foreach ( LGVFilter filter in m_filters )
        {
            if ( filter.GetType() == typeof( LGVFilterNardidBets ) )
            {
                ( filter as LGVFilterNardidBets ).changeBetContent( marsContentIndex );

                break;
            }
        }
    }

    // save filter
    public void saveFilter()
    {
        // Writes each state as decimal text under the same path readFilter uses, so a save
        // followed by a read restores the same states.
        for ( int i = 0; i < m_filters.Count; i++ )
        {
            LGVFilter filter = m_filters[ i ];

            string path = "userData/user" + LGApplication.app().session().id().ToString() + "/" + m_room.m_handle + "filter" + i.ToString();

            LGFileString fileString = new LGFileString();

            fileString.contentStringSet( filter.m_currentStateOfTheContent.ToString() );

            fileString.save( path );
        }
    }

    // filter state
    public bool isFilter()
    {
        // True as soon as any filter reports itself active; an empty list gives false.
        foreach ( LGVFilter filter in m_filters )
        {
            if (filter.isFilter())
            {
                return true;
            }
        }

        return false;
    }

    // is model table satisfy filters
    public bool isSatisfyFilteringCriteriaWithTable( LGMTable table )
    {
        // Logical AND over all filters; once one fails, && stops calling isSatisfy on the rest,
        // and an empty filter list accepts every table.
        bool _b = true;

        foreach ( LGVFilter collectionFilter in m_filters )
        {
            _b = _b && collectionFilter.isSatisfy( table );
        }

        return _b;
    }

    // filter collection
    public List<LGMTable> filter(Dictionary<int,LGMTable> tables )
    {
        // Output order follows the dictionary's enumeration of its values, which update keeps
        // because sorting returns the list as it is.
        List<LGMTable> _t = new List<LGMTable>();

        foreach(LGMTable t in tables.Values)
        {
            if ( isSatisfyFilteringCriteriaWithTable( t ) )
            {
                _t.Add( t );
            }
        }

        return _t;
    }

    // change filter
    public void changeFilter( LGVFilter filter )
    {
        // The old state is kept so the bets filter can be told which state it moved from.
        int _v = filter.m_currentStateOfTheContent;

        filter.m_currentStateOfTheContent++;

        // Cycles through the filter's options: with 3 entries, state 2 becomes 3 % 3 = 0.
        filter.m_currentStateOfTheContent = filter.m_currentStateOfTheContent % filter.m_content.Count;

        // check mars
        if ( m_room.m_handle != "nardid" )
        {
            return;
        }

        if ( filter.GetType() != typeof( LGVFilterNardidMars ) )
        {
            return;
        }

        foreach ( LGVFilter nardikFilter in m_filters )
        {
            if ( nardikFilter.GetType() == typeof( LGVFilterNardidBets ) )
            {
                ( nardikFilter as LGVFilterNardidBets ).changeBetStateWhenMoveFromPreviousStateToCurrentState( _v, filter.m_currentStateOfTheContent );
                ( nardikFilter as LGVFilterNardidBets ).changeBetContent( filter.m_currentStateOfTheContent );

                break;
            }
        }
    }

    // reset filters
    public void resetFilters()
    {
        // Clears the suitable filter only when the balance is below the room's first bet, for
        // example a balance of 50 with m_bets[0] = 100.
        long balance = LGApplication.app().session().balance();

        if (balance >= m_room.m_bets[0])
        {
            return;
        }

        foreach (LGVFilter filter in m_filters)
        {
            if (filter.GetType() == typeof(LGVFilterSuitable))
            {
                filter.m_currentStateOfTheContent = 0;

                break;
            }
        }
    }

    // read sort
    public void readSort()
    {

    }

    // save sort
    public void saveSort()
    {

    }

    // sort collection
    public List<LGMTable> sortPresentationModel( List<LGMTable> tables )
    {
        return tables;
    }

    // update
    public void update()
    {
        // get array with filtered and sorted presentation models
        List<LGMTable> _array = filter( m_room.m_tables );

        // An empty sort column skips sorting.
        if ( m_sortColumn.Length > 0 )
        {
            _array = sortPresentationModel( _array );
        }

        // Clears cells and all three pools, so a refill always starts from the first page with
        // nothing in the before pool.
        removeAllTables();

        // fill before
        for ( int i = 0; i < _array.Count; i++ )
        {
            LGMTable _m = _array[i];

            // Places fill in index order; once they are full, every remaining table goes to the
            // after pool.
            int pos = findFreePositionForTable();

            if ( pos >= 0 )
            {
                m_tables.Add( _m );

                insertTableToPositionWithOffset( _m, pos, 0 );
            }
            else
            {
                m_tablesAfter.Add( _m );
            }
        }
    }

    // next page
    public void nextPage()
    {
        // move prev to before pool
        while ( m_tables.Count > 0)
        {
            // Removing the table from m_presentedTables frees its place index for the incoming
            // page.
            m_tablesBefore.Add( m_tables[ 0 ] );

            m_presentedTables.Remove( m_tables[ 0 ] );

            m_tables.RemoveAt( 0 );
        }

        // animate delete all
        for ( int i = 0; i < places.Count; i++ )
        {
            // Each old cell is reparented to the collection before it animates out, so the place
            // has no children and can take a new cell at once while the old one fades.
            if ( places[ i ].transform.childCount > 0 )
            {
                LGVQuickTableCell _cell = ( LGVQuickTableCell )places[ i ].GetComponentInChildren<LGVQuickTableCell>();

                _cell.transform.parent = base.transform;
                // destroyCell removes the faded cell when its alpha animation ends.
                _cell.onAlphaEnd = destroyCell;
                _cell.alphaTo( 0.0f, 0.7f, 0.0f );
                _cell.scaleTo( 0.8f, 0.8f, 0.65f, 0.0f );
                _cell.moveTo( places[ i ].transform.parent.localPosition.x * 0.8f, places[ i ].transform.parent.localPosition.y * 0.8f, 0.65f, 0.0f );
            }
        }
        
    
		// fill next from 'after' pool
        while ( m_tablesAfter.Count > 0 )
        {
            LGMTable _t = m_tablesAfter[ 0 ];

            int pos = findFreePositionForTable();

            if ( pos >= 0 )
            {
				// A positive screen-width offset makes the new page enter from the opposite side
				// to the one prevPage uses.
				insertTableToPositionWithOffset( _t, pos, LGApplication.app().width() );
	
				m_tables.Add( _t );

                m_tablesAfter.Remove( _t );
            }
            else
            {
                // No free place left means the page is full; the rest stay in the after pool.
                break;
            }         
        }
    }

    /// <summary>
    /// Callback for the end of a cell's fade-out; the checks skip objects that are already gone.
    /// </summary>
    public void destroyCell( LGVObject o )
    {
        if ( o != null && o.gameObject != null )
        {
            NGUITools.Destroy( o.gameObject );
        }
    }

    // prev page
    public void prevPage()
    {
        // move next to 'after' pool
        while ( m_tables.Count > 0 )
        {
            // Moving from the end to the front keeps the order: shown [A,B,C] with after [D]
            // becomes after [A,B,C,D].
            m_tablesAfter.Insert( 0, m_tables[ m_tables.Count - 1 ] );

            m_presentedTables.Remove( m_tables[ m_tables.Count - 1 ] );

            m_tables.RemoveAt( m_tables.Count - 1 );
        }

        // animate delete all
        for ( int i = 0; i < places.Count; i++ )
        {
            if ( places[ i ].transform.childCount > 0 )
            {
                LGVQuickTableCell _cell = ( LGVQuickTableCell )places[ i ].GetComponentInChildren<LGVQuickTableCell>();

                _cell.transform.parent = base.transform;
                _cell.onAlphaEnd = destroyCell;
                _cell.alphaTo( 0.0f, 0.7f, 0.0f );
                _cell.scaleTo( 0.8f, 0.8f, 0.65f, 0.0f );
                _cell.moveTo( places[ i ].transform.parent.localPosition.x * 0.8f, places[ i ].transform.parent.localPosition.y * 0.8f, 0.65f, 0.0f );
            }
        }
        
        // fill '-before' pool (last tables before)
        if(m_tablesBefore.Count < (int)places.Count )
        {
            // With less than a page left behind, the page is filled from the front of the before
            // pool and then topped up from the after pool: with 6 places and before [X,Y], it
            // shows X, Y and the first four of the after pool.
            while ( findFreePositionForTable() >=0 )
            {
                int pos = findFreePositionForTable();

                // insert from before
                if ( m_tablesBefore.Count > 0 )
                {
                    LGMTable _t = m_tablesBefore[ 0 ];

                    insertTableToPositionWithOffset( _t, pos, -LGApplication.app().width() );

                    m_tables.Add( _t );

                    m_tablesBefore.Remove( _t );
                }
                else
                if ( m_tablesAfter.Count > 0 )
                {
                    LGMTable _t = m_tablesAfter[ 0 ];

                    insertTableToPositionWithOffset( _t, pos, -LGApplication.app().width() );

                    m_tables.Add( _t );

                    m_tablesAfter.Remove( _t );
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            // найдем номер элемента из конце; это смещение
            int _i = m_tablesBefore.Count - places.Count;

            // наполняем на одну страницу
            while ( findFreePositionForTable() >= 0 )
            {
                int pos = findFreePositionForTable();

                // Removing index _i moves the next element into _i, so the loop takes the last
                // page of the before pool in order: before 10 items and 4 places gives _i = 6 and
                // takes items 6 to 9, leaving items 0 to 5.
                LGMTable _t = m_tablesBefore[ _i ];

                insertTableToPositionWithOffset( _t, pos, -LGApplication.app().width() );

                m_tables.Add( _t );

                m_tablesBefore.Remove( _t );
            }
        }
        
    }

    // update collection from system message 
    public void update( bool isAddToModels, bool isDelFromModels, LGMTable modelTable )
    {
        // Selections are keyed by the room's path, so each room remembers its own selected table
        // id.
        string _path = m_room.m_path;

        // is the table we're working with selected table
        bool _isSelectedTableForRoomNow = m_idSelectedTableForRoom.ContainsKey( _path ) && ( int )m_idSelectedTableForRoom[ _path ] == modelTable.m_id;

        // does table satisfy filters
        bool _isDoesTableSatisfyFiltersCriteriaForRoom = isSatisfyFilteringCriteriaWithTable( modelTable );

        // check filter criteria
        bool _isAdd = isAddToModels;
        bool _isDel = isDelFromModels;

        // A new table that fails the filters is not added to any pool.
        if ( isAddToModels && !_isDoesTableSatisfyFiltersCriteriaForRoom )
        {
            return;
        }

        // table contains
        bool _isContains = m_tables.Contains( modelTable ) || m_tablesAfter.Contains( modelTable ) || m_tablesBefore.Contains(modelTable);

        // A removed table clears the selection to 0, which restoreSelection treats as no
        // selection.
        if ( isDelFromModels )
        {
            // is selected, unselect
            if ( _isSelectedTableForRoomNow )
            {
                m_idSelectedTableForRoom[ _path ] = 0;
            }

            // Deleting a table held in no pool ends here.
            if ( !_isContains ) // correct UPDATE
            {
                return;
            }
        }

        // While any filter is active, pool membership is recomputed from the filters: a table that
        // now matches is added and one that stopped matching is deleted.
        if ( isFilter() )
        {
            if ( !_isContains && !_isDoesTableSatisfyFiltersCriteriaForRoom )
            {
                return;
            }
            else
            if ( !_isContains && _isDoesTableSatisfyFiltersCriteriaForRoom )
            {
                _isAdd = true;
            }
            else
            if ( _isContains && !_isDoesTableSatisfyFiltersCriteriaForRoom )
            {
                _isDel = true;
            }
        }

        // check state
        if ( _isDel && _isAdd )
        {
            logMsg( "REALLY UPDATE DEL &&& ADD FUCK!!!" );
        }
        else 
        if ( _isAdd )
        {
            logMsg( "REALLY UPDATE ADD" );
        }
        else
        if ( _isDel )
        {
            logMsg( "REALLY UPDATE DEL" );
        }
        else
        {
            logMsg( "REALLY UPDATE" );
        }

        // Delete wins over add when both flags are set; with neither set, the existing cell is
        // refreshed.
        if ( _isDel )
        {
            // delete
            deleteItem( modelTable );
        }
        else 
        if ( _isAdd )
        {
            // add
            addItem( modelTable );
        }
        else
        {
            // update
            updateItem( modelTable );
        }
    }

    // Add item to collection
    public void addItem( LGMTable table )
    {
        // When every place is taken, the table goes to the after pool and shows up on a later
        // forward page.
        int _pos = findFreePositionForTable();

        if ( _pos == -1 )
        {
            // add to after pool
            m_tablesAfter.Add( table );
        }
        else
        {
            // Duplicate guard: a table already mapped to a place is not inserted twice.
            if ( m_presentedTables.ContainsKey( table ) )
            {
                logMsg( "ERROR!!!! ADD PRESENTED TABLE" );

                return;
            }

            m_tables.Add( table );

            insertTableToPositionWithOffset( table, _pos, 0 );
        }
    }

    // Delete item from collection
    public void deleteItem( LGMTable table )
    {
        //  if presented
        if ( m_tables.Contains( table ) )
        {
            // A table in m_tables must also have a place mapping to find its cell.
            if ( !m_presentedTables.ContainsKey( table ) )
            {
                logMsg( "ERROR!!!! DEL NOT PRESENTED TABLE" );

                return;
            }

            int _pos = m_presentedTables[ table ];

            m_tables.Remove( table );

            // Leaves a placeholder cell in the place, not an empty place.
            removeTableFromPosition( _pos );
        }
        else
        if ( m_tablesAfter.Contains( table ) )
        {
            m_tablesAfter.Remove( table );
        }
        else
        if ( m_tablesBefore.Contains( table ) )
        {
            m_tablesBefore.Remove( table );
        }
        // if not ignore
    }

    // Update item in collection
    public void updateItem( LGMTable table )
    {
        // Only visible tables have a cell to refresh; tables in the after pool need nothing here.
        if ( m_tables.Contains( table ) )
        {
            // update table internal state
            if ( !m_presentedTables.ContainsKey( table ) )
            {
                logMsg( "ERROR!!!! UPDATE NOT PRESENTED TABLE" );

                return;
            }

            // The place index from the mapping locates the cell to refresh.
            int _pos = m_presentedTables[ table ];

            LGVQuickTableCell _cell = ( LGVQuickTableCell)places[ _pos ].GetComponentInChildren<LGVQuickTableCell>();

            _cell.update();
        }
        else
        if ( m_tablesBefore.Contains( table ) )
        {
            // A changed table from the before pool moves to the end of the after pool, so it is
            // shown again when paging forward.
            m_tablesBefore.Remove( table );
            m_tablesAfter.Add( table );
        }
    }

    // remember selection
    public void rememberSelection( LGMTable t )
    {
        string _p = m_room.m_path;

        if ( m_idSelectedTableForRoom.ContainsKey( _p ) )
        {
            m_idSelectedTableForRoom[ _p ] = 0;
        }

        // The table's id is stored instead of the table object, so restoreSelection can check it
        // against the room's current tables.
        int _v = t.m_id;

        if ( m_idSelectedTableForRoom.ContainsKey( _p ) )
        {
            m_idSelectedTableForRoom[_p] = _v;
        }
        else
        {
            m_idSelectedTableForRoom.Add( _p, _v );
        }
    }

    // restore selection
    public bool restoreSelection( bool jumpToSelectedItem )
    {
        string _p = m_room.m_path;

        if ( !m_idSelectedTableForRoom.ContainsKey( _p ) )
        {
            return false;
        }

        // An id of 0 means no selection.
        int _v = ( int )m_idSelectedTableForRoom[_p];

        if ( _v == 0 )
        {
            return false;
        }

        // A selected id no longer in the room is cleared so later calls return false at once.
        if ( !m_room.m_tables.ContainsKey( _v ) )
        {
            m_idSelectedTableForRoom[ _p ] = 0;

            return false;
        }

        // Refreshes the scene's invitation text only when a valid selection exists.
        m_scene.updateTextInvintations();

        return true;
    }

    /// <summary>
    /// Shows the touched table in the scene's big view, stores it as the room's selection, and then
    /// hides every BackHighlight sprite by setting its alpha to 0.
    /// </summary>
    public void onCellTouch(LGMTable t)
    {
        m_scene.setBigTable( t );

        // remember selected table
        rememberSelection( t );

        m_scene.updateTextInvintations();

        // not highlight
        UISprite[] _highlights = finds<UISprite>( "BackHighlight" );

        foreach ( UISprite _highlight in _highlights )
        {
            _highlight.alpha = 0.0f;
        }
    }

    // cell touch
    public void onCellPlayTouch(LGMTable table)
    {
        // The play variants set m_wantToWatch to false and the watch variants set it to true
        // before the scene opens the table; each variant first updates a different location in the
        // scene.
        LGApplication.log( "LGVQuickCollection: onCellPlayTouch" );

        m_scene.updateLocationPlay();

        table.m_wantToWatch = false;

        m_scene.open( table );
    }

    public void onCellPlayPassTouch(LGMTable table)
    {
        LGApplication.log("LGVQuickCollection: onCellPlayPassTouch");

        table.m_wantToWatch = false;

        m_scene.updateLocationPlayPass();

        m_scene.open( table );
    }

    public void onCellWatchTouch(LGMTable table)
    {
        LGApplication.log( "LGVQuickCollection: onCellWatchTouch" );

        m_scene.updateLocationWatch();

        table.m_wantToWatch = true;

        m_scene.open( table );
    }

    public void onCellWatchPassTouch(LGMTable table)
    {
        LGApplication.log("LGVQuickCollection: onCellWatchPassTouch");

        m_scene.updateLocationWatchPass();

        table.m_wantToWatch = true;

        m_scene.open( table );
    }

    public void onCellLockTouch(LGMTable table)
    {
        // Lock touches are only logged.
        LGApplication.log("LGVQuickCollection: onCellLockTouch");
    }

    // init
    public static LGVQuickCollection quickCollection( UIWidget parent, LGSQuick q )
    {
        // Loads the collection prefab, adds it under the parent and links it to the scene; the
        // touch handlers need m_scene, and places stays null until onStart runs.
        UnityEngine.Object r = UnityEngine.Resources.Load(LGApplication.getPathToPrefab("LGVQuickCollection"));

        GameObject g = NGUITools.AddChild( parent.gameObject, r as GameObject );

        LGVQuickCollection c = g.GetComponent<LGVQuickCollection>();

        c.m_scene = q;

        return c;
    }

    // table places
    public int placeCount
    {
        get 
        {
            // Returns 0 before onStart has collected the places.
            if ( places != null )
            {
                return places.Count;
            }

            return 0;
        }
    }

    // return -1 if present table in position
    public int findFreePositionForTable()
    {
        // Returns the lowest index not used as a value in m_presentedTables: with {A:0, B:2} it
        // returns 1; with all used, or no places, it returns -1.
        for ( int i = 0; i < places.Count; i++ )
        {
            if ( !m_presentedTables.ContainsValue( i ) )
            {
                return i;
            }
        }

        return -1;
    }

    // add to presented tables 
    public void insertTableToPositionWithOffset(LGMTable tbl, int pos, int offset)
    {
        // An index already mapped is refused, which keeps each place to one table.
        if ( m_presentedTables.ContainsValue( pos ) )
        {
            logMsg( "ERROR!!!! TRY TO ADD TO OCCUPIED POSITION" );

            return;
        }

        m_presentedTables.Add( tbl, pos );

        // delete all recursively
        while ( places[ pos ].transform.childCount != 0)
        {
            LGVQuickTableCell _c = places[pos].GetComponentInChildren<LGVQuickTableCell>();

            if ( _c.state == LGVQuickTableCell.LGVQuickTableCellState.Destroyed )
            {
                NGUITools.Destroy( _c.gameObject );
            }
            else
            {
                logMsg( "ERROR!!!! TRY TO ADD TO OCCUPIED CELL" );

                return;
            }
        }

        // create
        LGVQuickTableCell cell = LGVQuickTableCell.cell( places[ pos ], tbl, this );

        // Places marks a cell that holds a real table, as opposed to a Destroyed placeholder.
        cell.state = LGVQuickTableCell.LGVQuickTableCellState.Places;

        // The cell takes its height from the place's own LGVObject.
        cell.setSubviewHeight( ( float )places[ pos ].GetComponent<LGVObject>().subviewHeight() );

        if ( offset != 0 )
        {
            // The cell is first shifted by offset, then a second move by -offset with the extra
            // arguments 1.2 and 0 brings it back; nextPage passes +width and prevPage -width, so
            // pages enter from opposite sides.
            cell.move( ( float )offset, 0.0f ); 
            cell.move( ( float )(-offset), 0.0f, 1.2f, 0.0f );
        }
    }

    // remove from presented tables
    public void removeTableFromPosition( int pos )
    {
        // The position must be mapped, or there is no table to unmap.
        if ( !m_presentedTables.ContainsValue( pos ) )
        {
            logMsg( "ERROR!!!! TRY TO REMOVE FROM NON-OCCUPIED POSITION" );

            return;
        }

        // find table
        LGMTable _delTable = null;

        // Reverse lookup of the table that holds the position; the dictionary is keyed by table,
        // not by index.
        foreach ( LGMTable _t in m_presentedTables.Keys )
        {
            if ( m_presentedTables[ _t ] == pos )
            {
                _delTable = _t;
            }
        }

        m_presentedTables.Remove( _delTable );

        if ( places[ pos ].transform.childCount == 0 )
        {
            logMsg( "ERROR!!!! TRY TO REMOVE FROM NON-OCCUPIED CELL" );

            return;
        }
        else
        {
            LGVQuickTableCell _cell = places[ pos ].GetComponentInChildren<LGVQuickTableCell>();

            // A live cell is destroyed; finding a placeholder there is logged instead.
            if ( _cell.state != LGVQuickTableCell.LGVQuickTableCellState.Destroyed )
            {
                NGUITools.Destroy( _cell.gameObject );
            }
            else
            {
                logMsg( "ERROR!!!! TRY TO DESTROY A DESTROYED CELL" );

                return;
            }
        }

        // create
        LGVQuickTableCell cell = LGVQuickTableCell.cell( places[ pos ], null, this );

        // This null-table placeholder keeps the place's child count above zero;
        // insertTableToPositionWithOffset and insertTable recognise the Destroyed state and
        // replace it.
        cell.state = LGVQuickTableCell.LGVQuickTableCellState.Destroyed;

        cell.setSubviewHeight( ( float )places[ pos ].GetComponent<LGVObject>().subviewHeight() );
    }

    // insert table
    public int insertTable(LGMTable tbl, int offset)
    {
        // Takes the first place that is empty or holds a Destroyed placeholder: with place 0 live
        // and place 1 a placeholder, it returns 1. It does not record the table in
        // m_presentedTables.
        for ( int i = 0; i < places.Count; i++ )
        {
            // place is empty
            if ( places[i].transform.childCount == 0)
            {
                LGVQuickTableCell cell = LGVQuickTableCell.cell( places[ i ], tbl, this );

                cell.state = LGVQuickTableCell.LGVQuickTableCellState.Places;

                cell.setSubviewHeight( ( float )places[ i ].GetComponent<LGVObject>().subviewHeight() );

                if ( offset != 0 )
                {
                    cell.move( ( float )offset, 0.0f ); 
                    cell.move( ( float )(-offset), 0.0f, 1.2f, 0.0f );
                }

                return i;
            }
            else 
            {
                //  place is occupied by destroyed cell
                LGVQuickTableCell tableCell = places[ i ].GetComponentInChildren<LGVQuickTableCell>();

                // replace destroyed cell by new one
                if ( tableCell.state == LGVQuickTableCell.LGVQuickTableCellState.Destroyed )
                {
                    NGUITools.Destroy( tableCell.gameObject );

                    tableCell = LGVQuickTableCell.cell( places[ i ], tbl, this );

                    tableCell.state = LGVQuickTableCell.LGVQuickTableCellState.Places;

                    tableCell.setSubviewHeight( ( float )places[ i ].GetComponent<LGVObject>().subviewHeight() );

                    if ( offset != 0 )
                    {
                        tableCell.move( ( float )offset, 0.0f ); 
                        tableCell.move( ( float )(-offset), 0.0f, 1.2f, 0.0f );
                    }

                    return i;
                }
            }
        }

        return -1; 
    }

    // remove all cells without data model
    public void removePresentedTables()
    {
        // Destroys the first child of each place; the pools and m_presentedTables are left as they
        // are.
        for ( int i = 0; i < places.Count; i++ )
        {
            if ( places[ i ].transform.childCount > 0 )
            {
                NGUITools.Destroy( places[ i ].transform.GetChild(0).gameObject );
            }
        }
    }

    // remove all cells with all data model elements
    public void removeAllTables()
    {
        // places can still be null before onStart, so only the pools are cleared then.
        if ( places != null )
        {
            for ( int i = 0; i < places.Count; i++ )
            {
                if ( places[ i ].transform.childCount > 0 )
                {
                    NGUITools.Destroy( places[ i ].transform.GetChild( 0 ).gameObject );
                }
            }
        }

        // Clearing the mapping together with the pools keeps findFreePositionForTable from seeing
        // stale positions.
        m_tablesBefore.Clear();
        m_tables.Clear();
        m_tablesAfter.Clear();
        m_presentedTables.Clear();
    }

    // init
    public override void onStart()
    {
        base.onStart();

        // Collects every UIWidget under the collection and keeps those named "place" in any letter
        // case; their order in the list sets the order in which tables fill the page.
        UIWidget[] _objects = finds<UIWidget>();

        places = new List<UIWidget>();

        for ( int i = 0; i < _objects.Length; i++ )
        {
            if ( _objects[ i ].gameObject.name.ToLower() == "place" )
            {
                places.Add( _objects[ i ] );
            }
        }
    }
    
//  destroy
    public void destroy()
    {
        // remove cells
        removeAllTables();

        //  remove collections
        m_tablesBefore.Clear();
        m_tables.Clear();
        m_tablesAfter.Clear();
    }

}
