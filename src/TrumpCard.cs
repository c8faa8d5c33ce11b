using UnityEngine;
using SELSALIO.Game.Common.Card;

// the trump of the deal: its card at the bottom of the deck and its suit
public class TrumpCard : MonoBehaviour, ILGVCard, ILGVCardTrump {

	public LGMCardTrump m_model;
	[HideInInspector]
	public string trumpSuit = string.Empty;

	public bool m_showCard { get; set; }
	public bool m_showSuit { get; set; }

	private string[] suits = { "Spade", "Club", "Diamond", "Heart" };

	public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position, float delay) {
	}

	public void update() {
		trumpSuit = m_model.m_id == 0 ? string.Empty : suits[(int)m_model.m_suit - 1];
		if (m_showCard) MixCards.instance.AddTrumpCard(m_model.m_id);
	}
}
