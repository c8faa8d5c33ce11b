/*
 * Base navigation bar. create keeps the navigator, stretches the UISprite on the same object to
 * the application width, runs the subclass onCreate hook and reports whether that sprite was
 * found.
 */
using SELSALIO.Common;
using SELSALIO.Common.Navigator;

using UnityEngine;

public class LGVNavBar : LGVObject {
	
	protected LGNavigator m_navigator;
	
	public UISprite m_body;
	
	public bool moveWithParent = false;
	
	protected LGVNavBar(){
	}
	
	protected virtual void onCreate(){}
	
	public bool create(LGNavigator navigator){
		m_navigator = navigator;
		
		m_body = GetComponent<UISprite>();	
		
		m_body.width = LGApplication.app().width();
		
		onCreate();
		
		return m_body!=null;
	}
	
	public void destroy(){
		LGApplication.log("LGVNavBar", "Destroy");
	}
	
	void Start () {	
	}
	
	void Update () {
	
	}
}
