/*
 * Shared behavior for picker modals. onStart calls create, which takes this object's widget as the
 * body, widens it to the app width and runs the subclass onCreate. Update then calls onFirstUpdate
 * once, on the first frame, and onUpdate on every frame.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Modal;

public class LGVPickerBase : LGVModal
{
	// Subviews
	public UIWidget m_body;

	protected bool m_firstUpdate = false;

    protected LGVPickerBase() { }
	
    protected virtual void onCreate() {}

    protected virtual void onFirstUpdate() { }
	
    public override void onUpdate() { }

    public override void onHardBackButtonPress()
	{
		close();
	}

	public virtual void close()
	{
		// Hides by the base type, whatever the subclass.
		LGApplication.app().modalmanager().modalHide(typeof(LGVPickerBase), true);
	}
	
    public bool create()
	{
		m_body = gameObject.GetComponent<UIWidget>() as UIWidget;
		m_body.width = LGApplication.app().width();
		
		onCreate();
		
		return m_body != null;
	}
	
    public void destroy()
	{
        LGApplication.log("LGVPickerBase", "Destroy");
	}
	
	
	// MonoBehavior
	public override void onStart()
	{
		base.onStart();
		m_firstUpdate = true;
		create();
	}
	
	void Update( )
	{
		if(m_firstUpdate)
		{
			onFirstUpdate();
			m_firstUpdate = false;
		}

		onUpdate();
	}
}
