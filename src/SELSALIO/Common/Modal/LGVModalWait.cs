/*
 * Wait indicator that shows its caption, passed through localizable, in its first UILabel. The
 * setter updates the label at once, and onStart applies a caption that was set before start.
 */
using System;

namespace SELSALIO.Common.Modal
{
    public class LGVModalWait : LGVModal
    {
        protected String m_caption = String.Empty;

        public LGVModalWait()
        {
        }

        public String caption
        {
            get
            {
                return m_caption;
            }

            set
            {
                m_caption = value;
                // A null or empty caption leaves the label untouched; the caption is passed as
                // both arguments to localizable.
                if (!(m_caption == null || m_caption.Length == 0))
                {
                    find<UILabel>().text = localizable(m_caption,m_caption);
                }
            }
        }

        public override void onStart()
        {
            base.onStart();
            if (!(m_caption == null || m_caption.Length == 0))
            {
                find<UILabel>().text = localizable(caption,caption);
            }
        }
        
        override public void onUpdate()
        {
            base.onUpdate();
        }

    }

}
