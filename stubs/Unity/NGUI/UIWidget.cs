// Stand-in for NGUI's widgets (UIWidget, UIBasicSprite, UISprite, UILabel, UITexture): components that hold their size,
// depth, colour and alpha, a sprite's name, a label's text and a texture's image. Nothing is drawn and there are no
// anchors, so UpdateAnchors and Update have nothing to do.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public int depth;
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	public void UpdateAnchors()
	{
	}

	public void Update()
	{
	}
}

public class UIBasicSprite : UIWidget
{
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}
