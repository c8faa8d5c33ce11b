// Stand-in for NGUI's UITable (lays its children out in rows and columns). There is no layout here: GetChildList
// gives the children in order, and Reposition does nothing.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public bool repositionNow;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		// Inactive children are listed too, unlike NGUI's table, which skips them while
		// hideInactive is on (its default).
		for (int i = 0; i < transform.childCount; i++)
			list.Add(transform.GetChild(i));
		return list;
	}

	public void Reposition()
	{
		repositionNow = false;
	}
}
