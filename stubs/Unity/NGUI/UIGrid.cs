// Stand-in for NGUI's UIGrid (lays its children out in cells) and UICenterOnChild (centres a scroll view on one
// child of the grid and tells who is centred). There is no layout here: AddChild puts the child under the grid,
// and CenterOn centres at once.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public void AddChild(Transform trans)
	{
		trans.SetParent(transform);
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	public void CenterOn(Transform target)
	{
		if (onCenter != null)
			onCenter(target.gameObject);
	}
}
