// Stand-in for NGUI's widgets (UIWidget, UISprite, UILabel, UITexture): components that hold their size, depth,
// colour and alpha, their anchoring to another widget's size, a sprite's name, a label's text and a texture's image.
// Nothing is drawn.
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

	// anchored to the edges of the target's widget, with the given offsets
	GameObject m_anchor;
	int m_left, m_bottom, m_right, m_top;

	public void SetAnchor(GameObject target, int left, int bottom, int right, int top)
	{
		m_anchor = target;
		m_left = left; m_bottom = bottom; m_right = right; m_top = top;
		ResetAndUpdateAnchors();
	}

	public void ResetAndUpdateAnchors()
	{
		UIWidget target = m_anchor != null ? m_anchor.GetComponent<UIWidget>() : null;
		if (target == null)
			return;
		width = target.width - m_left + m_right;
		height = target.height - m_bottom + m_top;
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
