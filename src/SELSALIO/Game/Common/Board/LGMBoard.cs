/*
 * Model of a game board: numbered cells hold pieces, and a move-selection workflow runs over a
 * table of allowed moves. Allowed moves are filled in first with pathAdd or pathWithDelAdd and
 * shown with activateShashkas. The player then picks a piece with stepNextShashka, may undo it
 * with dropPath, and picks a target with stepNextCell. stepEnd hands the chosen start and target
 * to onStepEnd, and stepComplete resets the state for the next turn. Separately, a timer event
 * subscribed in create runs the queued LGMBoardMove objects one by one, and changing the view or
 * the color redraws the view.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SELSALIO.Game.Common.Board
{
    public class LGMBoard : LGMGameObject
    {
        public LGMGame m_model = null;
        private LGVBoard _m_view = null;
        private int _m_color = 1;

        /// <summary>
        /// LGMBoardCell objects; the int index used by every cell and piece method below is the
        /// position in this list.
        /// </summary>
        public ArrayList m_cells = new ArrayList();
        public int m_length = 0;
        /// <summary>
        /// Piece chosen by stepNextShashka. It is cleared by dropPath, stepComplete, clean and
        /// destroy.
        /// </summary>
        public LGMShashka m_shashka = null;
        /// <summary>
        /// Element 0 is the selected start cell index and element 1 the chosen target index;
        /// stepEnd reads both.
        /// </summary>
        public ArrayList m_path = new ArrayList();
        /// <summary>
        /// End indices recorded by pathWithDelAdd. In this class the list is only appended to and
        /// cleared.
        /// </summary>
        public ArrayList m_dels = new ArrayList();
        /// <summary>
        /// Queue of LGMBoardMove objects, processed from the front by onTimer.
        /// </summary>
        public ArrayList m_steps = new ArrayList();

        /// <summary>
        /// Maps a start cell index to an ArrayList of end cell indices without duplicates.
        /// </summary>
        public Hashtable m_pathesLibrary = new Hashtable();

        public LGMBoard()
        {

        }

        public LGMBoard(int length)
        {
            m_length = length;
        }

        /// <summary>
        /// The old view is detached only if it still points at this board, so a view already bound
        /// to another model is not disturbed. Both views are updated: the old one to redraw without
        /// this model, the new one to draw it. Assigning the same view returns before any update.
        /// </summary>
        public LGVBoard m_view
        {
            get { return _m_view; }
            set
            {
                if (_m_view == value)
                {
                    return;
                }
                LGVBoard temp = _m_view;
                _m_view = value;
                if (temp != null && temp.m_model == this)
                {
                    temp.m_model = null;
                    temp.update();
                }
                if (_m_view != null)
                {
                    _m_view.update();
                }
            }
        }

        /// <summary>
        /// The value 1 means white and 2 means black, as isWhite and isBlack check. The view is
        /// updated only on a real change.
        /// </summary>
        public int m_color
        {
            get { return _m_color; }
            set
            {
                if (_m_color == value)
                {
                    return;
                }
                _m_color = value;
                if (m_view != null)
                {
                    m_view.update();
                }
            }
        }

        /// <summary>
        /// All subscriptions are removed before onTimer is subscribed, so calling create again
        /// starts from an empty set. The onCreate hook runs after the timer is scheduled.
        /// </summary>
        public override bool create()
        {
            m_path.Clear();
            eventUnsignAll();
            eventSign("nardi_board", onTimer);
            eventSchedule("nardi_board", 0, 100, 0, null);
            onCreate();
            return true;
        }

        /// <summary>
        /// Only cells whose m_board is this board are destroyed; other entries are just dropped
        /// from the list. The view is detached last, after onDestroy, so the hook can still reach
        /// it.
        /// </summary>
        public override void destroy()
        {
            eventUnsignAll();
            eventUnschedule("nardi_board");
            for (int i = 0; i < m_cells.Count; i++)
            {
                LGMBoardCell cell = m_cells[i] as LGMBoardCell;
                if (cell.m_board == this)
                {
                    cell.destroy();
                }
            }
            m_model = null;
            m_cells.Clear();
            m_shashka = null;
            m_path.Clear();
            m_dels.Clear();
            m_steps.Clear();
            m_pathesLibrary.Clear();
            onDestroy();
            if (m_view != null)
            {
                if (m_view.m_model == this)
                {
                    m_view.m_model = null;
                }
                m_view = null;
            }
        }

        /// <summary>
        /// Unlike destroy, this keeps the cells, the model and the event subscriptions. It clears
        /// only the owned cells and the move state, then redraws.
        /// </summary>
        public void clean()
        {
            for (int i = 0; i < m_cells.Count; i++)
            {
                LGMBoardCell cell = m_cells[i] as LGMBoardCell;
                if (cell.m_board == this)
                {
                    cell.clean();
                }
            }
            m_shashka = null;
            m_path.Clear();
            m_dels.Clear();
            m_steps.Clear();
            m_pathesLibrary.Clear();
            if (m_view != null)
            {
                m_view.update();
            }
        }

        public LGMBoardCell cell(int i)
        {
            LGMBoardCell cell = m_cells[i] as LGMBoardCell;
            return cell;
        }

        public LGMShashka addShashka(int i, LGMShashka shashka)
        {
            LGMBoardCell cell = this.cell(i);
            cell.addShashka(shashka);
            return shashka;
        }

        public LGMShashka delShashka(int i)
        {
            LGMBoardCell cell = this.cell(i);
            LGMShashka shashka = cell.shashka();
            cell.delShashka(shashka);
            return shashka;
        }

        /// <summary>
        /// Takes whatever piece cell fi returns and calls delShashka even when that piece is null.
        /// Cell ti is changed only if a piece was found, and that piece, or null, is returned.
        /// </summary>
        public LGMShashka moveShashka(int fi, int ti)
        {
            LGMBoardCell cellF = cell(fi);
            LGMShashka shashka = cellF.shashka();
            cellF.delShashka(shashka);
            if (shashka != null)
            {
                LGMBoardCell cellT = cell(ti);
                cellT.addShashka(shashka);
            }
            return shashka;
        }

        /// <summary>
        /// If the given piece is not in cell fi, this returns false and leaves both cells
        /// unchanged.
        /// </summary>
        public bool moveShashka(LGMShashka shashka, int fi, int ti)
        {
            LGMBoardCell cellF = cell(fi);
            if (!cellF.isShashka(shashka))
            {
                return false;
            }
            cellF.delShashka(shashka);
            LGMBoardCell cellT = cell(ti);
            cellT.addShashka(shashka);
            return true;
        }

        public LGMShashka shashka(int i)
        {
            LGMBoardCell cell = this.cell(i);
            LGMShashka shashka = cell.shashka();
            return shashka;
        }

        /// <summary>
        /// Marks the piece on each start index as movable. For example, the library {3:[5,7],
        /// 8:[10]} activates the pieces on cells 3 and 8.
        /// </summary>
        public void activateShashkas()
        {
            if (m_pathesLibrary.Count == 0)
            {
                return;
            }
            foreach (int key in m_pathesLibrary.Keys)
            {
                LGMShashka shashka = this.shashka(key);
                if (shashka != null)
                {
                    shashka.m_active = true;
                }
            }
        }

        /// <summary>
        /// Passing null deactivates the pieces on every start index.
        /// </summary>
        public void deActivateShashkasExcept(LGMShashka exceptShashka)
        {
            foreach (int key in m_pathesLibrary.Keys)
            {
                LGMShashka shashka = this.shashka(key);
                if (shashka != null && shashka != exceptShashka)
                {
                    shashka.m_active = false;
                }
            }
        }

        /// <summary>
        /// The list for begin is created on first use, and a repeated end is ignored. For example,
        /// pathAdd(3,5) twice and then pathAdd(3,7) leaves 3 -&gt; [5,7]. The whole list is logged
        /// joined with ";".
        /// </summary>
        public void pathAdd(int begin, int end)
        {
            ArrayList list = m_pathesLibrary[begin] as ArrayList;
            if (list == null)
            {
                list = new ArrayList();
                m_pathesLibrary.Add(begin, list);
            }
            if (!list.Contains(end))
            {
                list.Add(end);
            }
            string ends = LGCommon.arrayToString(list, ";");
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> begin = " + begin + " end = " + end + " ends = " + ends);
        }

        /// <summary>
        /// m_dels gets end on every call, even when pathAdd ignored it as a duplicate.
        /// </summary>
        public void pathWithDelAdd(int begin, int end)
        {
            pathAdd(begin, end);
            m_dels.Add(end);
        }

        /// <summary>
        /// This acts only when no start is selected yet, and only for a cell that has at least one
        /// end. It records the start, selects the piece, and lights every target cell. It then
        /// leaves only this piece active. m_shashka is set even if the cell holds no piece.
        /// </summary>
        public void stepNextShashka(int i)
        {
            if (m_path.Count == 0)
            {
                ArrayList ends = m_pathesLibrary[i] as ArrayList;
                if (ends == null)
                {
                    return;
                }
                string endsStr = LGCommon.arrayToString(ends, ";");
                logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "</b></color> ends = " + endsStr);
                if (ends.Count == 0)
                {
                    return;
                }
                m_path.Add(i);
                LGMBoardCell cell = this.cell(i);
                LGMShashka shashka = cell.shashka();
                if (shashka != null)
                {
                    shashka.m_select = true;
                }
                m_shashka = shashka;
                foreach (int ti in ends)
                {
                    this.cell(ti).m_active = true;
                }
                deActivateShashkasExcept(m_shashka);
            }
        }

        /// <summary>
        /// Undoes stepNextShashka: it deselects the piece, switches off the targets, reactivates
        /// all movable pieces and empties m_path. The library and m_dels stay, so another piece can
        /// be picked.
        /// </summary>
        public void dropPath()
        {
            if (m_path.Count == 0)
            {
                return;
            }
            int fi = (int)m_path[0];
            ArrayList ends = m_pathesLibrary[fi] as ArrayList;
            LGMBoardCell cell = this.cell(fi);
            LGMShashka shashka = cell.shashka();
            if (shashka != null)
            {
                shashka.m_select = false;
            }
            m_shashka = null;
            if (ends != null)
            {
                foreach (int ti in ends)
                {
                    this.cell(ti).m_active = false;
                }
            }
            activateShashkas();
            m_path.Clear();
        }

        /// <summary>
        /// i is appended only when a start is selected and i is one of its ends. Repeated calls
        /// keep appending, but stepEnd reads only the first two entries.
        /// </summary>
        public void stepNextCell(int i)
        {
            if (m_path.Count == 0)
            {
                return;
            }
            int fi = (int)m_path[0];
            ArrayList ends = m_pathesLibrary[fi] as ArrayList;
            if (ends == null)
            {
                return;
            }
            if (ends.Count == 0)
            {
                return;
            }
            if (!ends.Contains(i))
            {
                return;
            }
            m_path.Add(i);
        }

        /// <summary>
        /// m_path must hold at least a start and a target; with fewer entries, the ArrayList
        /// indexer throws. The path is not cleared here; stepComplete does that.
        /// </summary>
        public void stepEnd()
        {
            if (m_shashka != null)
            {
                m_shashka.m_select = false;
            }
            deActivateShashkasExcept(null);
            int fi = (int)m_path[0];
            ArrayList ends = m_pathesLibrary[fi] as ArrayList;
            if (ends != null)
            {
                foreach (int ti in ends)
                {
                    this.cell(ti).m_active = false;
                }
            }
            onStepEnd((int)m_path[0], (int)m_path[1]);
        }

        protected virtual void onStepEnd(int from, int to)
        {

        }

        /// <summary>
        /// Cell and piece flags are not touched here, because stepEnd has already switched them
        /// off.
        /// </summary>
        public void stepComplete()
        {
            m_path.Clear();
            m_dels.Clear();
            m_pathesLibrary.Clear();
            m_shashka = null;
        }

        /// <summary>
        /// Every branch breaks, so each tick handles at most one move. A new move is executed, and
        /// a started but unfinished move makes the tick wait. A finished move is removed, and
        /// doOnTheEndOfSteps fires if the queue is now empty. A move with m_end set but m_begin
        /// unset matches no branch, so the loop moves on to the next move. For example, with [A
        /// finished, B new], one tick removes A and the next executes B.
        /// </summary>
        private void onTimer(LGEvent e)
        {
            for (int i = 0; i < m_steps.Count; i++)
            {
                LGMBoardMove move = m_steps[i] as LGMBoardMove;
                if (!move.m_begin && !move.m_end)
                {
                    move.execute();
                    break;
                }
                else if (move.m_begin && !move.m_end)
                {
                    break;
                }
                else if (move.m_begin && move.m_end)
                {
                    m_steps.Remove(move);
                    if (m_steps.Count == 0)
                    {
                        doOnTheEndOfSteps(e);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Called once, in the tick that removes the last finished move.
        /// </summary>
        protected virtual void doOnTheEndOfSteps(LGEvent e)
        {

        }

        public bool isWhite()
        {
            return m_color == 1;
        }

        public bool isBlack()
        {
            return m_color == 2;
        }
    }
}
