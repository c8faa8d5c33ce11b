/*
 * Project view, loaded from the User/LGVProject prefab at its parent's size.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;

public class LGVProject : LGVObject
{
	protected LGVProject() { }

	public static LGVProject project(UIWidget parent)
	{
		return viewLoad<LGVProject>(parent, "User/LGVProject");
	}
}
