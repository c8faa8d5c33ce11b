// Stand-in for BestHTTP (HTTPMethods, HTTPRequest, HTTPResponse, HTTPManager, Caching.HTTPCacheService): a request
// is sent with System.Net.Http.HttpClient off the main thread and its callback is run on the frame loop
// (UnityHost.Post, delivered by UnityHost.Step), as BestHTTP runs it on Unity's main thread. An HTTP error status
// still gives a response; a network failure gives a null response.
// THE SETTING: when the environment variable BURA_SERVER=host:port is set, every request goes to
// http://host:port + the original path and query, whatever host the code names.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post,
	}

	public class HTTPRequest
	{
		private static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseCookies = false })
		{
			Timeout = TimeSpan.FromSeconds(60),
		};

		private readonly Uri m_uri;
		private readonly HTTPMethods m_method;
		private readonly Action<HTTPRequest, HTTPResponse> m_callback;
		private readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();

		public HTTPRequest(Uri uri, HTTPMethods methodType, Action<HTTPRequest, HTTPResponse> callback)
		{
			m_uri = uri;
			m_method = methodType;
			m_callback = callback;
		}

		public byte[] RawData { get; set; }
		public bool DisableCache { get; set; }     // there is no cache
		public bool UseAlternateSSL { get; set; }  // HttpClient's own TLS is used

		public void AddHeader(string name, string value)
		{
			m_headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public HTTPRequest Send()
		{
			int generation = UnityEngine.UnityHost.Generation;
			HttpRequestMessage message;
			try
			{
				message = BuildMessage();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("HTTPRequest " + m_uri + ": " + e.Message);
				UnityEngine.UnityHost.Post(() => m_callback?.Invoke(this, null), generation);
				return this;
			}
			Task.Run(async () =>
			{
				HTTPResponse response = null;
				try
				{
					using (HttpResponseMessage r = await s_client.SendAsync(message).ConfigureAwait(false))
					{
						byte[] data = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						response = new HTTPResponse((int)r.StatusCode, data);
					}
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogWarning("HTTPRequest " + message.RequestUri + ": " + e.Message);
				}
				finally
				{
					message.Dispose();
				}
				UnityEngine.UnityHost.Post(() => m_callback?.Invoke(this, response), generation);
			});
			return this;
		}

		private HttpRequestMessage BuildMessage()
		{
			HttpRequestMessage message = new HttpRequestMessage(m_method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Redirect(m_uri));
			if (RawData != null)
				message.Content = new ByteArrayContent(RawData);
			foreach (KeyValuePair<string, string> header in m_headers)
			{
				bool contentHeader = header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase);
				if (!contentHeader && message.Headers.TryAddWithoutValidation(header.Key, header.Value))
					continue;
				// Content headers belong on the content (HttpClient refuses them on the request); without a body
				// there is no content and they are dropped.
				if (message.Content == null)
					continue;
				if (string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
				{
					long length;
					if (long.TryParse(header.Value, out length))
						message.Content.Headers.ContentLength = length;
					continue;
				}
				message.Content.Headers.Remove(header.Key);
				message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			return message;
		}

		private static Uri Redirect(Uri uri)
		{
			string server = Environment.GetEnvironmentVariable("BURA_SERVER");
			if (string.IsNullOrWhiteSpace(server))
				return uri;
			server = server.Trim();
			if (!server.Contains("://"))
				server = "http://" + server;
			return new Uri(new Uri(server).GetLeftPart(UriPartial.Authority) + uri.PathAndQuery);
		}
	}

	public class HTTPResponse
	{
		private UnityEngine.Texture2D m_texture;

		internal HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			Data = data;
		}

		public int StatusCode { get; private set; }
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
		public byte[] Data { get; private set; }

		public string DataAsText
		{
			get { return Data == null ? null : Encoding.UTF8.GetString(Data); }
		}

		public UnityEngine.Texture2D DataAsTexture2D
		{
			get
			{
				if (Data == null)
					return null;
				if ((object)m_texture == null)
				{
					m_texture = new UnityEngine.Texture2D(0, 0);
					m_texture.LoadImage(Data);
				}
				return m_texture;
			}
		}
	}

	public static class HTTPManager
	{
		public static HTTPRequest SendRequest(string url, Action<HTTPRequest, HTTPResponse> callback)
		{
			return new HTTPRequest(new Uri(url), HTTPMethods.Get, callback).Send();
		}
	}
}

namespace BestHTTP.Caching
{
	public static class HTTPCacheService
	{
		// There is no cache to clear.
		public static void BeginClear()
		{
		}
	}
}
