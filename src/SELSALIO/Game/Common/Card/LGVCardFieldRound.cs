using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.TCP;
using SELSALIO.Game.Common.Model;
using UnityEngine;

namespace SELSALIO.Game.Common.Card
{
    public class LGVCardFieldRound : LGVCardField
    {
        public LGVCardFieldRound() : base()
        {
        }
    }
}
