// Stand-in for UnityEngine's Behaviour, MonoBehaviour and coroutines (Coroutine, YieldInstruction, WaitForSeconds):
// the messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are found by reflection and sent by UnityHost;
// a coroutine runs to its first yield at StartCoroutine, then is resumed by UnityHost.Step after the Updates
// (`yield return null`: next frame; WaitForSeconds: once Time.time has passed; a nested IEnumerator runs in place;
// a Coroutine: when it has finished). A MonoBehaviour made with `new` has no GameObject and gets no messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				if (this is MonoBehaviour b)
					UnityHost.Refresh(b);
			}
		}

		internal bool isActiveAndEnabledInternal
		{
			get { return m_enabled && !m_destroyed && (object)m_gameObject != null && m_gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;       // Awake was sent
		internal bool m_started;      // Start was sent
		internal bool m_onEnabled;    // OnEnable was sent last (not OnDisable)

		public MonoBehaviour()
		{
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// A null routine is logged and gives null here, unlike Unity, which throws a
			// NullReferenceException.
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (!UnityHost.IsLive(this) || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return UnityHost.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			UnityHost.StopCoroutines(this);
		}

		public void Invoke(string methodName, float time)
		{
			UnityHost.AddInvoke(this, methodName, time);
		}

		public void CancelInvoke(string methodName)
		{
			UnityHost.CancelInvokes(this, methodName);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal bool m_done;
		private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		private int m_waitFrame;
		private float m_waitTime;
		private Coroutine m_waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}

		internal bool ready
		{
			get { return Time.frameCount > m_waitFrame && Time.time >= m_waitTime && (m_waitFor == null || m_waitFor.m_done); }
		}

		// Runs the routine up to its next yield that waits.
		internal void Advance()
		{
			m_waitFor = null;
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					m_done = true;
					UnityHost.ReportException(e);
					return;
				}
				if (m_done)
					return;
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0)
						m_done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					m_stack.Push(nested);
					continue;
				}
				m_waitFrame = Time.frameCount;
				m_waitTime = y is WaitForSeconds w ? Time.time + w.m_seconds : 0f;
				m_waitFor = y as Coroutine;
				return;
			}
		}
	}
}
