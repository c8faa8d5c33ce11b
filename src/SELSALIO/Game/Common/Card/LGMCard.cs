/*
 * Card model whose suit and value are computed from its id, id 0 being the face-down gap, with one
 * shared values order for ranking. move() relocates a card: it leaves its old collection and
 * enters the target through that collection's cardPut. It then notifies the deck view of a draw,
 * the card's view with its new index, and the deck view of a return, in that order. A trump card's
 * clean() resets its id and hides its view.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Card
{
public enum LGCardSuit
{
  LGCardSuitNone,
  LGCardSuitSpades,
  LGCardSuitClubs,
  LGCardSuitDiamonds,
  LGCardSuitHearts,
  LGCardSuitAce,
  LGCardSuitJoker
}

public enum LGCardValue
{
  LGCardValue2 = 2,
  LGCardValue3,
  LGCardValue4,
  LGCardValue5,
  LGCardValue6,
  LGCardValue7,
  LGCardValue8,
  LGCardValue9,
  LGCardValue10,
  LGCardValueJ,
  LGCardValueQ,
  LGCardValueK,
  LGCardValueA
}

//id = (suit-1)*piecesInSuit + (value-2) + 1, id 0 is the gap (back of a card)
public class LGMCard : LGMGameObject
{
  public const int                  piecesInSuit = 13;

  private static List<LGCardValue>  g_valuesOrder = new List<LGCardValue>();

  public bool                       m_gap;
  public ILGVCard                   m_view;
  internal LGMCardCollection        m_location;

public LGMCard()
{
}

public LGMCard(int id)
{
  m_id = id;
}

public LGCardSuit m_suit
{
  // Example: id 27 gives 26/13+1 = 3, diamonds; ids 1 to 13 are spades.
  get { return m_id == 0 ? LGCardSuit.LGCardSuitNone : (LGCardSuit)((m_id-1)/piecesInSuit + 1); }
}

public LGCardValue m_value
{
  // Example: id 27 gives 26%13+2 = 2; id 13 gives 12+2 = 14, the ace.
  get { return (LGCardValue)((m_id-1)%piecesInSuit + 2); }
}

//order of the values from the lowest, e.g. "6,7,8,9,J,Q,K,10,A"
public static void setValuesOrder(string order)
{
  g_valuesOrder.Clear();
  foreach(string v in order.Split(','))
  {
    int value = v=="J" ? 11 : v=="Q" ? 12 : v=="K" ? 13 : v=="A" ? 14 : LGCommon.stringToInt(v);
    g_valuesOrder.Add((LGCardValue)value);
  }
}

public static int valueOrder(LGCardValue value)
{
  int i = g_valuesOrder.IndexOf(value);
  // A value absent from the order ranks by its own number, e.g. 14 for an ace.
  return i<0 ? (int)value : i;
}

public static LGMCard card(int id)
{
  return new LGMCard(id);
}

public static LGMCard gap()
{
  LGMCard c = new LGMCard(0);
  c.m_gap = true;
  return c;
}

public LGMCardCollection location()
{
  return m_location;
}

public void move(LGMCardCollection to)
{
  move(to, to.cardCount(), 0);
}

public void move(LGMCardCollection to, int position)
{
  move(to, position, 0);
}

public void move(LGMCardCollection to, int position, float delay)
{
  LGMCardCollection from = m_location;
  if(from != null) from.cardDel(this);
  to.cardPut(this, position);

  if(from is LGMCardDeck && from.m_view is ILGVCardDeck) (from.m_view as ILGVCardDeck).onDrawCard(this);
  // The index is read after insertion because a subclass cardPut may place the card elsewhere, as
  // a hand sorts it.
  if(m_view != null) m_view.move(from==null ? null : from.m_view, to.m_view, to.cards().IndexOf(this), delay);
  if(to is LGMCardDeck && to.m_view is ILGVCardDeck) (to.m_view as ILGVCardDeck).onReturnCard(this);
}
}//class

public class LGMCardTrump : LGMCard
{
public LGMCardTrump(int id) : base(id)
{
}

public static LGMCardTrump trump(int id)
{
  return new LGMCardTrump(id);
}

public void clean()
{
  m_id = 0;
  ILGVCardTrump view = m_view as ILGVCardTrump;
  if(view == null) return;
  view.m_showCard = false;
  view.m_showSuit = false;
  view.update();
}
}//class

}//namespace
