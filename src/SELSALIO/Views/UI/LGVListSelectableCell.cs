/*
 * Declares an LGVObject subclass that adds no members or behaviour of its own.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Views.UI {
    public class LGVListSelectableCell : LGVObject {
    }
}
