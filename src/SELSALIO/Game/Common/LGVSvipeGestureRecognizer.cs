using UnityEngine;

namespace SELSALIO.Game.Common
{
	// Follows one touch and, once a swipe is armed (m_newSwipe), tells the target its direction.
	public class LGVSvipeGestureRecognizer
	{
		private static float swipeLength = 50f;

		public bool m_isRound;		// the direction is the nearest of the four; else the touch must keep to one axis
		public bool m_newSwipe;
		public LGVGame m_owner;
		public LGVActiveObject m_target;

		private Vector3 m_begin;
		private bool m_cancelled;

		public void touchesBegan(Vector3 touch)
		{
			m_begin = touch;
			m_newSwipe = false;
			m_cancelled = false;
		}

		public void touchesMoved(Vector3 touch)
		{
			if (recognize(touch))
			{
				m_newSwipe = false;
			}
		}

		// z == -1: the touch is cancelled
		public void touchesEnded(Vector3 touch)
		{
			if (touch.z == -1f)
			{
				m_cancelled = true;
			}
			recognize(touch);
			m_newSwipe = false;
		}

		private bool recognize(Vector3 touch)
		{
			if (!m_newSwipe || m_cancelled || !m_owner.isTouchesAvailable())
			{
				return false;
			}

			float dx = touch.x - m_begin.x;
			float dy = touch.y - m_begin.y;
			float major = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy));
			float minor = Mathf.Min(Mathf.Abs(dx), Mathf.Abs(dy));
			if (major < swipeLength || (!m_isRound && minor > major / 2))
			{
				return false;
			}

			if (Mathf.Abs(dy) >= Mathf.Abs(dx))
			{
				if (dy > 0) m_target.swipeUp(); else m_target.swipeDown();
			}
			else
			{
				if (dx > 0) m_target.swipeRight(); else m_target.swipeLeft();
			}
			return true;
		}
	}
}
