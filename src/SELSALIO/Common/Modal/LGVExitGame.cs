/*
 * Confirmation popup for leaving the game: Yes closes it and logs the session out, while No or the
 * hardware back button only closes it. Captions can be set before the labels exist, because the
 * setters store the text and onStart finds the Yes, No and Title labels and applies the stored
 * values.
 */
using System;

namespace SELSALIO.Common.Modal {
    public class LGVExitGame : LGVModal
    {

        protected UILabel m_buttonYes;
        protected UILabel m_buttonNo;
        protected UILabel m_title;
        
        protected String m_buttonYesCaption;
        protected String m_buttonNoCaption;
        protected String m_titleCaption;

        public LGVExitGame()
        {
        }

        virtual public void onCloseTouch()
        {
            // Closes by GameObject name, which removes every open modal with that name.
            LGApplication.app().modalmanager().modalHide(this.gameObject.name);
        }

        public override void onHardBackButtonPress()
        {
            // The base forwards to an LGVGameModal on the same object, if there is one, before
            // this closes the popup.
            base.onHardBackButtonPress();
            onButtonNoTouch();
        }
        public void onButtonYesTouch()
        {
            // The popup is hidden before logout is called.
            LGApplication.app().modalmanager().modalHide(this.gameObject.name);
            LGApplication.app().session().logout();
        }

        public void onButtonNoTouch()
        {
            LGApplication.app().modalmanager().modalHide(this.gameObject.name);
        }

        public void setButtonYesCaption(String ttt)
        {
            m_buttonYesCaption = ttt;
            // Unity's bool conversion skips the label until onStart has found it; the caption is
            // still kept for onStart.
            if (m_buttonYes)
            {
                m_buttonYes.text = m_buttonYesCaption;
            }
        }

        public void setButtonNoCaption(String ttt)
        {
            m_buttonNoCaption = ttt;
            if (m_buttonNo)
            {
                m_buttonNo.text = m_buttonNoCaption;
            }
        }

        public void setTitleCaption(String ttt)
        {
            m_titleCaption = ttt;
            if (m_title)
            {
                m_title.text = ttt;
            }
        }

        override public void onStart()
        {
            base.onStart();
            
            m_buttonYes = this.find<UILabel>("Yes");
            m_buttonNo = this.find<UILabel>("No");
            m_title = this.find<UILabel>("Title");

            // Reapplies captions that were set before the labels were found.
            setTitleCaption(m_titleCaption);
            setButtonNoCaption(m_buttonNoCaption);
            setButtonYesCaption(m_buttonYesCaption);
        }
        
        override public void onUpdate()
        {
            base.onUpdate();
        }
    }
}
