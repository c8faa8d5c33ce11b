/*
 * Filter by seat count: state 0 passes every table, and any other state takes the count from
 * m_content.
 */
using UnityEngine;
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Models;

public class LGVFilterPlaces : LGVFilter
{
    public LGVFilterPlaces(int[] places) : base(places)
    {
    }

    public override string getName()
    {
        if (m_currentStateOfTheContent == 0)
        {
            return localizable("filters.FilterPlacesAll", "for any places");
        }
        return string.Format(localizable("filters.FilterPlaces", "for {0} places"), m_content[m_currentStateOfTheContent]);
    }

    public override bool isSatisfy(LGMTable table)
    {
        if (m_currentStateOfTheContent == 0)
        {
            return true;
        }
        // Exact match only: with 4 chosen, a 4-place table passes and a 2- or 6-place one fails.
        return table.m_places.Count == (int)m_content[m_currentStateOfTheContent];
    }
}
