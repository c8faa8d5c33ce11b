// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenRotation): Begin puts the
// tween on the GameObject (or restarts the one there) from the current value; after `delay` seconds it moves the
// value to its end over `duration` seconds, frame by frame, then stops and runs its onFinished delegates.
// A duration of 0 sets the end value at once, without onFinished. While onFinished runs, UITweener.current is the
// tween that finished.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay;
	public float duration;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	public static UITweener current;

	private float m_beginTime;

	public void SetOnFinished(EventDelegate.Callback callback)
	{
		onFinished.Clear();
		onFinished.Add(new EventDelegate(callback));
	}

	// set: gives the tween its start and end values
	protected static T Begin<T>(GameObject go, float duration, Action<T> set) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.delay = 0f;
		tween.duration = duration;
		tween.m_beginTime = Time.time;
		tween.onFinished.Clear();
		tween.enabled = duration > 0f;
		set(tween);
		if (duration <= 0f)
			tween.OnUpdate(1f);
		return tween;
	}

	void Update()
	{
		float time = Time.time - m_beginTime - delay;
		if (time < 0f)
			return;
		float factor = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
		OnUpdate(factor);
		if (factor < 1f)
			return;
		enabled = false;
		current = this;
		EventDelegate.Execute(onFinished);
		current = null;
	}

	// back to the start value; the tween plays again from there when enabled
	public void ResetToBeginning()
	{
		m_beginTime = Time.time;
		OnUpdate(0f);
	}

	public void PlayForward()
	{
		m_beginTime = Time.time;
		enabled = true;
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
	public float from;
	public float to;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		return Begin<TweenAlpha>(go, duration, t => { t.from = t.value; t.to = alpha; });
	}

	// the alpha of the widget on this GameObject (1 without one)
	public float value
	{
		get { UIWidget widget = GetComponent<UIWidget>(); return widget != null ? widget.alpha : 1f; }
		set { UIWidget widget = GetComponent<UIWidget>(); if (widget != null) widget.alpha = value; }
	}

	protected override void OnUpdate(float factor)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin<TweenPosition>(go, duration, t => { t.from = go.transform.localPosition; t.to = pos; });
	}

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from + (to - from) * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		return Begin<TweenScale>(go, duration, t => { t.from = go.transform.localScale; t.to = scale; });
	}

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from + (to - from) * factor;
	}
}

public class TweenRotation : UITweener
{
	public Quaternion from;
	public Quaternion to;

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		return Begin<TweenRotation>(go, duration, t => { t.from = go.transform.localRotation; t.to = rot; });
	}

	protected override void OnUpdate(float factor)
	{
		transform.localRotation = Quaternion.Lerp(from, to, factor);
	}
}
