using UnityEngine;
using SELSALIO;
using SELSALIO.Common;

public class LGVUserRelation : LGVObject
{
	protected LGVUserRelation() { }

	public static LGVUserRelation RelationImg(UIWidget parent)
	{
		return viewLoad<LGVUserRelation>(parent, "User/LGVUserRelation");
	}

	// sprite of the relation (LGMUser.relation*), the ignore one over any relation
	public void setRelation(int relation, bool ignore)
	{
		UISprite sprite = find<UISprite>();
		if (sprite) sprite.spriteName = ignore ? "relation_ignore" : "relation_r" + relation;
	}
}
