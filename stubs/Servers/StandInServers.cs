/*
 * Stand-in (replaces every outside server the app calls): an HTTP proxy on 127.0.0.1 that answers each host by
 * name from the stand-ins in this folder and never forwards anything. Absolute-URI requests (GET/POST http://host/..)
 * are answered directly; CONNECT host:443 is answered with TLS (a certificate for that host from the stand-in's CA),
 * then the HTTP inside the tunnel is served the same way; CONNECT host:80 (the app's connectivity probe) gets 200
 * and plain HTTP. Tests start it in-process: using var servers = StandInServers.Start(); ... servers.ProxyUrl.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace Servers
{
	public sealed class StandInServers : IDisposable
	{
		readonly TcpListener listener;
		readonly CancellationTokenSource stop = new CancellationTokenSource();
		readonly ConcurrentDictionary<TcpClient, bool> clients = new ConcurrentDictionary<TcpClient, bool>();
		readonly Dictionary<string, Func<Request, Task<Response>>> hosts = new Dictionary<string, Func<Request, Task<Response>>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The CA whose PEM file the client must trust (SSL_CERT_FILE).</summary>
		public CertificateAuthority Authority { get; }
		/// <summary>The shared data set every stand-in answers from.</summary>
		public DataSet Data { get; }
		public int Port { get; }
		/// <summary>e.g. "http://127.0.0.1:8888": the value for http_proxy/https_proxy or a WebProxy.</summary>
		public string ProxyUrl => "http://127.0.0.1:" + Port;
		/// <summary>Every request answered, "METHOD scheme://host/path?query", in order (for tests).</summary>
		public ConcurrentQueue<string> Log { get; } = new ConcurrentQueue<string>();

		StandInServers(int port, string caPath)
		{
			Authority = new CertificateAuthority(caPath);
			Data = DataSet.Load();
			Register();
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			_ = AcceptLoop();
		}

		/// <summary>
		/// Starts the stand-ins listening on 127.0.0.1:port (0 = any free port). caPath: where the CA PEM lives
		/// (default $SSL_CERT_FILE, else a file under the temp folder).
		/// </summary>
		public static StandInServers Start(int port = 0, string caPath = null) => new StandInServers(port, caPath);

		void Register()
		{
			var backend = new Backend(Data);
			hosts[Backend.HostName] = backend.Handle;
			hosts[CricketServer.HostName] = new CricketServer(Data).Handle;
			hosts[MetroServer.HostName] = new MetroServer(Data).Handle;
			var enquiry = new EnquirySite(Data);
			hosts["enquiry.indianrail.gov.in"] = enquiry.Handle;
			var indianRail = new IndianRailSite(Data);
			hosts["www.indianrail.gov.in"] = indianRail.Handle;
			hosts["indianrail.gov.in"] = indianRail.Handle;
			var iri = new IndiaRailInfoSite(Data);
			hosts["indiarailinfo.com"] = iri.Handle;
			hosts["www.indiarailinfo.com"] = iri.Handle;
			var erail = new ErailSite(Data);
			hosts["erail.in"] = erail.Handle;
			hosts["www.erail.in"] = erail.Handle;
			hosts[SeatHost.HostName] = new SeatHost(Data).Handle;
			hosts["maps.googleapis.com"] = new PlacesServer(Data).Handle;
			var cabs = new CabServers(Data);
			hosts[CabServers.UberHost] = cabs.HandleUber;
			hosts[CabServers.OlaHost] = cabs.HandleOla;
			var pages = new PlainPages(Data);
			foreach (var host in PlainPages.Hosts)
			{
				hosts[host] = pages.Handle;
			}
		}

		async Task AcceptLoop()
		{
			while (!stop.IsCancellationRequested)
			{
				TcpClient client;
				try
				{
					client = await listener.AcceptTcpClientAsync(stop.Token).ConfigureAwait(false);
				}
				catch (Exception)
				{
					break;
				}
				clients[client] = true;
				_ = Task.Run(async () =>
				{
					try
					{
						client.NoDelay = true;
						await Serve(client.GetStream(), null, 0, false).ConfigureAwait(false);
					}
					catch (Exception)
					{
						// A client that goes away mid-request ends its own connection only.
					}
					finally
					{
						clients.TryRemove(client, out _);
						client.Dispose();
					}
				});
			}
		}

		/// <summary>
		/// Serves requests on one connection. tunnelHost is set inside a CONNECT tunnel (requests there are in origin
		/// form and belong to that host).
		/// </summary>
		async Task Serve(Stream stream, string tunnelHost, int tunnelPort, bool tls)
		{
			var conn = new HttpConnection(stream);
			while (!stop.IsCancellationRequested)
			{
				var head = await conn.ReadHead().ConfigureAwait(false);
				if (head == null) return;
				var (method, target, version, headers) = head.Value;
				if (method == "CONNECT" && tunnelHost == null)
				{
					string host = target;
					int port = 443;
					int colon = target.LastIndexOf(':');
					if (colon > 0 && int.TryParse(target.Substring(colon + 1), out int p))
					{
						host = target.Substring(0, colon);
						port = p;
					}
					host = host.Trim('[', ']');
					if (!hosts.ContainsKey(host))
					{
						Log.Enqueue("CONNECT " + target + " (refused)");
						await conn.Write(Response.Text("The stand-in has no server for " + host, status: 502), false).ConfigureAwait(false);
						return;
					}
					Log.Enqueue("CONNECT " + target);
					await conn.WriteRaw("HTTP/1.1 200 Connection established\r\n\r\n").ConfigureAwait(false);
					if (port == 80)
					{
						await Serve(stream, host, port, false).ConfigureAwait(false);
					}
					else
					{
						using var ssl = new SslStream(stream, true);
						await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
						{
							ServerCertificate = Authority.For(host),
							ClientCertificateRequired = false,
							EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13,
						}, stop.Token).ConfigureAwait(false);
						await Serve(ssl, host, port, true).ConfigureAwait(false);
					}
					return;
				}

				if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
				{
					await conn.WriteRaw("HTTP/1.1 100 Continue\r\n\r\n").ConfigureAwait(false);
				}
				string body = await conn.ReadBody(headers).ConfigureAwait(false);
				var request = new Request { Method = method, Headers = headers, Body = body };
				if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					var uri = new Uri(target);
					request.Scheme = uri.Scheme;
					request.Host = uri.Host.Trim('[', ']');
					request.Port = uri.Port;
					int pathStart = target.IndexOf('/', target.IndexOf("//", StringComparison.Ordinal) + 2);
					request.SetTarget(pathStart < 0 ? "/" : target.Substring(pathStart));
				}
				else
				{
					request.Scheme = tls ? "https" : "http";
					string hostHeader = headers.TryGetValue("Host", out var h) ? h : "";
					request.Host = tunnelHost ?? StripPort(hostHeader);
					request.Port = tunnelHost != null ? tunnelPort : 80;
					request.SetTarget(target);
				}

				bool keepAlive = !(headers.TryGetValue("Connection", out var c) && c.Equals("close", StringComparison.OrdinalIgnoreCase))
					&& !(headers.TryGetValue("Proxy-Connection", out var pc) && pc.Equals("close", StringComparison.OrdinalIgnoreCase))
					&& version != "HTTP/1.0";
				Response response = await Answer(request).ConfigureAwait(false);
				await conn.Write(response, keepAlive, method == "HEAD").ConfigureAwait(false);
				if (!keepAlive) return;
			}
		}

		static string StripPort(string host)
		{
			if (host.StartsWith("[")) return host.Substring(1, Math.Max(0, host.IndexOf(']') - 1));
			int colon = host.LastIndexOf(':');
			return colon > 0 ? host.Substring(0, colon) : host;
		}

		/// <summary>Answers one request from the stand-in for its host (also usable without a socket).</summary>
		public async Task<Response> Answer(Request request)
		{
			Log.Enqueue(request.Method + " " + request.Scheme + "://" + request.Host + request.Target);
			while (Log.Count > 5000) Log.TryDequeue(out _);
			if (!hosts.TryGetValue(request.Host, out var handler))
			{
				return Response.Text("The stand-in has no server for " + request.Host, status: 502);
			}
			try
			{
				return await handler(request).ConfigureAwait(false) ?? Response.NotFound(request.Path);
			}
			catch (Exception ex)
			{
				return Response.Text("Stand-in error: " + ex.GetType().Name + ": " + ex.Message, status: 500);
			}
		}

		/// <summary>Stops listening and closes open connections.</summary>
		public void Stop()
		{
			if (stop.IsCancellationRequested) return;
			stop.Cancel();
			try { listener.Stop(); } catch (Exception) { }
			foreach (var client in clients.Keys)
			{
				try { client.Dispose(); } catch (Exception) { }
			}
		}

		public void Dispose() => Stop();
	}
}
