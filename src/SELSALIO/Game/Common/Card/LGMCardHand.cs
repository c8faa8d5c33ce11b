using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Card
{
//the cards are kept grouped by suit, the trump suit last, each suit in the order of LGMCard.setValuesOrder
public class LGMCardHand : LGMCardCollection
{
  public int                        m_trump;

public LGMCardHand()
{
}

public static LGMCardHand hand()
{
  return new LGMCardHand();
}

private int rank(LGMCard card)
{
  int trump = (int)card.m_suit == m_trump ? 1 : 0;
  return (trump*LGMCard.piecesInSuit + (int)card.m_suit)*LGMCard.piecesInSuit + LGMCard.valueOrder(card.m_value);
}

internal override void cardPut(LGMCard card, int position)
{
  position = 0;
  while(position < m_cards.Count && rank(m_cards[position]) <= rank(card)) position++;
  base.cardPut(card, position);
}

//"id,id,..." -> the cards, null when one of them is not in the hand
public LGMCardSet cardsFind(string cards)
{
  LGMCardSet set = LGMCardSet.set();
  foreach(string id in cards.Split(','))
  {
    LGMCard c = cardFind(LGCommon.stringToInt(id));
    if(c == null) return null;
    set.cardAdd(c);
  }
  return set;
}

public string cardsPrint()
{
  List<int> ids = new List<int>();
  foreach(LGMCard c in m_cards)
  {
    ids.Add(c.m_id);
  }
  return LGCommon.arrayToString(ids, ",");
}
}//class
}//namespace
