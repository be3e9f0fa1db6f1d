using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Server.Tests
{
    /// <summary>Through the running host: sign-in, own profile and user administration.</summary>
    [Collection("server")]
    public class UsersTests
    {
        // The seed's default org, its administrator and roles (009_IntelAlrovelServerDA/sql/02_seed.sql).
        private const string Org = "439a3faa-6a04-45a3-8207-a73f43ffef0c";
        private const string AdminRole = "c292d475-51af-4e13-bbf9-b8925f01cc16";
        private const string ModeratorRole = "181898f2-d4e1-4e32-9e75-f615df671031";
        private readonly ServerHostFixture _server;

        public UsersTests(ServerHostFixture server) { _server = server; }

        private Task<HttpResponseMessage> RequestToken(string email, string password) =>
            _server.Client.PostAsync("1.0/users/auth-tokens", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["grant_type"] = "password", ["username"] = email, ["password"] = password }));

        [Fact]
        public async Task TheSeededAdminGetsATokenAndAWrongPasswordIsRefused()
        {
            var good = await RequestToken("admin@alrovel.local", "Alrovel#Admin1");
            var wrong = await RequestToken("admin@alrovel.local", "wrong");

            var token = JObject.Parse(await good.Content.ReadAsStringAsync());
            Assert.Equal("bearer", (string)token["token_type"]);
            Assert.False(string.IsNullOrEmpty((string)token["access_token"]));
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            Assert.Equal("invalid_grant", (string)JObject.Parse(await wrong.Content.ReadAsStringAsync())["error"]);
        }

        [Fact]
        public async Task TheSignedInUserReadsTheirProfileAndACallWithoutTokenIsRefused()
        {
            var token = await _server.Token("admin@alrovel.local", "Alrovel#Admin1");

            var (status, profile) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/users/profile/", token);
            var (anonymous, _) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/users/profile/", null);

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("admin@alrovel.local", (string)profile["Data"]["Email"]);
            Assert.Null(profile["Data"]["Password"]?.ToObject<string>());
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous);
        }

        [Fact]
        public async Task AnAdminCreatesListsFindsChangesTheRoleOfAndDeletesAUser()
        {
            var token = await _server.Token("admin@alrovel.local", "Alrovel#Admin1");

            var (created, body) = await _server.Send(HttpMethod.Post, $"1.0/{Org}/users", token,
                new { email = "ann@alrovel.local", password = "Ann#Pass1", roleId = AdminRole });
            Assert.Equal(HttpStatusCode.OK, created);
            var id = (string)body["Data"]["Id"];

            var (_, list) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/users?query=ann", token);
            var (_, found) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/users/find/ann@", token);
            var (roleChanged, _) = await _server.Send(HttpMethod.Put, $"1.0/{Org}/user-roles-bulk/{ModeratorRole}", token, new[] { new { Id = id } });
            var (_, user) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/users/{id}", token);
            // A reset mail for a user's address is answered as one for an unknown address.
            var (resetStatus, reset) = await _server.Send(HttpMethod.Post, "1.0/users/reset-password", null, new { email = "ann@alrovel.local" });
            var (_, unknown) = await _server.Send(HttpMethod.Post, "1.0/users/reset-password", null, new { email = "nobody@alrovel.local" });
            var (deleted, _) = await _server.Send(HttpMethod.Delete, $"1.0/{Org}/users/{id}", token);
            var (_, gone) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/users/{id}", token);

            Assert.Equal(id, (string)list["Data"]["Records"].Single()["Id"]);
            Assert.Equal("ann@alrovel.local", (string)found["Data"].Single()["Email"]);
            Assert.Equal(HttpStatusCode.OK, roleChanged);
            Assert.Equal("Moderator", (string)user["Data"]["RoleName"]);
            Assert.Equal(HttpStatusCode.OK, resetStatus);
            Assert.Equal(reset.ToString(), unknown.ToString());
            Assert.Equal(HttpStatusCode.OK, deleted);
            Assert.False((bool)gone["Success"]);
        }

        [Fact]
        public async Task AnUnverifiedUserGetsNoTokenOneWithoutUserManagementIsForbiddenAndNoAdminDeletesItself()
        {
            var admin = await _server.Token("admin@alrovel.local", "Alrovel#Admin1");
            var (_, body) = await _server.Send(HttpMethod.Post, $"1.0/{Org}/users", admin,
                new { email = "bob@alrovel.local", password = "Bob#Pass1", roleId = ModeratorRole });
            var id = (string)body["Data"]["Id"];

            var unverified = await RequestToken("bob@alrovel.local", "Bob#Pass1");
            var (verified, _) = await _server.Send(HttpMethod.Put, $"1.0/{Org}/users/verify/{id}", null);
            var bob = await _server.Token("bob@alrovel.local", "Bob#Pass1");
            var (listing, _) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/users", bob);
            var (selfDelete, _) = await _server.Send(HttpMethod.Delete, $"1.0/{Org}/users/72c8e3bb-4f90-48f3-924d-e76f2dcf096c", admin);
            var (deleted, _) = await _server.Send(HttpMethod.Delete, $"1.0/{Org}/users/{id}", admin);

            Assert.Equal(HttpStatusCode.BadRequest, unverified.StatusCode);
            Assert.Equal(HttpStatusCode.OK, verified);
            Assert.Equal(HttpStatusCode.Forbidden, listing);
            Assert.Equal(HttpStatusCode.BadRequest, selfDelete);
            Assert.Equal(HttpStatusCode.OK, deleted);
        }
    }
}
