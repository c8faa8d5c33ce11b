/*
 * Gives the local player's place five named buttons (Empty, White, Red, Yellow and Green) whose
 * captions can be set and whose touches go to the owning game. onCreate looks each button up once
 * by child name through the inherited find. Every later call checks that field first, so a button
 * that was not found is skipped without error. The touch handlers forward to m_game with this
 * place as the argument, and do nothing while m_game is null.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place
{
	public class LGVGamePlaceMy : LGVGamePlace
	{
		/// <summary>
		/// Set only in onCreate; the null checks below cover the case where find returned no
		/// button.
		/// </summary>
		protected UIButton m_buttonEmpty;
	    protected UIButton m_buttonWhite;
		protected UIButton m_buttonRed;
		protected UIButton m_buttonYellow;
		protected UIButton m_buttonGreen;
		#region Lifecycle

		public LGVGamePlaceMy()
		{
	    }
		#endregion


		#region Implementation

		protected override void onCreate()
		{
			m_buttonEmpty = find<UIButton>("ButtonEmpty");
			m_buttonWhite = find<UIButton>("ButtonWhite");
			m_buttonRed = find<UIButton>("ButtonRed");
			m_buttonYellow = find<UIButton>("ButtonYellow");
			m_buttonGreen = find<UIButton>("ButtonGreen");
		}
		#endregion
		/// <summary>
		/// Writes the caption into the first UILabel under the button; the other four setters do
		/// the same for their own button.
		/// </summary>
		public virtual void buttonTitleEmpty(string title)

		{
			if(m_buttonEmpty != null) {
				m_buttonEmpty.GetComponentInChildren<UILabel>().text = title;
			}
		}
		public virtual void buttonTitleWhite(string title)
		{
			if(m_buttonWhite != null) {
				m_buttonWhite.GetComponentInChildren<UILabel>().text = title;
			}
		}
		
		public virtual void buttonTitleRed(string title)
		{
			if(m_buttonRed != null) {
				m_buttonRed.GetComponentInChildren<UILabel>().text = title ;
			}
		}
		
		public virtual void buttonTitleYellow(string title)
		{
			if(m_buttonYellow != null) {
				m_buttonYellow.GetComponentInChildren<UILabel>().text = title;
			}
		}

		public virtual void buttonTitleGreen(string title)
		{
			if(m_buttonGreen != null) {
				m_buttonGreen.GetComponentInChildren<UILabel>().text = title;
			}
		}
		public virtual void onButtonEmptyTouch()
		{
			if(m_game != null) {
				m_game.onButtonEmptyTouch(this);
			}
		}

		
		public virtual void onButtonWhiteTouch()
		{
			if(m_game != null) {
				m_game.onButtonWhiteTouch(this);
			}
		}

		public virtual void onButtonRedTouch()
		{
			if(m_game != null) {
				m_game.onButtonRedTouch(this);
			}
		}
		
		public virtual void onButtonGreenTouch()
		{
			if(m_game != null) {
				m_game.onButtonGreenTouch(this);
			}
		}

		public virtual void onButtonYellowTouch()
		{
			if(m_game != null) {
				m_game.onButtonYellowTouch(this);
			}
		}

		
	}
}
