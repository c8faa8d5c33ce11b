/*
 * A two-state toggle drawn on a UIButton. Pressing flips check, which reskins the button with on
 * or off sprites and runs the onChange delegates; active enables or disables the button.
 */
using UnityEngine;
using System.Collections.Generic;

public class LGVToggle2 : LGVObject {

	[SerializeField] protected bool m_checked;
	[SerializeField] protected bool m_active = true;
	
	public List<EventDelegate> onChange = new List<EventDelegate>();
	
	public bool active
	{
		get { return m_active; }
		set
		{
			m_active = value;
			GetComponent<UIButton>().isEnabled = m_active;
		}
	}
	
	public bool check {
		get { return m_checked; }
		set {
			m_checked = value;
			onStateChange();
			if (EventDelegate.IsValid(this.onChange))
			{
				EventDelegate.Execute(this.onChange);
			}
        }
    }
	
	// Use this for initialization
	void Start () {
		// Applies the serialized state, since values set in the inspector run no setter.
		onStateChange();
		GetComponent<UIButton>().isEnabled = m_active;
	}
	
	protected void onStateChange()
	{
		UIButton button = GetComponent<UIButton>();
		
		// Example: when checked, normal and hover use on_standart, pressed uses on_down and
		// disabled uses on_disable.
		button.normalSprite = (m_checked? "on":"off")+"_standart";
		button.hoverSprite = (m_checked? "on":"off")+"_standart";
		button.pressedSprite = (m_checked? "on":"off")+"_down";
		button.disabledSprite = (m_checked? "on":"off")+"_disable";
	}
	
	public void onPress()
	{
		check = !check;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
