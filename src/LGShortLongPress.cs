/*
 * Turns a press on this object into one of two callback lists: onShortPress runs on a release
 * within 1000 ms, and onLongPress runs from Update as soon as a held press reaches 1000 ms.
 * m_pressStart holds the press time, and DateTime.MinValue means no press is being timed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LGShortLongPress : MonoBehaviour
{
    protected DateTime m_pressStart;
    public List<EventDelegate> onShortPress = new List<EventDelegate>();
    public List<EventDelegate> onLongPress = new List<EventDelegate>();

    void OnDragOver(GameObject go)
    {
        m_pressStart = DateTime.MinValue;
    }
    void OnDragOut(GameObject go)
    {
        m_pressStart = DateTime.MinValue;
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            m_pressStart = DateTime.Now;
        }
        else
        {
            double msDiff = (DateTime.Now - m_pressStart).TotalMilliseconds;
            // After a long press, or after a drag over or out, m_pressStart is MinValue, so the
            // difference is huge and no short press fires on release.
            if (msDiff < 1000)
            {
                EventDelegate.Execute(onShortPress);
            }
            m_pressStart = DateTime.MinValue;
        }
    }

    void Start()
    {

    }

    void Update()
    {
        if (m_pressStart != DateTime.MinValue)
        {
            double msDiff = (DateTime.Now - m_pressStart).TotalMilliseconds;
            if (msDiff >= 1000)
            {
                EventDelegate.Execute(onLongPress);
                m_pressStart = DateTime.MinValue;
            }
        }
    }
}
