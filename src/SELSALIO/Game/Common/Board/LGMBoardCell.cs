/*
 * Models a board cell holding a stack of shashkas, the shashka pieces, and animation steps. A
 * cell's list keeps insertion order, so the last shashka added is the top one returned; each add,
 * delete or clean refreshes the attached view when one is set. A step runs by execute(), which
 * marks it begun before calling onExecute.
 */
using System.Collections.Generic;

namespace SELSALIO.Game.Common.Board
{
    // a cell of the board holding a stack of shashkas, the last one on top
    public class LGMBoardCell : LGMGameObject
    {
        public LGMBoard m_board = null;
        public bool m_active = false;
        public LGVBoardCell m_view = null;

        private List<LGMShashka> m_shashkas = new List<LGMShashka>();

        public void addShashka(LGMShashka shashka)
        {
            m_shashkas.Add(shashka);
            update();
        }

        public void delShashka(LGMShashka shashka)
        {
            m_shashkas.Remove(shashka);
            update();
        }

        public LGMShashka shashka()
        {
            // An empty cell gives null instead of throwing.
            return m_shashkas.Count == 0 ? null : m_shashkas[m_shashkas.Count - 1];
        }

        public bool isShashka(LGMShashka shashka)
        {
            return m_shashkas.Contains(shashka);
        }

        public void clean()
        {
            m_shashkas.Clear();
            m_active = false;
            update();
        }

        public override void destroy()
        {
            m_shashkas.Clear();
            m_board = null;
            // The view may already show another model, so its link is cleared only while it still
            // points here.
            if (m_view != null && m_view.m_model == this)
            {
                m_view.m_model = null;
            }
            m_view = null;
        }

        private void update()
        {
            if (m_view != null)
            {
                m_view.update();
            }
        }
    }

    public class LGMShashka : LGMGameObject
    {
        public bool m_active = false;
        public bool m_select = false;
        public LGVShashka m_view = null;
    }

    // a step of the board's animation: begun by execute(), over when m_end is set
    public class LGMBoardMove : LGMGameObject
    {
        public bool m_begin = false;
        public bool m_end = false;

        public void execute()
        {
            m_begin = true;
            onExecute();
        }

        protected virtual void onExecute()
        {
            // The base step ends at once; overrides set m_end themselves.
            m_end = true;
        }
    }
}
