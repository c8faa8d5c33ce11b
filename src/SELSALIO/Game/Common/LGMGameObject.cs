/*
 * Empty class between LGMObject and LGMActiveObject, adding no members.
 */
using SELSALIO.Models;

namespace SELSALIO.Game.Common
{
public class LGMGameObject : LGMObject
{
public LGMGameObject()
{
}
}//class

}
