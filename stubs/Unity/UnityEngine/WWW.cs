// Stand-in for UnityEngine's WWW download (the URL escaping is in Resources.cs): a GET sent through the BestHTTP
// stand-in, so BURA_SERVER applies; `yield return www` in a coroutine waits until the answer has arrived, and `text`
// is its body ("" when nothing came).
using System.Collections;

namespace UnityEngine
{
	public partial class WWW : IEnumerator
	{
		private string m_text = "";
		private bool m_done;

		public WWW(string url)
		{
			BestHTTP.HTTPManager.SendRequest(url, (request, response) =>
			{
				m_text = response == null ? "" : response.DataAsText;
				m_done = true;
			});
		}

		public string text
		{
			get { return m_text; }
		}

		object IEnumerator.Current
		{
			get { return null; }
		}

		bool IEnumerator.MoveNext()
		{
			return !m_done;
		}

		void IEnumerator.Reset()
		{
		}
	}
}
