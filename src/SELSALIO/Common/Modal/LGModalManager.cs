/*
 * Keeps two lists of NGUI popups under the "Modal" child of the UI root: ordinary modals in
 * m_modals and wait indicators in m_modalsWait. modalLoad instantiates a prefab under that panel
 * and renumbers panel depths. The show methods add to a list and lock the back button. The hide
 * methods destroy the modal's parent object, remove the modal from its list and unlock the back
 * button once the lists they check are empty. Lookups match by GameObject name or by type,
 * subclasses included.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Common.Modal
{
    public class LGModalManager : LGObjectUpdate
    {
        /// <summary>
        /// Wait modals. Adding one deactivates the entry at index 0, and modalWaitHide removes
        /// index 0 and reactivates the new head.
        /// </summary>
        private List<LGVModal> m_modalsWait;
        /// <summary>
        /// Ordinary modals in the order shown; index 0 is the oldest, and that is the one
        /// isModalShow tests.
        /// </summary>
        private List<LGVModal> m_modals;

        private GameObject m_root;
        protected GameObject m_modalPanel;

        public LGModalManager()
        {
            m_modalsWait = new List<LGVModal>();
            m_modals = new List<LGVModal>();

            // Requires LGApplication.root() to sit below a UIRoot that has a child named Modal;
            // otherwise Find returns null and the .gameObject access throws.
            m_root = LGApplication.root().gameObject.GetComponentInParent<UIRoot>().gameObject;
            m_modalPanel = m_root.transform.Find("Modal").gameObject;
        }

        protected override Boolean onCreate()
        {
            this.start(10, 10);
            return true;
        }

        /// <summary>
        /// Gives each UIPanel below the modal panel a depth one higher than the previous one,
        /// starting just above the modal panel, in GetComponentsInChildren order. With the modal
        /// panel at depth 5 and three child panels, they get 6, 7 and 8, so panels later in the
        /// hierarchy draw above earlier ones.
        /// </summary>
        protected void resetPanelsHeigth()
        {
            UIPanel[] panels = m_modalPanel.GetComponentsInChildren<UIPanel>(true);
            int depth = m_modalPanel.GetComponent<UIPanel>().depth +1;
            for (int i = 0; i < panels.Length; i++)
            {
                if (panels[i].transform.IsChildOf(m_modalPanel.transform) && panels[i].gameObject!= m_modalPanel)
                {
                    panels[i].depth = depth++;
                }
            }
        }

        protected override void onDestroy()
        {
            this.stop();
        }

        public LGVModal modalShow(String name, Boolean unique)
        {
            // When unique is set, an open modal with the same name is returned without loading
            // another or locking the back button again.
            if (unique)
            {
                for (int i = 0; i < m_modals.Count; i++)
                {
                    if (m_modals[i].gameObject.name == name)
                    {
                        return m_modals[i];
                    }
                }
            }

            LGVModal modal = modalLoad(name);
            m_modals.Add(modal);

            LGApplication.app().lockBackButton();

            return modal;
        }

        
        public int modalHideAll()
        {

            // Walks backwards so RemoveAt does not shift entries still to be visited.
            for (int i = m_modals.Count - 1; i >= 0; i--)
            {
                 NGUITools.Destroy(m_modals[i].gameObject.transform.parent.gameObject);
                 m_modals.RemoveAt(i);
            }
            // Only the wait list is checked because the modal list is now empty; the return value
            // is always 0.
            if (m_modalsWait.Count == 0)
                LGApplication.app().unlockBackButton();
            return m_modals.Count;
        }
        
        public int modalHide(Type type,Boolean all)
        {
            // Matches the type or any subclass. With all false only the most recently shown match
            // is removed, because the walk starts at the end.
            for (int i = m_modals.Count - 1; i >= 0; i--)
            {
                if (m_modals[i].GetType() == type || m_modals[i].GetType().IsSubclassOf(type))
                {
                    NGUITools.Destroy(m_modals[i].gameObject.transform.parent.gameObject);
                    m_modals.RemoveAt(i);
                    if(!all)
                        break;
                }
            }
            if (m_modals.Count == 0 && m_modalsWait.Count==0)
                LGApplication.app().unlockBackButton();
            return m_modals.Count;
        }

        /// <summary>
        /// Removes every modal with this name, not just the newest.
        /// </summary>
        public int modalHide(String name)
        {
            for (int i = m_modals.Count - 1; i >= 0; i--)
            {
                if (m_modals[i].gameObject.name == name)
                {
                    NGUITools.Destroy(m_modals[i].gameObject.transform.parent.gameObject);
                    m_modals.RemoveAt(i);
                }
            }
            if (m_modals.Count == 0 && m_modalsWait.Count==0)
                LGApplication.app().unlockBackButton();
            return m_modals.Count;
        }

        public int modalCount()
        {
            return m_modals.Count;
        }

        public LGVModal getModal(String name)
        {
            for (int i = 0; i < m_modals.Count; i++)
            {
                if (m_modals[i].gameObject.name == name)
                {
                    return m_modals[i];
                }
                
            }
            return null;
        }

        public Boolean isModal(String name)
        {
            for (int i = 0; i < m_modals.Count; i++)
            {
                if (m_modals[i].gameObject.name == name)
                {
                    return true;
                }
            }
            return false;
        }

        public Boolean isModal(Type type)
        {
            for (int i = 0; i < m_modals.Count; i++)
            {
                if (m_modals[i].GetType() == type || m_modals[i].GetType().IsSubclassOf(type))
                {
                    return true;
                }
            }
            return false;
        }

        public Boolean isModalShow(String name)
        {
            // Checks index 0, the oldest open modal, not the most recently shown one.
            if (m_modals.Count>0 && m_modals[0].gameObject.name == name)
            {
                return true;
            }
            return false;
        }

        public Boolean isModalShow(Type type)
        {
            if (m_modals.Count > 0)
                if (m_modals[0].GetType() == type || m_modals[0].GetType().IsSubclassOf(type))
                {
                    return true;
                }
            return false;
        }

        public LGVModal modal(int i)
        {
            // An index at or beyond the count gives null.
            if (m_modals.Count > 0 && i < m_modals.Count)
            {
                return m_modals[i];
            }
            return null;
        }

        /// <summary>
        /// force destroys every wait modal. Otherwise only index 0 is removed and the next one, if
        /// any, is made active. The back button is unlocked when both lists end up empty, and the
        /// count left is returned.
        /// </summary>
        public int modalWaitHide(Boolean force)
        {
            if (m_modalsWait.Count > 0)
            {
                if (force)
                {
                    for (int i = m_modalsWait.Count - 1; i >= 0; i--)
                    {
                        NGUITools.Destroy(m_modalsWait[i].gameObject.transform.parent.gameObject);
                        m_modalsWait.RemoveAt(i);
                    }

                    if (m_modals.Count == 0)
                        LGApplication.app().unlockBackButton();
                }
                else
                {
                    LGVModal modal = m_modalsWait[0];
                    NGUITools.Destroy(modal.gameObject.transform.parent.gameObject);
                    m_modalsWait.RemoveAt(0);
                    if (m_modalsWait.Count > 0)
                        m_modalsWait[0].gameObject.SetActive(true);
                    else if (m_modals.Count == 0)
                        LGApplication.app().unlockBackButton();
                }
            }
            return m_modalsWait.Count;
        }

        public int modalWaitShow(String name)
        {
            // The wait prefab must carry an LGVModalWait, or the cast throws InvalidCastException.
            LGVModal modal = modalLoad("LGV" + "Wait");
            ((LGVModalWait)modal).caption = name;

            // Hides the entry at index 0 before appending the new one, which stays active.
            if (m_modalsWait.Count > 0)
                m_modalsWait[0].gameObject.SetActive(false);

            m_modalsWait.Add(modal);
            LGApplication.app().lockBackButton();
            return m_modalsWait.Count;
        }

        public int modalWaitCount()
        {
            return m_modalsWait.Count;
        }

        public Boolean isModalWaitShow()
        {
            if (m_modalsWait.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the prefab from the path given by getPathToPrefab and adds it as a child of the
        /// modal panel. It then renumbers depths and returns the first LGVModal found in the new
        /// hierarchy.
        /// </summary>
        private LGVModal modalLoad(String name)
        {
            UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab(name));

            GameObject child = NGUITools.AddChild(m_modalPanel, (GameObject)obj);
            resetPanelsHeigth();
            return child.GetComponentInChildren<LGVModal>();
        }
    }
}
