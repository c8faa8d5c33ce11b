/*
 * An LGVImage that adds nothing; its constructor is protected.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;

public class LGVSimpleImage : LGVImage
{
	protected LGVSimpleImage() { }
}
