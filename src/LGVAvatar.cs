/*
 * An avatar image view with an optional child button whose touch is passed to onAvatarButtonTouch
 * when that callback is set. avatar instantiates a prefab under a parent and sizes it to the
 * parent, while attachToObject adds the component to an existing widget's object. Visibility and
 * the four state sprite names can be set before start: they are kept in fields, and onStart finds
 * the child named Button and applies them.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;

public class LGVAvatar : LGVImage
{
	// events type
	public delegate void OnButtonTouchDelegate();
	protected UIButton m_button;
	protected bool     m_showButton;
	public OnButtonTouchDelegate onAvatarButtonTouch;
	protected string   m_NormalSpriteName;
	protected string   m_hoverSpriteName;
	protected string   m_pressedSpriteName;
	protected string   m_disabledSpriteName;
	/// <summary>
	/// Set when sprite names arrive before the button has been found, so that onStart can apply the
	/// stored names later.
	/// </summary>
	protected bool     m_needSetButtonSprites = false;

	protected LGVAvatar() { }
	
	public void onButtonTouch()
	{
		if(onAvatarButtonTouch != null) onAvatarButtonTouch();
	}
	
	public void setButtonSprites(string NormalSpriteName, string hoverSpriteName, string pressedSpriteName, string disabledSpriteName)
	{
		m_NormalSpriteName   = NormalSpriteName  ;
		m_hoverSpriteName    = hoverSpriteName   ;
		m_pressedSpriteName  = pressedSpriteName ;
		m_disabledSpriteName = disabledSpriteName;
		if(m_button)
		{
			m_button.normalSprite   = NormalSpriteName  ;
			m_button.hoverSprite    = hoverSpriteName   ;
			m_button.pressedSprite  = pressedSpriteName ;
			m_button.disabledSprite = disabledSpriteName;
		}
		else m_needSetButtonSprites = true;
	}
	
	public void showButton(bool buttonActive) 
	{ 
		m_showButton = buttonActive;
		if(m_button) m_button.gameObject.SetActive(m_showButton);
	}
	
    public static LGVAvatar attachToObject(UIWidget widg)
	{
		
		return widg.gameObject.AddComponent<LGVAvatar>();
	}
	
	public static LGVAvatar avatar(UIWidget parent)
	{
		Object prefab = Resources.Load(LGApplication.getPathToPrefab("User/LGVAvatar"));
		
		GameObject child = NGUITools.AddChild(parent.gameObject, prefab as GameObject);	
		
		LGVAvatar Avatar = child.GetComponent<LGVAvatar>();
		UIWidget widg = child.GetComponent<UIWidget>();
		
		widg.width  = parent.width;
		widg.height = parent.height;
        
        return Avatar;
    }
	
	public override void onStart() {
		base.onStart();
		m_button = this.find<UIButton>("Button");
        // Applies the visibility chosen before start; m_showButton defaults to false, so the
        // button stays hidden unless showButton(true) was called.
        showButton(m_showButton);
		if(m_needSetButtonSprites)
		{
			setButtonSprites(m_NormalSpriteName, m_hoverSpriteName, m_pressedSpriteName, m_disabledSpriteName);
		}
	}
}
