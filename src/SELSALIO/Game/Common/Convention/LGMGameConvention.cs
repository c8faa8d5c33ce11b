/*
 * Holds the rules of a table and moves them between data nodes and a stored file per user and
 * game. loadConvention reads the shared attributes and then calls doLoadConvention for a
 * subclass's own. saveConvention writes them, lets doSaveConvention add more, stores the node and
 * returns it, and loadDefault reads the stored node back. The file path uses m_adapter and the
 * session, so both must be available before saving or restoring.
 */
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Convention
{
//the rules of a table; the attributes are named as in the table's data
public class LGMGameConvention : LGMGameObject
{
  public LGMTable                   m_table;
  public LGGameBase                 m_adapter;

  public string                     m_name;
  public int                        m_placeCount;
  public int                        m_bet;
  public int                        m_chipPrice;
  public int                        m_chipCount;
  public int                        m_fee;
  public int                        m_timeTurn;
  public int                        m_timeGame;
  public string                     m_password;
  public bool                       m_private;
  public bool                       m_watch;
  public int                        m_winsNumber;
  private int                       m_teamSize;

public LGMGameConvention()
{
  m_name              = string.Empty;
  m_password          = string.Empty;
  // Watching is allowed until a loaded convention says otherwise.
  m_watch             = true;
}

public void loadConvention(LGData d)
{
  m_name              = d.attrStr("name");
  m_placeCount        = d.attrInt("places");
  m_bet               = d.attrInt("bet");
  m_chipPrice         = d.attrInt("chpr");
  m_chipCount         = d.attrInt("chcn");
  m_fee               = d.attrInt("fee");
  m_timeTurn          = d.attrInt("ttm");
  m_timeGame          = d.attrInt("rtm");
  m_password          = d.attrStr("password");
  m_private           = d.attrBool("private");
  m_watch             = d.attrBool("observe");
  // Read on load, but saveConvention leaves writing it to doSaveConvention.
  m_teamSize          = d.attrInt("team_size");

  doLoadConvention(d);
}

//the convention node for the server; kept as the last rules used for this game
public LGData saveConvention()
{
  LGData d            = LGData.lgData("convention");
  d.attrAddStr("name", m_name);
  d.attrAddInt("places", m_placeCount);
  d.attrAddInt("bet", m_bet);
  d.attrAddInt("chpr", m_chipPrice);
  d.attrAddInt("chcn", m_chipCount);
  d.attrAddInt("fee", m_fee);
  d.attrAddInt("ttm", m_timeTurn);
  d.attrAddInt("rtm", m_timeGame);
  d.attrAddStr("password", m_password);
  d.attrAddBool("private", m_private);
  d.attrAddBool("observe", m_watch);

  doSaveConvention(d);

  LGFileData file     = new LGFileData();
  file.contentDataSet(d);
  // Each save overwrites the stored file, which loadDefault then reads.
  file.save(path());
  return d;
}

//the last rules used for this game, null if none
public LGData restoreConvention()
{
  LGFileData file     = new LGFileData();
  return file.load(path()) ? file.contentData() : null;
}

private string path()
{
  // Example: session id 7 and handle bura give userData/user7/buraconvention.
  return "userData/user" + LGApplication.app().session().id() + "/" + m_adapter.gameHandle() + "convention";
}

public virtual void loadDefault()
{
  LGData conv         = restoreConvention();
  if(conv != null) loadConvention(conv);
}

protected virtual void doLoadConvention(LGData d)
{
}

protected virtual void doSaveConvention(LGData d)
{
}

//the user can afford the bet
public bool checkBalance()
{
  // A bet equal to the balance passes.
  return LGApplication.app().session().balance() >= m_bet;
}

public string betToString()
{
  // Integer division drops the remainder: m_bet 250 formats as 2.
  return LGCommon.moneyFormatted(m_bet/100);
}

public bool team()
{
  // False for 0 or 1, including a team_size that was never loaded.
  return m_teamSize > 1;
}
}//class
}
