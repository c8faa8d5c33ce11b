/*
 * Represents a prise tied to a user and obtained through lgPrise, which reuses any instance
 * already in application storage for the id.
 */
using System.Xml.Serialization;
using SELSALIO.Common;

namespace SELSALIO.Models
{
  public class LGMPrise : LGMObject
  {

    protected LGMPrise(int id, LGMUser user)
      : base(id)
    {
      m_user = user;
    }

    public static LGMPrise lgPrise(int id, LGMUser u)
    {
      LGMPrise p = LGApplication.app().storage().priseFind(id);
      if (p != null) { return p; }
      p = new LGMPrise(id, u);
      // A new prise is registered with both the user and the user's storage before being returned.
      u.priseAdd(p);
      u.storage().priseAdd(p);
      return p;
    }

    protected LGMUser m_user;
  }
}
