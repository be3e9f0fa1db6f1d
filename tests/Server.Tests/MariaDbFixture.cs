using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MySql.Data.MySqlClient;

namespace Server.Tests
{
    /// <summary>
    /// A throwaway MariaDB from Debian's mariadb-server binaries on a free loopback port, with 009's schema, seed and
    /// procedures loaded; Dispose stops it and removes its files.
    /// </summary>
    public sealed class MariaDbFixture : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "alrovel-db-" + Guid.NewGuid().ToString("N"));
        private Process _server;

        public int Port { get; } = FreePort();
        public string ConnectionString => $"Server=127.0.0.1;Port={Port};Database=alrovel;Uid=alrovel;Pwd=alrovel;SslMode=None";
        private string Socket => Path.Combine(_dir, "mariadb.sock");

        public MariaDbFixture()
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
        }

        private void Start()
        {
            var user = Environment.UserName;
            Run("mariadb-install-db", $"--no-defaults --datadir={_dir}/data --user={user} --auth-root-authentication-method=normal --skip-test-db");
            _server = Process.Start(new ProcessStartInfo("mariadbd",
                $"--no-defaults --datadir={_dir}/data --socket={Socket} --port={Port} --bind-address=127.0.0.1 --user={user} --skip-log-bin --log-error={_dir}/error.log")
                { UseShellExecute = false });
            for (var i = 0; Run("mariadb-admin", $"--no-defaults -uroot --socket={Socket} ping", check: false) != 0; i++)
            {
                if (i > 150) throw new InvalidOperationException("MariaDB did not start: " + File.ReadAllText(_dir + "/error.log"));
                Thread.Sleep(200);
            }
            Sql("CREATE DATABASE alrovel; CREATE USER 'alrovel'@'%' IDENTIFIED BY 'alrovel'; GRANT ALL ON alrovel.* TO 'alrovel'@'%';", null);
            foreach (var file in Directory.GetFiles(Path.Combine(RepoRoot, "009_IntelAlrovelServerDA", "sql"), "*.sql").OrderBy(f => f))
                Sql(File.ReadAllText(file), "alrovel");
        }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "009_IntelAlrovelServerDA")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>Runs SQL (a script with DELIMITER lines too) through the mariadb client as root.</summary>
        public void Sql(string script, string database)
        {
            using (var p = Process.Start(new ProcessStartInfo("mariadb", $"--no-defaults -uroot --socket={Socket} {database}")
                   { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true }))
            {
                p.StandardInput.Write(script);
                p.StandardInput.Close();
                var error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("SQL failed: " + error);
            }
        }

        /// <summary>Runs statements on the alrovel database as its user, their values as parameters (@name).</summary>
        public void Execute(string sql, params (string Name, object Value)[] values) =>
            MySqlHelper.ExecuteNonQuery(ConnectionString, sql, values.Select(v => new MySqlParameter(v.Name, v.Value)).ToArray());

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static int Run(string file, string args, bool check = true)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                var error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (check && p.ExitCode != 0) throw new InvalidOperationException($"{file} failed: {error}{output.Result}");
                return p.ExitCode;
            }
        }

        public void Dispose()
        {
            Run("mariadb-admin", $"--no-defaults -uroot --socket={Socket} shutdown", check: false);
            if (_server != null && !_server.WaitForExit(15000)) _server.Kill();
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }
    }
}
