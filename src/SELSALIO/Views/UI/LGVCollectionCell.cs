/*
 * Selectable list cell that adds nothing to LGVListSelectableCell.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Views.UI {
    public class LGVCollectionCell : LGVListSelectableCell {
    }
}
