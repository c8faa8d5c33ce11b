/*
 * A picker row that shows m_label as its text and uses m_value as its key.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;

public class LGVPickerLineString : LGVPickerLineBase
{
	public string m_label;
	public string m_value;
	
	protected override void onCreate()
	{
		GetComponent<UILabel>().text = m_label;
	}
}
