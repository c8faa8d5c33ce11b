/*
 * Sets this image from a resource at path, loaded through LGImage.
 */
using UnityEngine;
using SELSALIO.Common;

public class LGVBackground : LGVImage
{
	public void load(string path)
	{
		LGImage image = new LGImage();
		image.fromResource(path);
		setImage(image.image());
	}
}
