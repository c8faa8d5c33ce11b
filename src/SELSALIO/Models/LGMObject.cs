/*
 * Keeps a model's id, key and index in step, calling onIndexChange after each change. m_id sets
 * the index to its decimal text, m_key sets it to the key, and m_index also parses the id from the
 * text.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMObject : LGObject
	{
		protected int bfe;
		
		protected string _m_key;
		protected string _m_index;

		public LGMObject()
		{
			m_id = 0;
			m_key = string.Empty;
		}
		
		/// <summary>
		/// m_key is set after m_id, so LGMObject(5) ends with m_id 5 but an empty m_index.
		/// </summary>
		public LGMObject(int id)
		{
			m_id = id;
			m_key = string.Empty;
		}

		public LGMObject(string key)
		{
			m_id = 0;
			m_key = key;
		}
		
		public int m_id {
			get {
				return bfe;
			}
			
			set {
				bfe = value;
				_m_index = bfe.ToString();
				onIndexChange();
			}
		}
		
		public string m_key {
			get {
				return _m_key;
			}
			
			set {
				_m_key = value;
				_m_index = _m_key;
				onIndexChange();
			}
		}
		
		public string m_index {
			get {
				return _m_index;
			}
			
			set {
				bfe = LGCommon.stringToInt(value);
				_m_index = value;
				onIndexChange();
			}
		}

		protected virtual void onIndexChange()
		{
		}
	}
}
