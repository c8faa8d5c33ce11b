/*
 * Adds nothing to LGMGameObject; LGMGame derives from this class.
 */
namespace SELSALIO.Game.Common
{
public class LGMActiveObject : LGMGameObject
{
public LGMActiveObject()
{
}
}//class

}//namespace
