/*
 * Stand-in (replaces the outside web servers): the plain HTTP/1.1 request and reply used by the proxy stand-in,
 * read from and written to a connection or a TLS tunnel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
	/// <summary>One request as a stand-in host sees it: host, path and query split out, body as text.</summary>
	public class Request
	{
		public string Method = "GET";
		public string Scheme = "http";
		public string Host = "";
		public int Port = 80;
		/// <summary>Path without the query, e.g. "/api/rail3x/mainsync".</summary>
		public string Path = "/";
		public string RawQuery = "";
		public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string Body = "";
		public string Target = "";
		Dictionary<string, string> form;

		/// <summary>
		/// Form fields as the app writes them: split on '&amp;' and the first '=', values left as sent (the app encodes
		/// only its html= value, and RailApi decodes that one itself).
		/// </summary>
		public Dictionary<string, string> RawForm()
		{
			if (form != null) return form;
			form = new Dictionary<string, string>(StringComparer.Ordinal);
			foreach (var part in (Body ?? "").Split('&'))
			{
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string key = (eq < 0 ? part : part.Substring(0, eq)).Trim();
				string value = eq < 0 ? "" : part.Substring(eq + 1).Trim();
				form[key] = value;
			}
			return form;
		}

		/// <summary>A form field (case-insensitive name), decoded when it was sent encoded; "" when absent.</summary>
		public string Field(string name)
		{
			foreach (var kv in RawForm())
			{
				if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase))
				{
					return Decode(kv.Value);
				}
			}
			return "";
		}

		/// <summary>A query parameter (case-insensitive), "" when absent.</summary>
		public string Q(string name) => Query.TryGetValue(name, out var v) ? v : "";

		public static string Decode(string value)
		{
			if (string.IsNullOrEmpty(value)) return "";
			if (value.Contains('%') || value.Contains('+'))
			{
				try { return WebUtility.UrlDecode(value); } catch { }
			}
			return value;
		}

		internal void SetTarget(string pathAndQuery)
		{
			Target = pathAndQuery;
			int q = pathAndQuery.IndexOf('?');
			Path = q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q);
			RawQuery = q < 0 ? "" : pathAndQuery.Substring(q + 1);
			if (Path.Length == 0) Path = "/";
			Query.Clear();
			foreach (var part in RawQuery.Split('&'))
			{
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string key = Decode(eq < 0 ? part : part.Substring(0, eq));
				Query[key] = eq < 0 ? "" : Decode(part.Substring(eq + 1));
			}
		}
	}

	/// <summary>A reply: status, content type, body and extra headers.</summary>
	public class Response
	{
		public int Status = 200;
		public string ContentType = "text/plain; charset=utf-8";
		public byte[] Body = Array.Empty<byte>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public static Response Text(string text, string contentType = "text/plain; charset=utf-8", int status = 200)
			=> new Response { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text ?? "") };
		public static Response Json(string json) => Text(json, "application/json; charset=utf-8");
		public static Response Html(string html) => Text(html, "text/html; charset=utf-8");
		public static Response NotFound(string what) => Text("Not found: " + what, status: 404);
	}

	/// <summary>Reads HTTP/1.1 requests from a stream (buffered), writes replies.</summary>
	internal class HttpConnection
	{
		readonly Stream stream;
		readonly byte[] buffer = new byte[16384];
		int start, end;

		public HttpConnection(Stream stream) { this.stream = stream; }

		async Task<bool> Fill()
		{
			if (start > 0 && start == end) { start = end = 0; }
			if (end == buffer.Length)
			{
				Array.Copy(buffer, start, buffer, 0, end - start);
				end -= start; start = 0;
			}
			int n = await stream.ReadAsync(buffer, end, buffer.Length - end).ConfigureAwait(false);
			if (n <= 0) return false;
			end += n;
			return true;
		}

		/// <summary>One line without its CR LF, or null at the end of the stream.</summary>
		public async Task<string> ReadLine()
		{
			var line = new MemoryStream();
			while (true)
			{
				for (int i = start; i < end; i++)
				{
					if (buffer[i] == '\n')
					{
						line.Write(buffer, start, i - start);
						start = i + 1;
						var bytes = line.ToArray();
						int len = bytes.Length > 0 && bytes[bytes.Length - 1] == '\r' ? bytes.Length - 1 : bytes.Length;
						return Encoding.UTF8.GetString(bytes, 0, len);
					}
				}
				line.Write(buffer, start, end - start);
				start = end;
				if (line.Length > 65536) throw new InvalidDataException("header line too long");
				if (!await Fill().ConfigureAwait(false)) return line.Length > 0 ? Encoding.UTF8.GetString(line.ToArray()) : null;
			}
		}

		async Task<byte[]> ReadBytes(int count)
		{
			var result = new byte[count];
			int got = 0;
			while (got < count)
			{
				if (start == end && !await Fill().ConfigureAwait(false)) throw new EndOfStreamException();
				int n = Math.Min(count - got, end - start);
				Array.Copy(buffer, start, result, got, n);
				start += n; got += n;
			}
			return result;
		}

		/// <summary>
		/// Reads the request line and headers. Returns (method, target, version, headers) or null at the end.
		/// </summary>
		public async Task<(string Method, string Target, string Version, Dictionary<string, string> Headers)?> ReadHead()
		{
			string first;
			do
			{
				first = await ReadLine().ConfigureAwait(false);
				if (first == null) return null;
			} while (first.Length == 0);
			var parts = first.Split(' ');
			if (parts.Length < 2) throw new InvalidDataException("bad request line: " + first);
			// A target with raw spaces (the app puts metro station names in a query unencoded) stays whole.
			if (parts.Length > 3 && parts[parts.Length - 1].StartsWith("HTTP/"))
			{
				parts = new[] { parts[0], string.Join("%20", parts.Skip(1).Take(parts.Length - 2)), parts[parts.Length - 1] };
			}
			var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			while (true)
			{
				var line = await ReadLine().ConfigureAwait(false);
				if (string.IsNullOrEmpty(line)) break;
				int colon = line.IndexOf(':');
				if (colon <= 0) continue;
				string name = line.Substring(0, colon).Trim();
				string value = line.Substring(colon + 1).Trim();
				headers[name] = headers.TryGetValue(name, out var old) ? old + ", " + value : value;
			}
			return (parts[0].ToUpperInvariant(), parts[1], parts.Length > 2 ? parts[2] : "HTTP/1.0", headers);
		}

		/// <summary>Reads the body after the headers (Content-Length or chunked).</summary>
		public async Task<string> ReadBody(Dictionary<string, string> headers)
		{
			if (headers.TryGetValue("Transfer-Encoding", out var te) && te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				var body = new MemoryStream();
				while (true)
				{
					var sizeLine = await ReadLine().ConfigureAwait(false) ?? "0";
					int semi = sizeLine.IndexOf(';');
					int size = int.Parse((semi < 0 ? sizeLine : sizeLine.Substring(0, semi)).Trim(), NumberStyles.HexNumber);
					if (size == 0)
					{
						while (!string.IsNullOrEmpty(await ReadLine().ConfigureAwait(false))) { }
						break;
					}
					var chunk = await ReadBytes(size).ConfigureAwait(false);
					body.Write(chunk, 0, chunk.Length);
					await ReadLine().ConfigureAwait(false);
				}
				return Encoding.UTF8.GetString(body.ToArray());
			}
			if (headers.TryGetValue("Content-Length", out var cl) && int.TryParse(cl, out int length) && length > 0)
			{
				return Encoding.UTF8.GetString(await ReadBytes(length).ConfigureAwait(false));
			}
			return "";
		}

		public async Task Write(Response response, bool keepAlive, bool headOnly = false)
		{
			var head = new StringBuilder();
			head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(Reason(response.Status)).Append("\r\n");
			head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
			head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
			foreach (var h in response.Headers)
			{
				// A value holding several lines is sent as one header line each (e.g. two Set-Cookie).
				foreach (var value in h.Value.Split('\n'))
				{
					head.Append(h.Key).Append(": ").Append(value).Append("\r\n");
				}
			}
			head.Append("Connection: ").Append(keepAlive ? "keep-alive" : "close").Append("\r\n\r\n");
			var bytes = Encoding.ASCII.GetBytes(head.ToString());
			await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
			if (!headOnly && response.Body.Length > 0)
			{
				await stream.WriteAsync(response.Body, 0, response.Body.Length).ConfigureAwait(false);
			}
			await stream.FlushAsync().ConfigureAwait(false);
		}

		public async Task WriteRaw(string text)
		{
			var bytes = Encoding.ASCII.GetBytes(text);
			await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
			await stream.FlushAsync().ConfigureAwait(false);
		}

		static string Reason(int status) => status switch
		{
			200 => "OK",
			301 => "Moved Permanently",
			302 => "Found",
			400 => "Bad Request",
			404 => "Not Found",
			405 => "Method Not Allowed",
			500 => "Internal Server Error",
			502 => "Bad Gateway",
			_ => "Status",
		};
	}
}

namespace Servers
{
	/// <summary>Small builders for the stand-in pages (cells side by side, no text between tags).</summary>
	internal static class Html
	{
		public static string E(object text) => WebUtility.HtmlEncode(Convert.ToString(text, CultureInfo.InvariantCulture) ?? "");
		public static string Page(string title, string body)
			=> "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + E(title) + "</title></head><body>" + body + "</body></html>";
		/// <summary>A row of encoded text cells.</summary>
		public static string Row(params object[] cells) => "<tr>" + string.Concat(cells.Select(c => "<td>" + E(c) + "</td>")) + "</tr>";
		/// <summary>A row of cells given as markup.</summary>
		public static string RawRow(params string[] cells) => "<tr>" + string.Concat(cells.Select(c => "<td>" + c + "</td>")) + "</tr>";
		public static string HeadRow(params string[] cells) => "<tr>" + string.Concat(cells.Select(c => "<th>" + E(c) + "</th>")) + "</tr>";
		/// <summary>The railway sites' error page (the parsers check for this title).</summary>
		public static Response ErrorPage(string message)
			=> Response.Html("<html><head><title>Error</title></head><body><h2>" + E(message) + "</h2></body></html>");
	}
}
