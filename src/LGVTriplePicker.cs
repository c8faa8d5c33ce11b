/*
 * A picker modal that adds nothing to LGVPickerBase beyond a protected constructor.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;

public class LGVTriplePicker : LGVPickerBase
{
	protected LGVTriplePicker() { }
}
