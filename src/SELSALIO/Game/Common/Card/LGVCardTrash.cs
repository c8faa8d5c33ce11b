/*
 * Shows a discard pile that takes played cards and draws a stack image based on how many cards its
 * model holds. The static trash factory loads a prefab, sizes and places it over a named template
 * widget, and links model and view both ways. placeCard animates each arriving card, either at
 * once or after the setDelay value, and onDestroyCard removes the faded card and redraws the
 * stack. With m_dissolve set, the pile stays empty and cards just fade in place.
 */
namespace SELSALIO.Game.Common.Card
{
	using System;
	using UnityEngine;
	using SELSALIO;
	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	
	public class LGVCardTrash : LGVCardCollection
	{
		/// <summary>
		/// Delay handed to eventSchedule when placing a card; zero means animate at once, and the
		/// fractional part is dropped by the cast to long.
		/// </summary>
		private float m_delay = 0f;
		/// <summary>
		/// Shared by every trash pile and bumped on each delayed placement, so each scheduled event
		/// gets its own name.
		/// </summary>
		private static int g_trashCtr = 0;
		public bool m_dissolve;
		
		public LGVCardTrash() : base()
		{
		}
		
		public static LGVCardTrash trash(LGMCardTrash d, string prefabName, LGVGame parent, string templateName, bool dissolve)
		{
			UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab(prefabName));
			GameObject sub = parent.addSubview(obj);
			LGVCardTrash card = sub.GetComponent<LGVCardTrash>();
			
			card.m_owner = parent;
			UIWidget template = parent.find<UIWidget>(templateName);
			// Scale factor is template size over prefab size per axis; for example, a template 60
			// wide on a 120-wide prefab gives 0.5.
			card.scaleTo((template.localSize.x / (float) card.GetComponent<UIWidget>().localSize.x), (template.localSize.y / (float) card.GetComponent<UIWidget>().localSize.y));
			card.transform.localPosition = template.transform.localPosition;
			card.m_cardTemplate = template.transform.FindChild("card").GetComponent<UIWidget>();
			
			card.m_model = d;
			// Back link from the model to this view.
			d.m_view = card;
			
			card.m_dissolve = dissolve;
			
			card.setImage();

			return card;
		}
		
		public override void onStart()
		{
			m_name = "trash";
			
			stateAdd("empty");
			stateAdd("widow");
			stateAdd("widow1");
			stateAdd("widow2");
			stateAdd("widow3");
			stateAdd("widow4");
			stateAdd("widow5");
			
			skinFind("widow", "Widow");
			skinFind("widow1", "Widow1");
			skinFind("widow2", "Widow2");
			skinFind("widow3", "Widow3");
			skinFind("widow4", "Widow4");
			skinFind("widow5", "Widow5");
			
			skinAdd("widow", "widow");
			skinAdd("widow1", "widow1");
			skinAdd("widow2", "widow2");
			skinAdd("widow3", "widow3");
			skinAdd("widow4", "widow4");
			skinAdd("widow5", "widow5");
			
			setImage();
		}
		
		private void setImage()
		{
			if(m_model == null) return;
			
			if(m_dissolve == true) {
				stateChange("empty");
				return;
			}
			
			// Count picks the image: above 15 gives widow, 5 to 15 gives widow5, 1 to 4 give
			// widow1 to widow4, and 0 gives empty; for example, 7 cards show widow5.
			int count = (m_model as LGMCardTrash).cards().Count;
			if(count > 15) stateChange("widow");
			else if(count <= 15 && count > 4) stateChange("widow5");
			else if(count == 4) stateChange("widow4");
			else if(count == 3) stateChange("widow3");
			else if(count == 2) stateChange("widow2");
			else if(count == 1) stateChange("widow1");
			else if(count == 0) stateChange("empty");
			else stateChange("empty");
		}
		
		public override void setDelay(float delay)
		{
			m_delay = delay;
		}

		public override void placeCard(ILGVCard cardd, int pos, ILGVCardCollection collection)
		{
			LGVCard card = cardd as LGVCard;
			
			if(m_delay == 0) {
				if(m_dissolve == true) {
					card.highlighted = false;
					// The card calls onDestroyCard when its fade ends, which removes it and
					// redraws the pile.
					card.onAlphaEnd = onDestroyCard;
					card.alphaTo(0f, card.m_animationDuration, 0f);
				}
				else {
					card.highlighted = false;
					card.onAlphaEnd = onDestroyCard;
					// Target is the card template's local position plus this pile's local
					// position.
					card.moveTo((m_cardTemplate.transform.localPosition.x + this.transform.localPosition.x), (m_cardTemplate.transform.localPosition.y + this.transform.localPosition.y), card.m_animationDuration, 0f);
					card.scaleTo((m_cardTemplate.localSize.x / (float) card.GetComponent<UIWidget>().localSize.x), (m_cardTemplate.localSize.y / (float) card.GetComponent<UIWidget>().localSize.y), card.m_animationDuration, 0f);
					card.alphaTo(0f, card.m_animationDuration, 0f);
				}
			}
			else {
				// Counter is bumped before use, so names start at placeCardTrash_1.
				string evt = "placeCardTrash_" + (g_trashCtr += 1).ToString();
				eventSign(evt, Animate2);
				eventSchedule(evt, 1L, 0L, (long)m_delay, card);
			}
		}
		
		public void Animate2(LGEvent e)
		{
			// Unsigned first because each event name serves a single card.
			eventUnsign(e.m_name, Animate2);
			
			LGVCard card = e.m_data as LGVCard;
			card.highlighted = false;
			card.onAlphaEnd = onDestroyCard;
			
			if(m_dissolve == true) {
				card.alphaTo(0f, card.m_animationDuration, 0f);
			}
			else {
				card.moveTo((m_cardTemplate.transform.localPosition.x + this.transform.localPosition.x), (m_cardTemplate.transform.localPosition.y + this.transform.localPosition.y), card.m_animationDuration, 0f);
				card.scaleTo((m_cardTemplate.localSize.x / (float) card.GetComponent<UIWidget>().localSize.x), (m_cardTemplate.localSize.y / (float) card.GetComponent<UIWidget>().localSize.y), card.m_animationDuration, 0f);
				card.alphaTo(0f, card.m_animationDuration, 0f);
			}
		}
		
		public override void destroy()
		{
			m_owner.removeChild(this);
			m_cardTemplate = null;
		}
		
		public void onDestroyCard(LGVObject card)
		{
			LGVCard c = card as LGVCard;
			if(m_owner != null) m_owner.removeChild(c);
			// Break the model's link to this card before dropping it.
			if(c.m_model != null) c.m_model.m_view = null;
			c.m_model = null;
			
			// Redraw after removal so the image matches the new model count.
			setImage();
		}
		
		public override void clean()
		{
			base.clean();
			setImage();
		}
	}
}
