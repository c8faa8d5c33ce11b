// Stand-in for UnityEngine.UI's Dropdown: a list of options; the chosen one's text is shown in the caption.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Dropdown : MonoBehaviour
	{
		public class OptionData
		{
			public string text { get; set; }

			public OptionData(string text)
			{
				this.text = text;
			}
		}

		private int m_value;

		public List<OptionData> options { get; set; } = new List<OptionData>();

		public Text captionText { get; set; }

		public int value
		{
			get { return m_value; }
			set
			{
				m_value = value;
				if (captionText != null && value >= 0 && value < options.Count)
					captionText.text = options[value].text;
			}
		}
	}
}
