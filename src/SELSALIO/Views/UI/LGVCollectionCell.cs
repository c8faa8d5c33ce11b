using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;
using PEPSILib.Log;

namespace SELSALIO.Views.UI {
    public class LGVCollectionCell : LGVListSelectableCell {
    }
}
