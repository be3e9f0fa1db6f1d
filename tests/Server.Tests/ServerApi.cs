using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server.Tests
{
    /// <summary>Calls to the running host: a user's bearer token, and requests with a JSON body and headers.</summary>
    public static class ServerApi
    {
        public static async Task<string> Token(this ServerHostFixture server, string email, string password)
        {
            var response = await server.Client.PostAsync("1.0/users/auth-tokens", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["grant_type"] = "password", ["username"] = email, ["password"] = password }));
            return (string)JObject.Parse(await response.Content.ReadAsStringAsync())["access_token"];
        }

        public static async Task<(HttpStatusCode, JObject)> Send(this ServerHostFixture server, HttpMethod method, string path, string bearer,
            object body = null, params (string Name, string Value)[] headers)
        {
            var request = new HttpRequestMessage(method, path);
            if (bearer != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
            foreach (var header in headers) request.Headers.Add(header.Name, header.Value);
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await server.Client.SendAsync(request);
            return (response.StatusCode, JObject.Parse(await response.Content.ReadAsStringAsync()));
        }
    }
}
