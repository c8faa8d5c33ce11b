/*
 * Card containers over one ordered list. The base cardPut clamps the position and makes the
 * collection the card's location. LGMCardSet lists cards without taking them, so they can be moved
 * together to recorded positions, and LGMCardField pads its columns with gap cards. clean and
 * cleanImmediate both empty the list, then ask the view to clear.
 */
using System.Collections.Generic;

namespace SELSALIO.Game.Common.Card
{
public class LGMCardCollection : LGMGameObject
{
  public ILGVCardCollection         m_view;
  protected List<LGMCard>           m_cards = new List<LGMCard>();

public LGMCardCollection()
{
}

public List<LGMCard> cards()
{
  return m_cards;
}

public int cardCount()
{
  return m_cards.Count;
}

public LGMCard cardAt(int i)
{
  // Indices out of range, and any index on an empty list, give null; cardLast relies on this.
  return (i<0 || i>=m_cards.Count) ? null : m_cards[i];
}

public LGMCard cardLast()
{
  return cardAt(m_cards.Count-1);
}

public LGMCard cardFind(int id)
{
  foreach(LGMCard c in m_cards)
  {
    if(c.m_id == id) return c;
  }
  return null;
}

public void cardAdd(LGMCard card)
{
  cardPut(card, m_cards.Count);
}

public void cardDel(LGMCard card)
{
  m_cards.Remove(card);
  // A set holds cards it does not own, so only a location pointing here is cleared.
  if(card.m_location == this) card.m_location = null;
}

internal virtual void cardPut(LGMCard card, int position)
{
  // Out-of-range positions append: with 3 cards, position 7 inserts at index 3.
  m_cards.Insert((position<0 || position>m_cards.Count) ? m_cards.Count : position, card);
  card.m_location = this;
}

public LGMCardSet cardsUse()
{
  LGMCardSet set = LGMCardSet.set();
  foreach(LGMCard c in m_cards)
  {
    set.cardAdd(c);
  }
  return set;
}

protected void cardsDel()
{
  while(m_cards.Count > 0) cardDel(m_cards[0]);
}

public void clean()
{
  cardsDel();
  if(m_view != null) m_view.clean();
}

public void cleanImmediate()
{
  cardsDel();
  if(m_view != null) m_view.cleanImmediate();
}
}//class

//a choice of cards staying where they are, each with the position it takes when moved
public class LGMCardSet : LGMCardCollection
{
  private Dictionary<LGMCard, int>  m_positions = new Dictionary<LGMCard, int>();

public static LGMCardSet set()
{
  return new LGMCardSet();
}

internal override void cardPut(LGMCard card, int position)
{
  // Unlike the base, m_location is left as it is.
  m_cards.Insert((position<0 || position>m_cards.Count) ? m_cards.Count : position, card);
}

public void setPosition(LGMCard card, int position)
{
  m_positions[card] = position;
}

public int position(LGMCard card)
{
  int p;
  // Without a setPosition entry, the card's index in this set is used.
  return m_positions.TryGetValue(card, out p) ? p : m_cards.IndexOf(card);
}

public void move(LGMCardCollection to)
{
  move(to, 0);
}

//delay in ms
public void move(LGMCardCollection to, float delay)
{
  foreach(LGMCard c in m_cards)
  {
    c.move(to, position(c), delay);
  }
}
}//class

//cards laid in columns of m_rows slots: slot m_rows*i+k holds the card of the k-th player for column i, a gap when empty
public class LGMCardField : LGMCardCollection
{
  public int                        m_rows = 1;

public static LGMCardField field()
{
  return new LGMCardField();
}

internal override void cardPut(LGMCard card, int position)
{
  // Example with m_rows 2: from [A, gap], putting B at 3 pads to four slots and gives [A, gap,
  // gap, B].
  if(position < 0) position = m_cards.Count;
  while(m_cards.Count <= position) base.cardPut(LGMCard.gap(), m_cards.Count);
  if(m_cards[position].m_gap) cardDel(m_cards[position]);
  base.cardPut(card, position);
  while(m_cards.Count % m_rows != 0) base.cardPut(LGMCard.gap(), m_cards.Count);
}
}//class

public class LGMCardTrash : LGMCardCollection
{
public static LGMCardTrash trash()
{
  return new LGMCardTrash();
}
}//class

public class LGMCardTrick : LGMCardTrash
{
public LGMCardTrick()
{
}
}//class

}//namespace
