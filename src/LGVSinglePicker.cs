/*
 * A one-column modal picker. onCreate builds one line for each entry of elems, which must be
 * filled before the picker starts, and indexes each line by its key. Assigning selectedItem flags
 * an update, and onUpdate turns it into centering the grid on that key's line.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using System.Collections.Generic;

public class LGVSinglePicker : LGVPickerBase
{
	// SUBVIEWS
	private UIGrid                          m_grid;
	private UICenterOnChild                 m_CenterOnChild;
	private UIScrollView                    m_scrollv;
	
	// events type
	public delegate void OnSelectItemDelegate(string value, string num);
	
	// callbacks und properties
	public OnSelectItemDelegate     onSelectItem;
	
	public Dictionary<string,string> elems;	 // значения и лейблы для выбора
	
	protected Dictionary<string,GameObject> m_realElems; // ключи и соответсвующие объекты
	protected string m_selected;
	
	protected bool m_needUpdate = false;

	protected LGVSinglePicker() { }
	
	public string selectedItem
	{
		get { return m_selected; }
		set {m_needUpdate = true; m_selected = value; }
	}
	
    /// <summary>
    /// Hooked on the first Update. Nothing is stored unless onSelectItem is set; the callback
    /// receives the line's label first and then its key.
    /// </summary>
    private void onGridRepos(GameObject go)
    {
		if(go && onSelectItem != null)
        {
			m_selected = go.GetComponent<LGVPickerLineString>().m_value;
			onSelectItem(go.GetComponent<LGVPickerLineString>().m_label, selectedItem);
		}
    }
	
	protected override void onFirstUpdate()
	{
		m_CenterOnChild.onCenter = onGridRepos;
	}
	
    public override void onUpdate()
    {
		// A null selection leaves the flag set, and an empty one clears it without centering. A
		// key missing from m_realElems throws KeyNotFoundException.
		if (m_needUpdate && null != m_selected)
		{
			m_needUpdate = false;
			if(m_selected == string.Empty) return;
			m_CenterOnChild.CenterOn(m_realElems[m_selected].transform);
		}
	}
	
    protected override void onCreate()
    {
		m_realElems = new Dictionary<string, GameObject>();
		
		m_grid = m_body.GetComponentInChildren<UIGrid>();
		m_CenterOnChild = m_grid.GetComponent<UICenterOnChild>();
		m_scrollv = m_body.GetComponentInChildren<UIScrollView>();
		
		// Grid cells and lines take the body width, which create set to the app width.
		m_grid.cellWidth = m_body.width;
		
		Object prefab = Resources.Load(LGApplication.getPathToPrefab("Picker/LGVPickerLine"));
		
		foreach(KeyValuePair<string, string> dict in elems)
        {
			GameObject child = NGUITools.AddChild(m_body.gameObject, prefab as GameObject);
			m_grid.AddChild(child.transform);
			LGVPickerLineString item = child.GetComponent<LGVPickerLineString>();
			
			item.m_scroll = m_scrollv;
			item.m_width = m_body.width;
			item.m_label = elems[dict.Key].ToString();
			item.m_value = dict.Key;
			
			m_realElems.Add(dict.Key, child);
		}
	}
}
