/*
 * Tracks one seat of this card game: its hand, trick and scores. The lifecycle hooks reset the
 * scores at game and round start and at game end. onLoadRecoverData rebuilds the hand, trump suit
 * and scores from a saved RecoverData node, so a seat can resume a game in progress.
 */
namespace SELSALIO.Game.Bura.Place
{
public class LGMBuraPlace : Common.Place.LGMGamePlace
{
  public Common.Card.LGMCardHand     m_hand;
  public Common.Card.LGMCardTrick    m_trick;
  public int                         m_winPoints;    
  
  public LGMBuraPlace() : base()
  {    
  }

  public LGMBuraPlace(int id, Models.LGMPlace place, Models.LGMUser user) : base(id, place, user)
  {    
  }

  protected sealed override void onSetView()
  {
  }

  /// <summary>
  /// The hand and trick are only created here, so the other hooks depend on create having run
  /// first.
  /// </summary>
  protected sealed override bool onCreate()
  {
    m_hand                = Common.Card.LGMCardHand.hand();
    m_trick               = new Common.Card.LGMCardTrick();
    
    return true;
  }

  protected sealed override void onGameBegin(bool begin)
  {
    m_scoreGame           = 0;
  }
  
  protected sealed override void onRoundBegin(bool begin)
  {
    m_scoreRound          = 0;
  }

  protected sealed override void onGameEnd()
  {
    m_hand.clean();    

    // An occupied seat stays occupied. An empty one becomes joinable when canEnter allows it, and
    // plain empty otherwise.
    m_state               = isOccupy()?LGMGamePlaceState.LGMGamePlaceStateOccupy:
                              (canEnter()?LGMGamePlaceState.LGMGamePlaceStateEmptyJoin:
                                LGMGamePlaceState.LGMGamePlaceStateEmpty);  

    m_scoreGame           = 0;
    m_scoreRound          = 0;
  }

  protected sealed override void onLoadRecoverData(SELSALIO.Common.LGData data, bool immediate)
  {
    if(data==null) return;
    if(data.node("RecoverData")==null) return;
    if(data.node("RecoverData").node("gameInfo")==null) return;
    
    // Only the suit of the stored kozyr card is kept, as the hand's trump.
    int kozyr             = data.node("RecoverData").node("gameInfo").node("deckInfo").attrInt("kozyr");
    int suit              = (int)Common.Card.LGMCard.card(kozyr).m_suit;
    
    // The hand is emptied first, so recovery replaces the cards rather than adding to any already
    // held.
    m_hand.cleanImmediate();
    
    m_hand.m_trump        = suit;
        
    // User nodes are zero-based while place ids start at 1, so place 1 reads user0 and place 2
    // reads user1.
    SELSALIO.Common.LGData hand = data.node("RecoverData").node("gameInfo").node("user"+(m_id-1));
    if(hand==null) return; 
    
    // Only player children whose place attribute equals this seat's id are used. If several match,
    // the last one sets both scores.
    for(int i=0; i<data.node("RecoverData").nodeCount(); i++)
    {
      if(data.node("RecoverData").node(i).name()!="player") continue;
      
      if(data.node("RecoverData").node(i).attrInt("place") != m_id) continue;
      
      {//чей id -> m_id
      m_scoreGame       = data.node("RecoverData").node(i).attrInt("score");
      m_scoreRound      = data.node("RecoverData").node(i).attrInt("points");
      }
    }
    
    // Cards are read as c0, c1, and so on, stopping at the first missing index. A hand node with
    // no c0 therefore adds no cards.
    for(int i=0; hand.isAttr("c"+i); i++)
    {
      int cid           = hand.attrInt("c"+i);

      Common.Card.LGMCard card = Common.Card.LGMCard.card(cid);
      card.move(m_hand);
    }
  }  
}  
}
