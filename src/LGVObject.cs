/*
 * Base of the views: a MonoBehaviour that forwards Start and Update to overridable onStart and
 * onUpdate, and sets m_started for subclasses that wait for their children. It wraps the
 * application's localizator, log and event manager with this view as owner. It also finds children
 * by type or name, inactive ones included, stacks widget depths, and runs NGUI tweens whose end
 * calls one-shot handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

public class LGVObject : MonoBehaviour
{
	protected int    m_uniqueId = LGObject.useNextId();
	protected bool   m_started = false;
	protected int    m_subviewHeight = 0;

	// called when an animation is finished
	public Action<LGVObject> onAlphaEnd;
	/// <summary>
	/// Both handlers are cleared just before they are called, so each must be set again before the
	/// next alphaTo or moveTo; scaleTo and rotateTo call neither.
	/// </summary>
	public Action<LGVObject> onMoveEnd;

	// MonoBehavior
	void Start()
	{
		// Set before onStart so overrides already see the view as started.
		m_started = true;
		onStart();
	}

	void Update()
	{
		onUpdate();
	}

	public virtual void onStart() {}

	public virtual void onUpdate() {}

	public virtual void hide()
	{
		gameObject.SetActive(false);
	}

	public virtual void unHide()
	{
		gameObject.SetActive(true);
	}

	// localization & log
	public string localizable(string name)
	{
		return LGApplication.app().localizator().text(name);
	}

	public string localizable(string name, string empty)
	{
		return LGApplication.app().localizator().text(name, empty);
	}

	protected void logMsg(string log)
	{
		LGApplication.log(GetType().Name, log);
	}

	// events
	public LGEventSchedule eventSchedule(string name, long count, long period, long delay, object data)
	{
		return LGApplication.app().manager().eventSchedule(this, name, count, period, delay, data);
	}

	public bool eventUnschedule(string name)
	{
		return LGApplication.app().manager().eventUnschedule(this, name);
	}

	public LGEvent eventSend(string name, object data)
	{
		return LGApplication.app().manager().eventSend(this, name, data);
	}

	public bool eventSign(string name, Action<LGEvent> action)
	{
		return LGApplication.app().manager().eventSign(this, name, action);
	}

	public bool eventUnsign(string name, Action<LGEvent> action)
	{
		return LGApplication.app().manager().eventUnsign(this, name, action);
	}

	public bool eventUnsignAll()
	{
		return LGApplication.app().manager().eventUnsignAll(this) > 0;
	}

	// subviews (hidden ones too)
	public T find<T>() where T : Component
	{
		// Unity checks this object itself first, so a matching component here wins over any child.
		return GetComponentInChildren<T>(true);
	}

	public T find<T>(string name) where T : Component
	{
		// Returns the first match in hierarchy order, or null when no component has that name.
		foreach (T item in GetComponentsInChildren<T>(true))
		{
			if (item.name == name) return item;
		}
		return null;
	}

	public T[] finds<T>() where T : Component
	{
		return GetComponentsInChildren<T>(true);
	}

	public T[] finds<T>(string name) where T : Component
	{
		List<T> items = new List<T>();
		foreach (T item in GetComponentsInChildren<T>(true))
		{
			if (item.name == name) items.Add(item);
		}
		return items.ToArray();
	}

	// path of names separated by '.'
	public Transform find(string path)
	{
		// "Panel.Ok" becomes "Panel/Ok", so a child whose name contains a dot cannot be reached
		// this way.
		return transform.Find(path.Replace('.', '/'));
	}

	public void removeChild(LGVObject child)
	{
		if (child != null) Destroy(child.gameObject);
	}

	public void bringToFront()
	{
		transform.SetAsLastSibling();
	}

	public void bringSubviewToFront(LGVObject v)
	{
		v.bringToFront();
	}

	// depth of the widgets in the order of the hierarchy, above height
	public void setSubviewHeight(float height)
	{
		// Depths go up from height in the order Unity lists the widgets; height 10 with three
		// widgets gives 11, 12 and 13, leaving m_subviewHeight at 13.
		m_subviewHeight = (int)height;
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
		{
			widget.depth = ++m_subviewHeight;
		}
	}

	public int subviewHeight()
	{
		return m_subviewHeight;
	}

	// position
	public float x()
	{
		return transform.localPosition.x;
	}

	public float y()
	{
		return transform.localPosition.y;
	}

	public float rotation()
	{
		return transform.localRotation.eulerAngles.z;
	}

	// animations, time in seconds
	public void alphaTo(float alpha, float time, float delay = 0)
	{
		TweenAlpha tween = TweenAlpha.Begin(gameObject, time, alpha);
		tween.delay = delay;
		animate(tween, alphaEnd);
	}

	public void moveTo(float x, float y, float time = 0, float delay = 0)
	{
		TweenPosition tween = TweenPosition.Begin(gameObject, time, new Vector3(x, y, transform.localPosition.z));
		tween.delay = delay;
		animate(tween, moveEnd);
	}

	public void move(float dx, float dy, float time = 0, float delay = 0)
	{
		// Relative to where the view is now, mid-tween included: at (10, 20), move(5, -5) targets
		// (15, 15).
		moveTo(x() + dx, y() + dy, time, delay);
	}

	public void scaleTo(float x, float y, float time = 0, float delay = 0)
	{
		TweenScale tween = TweenScale.Begin(gameObject, time, new Vector3(x, y, transform.localScale.z));
		tween.delay = delay;
		animate(tween, null);
	}

	public void rotateTo(float angle, float time = 0, float delay = 0)
	{
		TweenRotation tween = TweenRotation.Begin(gameObject, time, Quaternion.AngleAxis(angle, Vector3.forward));
		tween.delay = delay;
		animate(tween, null);
	}

	private void animate(UITweener tween, EventDelegate.Callback end)
	{
		// With a zero time, NGUI's Begin sets the end value at once and leaves the tween disabled,
		// so the end handler is called here directly.
		if (tween.enabled)
		{
			if (end != null) tween.SetOnFinished(end);
		}
		else if (end != null)
		{
			end();
		}
	}

	private void alphaEnd()
	{
		// The handler is read and cleared before the call, so it may set a new onAlphaEnd for a
		// chained fade without losing it.
		Action<LGVObject> end = onAlphaEnd;
		onAlphaEnd = null;
		if (end != null) end(this);
	}

	private void moveEnd()
	{
		Action<LGVObject> end = onMoveEnd;
		onMoveEnd = null;
		if (end != null) end(this);
	}

	// a view from its prefab, put in the parent widget at the parent's size
	public static T viewLoad<T>(UIWidget parent, string prefab) where T : Component
	{
		// The prefab root needs a UIWidget, which is sized to the parent, and a T component to
		// return.
		GameObject child = NGUITools.AddChild(parent.gameObject, Resources.Load(LGApplication.getPathToPrefab(prefab)) as GameObject);

		UIWidget widg = child.GetComponent<UIWidget>();
		widg.width  = parent.width;
		widg.height = parent.height;

		return child.GetComponent<T>();
	}
}
