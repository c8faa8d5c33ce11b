/*
 * A lobby filter on the table bet. State 0 lets every table through, and any other state keeps
 * only the tables whose bet equals that entry.
 */
using UnityEngine;
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Models;

public class LGVFilterBets : LGVFilter
{
    public LGVFilterBets(int[] bets) : base(bets)
    {
    }

    public override string getName()
    {
        if (m_currentStateOfTheContent == 0)
        {
            return localizable("filters.FilterBetsAll", "any bet");
        }
        // The shown amount is the bet divided by 100, so 5000 is formatted as 50.
        return LGCommon.moneyFormatted((int)m_content[m_currentStateOfTheContent] / 100);
    }

    public override bool isSatisfy(LGMTable table)
    {
        if (m_currentStateOfTheContent == 0)
        {
            return true;
        }
        return table.m_bet == (int)m_content[m_currentStateOfTheContent];
    }
}
