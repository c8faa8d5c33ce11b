/*
 * State 0 passes every table; any other state reads a value from m_content, 2 meaning with mars,
 * and both the name and the test follow that value.
 */
using UnityEngine;
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Models;

// 1 - tables without mars, 2 - tables with mars
public class LGVFilterNardidMars : LGVFilter
{
    public LGVFilterNardidMars(int[] types) : base(types)
    {
    }

    public override string getName()
    {
        if (m_currentStateOfTheContent == 0)
        {
            return localizable("filters.FilterNardidMarsAll", "all types");
        }
        string mars = (int)m_content[m_currentStateOfTheContent] == 2 ? localizable("nardi.nardi_info_yes", "yes") : localizable("nardi.nardi_info_no", "no");
        return localizable("nardi.nardid_info_right", "MARS: ") + mars;
    }

    public override bool isSatisfy(LGMTable table)
    {
        if (m_currentStateOfTheContent == 0)
        {
            return true;
        }
        // A table counts as with mars only when m_expandCustom is exactly "M"; with value 1
        // chosen, "M" tables fail and all others pass.
        return (table.m_expandCustom == "M") == ((int)m_content[m_currentStateOfTheContent] == 2);
    }
}
