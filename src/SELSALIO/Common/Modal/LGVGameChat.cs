/*
 * Chat popup that closes by name on a close touch or the hardware back button; its back handler
 * does not call the base, so no LGVGameModal on the object is told about the press.
 */
namespace SELSALIO.Common.Modal {
    public class LGVGameChat : LGVModal
    {
        public LGVGameChat()
        {
        }

        public override void onStart()
        {
            base.onStart();
        }

        public override void onHardBackButtonPress()
        {
            onCloseTouch();
        }

        public void onCloseTouch()
        {
            LGApplication.app().modalmanager().modalHide(this.gameObject.name);
        }

        override public void onUpdate()
        {
            base.onUpdate();
        }
    }
}
