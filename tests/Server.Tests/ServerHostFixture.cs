using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The server as the README starts it: the host program (stubs/OwinHost) under Mono, copied with its config to a
    /// temporary folder, serving HTTPS on a free loopback port (certificate through makecert + httpcfg) over a
    /// throwaway MariaDB, with a throwaway Redis (TLS) and directory (slapd) in its settings.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerHostFixture> { }

    public sealed class ServerHostFixture : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "alrovel-host-" + Guid.NewGuid().ToString("N"));
        private Process _host, _smtp;
        private X509Certificate2 _certificate;
        private readonly int _port = MariaDbFixture.FreePort();

        public MariaDbFixture Db { get; } = new MariaDbFixture();
        public RedisFixture Redis { get; } = new RedisFixture();
        public DirectoryFixture DirectoryServer { get; } = new DirectoryFixture();
        public HttpClient Client { get; }
        /// <summary>The maildir (new/ holds one file per message) of the e-mails that the server sent.</summary>
        public string MailDir => Path.Combine(_dir, "mail");
        /// <summary>The key that the host takes from services (appSettings apiKey, header ApiKey).</summary>
        public const string ApiKey = "test-service-key";

        public ServerHostFixture()
        {
            try
            {
                Start();
            }
            catch
            {
                Dispose();
                throw;
            }
            Client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => true })
                { BaseAddress = new Uri($"https://127.0.0.1:{_port}/") };
        }

        private void Start()
        {
            var bin = Path.Combine(MariaDbFixture.RepoRoot, "stubs", "OwinHost", "bin", "Debug");
            Directory.CreateDirectory(_dir);
            foreach (var file in Directory.GetFiles(bin))
                File.Copy(file, Path.Combine(_dir, Path.GetFileName(file)));
            var config = XDocument.Load(Path.Combine(_dir, "OwinHost.exe.config"));
            config.Descendants("add").Single(e => (string)e.Attribute("key") == "hostUrl").SetAttributeValue("value", $"https://127.0.0.1:{_port}/");
            config.Descendants("add").Single(e => (string)e.Attribute("name") == "DBConnection").SetAttributeValue("connectionString", Db.ConnectionString);
            config.Descendants("add").Single(e => (string)e.Attribute("key") == "redisInstances").SetAttributeValue("value", Redis.Endpoint);
            config.Descendants("add").Single(e => (string)e.Attribute("key") == "ActiveDirectoryServer").SetAttributeValue("value", DirectoryServer.Server);
            config.Descendants("add").Single(e => (string)e.Attribute("key") == "apiKey").SetAttributeValue("value", ApiKey);
            var smtpPort = MariaDbFixture.FreePort();
            config.Descendants("network").Single().SetAttributeValue("port", smtpPort);
            config.Save(Path.Combine(_dir, "OwinHost.exe.config"));
            // Debian's python3-aiosmtpd takes the e-mails that the server sends, into MailDir.
            _smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m aiosmtpd -n -l 127.0.0.1:{smtpPort} -c aiosmtpd.handlers.Mailbox {MailDir}") { UseShellExecute = false });

            Run("makecert", $"-r -n CN=127.0.0.1 -sv {_dir}/key.pvk {_dir}/cert.cer");
            Run("httpcfg", $"-add -port {_port} -pvk {_dir}/key.pvk -cert {_dir}/cert.cer");
            // The clients of 016 check the server's certificate (SslCertificateValidator): this user's Mono trusts it.
            _certificate = new X509Certificate2(Path.Combine(_dir, "cert.cer"));
            File.WriteAllText(Path.Combine(_dir, "cert.pem"), "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(_certificate.RawData) + "\n-----END CERTIFICATE-----\n");
            MonoTrust.Add(Path.Combine(_dir, "cert.pem"));
            var start = new ProcessStartInfo("mono", Path.Combine(_dir, "OwinHost.exe")) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = _dir };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            _host = Process.Start(start);
            var line = _host.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("Listening"))
                throw new InvalidOperationException("The host did not start: " + line);
            _host.StandardOutput.ReadToEndAsync();
        }

        private static void Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
        }

        public void Dispose()
        {
            Client?.Dispose();
            if (_host != null && !_host.HasExited) _host.Kill();
            if (_smtp != null && !_smtp.HasExited) _smtp.Kill();
            Run("httpcfg", $"-del -port {_port}");
            MonoTrust.Remove(_certificate);
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
            Db.Dispose();
            Redis.Dispose();
            DirectoryServer.Dispose();
        }
    }
}
