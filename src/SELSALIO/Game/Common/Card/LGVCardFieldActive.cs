/*
 * Field view variant adding no behaviour beyond LGVCardField.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
    public class LGVCardFieldActive : LGVCardField
    {
        public LGVCardFieldActive() : base()
        {
        }
    }
}
