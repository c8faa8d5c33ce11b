/*
 * Base for two-button vote dialogs: subclasses override the onButtonOk and onButtonCancel hooks
 * and supply captions for the Ok, Cancel, Title and Timer labels. A caption set before the labels
 * are found is kept in its string field and applied when onStart looks them up. When the timer
 * runs out it counts as Cancel unless a subclass overrides onTimer.
 */
using UnityEngine;

namespace SELSALIO.Game.Common.Modal
{
    public class LGVGameVote : LGVGameModal
    {
        protected UILabel m_buttonOk;
        protected UILabel m_buttonCancel;
        protected UILabel m_title;
        protected UILabel m_timer;

        /// <summary>
        /// Stored captions; each setter writes its field first and then the label if present, so a
        /// caption survives until onStart.
        /// </summary>
        protected string m_buttonOkCaption;
        protected string m_buttonCancelCaption;
        protected string m_titleCaption;
        protected string m_timerCaption;

        public virtual void onCloseTouch()
        {
        }
        public void onButtonOkTouch()
        {
            onButtonOk();
        }
        public virtual void onButtonOk()
        {
        }
        public void onButtonCancelTouch()
        {
            onButtonCancel();
        }
        public virtual void onButtonCancel()
        {
        }
        public void setButtonOkCaption(string ttt)
        {
            m_buttonOkCaption = ttt;
            // Unity's bool test on the label is false before onStart finds it and after it is
            // destroyed.
            if (m_buttonOk)
            {
                m_buttonOk.text = m_buttonOkCaption;
            }
        }
        public void setButtonCancelCaption(string ttt)
        {
            m_buttonCancelCaption = ttt;
            if (m_buttonCancel)
            {
                m_buttonCancel.text = m_buttonCancelCaption;
            }
        }
        public void setTimerCaption(string ttt)
        {
            m_timerCaption = ttt;
            if (m_timer)
            {
                m_timer.text = m_timerCaption;
            }
        }
        public void setTitleCaption(string ttt)
        {
            m_titleCaption = ttt;
            if (m_title)
            {
                m_title.text = ttt;
            }
        }
        /// <summary>
        /// Looks up the labels, then replays the stored captions so setter calls made earlier take
        /// effect.
        /// </summary>
        public override void onStart()
        {
            base.onStart();
            m_buttonOk = find<UILabel>("Ok");
            m_buttonCancel = find<UILabel>("Cancel");
            m_title = find<UILabel>("Title");
            m_timer = find<UILabel>("Timer");
            setTitleCaption(m_titleCaption);
            setTimerCaption(m_timerCaption);
            setButtonCancelCaption(m_buttonCancelCaption);
            setButtonOkCaption(m_buttonOkCaption);
        }
        public override void onUpdate()
        {
            base.onUpdate();
        }
        /// <summary>
        /// By default, running out of time triggers the cancel hook.
        /// </summary>
        protected override void onTimer()
        {
            onButtonCancel();
        }
    }
}
