using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Server.Tests
{
    /// <summary>The server starts under its host and routes versioned calls.</summary>
    [Collection("server")]
    public class ServerStartTests
    {
        private readonly HttpClient _client;

        public ServerStartTests(ServerHostFixture server) { _client = server.Client; }

        [Fact]
        public async Task ApiVersionAnswersFromTheDatabase()
        {
            var response = await _client.GetAsync("1.0/api-version");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var body = JObject.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal(200, (int)body["Code"]);
            Assert.Equal("1.0", (string)body["Data"][0]);
        }
    }
}
