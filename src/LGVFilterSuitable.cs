using UnityEngine;
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Models;

public class LGVFilterSuitable : LGVFilter
{
    public LGVFilterSuitable() : base()
    {
    }

    public override string getName()
    {
        if (m_currentStateOfTheContent == 0)
        {
            return localizable("filters.FilterSuitableAll", "all tables");
        }
        return localizable("filters.FilterSuitable", "suitable tables");
    }

    // a table I can sit at: a free place and a bet my balance covers
    public override bool isSatisfy(LGMTable table)
    {
        if (m_currentStateOfTheContent == 0)
        {
            return true;
        }
        return table.m_placeFree > 0 && table.m_bet <= LGApplication.app().session().balance();
    }
}
