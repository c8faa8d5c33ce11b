using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Modal;
using SELSALIO.Models;
using System.Collections.Generic;

public class LGVDatePicker : LGVPickerBase
{
	// SUBVIEWS
    private UIGrid                          m_grid1;
    private UICenterOnChild                 m_CenterOnChild1;
    private UIScrollView                    m_scrollv1;

    private UIGrid                          m_grid2;
    private UICenterOnChild                 m_CenterOnChild2;
    private UIScrollView                    m_scrollv2;

    private UIGrid                          m_grid3;
    private UICenterOnChild                 m_CenterOnChild3;
    private UIScrollView                    m_scrollv3;
	// events type
	public delegate void OnSelectItemDelegate(string value, string num1, string num2, string num3);
	
	// callbacks und properties
	public OnSelectItemDelegate     onSelectItem;
	
	/// <summary>
	/// Month keys and labels. This must be filled before the picker starts, and its keys must be
	/// numeric strings because the callbacks parse them with int.Parse.
	/// </summary>
	public Dictionary<string,string> elems1;	 // значения и лейблы для выбора
	
	protected Dictionary<string,GameObject> m_realElems1; // ключи и соответсвующие объекты
    protected Dictionary<string,GameObject> m_realElems2;
    protected Dictionary<string,GameObject> m_realElems3;

    /// <summary>
    /// Selections are kept as strings because they are dictionary keys and must match a line's
    /// value exactly; for days, "01" would not find the line keyed "1".
    /// </summary>
    protected string                        m_selectedMonth = "1",
            m_selectedDay = "1",
            m_selectedYear = "1900";
	protected bool                          m_needUpdate = false;

    protected LGVDatePicker() { }

	public string selectedMonth
	{
        get { return m_selectedMonth; }
		// Null or empty falls back to the default. Any assignment sets m_needUpdate, so the next
		// onUpdate recenters the grids.
		set {m_needUpdate = true; m_selectedMonth = value != null && value.Length > 0 ? value : "1"; }
	}

    public string selectedDay
    {
        get { return m_selectedDay; }
        set { m_needUpdate = true; m_selectedDay = value != null && value.Length > 0 ? value : "1"; }
    }

    public string selectedYear
    {
        get { return m_selectedYear; }
        set { m_needUpdate = true; m_selectedYear = value != null && value.Length > 0 ? value : "1900"; }
    }

    /// <summary>
    /// Called by the first grid's centering component. Nothing is stored unless onSelectItem is
    /// set. fillDays runs before the report, so the reported day is the clamped one, for example 31
    /// becoming 30 for month 4.
    /// </summary>
    private void onGridRepos1(GameObject go)
    {
		if(go && onSelectItem != null)
        {
			m_selectedMonth = go.GetComponent<LGVPickerLineString>().m_value;
            fillDays(int.Parse(m_selectedMonth), int.Parse(m_selectedYear));
            // The month is folded into 1 to 12 for MonthById: 12 % 12 is 0, so 12 stays "12", and
            // 14 would become "2". The day and year follow, separated by spaces.
            onSelectItem(LGCommon.MonthById((int.Parse(selectedMonth) % 12  == 0 ? "12" : (int.Parse(selectedMonth) % 12).ToString() )) + " " + selectedDay + " " + selectedYear, selectedMonth, selectedDay, selectedYear);
		}
    }

    private void onGridRepos2(GameObject go)
    {
        if (go && onSelectItem != null)
        {
            m_selectedDay = go.GetComponent<LGVPickerLineString>().m_value;
            onSelectItem(LGCommon.MonthById((int.Parse(selectedMonth) % 12 == 0 ? "12" : (int.Parse(selectedMonth) % 12).ToString())) + " " + selectedDay + " " + selectedYear, selectedMonth, selectedDay, selectedYear);
        }
    }

    private void onGridRepos3(GameObject go)
    {
        if (go && onSelectItem != null)
        {
            m_selectedYear = go.GetComponent<LGVPickerLineString>().m_value;
            // February's length depends on the year, so the day lines are refilled here as well.
            fillDays(int.Parse(m_selectedMonth), int.Parse(m_selectedYear));
            onSelectItem(LGCommon.MonthById((int.Parse(selectedMonth) % 12 == 0 ? "12" : (int.Parse(selectedMonth) % 12).ToString())) + " " + selectedDay + " " + selectedYear, selectedMonth, selectedDay, selectedYear);
        }
    }
    
    protected override void onFirstUpdate()
    {
        m_CenterOnChild1.onCenter = onGridRepos1;
        m_CenterOnChild2.onCenter = onGridRepos2;
        m_CenterOnChild3.onCenter = onGridRepos3;
	}

    /// <summary>
    /// Each block clears the flag and centers its grid. An empty value returns at once and skips
    /// the later grids, though the setters never store one. A value missing from its dictionary
    /// throws KeyNotFoundException.
    /// </summary>
    public override void onUpdate()
    {
        if (m_needUpdate)
        {
            if (m_selectedMonth != null)
            {
                m_needUpdate = false;
                if (m_selectedMonth == string.Empty) return;
                m_CenterOnChild1.CenterOn(m_realElems1[m_selectedMonth].transform);
            }

            if (m_selectedDay != null)
            {
                m_needUpdate = false;
                if (m_selectedDay == string.Empty) return;
                m_CenterOnChild2.CenterOn(m_realElems2[m_selectedDay].transform);
            }

            if (m_selectedYear != null)
            {
                m_needUpdate = false;
                if (m_selectedYear == string.Empty) return;
                m_CenterOnChild3.CenterOn(m_realElems3[m_selectedYear].transform);
            }
        }
	}

    protected void fillMonth()
    {
		Object prefab = Resources.Load(LGApplication.getPathToPrefab("Picker/LGVPickerLine"));
		
		foreach(KeyValuePair<string, string> dict in elems1)
        {
			GameObject child = NGUITools.AddChild(m_body.gameObject, prefab as GameObject);
			m_grid1.AddChild(child.transform);
			LGVPickerLineString item = child.GetComponent<LGVPickerLineString>();
			
			item.m_scroll = m_scrollv1;
			item.m_width = Mathf.RoundToInt(m_grid1.cellWidth);
			item.m_label = elems1[dict.Key].ToString();
			item.m_value = dict.Key;
			
            m_realElems1.Add(dict.Key, child);
		}
	}

    /// <summary>
    /// Creates no lines: it toggles the 31 day lines built in onCreate, keeping days 1 to q active
    /// and hiding the rest.
    /// </summary>
    protected void fillDays(int mon, int yea)
    {
		Object prefab = Resources.Load(LGApplication.getPathToPrefab("Picker/LGVPickerLine"));
        int q = 31;
        switch (mon)
        {
            // Leap years are divisible by 4 and not by 100, or divisible by 400: 2000 gives 29,
            // 1900 gives 28 and 2023 gives 28.
            case 2: { if (yea % 4 == 0) if ((yea % 100 != 0) || (yea % 400 == 0)) { q = 29; break; } q = 28; break; }
            case 4: { q = 30; break; }
            case 6: { q = 30; break; }
            case 9: { q = 30; break; }
            case 11: { q = 30; break; }
        }
        for (int j = 1; j <= q; j++)
        {
            this.m_realElems2[j.ToString()].SetActive(true);
        }

        for (int j = q+1; j <= 31; j++)
        {
            this.m_realElems2[j.ToString()].SetActive(false);
        }

        // A day past the month's end is clamped, for example 31 to 30 in month 4. The property
        // setter sets m_needUpdate, so the day grid recenters on the next onUpdate.
        if (LGCommon.stringToInt(selectedDay) > q)
            selectedDay = q.ToString();
	}

    /// <summary>
    /// Years run from 1900 through the current system year inclusive, so the default year "1900"
    /// always has a line.
    /// </summary>
    protected void fillYears()
    {
		Object prefab = Resources.Load(LGApplication.getPathToPrefab("Picker/LGVPickerLine"));
        for (int j = 1900; j <= System.DateTime.Now.Year; j++)
        {
			GameObject child = NGUITools.AddChild(m_body.gameObject, prefab as GameObject);
            m_grid3.AddChild(child.transform);
			LGVPickerLineString item = child.GetComponent<LGVPickerLineString>();
			
			item.m_scroll = m_scrollv3;
			item.m_width = Mathf.RoundToInt(m_grid3.cellWidth);
			item.m_label = j.ToString();
			item.m_value = j.ToString();
			
            m_realElems3.Add(j.ToString(), child);
		}
	}

    /// <summary>
    /// Builds all three columns. All 31 day lines start active, and days are trimmed only after a
    /// month or year callback runs fillDays.
    /// </summary>
    protected override void onCreate()
    {
		m_realElems1 = new Dictionary<string, GameObject>();
        m_realElems2 = new Dictionary<string, GameObject>();
        m_realElems3 = new Dictionary<string, GameObject>();

        var grids = GetComponentsInChildren<UIGrid>();
        foreach (var grid in grids)
        {
            if (grid.name == "Grid1") m_grid1 = grid;
            if (grid.name == "Grid2") m_grid2 = grid;
            if (grid.name == "Grid3") m_grid3 = grid;
        }

		m_CenterOnChild1 = m_grid1.GetComponent<UICenterOnChild>();
        m_CenterOnChild2 = m_grid2.GetComponent<UICenterOnChild>();
        m_CenterOnChild3 = m_grid3.GetComponent<UICenterOnChild>();
        m_scrollv1 = transform.FindChild("BG").FindChild("Scroll View1").GetComponent<UIScrollView>();
        m_scrollv2 = transform.FindChild("BG").FindChild("Scroll View2").GetComponent<UIScrollView>();
        m_scrollv3 = transform.FindChild("BG").FindChild("Scroll View3").GetComponent<UIScrollView>();
		
		// Each column's cell width comes from its Drager widget, and its lines later receive that
		// width rounded to whole pixels.
		m_grid1.cellWidth = transform.FindChild("BG").FindChild("Drager1").GetComponent<UIWidget>().width;
        m_grid2.cellWidth = transform.FindChild("BG").FindChild("Drager2").GetComponent<UIWidget>().width;
        m_grid3.cellWidth = transform.FindChild("BG").FindChild("Drager3").GetComponent<UIWidget>().width;

        Object prefab = Resources.Load(LGApplication.getPathToPrefab("Picker/LGVPickerLine"));
        fillMonth();

        for (int j = 1; j <= 31; j++)
        {
            GameObject child = NGUITools.AddChild(m_body.gameObject, prefab as GameObject);
            m_grid2.AddChild(child.transform);
            LGVPickerLineString item = child.GetComponent<LGVPickerLineString>();

            item.m_scroll = m_scrollv2;
            item.m_width = Mathf.RoundToInt(m_grid2.cellWidth);
            item.m_label = j.ToString();
            item.m_value = j.ToString();

            m_realElems2.Add(j.ToString(), child);
        }

        fillYears();
	}
}
