/*
 * Base filter holding a list of states: 0 first, then the given values, or 0 and 1 by default.
 * m_currentStateOfTheContent selects a state, and isFilter is true for any state above 0. Here
 * getName returns empty and isSatisfy accepts every table.
 */
using UnityEngine;
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Models;

public class LGVFilter : LGObject
{
    protected string m_name;

    public LGVFilter(int[] content)
    {
        m_name = string.Empty;
        m_content = new ArrayList();
        m_content.Add(0);
        for (int i = 0; i < content.Length; i++) m_content.Add(content[i]);
        m_currentStateOfTheContent = 0;
    }

    public LGVFilter()
    {
        m_name = string.Empty;
        m_content = new ArrayList();
        m_content.Add(0); 
        m_content.Add(1);
        m_currentStateOfTheContent = 0;
    }

    public virtual string getName()
    {
        return m_name;
    }

    public virtual bool isSatisfy(LGMTable table)
    {
        return true;
    }

    public virtual bool isFilter()
    {
        return m_currentStateOfTheContent > 0;
    }

    public ArrayList m_content;

    public int m_currentStateOfTheContent;
}
