/*
 * Holds the table that a game view receives through ILGVGame.context.
 */
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Data
{
public class LGMGameContext : LGMGameObject
{
  public LGMTable                   m_table;

public LGMGameContext()
{
}
}//class
}
