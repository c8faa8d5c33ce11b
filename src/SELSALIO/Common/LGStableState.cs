namespace SELSALIO.Common
{
	// A state of the library: its action runs when the state is entered; it is complete after m_steps steps.
	public class LGStableState : LGObject
	{
		public string m_name;
		public LGCallback m_action;
		public int m_steps;

		public LGStableState(string name, LGCallback action, int steps)
		{
			m_name = name;
			m_action = action;
			m_steps = steps;
		}
	}
}
