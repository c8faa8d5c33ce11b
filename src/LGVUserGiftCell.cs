/*
 * A cell showing one received gift: its picture, name, message, expiry date and sender. setGift
 * moves the event subscription to the new gift, blanks the form, shows a loading animation and
 * asks the gift to query its info. The resulting info event then fills the form. clear, hideForm
 * and fillForm touch widgets only once m_started is set; before that, hideForm and fillForm record
 * a pending flag that onStart acts on.
 */
using System;

using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

public class  LGVUserGiftCell : LGVObject {

	protected LGVImagePresent 	m_picture;
	protected UILabel			m_giftName;
	protected UILabel			m_giftText;
	protected UILabel			m_giftDateTitle;
	protected UILabel			m_giftDate;
	protected LGVUser			m_userView;
	
	protected LGVSpriteAnim		m_activity;
	
	protected bool				m_needFill = false;
	protected bool				m_needHideForm = false;
	
	protected LGMUserGift		m_gift = null;
	
	public LGVUserGiftCell(){}
	
	public void clear()
	{
		if (m_started)
		{
			m_picture.setImage(null);
			
			m_giftName.text = string.Empty;
			m_giftText.text = string.Empty;
			m_giftDateTitle.text = string.Empty;
			m_giftDate.text = string.Empty;			
		}
	}
	
	public override void onStart ()
	{
		base.onStart ();
		
		m_userView = createMiniLongUser(find<UIWidget>("UserPlace"));
		m_userView.hide();
		
		m_picture = LGVImagePresent.imagePresent(find<UIWidget>("Icon"), "ui_gift_unknown");
		m_giftName = find<UILabel>("Name");
		m_giftText = find<UILabel>("Text");
		m_giftDateTitle = find<UILabel>("DateTitle");
		m_giftDate = find<UILabel>("Date");
		m_activity = find<LGVSpriteAnim>("Load");
		
		// Fill runs before hide, and fillForm clears m_needHideForm, so when both are pending the
		// filled form wins.
		clear();
		if (m_needFill) {
		 fillForm();
		}
		
		if(m_needHideForm){
		 hideForm();
		}
	}
			
	protected void hideForm()
	{
		if (m_started)
		{
			m_picture.hide();
			m_giftName.gameObject.SetActive(false);
			m_giftText.gameObject.SetActive(false);
			m_giftDate.gameObject.SetActive(false);
			m_giftDateTitle.gameObject.SetActive(false);
			m_activity.unHide();
			m_needHideForm = false;
		}
		else
			m_needHideForm = true;
    }
	
		
	/// <summary>
	/// A gift with the same m_id only replaces the model object, with no redraw, no resubscription
	/// and no new query.
	/// </summary>
	public void setGift(LGMUserGift gift)
	{				
        if (m_gift != null)
        {
            if (gift != null)
            {
                if (m_gift.m_id == gift.m_id)
                {
                    m_gift = gift;
                    return;
                }
            }  
        }      
		
		clear();
		hideForm();	
		// Passing null while no gift is held leaves the form blank, with the loading animation
		// showing.
		if (m_gift == null && gift == null)
            return;
        if(m_gift != null)
		 eventUnsign(m_gift.eventInfoName(), onDataUpdate);            
		
        m_gift = gift;
		
        if(m_gift != null)
		 eventSign(m_gift.eventInfoName(), onDataUpdate);          
		
		if(m_gift != null)
		 m_gift.queryInfo();
	}
	
    /// <summary>
    /// Instantiates the user prefab under parent and sets its width to the parent's.
    /// </summary>
    protected LGVUser createMiniLongUser(UIWidget parent) 
    {
        UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab("LGVUserMiniLong"));
        GameObject g = NGUITools.AddChild(parent.gameObject, obj as GameObject);
        UIWidget   w = g.GetComponent<UIWidget>();
        w.width = parent.width;

        LGVUser a = g.GetComponent<LGVUser>();

        return a;
    }
	
    protected void fillForm()
    {        
		if (m_started)
		{
			m_picture.presentDownloadfromHttp(m_gift.m_gift);
			m_activity.hide();
			m_needHideForm = false;
			
			m_picture.unHide();
			m_giftName.gameObject.SetActive(true);
			m_giftText.gameObject.SetActive(true);
			m_giftDate.gameObject.SetActive(true);
			m_giftDateTitle.gameObject.SetActive(true);
			m_giftName.text = m_gift.m_gift.m_name;
			// A missing or empty message falls back to a localized placeholder.
			if (m_gift.m_info != null && m_gift.m_info.Length > 0)
			{
			 m_giftText.text = m_gift.m_info;
			}
			else
			{
			 m_giftText.text = localizable("gifts.text_empty", "...no message from sender...");	
			}
			m_giftDate.text = m_gift.m_ownTill;
			m_giftDateTitle.text = localizable("awards.award_till", "valid till:"); 
			
			m_userView.unHide();
			m_userView.setUser(m_gift.m_userFrom, false);
			m_needFill = false;
		}
		else
        {
            m_needFill = true;
        }
    }
	
    public void onDataUpdate(LGEvent e)
    {
		// Any positive error code leaves the form hidden, with the loading animation still
		// showing.
		if(e.m_error > 0)
            return;
        
		fillForm();
    }
}
