/*
 * flag() adds the flag prefab under a parent widget at the parent's size; setFlag then shows the
 * country's flag texture, or hides the view.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;

public class LGVFlag : LGVImage
{
	protected LGVFlag() { }

	public static LGVFlag flag(UIWidget parent)
	{
		Object prefab = Resources.Load(LGApplication.getPathToPrefab("User/LGVFlag"));

		GameObject child = NGUITools.AddChild(parent.gameObject, prefab as GameObject);

		LGVFlag flag = child.GetComponent<LGVFlag>();
		UIWidget widg = child.GetComponent<UIWidget>();

		widg.width  = parent.width;
		widg.height = parent.height;

		return flag;
	}

	public void setFlag(int country)
	{
		string path = LGApplication.getPathToFlag(country.ToString());

		// No resource for the country hides the view; a later setFlag with a known country shows
		// it again.
		if (Resources.Load(path) == null)
		{
			hide();
			return;
		}

		LGImage image = new LGImage();
		image.fromResource(path);
		setImage(image.image());
		unHide();
	}
}
