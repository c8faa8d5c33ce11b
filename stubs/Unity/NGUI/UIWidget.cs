// Stand-in for NGUI's widgets (UIWidget, UISprite, UILabel, UITexture): components that hold their size, depth,
// colour and alpha, a sprite's name, a label's text and a texture's image. Nothing is drawn.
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
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
