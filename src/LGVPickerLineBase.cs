/*
 * A picker row: Start binds its drag to m_scroll, sets its width to m_width and then runs
 * onCreate, so both fields must be set first.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;

public class LGVPickerLineBase : LGVObject
{
	// scrollView for dragging
	public UIScrollView m_scroll;
	public int    m_width;
	
    protected virtual void onCreate() {}
	// MonoBehavior
	void Start () {

        GetComponent<UIDragScrollView>().scrollView = m_scroll;
        GetComponent<UIWidget>().width = m_width;

        onCreate();
	}
	
	void Update () 
	{
		// do nothing now
	}
}
