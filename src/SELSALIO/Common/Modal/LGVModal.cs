/*
 * Base for popups managed by LGModalManager: on start it stretches its UIWidget to the application
 * width, and it forwards the hardware back button to an LGVGameModal component on the same object
 * when one exists.
 */
namespace SELSALIO.Common.Modal {
    public class LGVModal : LGVObject
    {

        public LGVModal() {
        }
        
        public override void onStart()
        {
            base.onStart();
            // Needs a UIWidget on this object, since the width is set on the GetComponent result
            // directly.
            base.GetComponent<UIWidget>().width = LGApplication.app().width();
        }

        virtual public void onHardBackButtonPress()
        {
            SELSALIO.Game.Common.Modal.LGVGameModal game = this.GetComponent<SELSALIO.Game.Common.Modal.LGVGameModal>();
            if (game != null)
            {
                game.onHardBackButtonPress();
            }
        }
    }
}
