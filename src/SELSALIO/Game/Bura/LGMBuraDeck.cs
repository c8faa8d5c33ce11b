/*
 * A 36-card deck whose shuffle check deals four trial hands of three cards from a test deck filled
 * from the shuffle data. It rejects the shuffle when the model finds a combination in any of those
 * hands.
 */
using System.Collections;

namespace SELSALIO.Game.Bura
{
public class LGMBuraDeck : Common.Card.LGMCardDeck
{
  /// <summary>
  /// shuffleCheck reads combinations through this model, so it must be assigned before that call.
  /// </summary>
  public LGMBura                    m_model;

  public LGMBuraDeck()
  {
  }

public static LGMBuraDeck deck()
{
  LGMBuraDeck deck = new LGMBuraDeck();
  deck.setDeck36();
  return deck;
}

public override bool shuffleCheck(SELSALIO.Common.LGData data)
{
  Common.Card.LGMCardDeck deckTest = Common.Card.LGMCardDeck.deck(m_deck.Count);
  deckTest.fillFromNode(data);
  
  Common.Card.LGMCardHand[] hands = new Common.Card.LGMCardHand[4];
    
  Common.Card.LGMCard card = null;  
  for(int i=0; i<4; i++) {
    
    hands[i] = new Common.Card.LGMCardHand();
    
    for(int j=0; j<3; j++) {
      card = deckTest.cardAt(deckTest.cardCount()-1);
      card.move(hands[i]);
    }
  }
  
  for(int i=0; i<4; i++) {
    System.Collections.Generic.List<int> combo = m_model.isInCombo(hands[i].cards());
    // One non-null combo in any of the four hands gives false; true only when none has one.
    if(combo != null) {/*next deal and shuffle*/return false;}
  }
  
  return true;
}

}
}
