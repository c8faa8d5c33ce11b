/*
 * A lobby category button cell that loads one of two prefabs under a parent widget and shows a
 * name, a sprite, a count text and an optional icon on its NGUI children. It also forwards clicks
 * to a callback. Each setter stores its value in a field and writes it to the widget only if that
 * widget has been found. onStart looks the widgets up and replays every stored value, so setters
 * called before start still take effect.
 */
using System;

using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Events;

public class LGVCategoryCollectionCell : LGVObject {
	
	public  delegate void OnClick();
	protected OnClick m_onClick;
	
	protected UIButton m_button;
	protected UISprite m_buttonImg;
    protected UILabel m_buttonName;
	protected UILabel m_buttonCount;
	protected LGVObject m_iconInfo;
	
	protected string m_image_name    = "noimg";
	protected string m_name          = "name";
	protected string m_count         = "?";
	protected bool   m_showIconInfo  = true;
	
	public LGVCategoryCollectionCell(){}
	
	/// <summary>
	/// Loads the plain cell prefab from Resources, adds an instance as a child of parent and
	/// returns its cell component. The T variant below differs only in the prefab path.
	/// </summary>
	public static LGVCategoryCollectionCell categoryCollectionCell(UIWidget parent) 
    {
		UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab("Lobby/LGVCategoryCollectionCell"));
        GameObject g = NGUITools.AddChild(parent.gameObject, obj as GameObject);
        LGVCategoryCollectionCell   w = g.GetComponent<LGVCategoryCollectionCell>();
        return w;
    }
	
	public static LGVCategoryCollectionCell categoryTCollectionCell(UIWidget parent) 
    {
		UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab("Lobby/LGVCategoryTCollectionCell"));
        GameObject g = NGUITools.AddChild(parent.gameObject, obj as GameObject);
        LGVCategoryCollectionCell   w = g.GetComponent<LGVCategoryCollectionCell>();
        return w;
    }
	
	
	public void displayIconInfo(bool show){
		m_showIconInfo = show;
		
		// Unity's object truth test skips this while IconInfo has not been found yet; the stored
		// flag is applied later by onStart.
		if(m_iconInfo)
			if(m_showIconInfo) m_iconInfo.unHide();
			else m_iconInfo.hide();
	}
	
	public void setName(string name){
		m_name = name;
		if(m_buttonName){
			m_buttonName.text = m_name;
		}
	}
	
	public void setSprite(string name){
		m_image_name = name;
		if(m_buttonImg){
			m_buttonImg.spriteName = m_image_name;
		}
	}
	
	public void setCount(string count){
		m_count = count;
		if(m_buttonCount){
			m_buttonCount.text = m_count;
		}
	}
	
	public void setDelegate(OnClick onClickDelegate){
		m_onClick = onClickDelegate;
	}
	 
	/// <summary>
	/// Target of the button's click. It does nothing until setDelegate has supplied a callback.
	/// </summary>
	public void onClick(){
		if(m_onClick!=null)
			m_onClick();
	}
	
	public override void onStart(){
		base.onStart();
		
		m_button = find<UIButton>();
		m_buttonName = find<UILabel>("name");
		m_buttonCount = find<UILabel>("Count");
		m_iconInfo = find<LGVObject>("IconInfo");
		m_buttonImg = find<UISprite>("img");
		
		// Replays the defaults or earlier setter values now that the widgets exist.
		displayIconInfo(m_showIconInfo);
		setName(m_name);
		setSprite(m_image_name);
		setCount(m_count);
	}
}
