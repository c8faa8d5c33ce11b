namespace SELSALIO.Game.Common.Modal {
	using UnityEngine;

	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	using SELSALIO.Common.Modal;
	using SELSALIO.Chat;

		
	/// <summary>
	/// LGVSlidingSubView
	/// </summary>
	public class LGVSlidingSubView : SELSALIO.Common.LGObject {
		/// <summary>
		/// Timing values are in timer ticks: onTimer subtracts 1 from m_time per tick.
		/// </summary>
		const float TIME_START = 7f;
		const float TIME_MESSAGE = 4.5f;
		const float TIME_CLOSED = 2.1f;

		protected LGChat m_chat;
		private float m_time;

		protected TweenAlpha m_shine;
		public UIButton m_button;

		protected int m_direction;
		protected bool m_unique;

		public LGVSlidingSubView(LGChat c) {
			m_chat = c;
		}

		/// <summary>
		/// Starts the button.
		/// </summary>
		/// <param name="button">Button.</param>
		/// <param name="direction">Direction.</param>
		/// <param name="unique">Unique.</param>
		public void startButton(LGVObject button, int direction, bool unique) {
			// The button must carry a UIButton; m_button is used unchecked on the next lines.
			m_button = button.find<UIButton>();
			m_unique = unique;
			m_direction = direction;

			// The event key includes m_uniqueId so several instances each get their own timer
			// subscription.
			eventSign("LGVSlidingSubViewUpdate" + m_uniqueId, onTimer);
			eventSchedule("LGVSlidingSubViewUpdate" + m_uniqueId, 0, (long)(500), 500, this);

			m_button.onClick.Add(new EventDelegate(showSubview2));

			m_shine = button.find<TweenAlpha>();
		}

		/// <summary>
		/// Ons the timer.
		/// </summary>
		/// <param name="e">Event.</param>
		protected void onTimer(LGEvent e) {
			// With m_time at 4.5, five ticks bring it to -0.5, and the shine is switched off on
			// the sixth tick after show(). Until show() runs again, every later tick resets it
			// again.
			if (m_time > 0) {
				m_time -= 1.0f;
			} else if (m_shine) {
				m_shine.value = 0.0f;
				m_shine.ResetToBeginning();
				m_shine.enabled = false;
			}
		}

		public void showSubview2(){
			showSubview();
		}

		/// <summary>
		/// Shows the subview.
		/// </summary>
		protected void showSubview() {
			// Without a chat passed to the constructor, clicks do nothing.
			if (m_chat != null)
			{
				// A click toggles: if the game chat modal is already up, the same button hides it.
				if(LGApplication.app().modalmanager().isModalShow(typeof(LGVGameChat)))
				{
					LGApplication.app().modalmanager().modalHide(typeof(LGVGameChat), true);
				}
				else
				{
					LGVModal modal = LGApplication.app().modalmanager().modalShow("game/Chat/LGVGameChat", false);
					// Assumes the chat prefab holds an LGVChat somewhere under the modal.
					LGVChat chat = modal.GetComponentInChildren<LGVChat>();	chat.gameChat = true;
					chat.connect_to_chat(m_chat);
					chat.UpdateChat();
				}
			}
		}

		/// <summary>
		/// Hides the subview.
		/// </summary>
		protected void hideSubview() {
			hideSubview(true);
		}

		/// <summary>
		/// Hides the subview.
		/// </summary>
		/// <param name="show">If set to <c>true</c> show.</param>
		private void hideSubview(bool show) {
			LGApplication.app().modalmanager().modalHide(typeof(LGVGameChat), true);
		}

		/// <summary>
		/// Lightens the picker.
		/// </summary>
		public void lightenPicker() {
			show();
		}

		/// <summary>
		/// Stop this instance.
		/// </summary>
		public void stop() {
			// Also drops every subscription and schedule, so onTimer stops firing after this.
			LGApplication.app().modalmanager().modalHide(typeof(LGVGameChat), true);
			eventUnsignAll();
			eventUnscheduleAll();
		}

		/// <summary>
		/// Shows the shine.
		/// </summary>
		protected void show() {
			// show
			m_time = TIME_MESSAGE;
			// The button may have no TweenAlpha; m_time is still set so the timer keeps counting.
			if (m_shine) {
				m_shine.ResetToBeginning();
				m_shine.enabled = true;
				m_shine.PlayForward();
			}
		}
	}
}
