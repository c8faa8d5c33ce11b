using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Card
{
public class LGMCardDeck : LGMCardCollection
{
  public List<int>                  m_deck = new List<int>();//ids of the cards of this kind of deck

public LGMCardDeck()
{
}

//size/4 highest values of each suit
public static LGMCardDeck deck(int size)
{
  LGMCardDeck deck = new LGMCardDeck();
  deck.setDeck(size);
  return deck;
}

public void setDeck36()
{
  setDeck(36);
}

private void setDeck(int size)
{
  m_deck.Clear();
  for(int suit = 1; suit <= 4; suit++)
  {
    for(int value = 15-size/4; value <= 14; value++)
    {
      m_deck.Add((suit-1)*LGMCard.piecesInSuit + value-1);
    }
  }
}

//count packs of the deck in order
public void fill(int count)
{
  cardsDel();
  for(int i = 0; i < count; i++)
  {
    foreach(int id in m_deck)
    {
      cardAdd(LGMCard.card(id));
    }
  }
  if(m_view is ILGVCardDeck) (m_view as ILGVCardDeck).onShuffle();
}

//the cards c0..cN of the node in order
public void fillFromNode(LGData data)
{
  cardsDel();
  for(int i = 0; data.isAttr("c"+i); i++)
  {
    cardAdd(LGMCard.card(data.attrInt("c"+i)));
  }
  if(m_view is ILGVCardDeck) (m_view as ILGVCardDeck).onShuffle();
}

//array: the server's permutation "i0,i1,..." of the deck's indices -> ShuffleDeck{c0..cN}, null when it is refused
public LGData shuffleTry(string array)
{
  if(array == null) return null;

  string[] indices = array.Split(',');
  LGData data = LGData.lgData("ShuffleDeck");
  for(int i = 0; i < indices.Length; i++)
  {
    data.attrAddInt("c"+i, m_deck[LGCommon.stringToInt(indices[i])]);
  }
  return shuffleCheck(data) ? data : null;
}

public virtual bool shuffleCheck(LGData data)
{
  return true;
}

public LGMCard cardUse(int i)
{
  return cardAt(i);
}
}//class
}//namespace
