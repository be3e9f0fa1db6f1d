using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web.Http.Controllers;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Xunit;

namespace Server.Tests
{
    public class LogManagerTests
    {
        private static string LastLineWith(string file, string id) =>
            File.ReadAllLines(Path.GetTempPath() + file).Last(l => l.StartsWith(id));

        [Fact]
        public void LogTransWritesOneTabSeparatedTransactionLine()
        {
            var log = OnPremLog.Instance;
            var id = Guid.NewGuid().ToString();
            var entry = log.SetEntry(id, "org1", "admin@example.org");
            log.LogTrans(entry, new HttpRequestMessage(HttpMethod.Put, "http://localhost/1.0/org1/devices/7"), new HttpRequestContext(), new[] { "a" }.ToList());

            var cols = LastLineWith(Config.TransLog, id).Split('\t');
            Assert.Equal(new[] { id, entry.datetime.ToString(), "/1.0/org1/devices/7", "PUT", "a", "All", "admin@example.org" }, cols.Take(7));
        }

        [Fact]
        public void LogExceptionWritesTheApiErrorsLocalizedMessage()
        {
            var id = Guid.NewGuid().ToString();
            OnPremLog.Instance.LogException(id, LogLevel.EXCEPTION, new ApiException(ApiError.ServerPropertyNotFound));
            Assert.Equal("Server property not found.", LastLineWith(Config.ServerLog, id).Split('\t')[2]);
        }
    }
}
