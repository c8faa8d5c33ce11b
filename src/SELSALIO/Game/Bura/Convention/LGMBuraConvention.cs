/*
 * Holds the table settings for this card game: game type, rules and maximum score, on top of the
 * shared convention fields. doLoadConvention and doSaveConvention move the three values to and
 * from an LGData node under the same attribute names. loadDefault prefers a restored convention
 * and otherwise fills fixed defaults. In both paths the adapter's game handle sets the game type.
 */
namespace SELSALIO.Game.Bura.Convention
{
public class LGMBuraConvention : Common.Convention.LGMGameConvention
{
public int              m_gameType;
public int              m_rules;
public int              m_maxScore;


public LGMBuraConvention() : base()
{
  m_gameType          = 1;
  m_rules             = 1;
  m_maxScore          = 1;
}

protected sealed override void doLoadConvention(SELSALIO.Common.LGData d)
{      
  m_gameType          = (int)d.attrInt("gametype");
  m_rules             = (int)d.attrInt("rules");
  m_maxScore          = (int)d.attrInt("maxscore");
  
  // The adapter's game handle overrides the stored gametype: a bkozel2 handle (online or offline)
  // forces 1 and a bura handle forces 2. Any other handle keeps the loaded value.
  if(m_adapter.gameHandle() == "bkozel2" || m_adapter.gameHandle() == "bkozel2_offline"){m_gameType = 1;}
  if(m_adapter.gameHandle() == "bura" || m_adapter.gameHandle() == "bura_offline"){m_gameType = 2;}
  
}

protected sealed override void doSaveConvention(SELSALIO.Common.LGData d)
{
  // Insurance, team size and teams are always written as fixed values, before the three
  // game-specific attributes.
  d.attrAddInt("insurance", 0);
  d.attrAddInt("team_size", 1);
  d.attrAddStr("teams", string.Empty);
  
  d.attrAddInt("gametype", m_gameType);
  d.attrAddInt("rules", m_rules);
  d.attrAddInt("maxscore", m_maxScore);
}

private void setDefaultBet()
{
  m_chipPrice   = 2500;
  m_chipCount   = 1;
  // With these defaults the bet is 2500 * 1 = 2500.
  m_bet         = m_chipPrice*m_chipCount;
}

public override void loadDefault()
{
  SELSALIO.Common.LGData conv = restoreConvention();
  if(conv!=null) {
    loadConvention(conv);
    // Rebuilds the bet from the loaded chip price and count, so a price of 1000 with 3 chips gives
    // 3000.
    m_bet               = m_chipPrice*m_chipCount;//for tourneys
  }
  else {
    m_name            = string.Empty;
    m_placeCount      = 2;
    setDefaultBet();
    m_fee             = 11;
    m_timeTurn        = 20;
    m_timeGame        = 60;
    m_password        = string.Empty;
    
    m_private         = false;
    m_watch          = true;

    if(m_adapter.gameHandle() == "bkozel2" || m_adapter.gameHandle() == "bkozel2_offline"){m_gameType = 1;}
    if(m_adapter.gameHandle() == "bura" || m_adapter.gameHandle() == "bura_offline"){m_gameType = 2;}
    
    m_rules           = 0;
    m_maxScore        = 2;
  }
}

}//class
}
