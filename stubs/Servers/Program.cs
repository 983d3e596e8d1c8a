/*
 * Stand-in (replaces the outside servers for a run of the app): starts the proxy stand-in as a program.
 * dotnet run --project stubs/Servers -- --port 8888   (then http_proxy/https_proxy=http://127.0.0.1:8888 and
 * SSL_CERT_FILE=<the CA path it prints> for the app).
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;

namespace Servers
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8888;
			for (int i = 0; i < args.Length - 1; i++)
			{
				if (args[i] == "--port" || args[i] == "-port" || args[i] == "-p") port = int.Parse(args[i + 1]);
			}
			// The backend hands some form posts to the app's RailApi, which fetches railway pages over https in this
			// process: the CA must be trusted from the process start, so without SSL_CERT_FILE the program runs itself
			// again with it set.
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SSL_CERT_FILE")) && Environment.ProcessPath != null
				&& !Environment.ProcessPath.EndsWith("dotnet", StringComparison.Ordinal))
			{
				var start = new ProcessStartInfo(Environment.ProcessPath) { UseShellExecute = false };
				foreach (var arg in args) start.ArgumentList.Add(arg);
				start.Environment["SSL_CERT_FILE"] = CertificateAuthority.DefaultPath();
				using var child = System.Diagnostics.Process.Start(start);
				// Ending this process (Ctrl+C, kill) ends the one it started.
				using var onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, _ => { try { child.Kill(); } catch (Exception) { } });
				using var onInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, _ => { try { child.Kill(); } catch (Exception) { } });
				child.WaitForExit();
				return child.ExitCode;
			}

			using var servers = StandInServers.Start(port);
			// Whatever this process fetches itself (RailApi's page requests) goes to the stand-ins too.
			HttpClient.DefaultProxy = new WebProxy(servers.ProxyUrl);
			Console.WriteLine("Stand-in servers listening on " + servers.ProxyUrl);
			Console.WriteLine("CA certificate: " + servers.Authority.CertPath);
			Console.Out.Flush();
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
			done.Wait();
			return 0;
		}
	}
}
