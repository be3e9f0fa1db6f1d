using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Server.Tests
{
    /// <summary>
    /// A throwaway directory: Debian's slapd on a free loopback port with the few Active Directory attributes the
    /// server reads (Data/ad.schema) and a small tree (Data/directory.ldif: an OU with a computer, a user, a group);
    /// anonymous reads, searches without a base start at dc=localhost. Dispose stops it and removes its files.
    /// </summary>
    public sealed class DirectoryFixture : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "alrovel-ldap-" + Guid.NewGuid().ToString("N"));
        private Process _server;

        public int Port { get; } = MariaDbFixture.FreePort();
        /// <summary>The server as the settings name it ("host:port").</summary>
        public string Server => "localhost:" + Port;

        public DirectoryFixture()
        {
            var data = Path.Combine(MariaDbFixture.RepoRoot, "tests", "Server.Tests", "Data");
            Directory.CreateDirectory(Path.Combine(_dir, "db"));
            File.WriteAllText(Path.Combine(_dir, "slapd.conf"), string.Join("\n",
                "include /etc/ldap/schema/core.schema", $"include {data}/ad.schema", "defaultsearchbase dc=localhost",
                "modulepath /usr/lib/ldap", "moduleload back_mdb", "database mdb", "suffix dc=localhost",
                "rootdn cn=admin,dc=localhost", $"directory {_dir}/db", ""));
            using (var add = Process.Start(new ProcessStartInfo("/usr/sbin/slapadd", $"-f {_dir}/slapd.conf -l {data}/directory.ldif") { UseShellExecute = false, RedirectStandardError = true }))
            {
                var error = add.StandardError.ReadToEnd();
                add.WaitForExit();
                if (add.ExitCode != 0) throw new InvalidOperationException("slapadd failed: " + error);
            }
            _server = Process.Start(new ProcessStartInfo("/usr/sbin/slapd", $"-d 0 -f {_dir}/slapd.conf -h ldap://127.0.0.1:{Port}/") { UseShellExecute = false, RedirectStandardError = true });
            _server.ErrorDataReceived += (s, e) => { };
            _server.BeginErrorReadLine();
            WaitForPort(Port, "slapd");
        }

        public static void WaitForPort(int port, string name)
        {
            for (var i = 0; ; i++)
            {
                try
                {
                    using (var client = new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    if (i > 100) throw new InvalidOperationException(name + " did not start");
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            if (_server != null && !_server.HasExited) _server.Kill();
            _server?.WaitForExit(5000);
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }
    }
}
