/*
 * Interfaces through which card models mirror their changes in views: card moves, collection
 * placement and clearing, deck draw, return and shuffle, and the trump display.
 */
namespace SELSALIO.Game.Common.Card
{
public interface ILGVCard
{
  /// <summary>
  /// fromCollection is null for a card that had no prior location.
  /// </summary>
  void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position, float delay);
}

public interface ILGVCardCollection
{
  void placeCard(ILGVCard card, int pos, ILGVCardCollection collection);
  void removeCard(ILGVCard card);
  void setDelay(float delay);
  void displayCardsTo(float delay);
  void displayCardsFrom(float delay);
  void clean();
  void cleanImmediate();
}

public interface ILGVCardDeck
{
  void onReturnCard(LGMCard card);
  void onDrawCard(LGMCard card);
  void onShuffle();
}

public interface ILGVCardTrump
{
  bool m_showCard { get; set; }
  bool m_showSuit { get; set; }
  void update();
}
}//namespace
