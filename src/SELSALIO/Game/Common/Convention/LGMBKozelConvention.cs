using SELSALIO.Common;

namespace SELSALIO.Game.Common.Convention
{
//the rules chosen on the Revolver table creation screen, as the Bura tables read them (see LGMBuraConvention)
public class LGMBKozelConvention : LGMGameConvention
{
public LGMBKozelConvention() : base()
{
}

protected override void doLoadConvention(LGData d)
{
  m_winsNumber        = d.attrInt("maxscore");
}

protected override void doSaveConvention(LGData d)
{
  d.attrAddInt("insurance", 0);
  d.attrAddInt("team_size", 1);
  d.attrAddStr("teams", string.Empty);

  d.attrAddInt("gametype", m_adapter.gameHandle() == "bura" ? 2 : 1);
  d.attrAddInt("rules", 0);
  d.attrAddInt("maxscore", m_winsNumber);
}
}//class
}
