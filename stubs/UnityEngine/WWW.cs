// Stand-in of the Unity engine, written for this project's calls: WWW (a real HTTP GET on a background task).
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static HttpClient client;
		static string client_proxy;

		volatile bool done;
		byte[] bytes;

		// Honours the http_proxy variable as it is at each request (the time server stand-in is reached that way).
		static HttpClient Client
		{
			get
			{
				string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
				if (client == null || proxy != client_proxy)
				{
					client_proxy = proxy;
					HttpClientHandler handler = new HttpClientHandler();
					if (!string.IsNullOrEmpty(proxy))
						handler.Proxy = new WebProxy(proxy, true);
					client = new HttpClient(handler);
					client.Timeout = TimeSpan.FromSeconds(30);
				}
				return client;
			}
		}

		public WWW(string url)
		{
			HttpClient c = Client;
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage res = await c.GetAsync(url))
					{
						bytes = await res.Content.ReadAsByteArrayAsync();
						if (!res.IsSuccessStatusCode)
							error = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				done = true;
			});
		}

		public bool isDone { get { return done; } }
		public string error { get; private set; }
		public string text { get { return bytes != null ? Encoding.UTF8.GetString(bytes) : ""; } }

		// Lets the downloaded bytes go.
		public void Dispose()
		{
			bytes = null;
		}

		// A PNG gives its size (pixels stay blank); anything else gives the 8x8 texture Unity shows for a bad image.
		public void LoadImageIntoTexture(Texture2D texture)
		{
			if (!texture.LoadImage(bytes))
				texture.Resize(8, 8);
		}
	}
}
