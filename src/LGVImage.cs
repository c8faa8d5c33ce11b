using UnityEngine;
using SELSALIO.Common;

public class LGVImage : LGVObject
{
	public void setImage(Texture image)
	{
		UITexture texture = find<UITexture>();
		if (texture) texture.mainTexture = image;

		indicator(false);
	}

	// shows the loading indicator until the image is set
	public void showIndicator()
	{
		indicator(true);
	}

	protected void indicator(bool show)
	{
		Transform load = find("Indicator");
		if (load) load.gameObject.SetActive(show);
	}
}
