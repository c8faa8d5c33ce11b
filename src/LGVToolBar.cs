/*
 * Base toolbar view. create stores the navigator, takes this object's sprite as the body, sizes it
 * to the app width and runs the subclass onCreate. enter and leave only forward to overridable
 * hooks, and destroy calls eventUnsignAll and logs.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Events;

public class LGVToolBar : LGVObject
{
    protected LGNavigator   m_navigator;
    public UISprite         m_body;
	
	public bool moveWithParent;

    protected LGVToolBar() { }
	

    protected virtual void onCreate() {}
	
	public bool create(LGNavigator navigator)
	{
        m_navigator             = navigator;
		m_body                  = GetComponent<UISprite>();
		m_body.width            = LGApplication.app().width();
		
		onCreate();
		
		return m_body != null;
	}
	
	public void destroy()
	{
		eventUnsignAll();
        LGApplication.log("LGVToolBar", "Destroy");
	}
	
	// MonoBehavior
	void Start () {
		
	}
	
	void Update () 
	{
		// do nothing now
	}
	

    public void enter()
    {
        onEnter();
    }
    protected virtual void onEnter() { }

    public void leave()
    {
        onLeave();
    }
    protected virtual void onLeave() { }
}
