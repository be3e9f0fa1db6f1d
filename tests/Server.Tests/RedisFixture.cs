using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Server.Tests
{
    /// <summary>
    /// A throwaway Redis (Debian's redis-server) serving only TLS on a free loopback port, since the server's
    /// RedisConnection always asks for SSL: its certificate (openssl, for the host name localhost) is trusted by this
    /// user's Mono (cert-sync) while the fixture lives. Dispose stops it, drops the trust and removes its files.
    /// </summary>
    public sealed class RedisFixture : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "alrovel-redis-" + Guid.NewGuid().ToString("N"));
        private readonly X509Certificate2 _certificate;
        private Process _server;

        public int Port { get; } = MariaDbFixture.FreePort();
        /// <summary>The endpoint as the redisInstances setting names it: the host name of the certificate.</summary>
        public string Endpoint => "localhost:" + Port;

        public RedisFixture()
        {
            Directory.CreateDirectory(_dir);
            // A subject of its own: Mono's store names its files by subject hash, and test runs may overlap.
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=localhost/O=alrovel-test-{Port} -addext subjectAltName=DNS:localhost -keyout {_dir}/key.pem -out {_dir}/cert.pem");
            _certificate = new X509Certificate2(Path.Combine(_dir, "cert.pem"));
            MonoTrust.Add(Path.Combine(_dir, "cert.pem"));
            Start();
        }

        /// <summary>Starts the server, also again after Stop, on the fixture's port.</summary>
        public void Start()
        {
            _server = Process.Start(new ProcessStartInfo("redis-server",
                $"--port 0 --tls-port {Port} --bind 127.0.0.1 ::1 --tls-cert-file {_dir}/cert.pem --tls-key-file {_dir}/key.pem " +
                $"--tls-ca-cert-file {_dir}/cert.pem --tls-auth-clients no --save \"\" --appendonly no --dir {_dir}")
                { UseShellExecute = false, RedirectStandardOutput = true });
            _server.OutputDataReceived += (s, e) => { };
            _server.BeginOutputReadLine();
            DirectoryFixture.WaitForPort(Port, "redis-server");
        }

        public void Stop()
        {
            _server.Kill();
            _server.WaitForExit();
        }

        private static void Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true }))
            {
                var error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException($"{file} failed: {error}");
            }
        }

        public void Dispose()
        {
            if (_server != null && !_server.HasExited) _server.Kill();
            MonoTrust.Remove(_certificate);
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }
    }

    /// <summary>Trust of a test certificate by this user's Mono (cert-sync), and its removal.</summary>
    public static class MonoTrust
    {
        public static void Add(string pemFile)
        {
            using (var p = Process.Start(new ProcessStartInfo("cert-sync", $"--quiet --user {pemFile}") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
        }

        public static void Remove(X509Certificate2 certificate)
        {
            if (certificate == null)
                return;
            // cert-sync's two stores: the legacy one, and BTLS's files named by subject hash.
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(certificate);
            }
            var trust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
            foreach (var file in Directory.Exists(trust) ? Directory.GetFiles(trust) : new string[0])
                if (new X509Certificate2(file).Thumbprint == certificate.Thumbprint)
                    File.Delete(file);
        }
    }
}
