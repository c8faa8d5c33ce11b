/*
 * Stacks the active children vertically, in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GameArrangeCards : MonoBehaviour
{
	private float dY = .012f;

	private void OnEnable()
	{
		Arrange();
	}

	public void Arrange()
	{
		int c = 0;
		// Starting from the last child, each active card sits dY lower; inactive children leave no
		// gap.
		for (int i = transform.childCount - 1; i > -1; i--)
		{
			if (!transform.GetChild(i).gameObject.activeInHierarchy)
				continue;

			transform.GetChild(i).transform.localPosition = new Vector3(0, -dY * c++, 0);
		}
	}
}
