/*
 * Holds one Texture2D and fills it from bytes, a resource, a URL, a file or an HTTP query, or
 * uploads it as a square JPEG in a multipart POST. The callback-taking methods store their Action
 * in the single m_cb slot and report through LGEvent objects named by the per-instance event
 * properties, carrying an error number. m_state blocks a second upload while one is in flight:
 * upload sets it to 2 after sending and receive clears it.
 */
using System;
using BestHTTP;
using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Http;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;

namespace SELSALIO.Common {
	public class LGImage : LGMObject {
		private Texture2D            m_image = new Texture2D(1, 1);
		/// <summary>
		/// Only one callback is kept, so a new load or upload replaces the previous caller's
		/// callback.
		/// </summary>
		private Action<LGEvent>      m_cb;

		private int                  m_state;
		private string               m_url;

		public LGImage() {
			// Draws a fresh number from LGObject's shared counter; the event-name properties
			// append it, so each instance has its own event paths, such as
			// "/event/image/uploaded/7".
			m_id = LGObject.useNextId();
			m_image = new Texture2D(0, 0);
		}

		public string eventImageUploaded {
			set { throw new Exception("try to set constant"); }
			get { return "/event/image/uploaded/" + m_id; }
		}
		public string eventImageDownloaded {
			set { throw new Exception("try to set constant"); }
			get { return "/event/image/downloaded/" + m_id; }
		}
		public string eventImageLoaded {
			set { throw new Exception("try to set constant"); }
			get { return "/event/image/loaded/" + m_id; }
		}
		public string eventImageSaved {
			set { throw new Exception("try to set constant"); }
			get { return "/event/image/saved/" + m_id; }
		}

		public static LGImage imageEmpty() {
			LGImage m = new LGImage();
			return m;
		}
		
		public int id() {
			return m_id;
		}
		public string url() {
			return m_url;
		}
		public Texture2D image() {
			return m_image;
		}
		public void imageSet(Texture2D image) {
			m_image = image;
		}

		public void fromByte(byte[] array) {
			m_image.LoadImage(array);
		}
		/// <summary>
		/// The resource must load as a TextAsset; otherwise asset is null and reading its bytes
		/// throws.
		/// </summary>
		public void fromResource(string name) {
			TextAsset asset = Resources.Load(name) as TextAsset;
			this.fromByte(asset.bytes);
		}
		public void fromUrl(string url) {
			HTTPManager.SendRequest(url, OnImageDownloaded);
		}
		/// <summary>
		/// A failed or missing response leaves the texture unchanged and calls no callback; on
		/// success the texture is replaced and written to userData/avatar.png.
		/// </summary>
		private void OnImageDownloaded(HTTPRequest request, HTTPResponse response) {
			if(response == null || !response.IsSuccess) {
				return;
			}
			m_image = response.DataAsTexture2D;
			LGFileImage file = new LGFileImage();
			file.contentImageSet(m_image);
			file.save("userData/avatar.png");
		}
		/// <summary>
		/// Runs synchronously, so the callback fires before returning. A failed load sets the
		/// texture to null, and the event's number, an error code in the other callbacks, is 1 when
		/// a texture was loaded and 0 when not.
		/// </summary>
		public void fromFile(string path, Action<LGEvent> cb) {
			m_cb = cb;
			LGFileImage file = new LGFileImage();
			if(file.load(path)) {
				m_image = file.contentImage();
			} else {
				m_image = null;
			}
			onFromFile();
		}
		protected void onFromFile() {
			if(m_cb != null) {
				LGEvent event1 = LGEvent.lgEvent(eventImageLoaded, (long)(m_image == null ? 0 : 1), this, this);
				m_cb(event1);
			}
		}
		public void fromHttp(string url, Action<LGEvent> cb) {
			m_cb = cb;
			LGHttpImage query = new LGHttpImage();
			query.query(url, onFromHttp);
		}
		/// <summary>
		/// The texture is only replaced when the query returned an image; the callback gets the
		/// query's error unchanged.
		/// </summary>
		protected void onFromHttp(LGEvent e) {
			LGHttpImage query = e.m_data as LGHttpImage;
			if(query != null && query.responseImage() != null && query.responseImage().image() != null) {
				m_image = query.responseImage().image();
			}
			if(m_cb != null) {
				LGEvent event1 = LGEvent.lgEvent(eventImageDownloaded, e.m_error, this, this);
				m_cb(event1);
			}
		}
		/// <summary>
		/// When upload refuses because one is already pending, the callback is not called.
		/// </summary>
		public void toHttp(string url, Action<LGEvent> cb, bool resize = true) {
			m_cb = cb;
			upload(url, resize);
		}
		protected void onToHttp(LGEvent e) {
			logMsg("LGIMAGE ON TO HTTP !!!!!!!!!!!!!!!!!!");
			if(m_cb != null) {
				LGEvent event1 = LGEvent.lgEvent(eventImageUploaded, e.m_error, this, this);
				m_cb(event1);
			}
		}

		public bool upload(string url, bool resize) {
			logMsg("IMAGE STATE " + m_state);
			if(m_state > 0) {
				return false;
			}
			// Crops the centre square whose side is the shorter dimension rounded down to even:
			// 641x480 gives side 480 at x = 320 - 240 = 80, and 300x451 gives side 300 at y = 225
			// - 150 = 75. Apply(true, false) builds mipmaps and keeps the texture readable.
			if(resize) {
				Texture2D source = m_image;
				int size;
				int x = 0;
				int y = 0;
				if(source.width > source.height) {
					size = source.height;
					size = size - (size % 2);
					x = (source.width / 2) - (size / 2);
				} else {
					size = source.width;
					size = size - (size % 2);
					y = (source.height / 2) - (size / 2);
				}
				Texture2D result = new Texture2D(size, size);
				result.wrapMode = TextureWrapMode.Clamp;
				result.SetPixels(source.GetPixels(x, y, size, size));
				result.Apply(true, false);
				m_image = result;
			}
			byte[] body = m_image.EncodeToJPG(90);
			
			if(Debug.isDebugBuild) {
				Debug.Log("URL: " + url);
			}
			
			HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, receive);
			// The multipart body is assembled by hand: boundary line and part headers for the form
			// field Filedata, the JPEG bytes, then the closing boundary, matching the boundary
			// given in Content-Type.
			string boundary = "W688GJVREXWXEFTFYFHFHHJJKKL";
			request.AddHeader("Content-Type", "multipart/form-data; boundary=" + boundary);
			string head = "\r\n--" + boundary + "\r\n";
			head += "Content-Disposition: form-data; name=\"Filedata\"; filename=\"qazwsxedcrfv.jpg\"\r\n";
			head += "Content-Type: image/jpeg\r\n\r\n";
			byte[] headDataArray = LGCommon.stringToBytes(head);
			string end = "\r\n--" + boundary + "--\r\n";
			byte[] endDataArray = LGCommon.stringToBytes(end);
			byte[] full = new byte[headDataArray.Length + endDataArray.Length + body.Length];
			Array.Copy(headDataArray, 0, full, 0, headDataArray.Length);
			Array.Copy(body, 0, full, headDataArray.Length, body.Length);
			Array.Copy(endDataArray, 0, full, headDataArray.Length + body.Length, endDataArray.Length);
			request.RawData = full;
			if(Application.platform != RuntimePlatform.WebGLPlayer) {
				request.DisableCache = true;
			}
			request.Send();
			m_state = 2;
			return true;
		}
		/// <summary>
		/// Reads the reply as XML: a root named ok stores its url attribute, error supplies its
		/// code, anything else gives 0, and a null response reports LGMError.errorUnknown. Both
		/// paths clear m_state first and go through onToHttp, which re-sends under
		/// eventImageUploaded.
		/// </summary>
		private void receive(HTTPRequest request, HTTPResponse response) {
			m_state = 0;
			if(response != null) {
				LGApplication.log("Request Finished! Data received: " + response.DataAsText);
				LGData xml = LGData.lgDataFromString(response.DataAsText);
				int code = 0;
				if(xml.name() == "ok") {
					m_url = xml.attrStr("url");
				} else if(xml.name() == "error") {
					code = xml.attrInt("code");
				}
				LGEvent e = LGEvent.lgEvent("LGEventImageUploaded", (long)code, this, this);
				logMsg("LGIMAGE ON UPLOAD 1");
				logMsg("LGIMAGE ON UPLOAD 2");
				onToHttp(e);
			} else {
				LGApplication.log("Request Finished! Request failed!");
				onToHttp(LGEvent.lgEvent("LGEventImageUploaded", LGMError.errorUnknown, this, this));
			}
		}
	}
}
