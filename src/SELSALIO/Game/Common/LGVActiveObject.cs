/*
 * A touchable view that passes each touch phase to its owning game, but only while m_active is
 * set, and turns a short, nearly still press into onTouch. touchesBegan records its slot among the
 * owner's subviews before raising it to the front, so restore can reinsert it in that slot.
 */
using UnityEngine;

using SELSALIO.Common;

namespace SELSALIO.Game.Common {
	public class LGVActiveObject : LGVGameObject {
		public LGVGame m_owner;
		public int m_index;
		public bool m_active;
		public bool container;
		
		protected long	m_now;
		protected Vector2 m_lastTouch;

		public LGVActiveObject() {
		}
		
		// touch event
		public override void touchesBegan(Vector2 touch) {
			if (!m_active) return;
			m_index = m_owner.indexOfSubview(this);
			m_owner.touchesBegan(this, touch);
			bringToFront();
			
			// touchesBegan
			m_now = LGCommon.now();
			m_lastTouch = touch;
		}
		
		public override void touchesMoved(Vector2 touch) {
			if (!m_active) return;
			m_owner.touchesMoved(this, touch);
		}
		
		public override void touchesEnded(Vector2 touch) {
			if (!m_active) return;
			m_owner.touchesEnded(this, touch);
			
			// touchesEnded
			// check whether it is touched action
			if ((LGCommon.now()-m_now) < 1000 && Mathf.Abs(touch.x-m_lastTouch.x) < 50 && Mathf.Abs(touch.y-m_lastTouch.y) < 50) {
				// Reached only for a tap: the touch ended within 1000 now() units of its start and
				// moved under 50 on each axis, e.g. a press from (100,100) ending at (130,140).
				m_now = 0;
				m_lastTouch = Vector2.zero;
				onTouch();
			}
		}
		
		public override void touchesCancelled(Vector2 touch) {
			if (!m_active) return;
			m_owner.touchesCancelled(this, touch);
		}
		
		public virtual void restore() {
			m_owner.insertSubview(this, m_index);
		}
		
		// override here
		protected virtual void onTouch() {
		}
		
		public virtual void swipeUp() {
		}
		public virtual void swipeDown() {
		}
		public virtual void swipeRight() {
		}
		public virtual void swipeLeft() {
		}
	}
}
