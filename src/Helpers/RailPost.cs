/*
 * Every HTTP request of the app goes through here, on one shared HttpClient (so the standard proxy
 * settings apply). PostData sends Referer, Host and Origin when given, a POST body as a form exactly
 * as the caller built it or as JSON, and returns the reply text; any failure, a timeout or a
 * non-success status included, gives the text "Error". isClientCheck marks a railway site that
 * checks for a browser, which is then sent a browser user agent. The live-status pair keeps the
 * enquiry site's two session cookies, and the download helpers save a file in the app data folder
 * and return its path.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace RailApp.Helpers
{
	public class CookieData
	{
		public string Cookie1 { get; set; }
		public string Cookie2 { get; set; }
	}

	public static class RailPost
	{
		const string BrowserAgent = "Mozilla/5.0 (Linux; Android 9) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Mobile Safari/537.36";

		static readonly HttpClient client = new HttpClient(new HttpClientHandler
		{
			UseCookies = false,
			AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
		})
		{ Timeout = Timeout.InfiniteTimeSpan };

		public static string PostData(string url, string referer = "", string host = "", string origin = "", string method = "GET", string data = "", bool isClientCheck = false, bool isJson = false, int timeout = 90)
		{
			try
			{
				using (var response = Send(url, referer, host, origin, method, data, isClientCheck, isJson, timeout, null))
				{
					return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : "Error";
				}
			}
			catch (Exception)
			{
				return "Error";
			}
		}

		public static CookieData GetLiveStatusData(string url, string referer, string host, string origin, string method, string data, bool isClientCheck)
		{
			var cookies = new CookieData() { Cookie1 = "", Cookie2 = "" };
			try
			{
				using (var response = Send(url, referer, host, origin, method, data, isClientCheck, false, 90, null))
				{
					if (response.Headers.TryGetValues("Set-Cookie", out var values))
					{
						// Only the name=value part of each cookie is sent back.
						var pairs = values.Select(x => x.Split(';')[0].Trim()).ToList();
						cookies.Cookie1 = pairs.Count > 0 ? pairs[0] : "";
						cookies.Cookie2 = pairs.Count > 1 ? pairs[1] : "";
					}
				}
			}
			catch (Exception)
			{
			}
			return cookies;
		}

		public static string PostLiveStatusData(string url, string referer, string host, string origin, string method, string data, bool isClientCheck, string cookie1, string cookie2)
		{
			try
			{
				string cookie = string.Join("; ", new[] { cookie1, cookie2 }.Where(x => !string.IsNullOrEmpty(x)));
				using (var response = Send(url, referer, host, origin, method, data, isClientCheck, false, 90, cookie))
				{
					return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : "Error";
				}
			}
			catch (Exception)
			{
				return "Error";
			}
		}

		/// <summary>
		/// Saves the image under localName in the app data folder and returns its path, or "" when
		/// the download fails.
		/// </summary>
		public static string GetImageData(string url, string localName)
		{
			return Download(url, localName) ?? "";
		}

		/// <summary>
		/// Saves the file under localName in the app data folder and returns its path, or null when
		/// the download fails.
		/// </summary>
		public static string DownloadData(string url, string localName)
		{
			return Download(url, localName);
		}

		static string Download(string url, string localName)
		{
			try
			{
				string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
				string name = string.Join("_", (localName ?? "").Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).Where(x => x != ".." && x != "."));
				if (string.IsNullOrEmpty(name))
				{
					name = Path.GetFileName(new Uri(url).LocalPath);
				}
				string path = Path.Combine(folder, name);
				using (var response = Send(url, "", "", "", "GET", "", false, false, 90, null))
				{
					if (!response.IsSuccessStatusCode)
					{
						return null;
					}
					File.WriteAllBytes(path, response.Content.ReadAsByteArrayAsync().Result);
				}
				return path;
			}
			catch (Exception)
			{
				return null;
			}
		}

		static HttpResponseMessage Send(string url, string referer, string host, string origin, string method, string data, bool isClientCheck, bool isJson, int timeout, string cookie)
		{
			var request = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method.ToUpper()), url);
			if (!string.IsNullOrEmpty(referer))
			{
				request.Headers.TryAddWithoutValidation("Referer", referer);
			}
			if (!string.IsNullOrEmpty(host))
			{
				request.Headers.Host = host;
			}
			if (!string.IsNullOrEmpty(origin))
			{
				request.Headers.TryAddWithoutValidation("Origin", origin);
			}
			if (!string.IsNullOrEmpty(cookie))
			{
				request.Headers.TryAddWithoutValidation("Cookie", cookie);
			}
			if (isClientCheck)
			{
				request.Headers.TryAddWithoutValidation("User-Agent", BrowserAgent);
			}
			if (request.Method != HttpMethod.Get && request.Method != HttpMethod.Head)
			{
				request.Content = new StringContent(data ?? "", Encoding.UTF8, isJson ? "application/json" : "application/x-www-form-urlencoded");
			}
			using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 90)))
			{
				return client.SendAsync(request, HttpCompletionOption.ResponseContentRead, cts.Token).Result;
			}
		}
	}
}
