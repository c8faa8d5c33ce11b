// Stand-in for NGUI's UIScrollView (a scrolled area) and UIDragScrollView (a widget that drags the scroll view it
// names). Nothing is drawn nor dragged here.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition()
	{
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
