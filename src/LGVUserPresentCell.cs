/*
 * A cell whose label shows a localized gift prompt. A tap opens the user present scene for m_user
 * with a forward animation, when m_user is set.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Models;

public class LGVUserPresentCell : LGVObject {
	
	public LGMUser m_user;
	
	public override void onStart ()
	{
		base.onStart ();
		
		find<UILabel>().text = localizable("gifts.present","Make a gift");
	}
	
	public void onPresentTouch()
	{
		if(m_user!=null)
		 {
		 LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserPresent", m_user);
		 }
		
		LGApplication.log("TODO");
	}
}
