/*
 * Creates an album photo view from a prefab under a parent widget, sized to match the parent, and
 * shows a caption in its child label named PhotoLabel.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;

public class LGVAlbumPhoto : LGVSimpleImage
{
	protected UILabel m_label;

	protected LGVAlbumPhoto() { }

	public static LGVAlbumPhoto albumPhoto(UIWidget parent)
	{
		Object prefab = Resources.Load(LGApplication.getPathToPrefab("LGVAlbumPhoto"));
		
		GameObject child = NGUITools.AddChild(parent.gameObject, prefab as GameObject);	
		
		LGVAlbumPhoto Avatar = child.GetComponent<LGVAlbumPhoto>();
		UIWidget widg = child.GetComponent<UIWidget>();
		
		widg.width  = parent.width;
		widg.height = parent.height;
        
        return Avatar;
    }

	public void setLabel(string aa)
	{
        // Until the view has started, m_label is looked up here so that text set early still
        // reaches the label; onStart looks it up again.
        if (!m_started) m_label = find<UILabel>("PhotoLabel"); 
		
		if (m_label != null) m_label.text = aa;
	}
	
    public override void onStart()
	{
		base.onStart();
        m_label = find<UILabel>("PhotoLabel");
	}
}
