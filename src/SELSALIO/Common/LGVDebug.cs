/*
 * Keeps the last m_lines log entries, each argument list joined into one string, dropping the
 * oldest first.
 */
using System;
using System.Collections;

namespace SELSALIO.Common
{
	public static class LGVDebug
	{
		public static int m_lines = 30;
		public static Queue m_log = new Queue();

		public static void Log(object[] args)
		{
			m_log.Enqueue(String.Concat(args));
			while (m_log.Count > m_lines)
			{
				m_log.Dequeue();
			}
		}
	}
}
