using UnityEngine;

namespace SELSALIO.Views.UI {
    // a placeholder of a window prefab: where a view goes, and in context its alignment (DL, DC, DR, UL, UC, UR)
    public class LGVTemplate : LGVObject {
        public string context;
    }
}
