// Stand-in for NGUI's NGUITools helpers: AddChild (an instance of a prefab under a parent, at the parent's origin,
// keeping the instance's "(Clone)" name), AddWidget (a new child holding a widget of the given type),
// AddMissingComponent and Destroy (a GameObject leaves its parent at once, and is destroyed at the frame's end).
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab, parent.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		GameObject child = new GameObject(typeof(T).Name);
		child.transform.SetParent(go.transform);
		return child.AddComponent<T>();
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		return comp;
	}

	public static void Destroy(Object obj)
	{
		if (obj == null)
			return;
		if (obj is GameObject)
			((GameObject)obj).transform.parent = null;
		Object.Destroy(obj);
	}
}
