// Stand-in for Mono.Android's Java.Net.Socket: a TCP connection that goes through the http proxy named by
// env http_proxy (CONNECT host:port, success only on a 200 answer); without a proxy there is no network.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Java.Net
{
    public class SocketAddress : Java.Lang.Object { }

    public class InetSocketAddress : SocketAddress
    {
        public InetSocketAddress(string hostname, int port) { HostName = hostname; Port = port; }
        public string HostName { get; }
        public int Port { get; }
        public override string ToString() => HostName + ":" + Port;
    }

    public class SocketException : Java.IO.IOException
    {
        public SocketException() { }
        public SocketException(string message) : base(message) { }
    }

    public class SocketTimeoutException : Java.IO.IOException
    {
        public SocketTimeoutException(string message) : base(message) { }
    }

    public class Socket : Java.Lang.Object
    {
        TcpClient client;
        public Socket() { }
        public bool IsConnected => client != null && client.Connected;

        public void Connect(SocketAddress endpoint) => Connect(endpoint, 0);

        public void Connect(SocketAddress endpoint, int timeout)
        {
            var target = endpoint as InetSocketAddress ?? throw new Java.Lang.IllegalArgumentException("unsupported address");
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            if (string.IsNullOrWhiteSpace(proxy))
                throw new SocketException("Network is unreachable");
            if (!proxy.Contains("://")) proxy = "http://" + proxy;
            var proxyUri = new Uri(proxy);
            var tcp = new TcpClient();
            try
            {
                int ms = timeout > 0 ? timeout : 10000;
                if (!tcp.ConnectAsync(proxyUri.Host, proxyUri.Port).Wait(ms))
                    throw new SocketTimeoutException("connect timed out");
                var stream = tcp.GetStream();
                stream.ReadTimeout = ms;
                byte[] request = Encoding.ASCII.GetBytes("CONNECT " + target.HostName + ":" + target.Port + " HTTP/1.1\r\nHost: " + target.HostName + ":" + target.Port + "\r\n\r\n");
                stream.Write(request, 0, request.Length);
                var line = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) >= 0 && b != '\n') line.Append((char)b);
                string[] parts = line.ToString().Trim().Split(' ');
                if (parts.Length < 2 || parts[1] != "200")
                    throw new SocketException("proxy refused: " + line.ToString().Trim());
                // skip the rest of the proxy's answer head
                int newlines = 0, prev = '\n';
                while (newlines < 1 && (b = stream.ReadByte()) >= 0)
                {
                    if (b == '\n' && (prev == '\n' || prev == '\r')) newlines++;
                    if (b != '\r') prev = b;
                }
                client = tcp;
            }
            catch (Java.Lang.Throwable) { tcp.Dispose(); throw; }
            catch (Exception e) { tcp.Dispose(); throw new SocketException(e.GetBaseException().Message); }
        }

        public void Close() { client?.Dispose(); client = null; }
    }
}
