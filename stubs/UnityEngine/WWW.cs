// Stand-in for Unity's WWW: a real HTTP GET started at once, through env http_proxy when set.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
		internal volatile bool done;
		string err, body = "";

		public WWW(string url)
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? "";
			Task.Run(async () =>
			{
				try
				{
					using HttpResponseMessage r = await Client(proxy).GetAsync(url);
					body = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { err = e.Message; }
				done = true;
			});
		}

		static HttpClient Client(string proxy)
		{
			lock (clients)
			{
				if (!clients.TryGetValue(proxy, out HttpClient c))
				{
					var h = proxy == "" ? new HttpClientHandler { UseProxy = false } : new HttpClientHandler { Proxy = new WebProxy(new Uri(proxy)), UseProxy = true };
					clients[proxy] = c = new HttpClient(h) { Timeout = TimeSpan.FromSeconds(20) };
				}
				return c;
			}
		}

		/// <summary>Null on success, else a message (also for a non-2xx answer).</summary>
		public string error => done ? err : null;
		public string text => done ? body : "";
	}
}
