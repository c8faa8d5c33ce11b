// Stand-in for NGUI's UIRoot (the top of the UI hierarchy), UIPanel (a draw-order depth) and UIAtlas (a sprite
// atlas that can point to its replacement).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}

public class UIPanel : MonoBehaviour
{
	public int depth;
}

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}
