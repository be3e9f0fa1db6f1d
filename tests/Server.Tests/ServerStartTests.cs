using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Server.Tests
{
    /// <summary>Step 11: the server starts under its host, routes versioned calls and answers CORS preflights.</summary>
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

        [Fact]
        public async Task AVersionTheControllerDoesNotDeclareAnswers400AndANonVersion404()
        {
            var wrong = await _client.GetAsync("2.0/admin-portal/version");
            var notAVersion = await _client.GetAsync("abc/admin-portal/version");

            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            Assert.Contains("1.0", string.Join(",", wrong.Headers.GetValues("api-supported-versions")));
            Assert.Equal(HttpStatusCode.NotFound, notAVersion.StatusCode);
        }

        [Fact]
        public async Task CorsPreflightIsAnswered()
        {
            var request = new HttpRequestMessage(HttpMethod.Options, "1.0/api-version");
            request.Headers.Add("Origin", "https://portal.example");
            request.Headers.Add("Access-Control-Request-Method", "GET");

            var response = await _client.SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("https://portal.example", string.Join(",", response.Headers.GetValues("Access-Control-Allow-Origin")));
            Assert.Equal("GET", string.Join(",", response.Headers.GetValues("Access-Control-Allow-Methods")));
        }
    }
}
