/*
 * Stand-in (replaces the outside servers' real certificates): a certificate authority the stand-in makes, and a
 * leaf certificate per https host signed by it. The CA's PEM is written at $SSL_CERT_FILE (the client trusts it
 * through that variable) and its key beside it at "$SSL_CERT_FILE.key"; both are reused when present.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Servers
{
	public class CertificateAuthority
	{
		readonly X509Certificate2 ca;
		readonly ConcurrentDictionary<string, X509Certificate2> leaves = new ConcurrentDictionary<string, X509Certificate2>(StringComparer.OrdinalIgnoreCase);
		static readonly object fileLock = new object();

		/// <summary>Path of the CA's PEM file.</summary>
		public string CertPath { get; }

		/// <summary>The CA file path the stand-in uses: $SSL_CERT_FILE, else one under the temp folder.</summary>
		public static string DefaultPath()
		{
			var env = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
			return string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "railapp-standin-ca.pem") : env;
		}

		public CertificateAuthority(string certPath = null)
		{
			CertPath = certPath ?? DefaultPath();
			lock (fileLock)
			{
				ca = Load(CertPath) ?? Create(CertPath);
			}
		}

		static X509Certificate2 Load(string certPath)
		{
			string keyPath = certPath + ".key";
			if (!File.Exists(certPath) || !File.Exists(keyPath)) return null;
			try
			{
				var cert = X509Certificate2.CreateFromPem(File.ReadAllText(certPath), File.ReadAllText(keyPath));
				if (cert.NotAfter < DateTime.Now.AddDays(1)) return null;
				return cert;
			}
			catch (Exception)
			{
				return null;
			}
		}

		static X509Certificate2 Create(string certPath)
		{
			using var key = RSA.Create(2048);
			var request = new CertificateRequest("CN=RailApp Stand-in CA, O=RailApp stand-ins", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
			request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.DigitalSignature, true));
			request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
			var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
			var dir = Path.GetDirectoryName(Path.GetFullPath(certPath));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(certPath + ".key", key.ExportPkcs8PrivateKeyPem() + "\n");
			File.WriteAllText(certPath, cert.ExportCertificatePem() + "\n");
			return X509Certificate2.CreateFromPem(File.ReadAllText(certPath), File.ReadAllText(certPath + ".key"));
		}

		/// <summary>A server certificate (with its key) for the host name or IP address, signed by the CA.</summary>
		public X509Certificate2 For(string host) => leaves.GetOrAdd(host, MakeLeaf);

		X509Certificate2 MakeLeaf(string host)
		{
			using var key = RSA.Create(2048);
			var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			var san = new SubjectAlternativeNameBuilder();
			if (IPAddress.TryParse(host, out var ip)) san.AddIpAddress(ip); else san.AddDnsName(host);
			request.CertificateExtensions.Add(san.Build());
			request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
			request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
			request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
			var serial = new byte[12];
			RandomNumberGenerator.Fill(serial);
			serial[0] &= 0x7f;
			using var signed = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial);
			using var withKey = signed.CopyWithPrivateKey(key);
			// A PKCS#12 round trip gives a certificate whose key SslStream can use on every platform.
			return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
		}
	}
}
