/*
 * Model of a user photo, cached in app storage by id. photoFromData finds or creates the entry,
 * decodes the title, builds the full image URL from the stored file name and links the owning
 * user. Every property setter stamps m_lastUpdate. skipQuery treats the photo as current while
 * that stamp is within 30000 and the user, URL and title are all set.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Storage;


namespace SELSALIO {
namespace Models {

	public class LGMUserPhoto : LGMObject {
		public LGStorage m_storage;
		public long      m_lastUpdate;

		// TITLE
		protected string _m_title;
		public string m_title {
			get {
				return _m_title;
			}
			set {
				m_lastUpdate = LGCommon.now();
				_m_title = value;
			}
		}
	   
		// URL
		protected string _m_url;
		public string m_url {
			get {
				return _m_url;
			}
			set {
				m_lastUpdate = LGCommon.now();
				_m_url = value;
			}
		}

		// USER
		protected LGMUser _m_user;
		public LGMUser m_user {
			get {
				return _m_user;
			}
			set {
				m_lastUpdate = LGCommon.now();
				_m_user = value;
			}
		}
		
		protected LGMUserPhoto(int id, LGMUser user) : base (id) {
			m_user     = user;
		}

		protected LGMUserPhoto() {
			m_storage  = LGApplication.app().storage();
		}
		
		public bool skipQuery() {
			long timeout = 30000; // 30 secs.
			long now     = LGCommon.now();
			
			return m_lastUpdate + timeout >= now && m_user != null && m_url != null && m_title != null;
		}
		
		public string eventInfoName() {
			return "/user/info/photo_info/" + m_id;
		}
		
		/// <summary>
		/// Returns the cached photo when there is one. Otherwise it creates the photo with its
		/// owner and registers it through the user's storage.
		/// </summary>
		public static LGMUserPhoto lgPhoto(int id, LGMUser user) {
			LGMUserPhoto lgphoto = LGApplication.app().storage().userPhotoFind(id);
			if (lgphoto != null) {
				return lgphoto;
			}
			
			lgphoto = new LGMUserPhoto(id, user);
			user.storage().userPhotoAdd(lgphoto);
			
			return lgphoto;
		}
		
		/// <summary>
		/// Find-or-create without an owner; the new photo is registered in app storage before it is
		/// returned.
		/// </summary>
		public static LGMUserPhoto lgPhoto(int id) {
			LGMUserPhoto lgphoto = LGApplication.app().storage().userPhotoFind(id);
			if (lgphoto != null) {
				return lgphoto;
			}
			
			lgphoto      = new LGMUserPhoto();
			lgphoto.m_id = id;
			
			lgphoto.m_storage.userPhotoAdd (lgphoto);
			return lgphoto;
		}
			
		public static LGMUserPhoto photoFromData(LGData photo) {
			int    id          =     photo.attrInt ("id");
			LGMUserPhoto ph    = lgPhoto (id);
			ph.m_title         = WWW.UnEscapeURL(photo.attrStr ("title"));
			ph.m_url           =     photo.attrStr ("file");

			// userpic/<2 digits before the '_' in the file name>/<filename.ext>
			int symb_count = 2;
			// Example: for the file "ab12_x.jpg", '_' is at index 4, so the start is 2 and the two
			// characters taken are "12". The URL becomes the userpic base, then "12/", then the
			// whole file name.
			int start_char = ph.m_url.IndexOf('_') - 2;
			ph.m_url =  "http://img.userpics.example/userpic/" + ph.m_url.Substring(start_char,symb_count) + "/" + ph.m_url ;

			// The owner is resolved by id through LGMUser.lgUser, which also stamps m_lastUpdate.
			ph.m_user          = LGMUser.lgUser (photo.attrInt ("user"));
			return ph; 
		}


	}

}

}
