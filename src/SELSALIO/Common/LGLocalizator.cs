/*
 * Returns localized strings from the Resources XML xml/localizator/languages, loaded in onCreate,
 * by reading the named attribute under the child for the current language, as in "en.title";
 * before creation or when the key is absent it returns the given fallback.
 */
namespace SELSALIO.Common {
	public class LGLocalizator : LGObject {
		private LGData m_data;

		public LGLocalizator() {
			m_data = null;
		}
		
		public static LGLocalizator lgLocalizator() {
			return new LGLocalizator();
		}
		
		protected override bool onCreate() {
			if(!base.onCreate()) {
				return false;
			}
			m_data = LGData.lgDataFromResource("xml/localizator/languages");
			return true;
		}
		protected override void onDestroy() {
			m_data = null;
			base.onDestroy();
		}

		public string text(string name) {
			return text(name, string.Empty);
		}
		public string text(string name, string empty) {
			if(m_data == null) {
				return empty;
			}
			string path = LGApplication.app().language() + "." + name;
			if(!m_data.isAttr(path)) {
				return empty;
			}
			return m_data.attrStr(path);
		}
	}
}
