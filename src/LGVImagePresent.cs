using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

// Picture of a present: the default sprite until the present's image is downloaded
public class LGVImagePresent : LGVImage
{
	protected string  m_defaultSprite;

	protected LGVImagePresent() { }

	public static LGVImagePresent imagePresent(UIWidget parent, string defaultSprite)
	{
		LGVImagePresent image = viewLoad<LGVImagePresent>(parent, "LGVImagePresent");
		image.m_defaultSprite = defaultSprite;

		return image;
	}

	public new void setImage(Texture image)
	{
		base.setImage(image);

		UISprite sprite = find<UISprite>("Default");
		if (sprite)
		{
			sprite.spriteName = m_defaultSprite;
			sprite.gameObject.SetActive(image == null);
		}
	}

	public void presentDownloadfromHttp(LGMGift present)
	{
		showIndicator();

		LGImage image = new LGImage();
		image.fromHttp(present.m_icon, onPresentDownload);
	}

	private void onPresentDownload(LGEvent e)
	{
		// the view may be gone when the image comes
		if (e.m_error > 0 || !this) return;

		setImage((e.m_data as LGImage).image());
	}
}
