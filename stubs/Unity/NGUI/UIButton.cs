// Stand-in for NGUI's UIButton (sprite names per state, enabled flag; a click runs its onClick delegates) and
// EventDelegate (a callback kept in lists such as onClick and a tween's onFinished, or a target's method named by
// a string, whatever its access).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// Sent when the button is clicked.
	void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback m_callback;

	public EventDelegate(Callback callback)
	{
		m_callback = callback;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		m_callback = () => method.Invoke(target, null);
	}

	// true when the list holds a delegate with a callback
	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null)
			return false;
		foreach (EventDelegate d in list)
			if (d.m_callback != null)
				return true;
		return false;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate d in list.ToArray())
			if (d.m_callback != null)
				d.m_callback();
	}
}
