using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;
using Xunit;

namespace Server.Tests
{
    /// <summary>Through the running host: organizations, roles and permissions, the directory and subscriptions.</summary>
    [Collection("server")]
    public class OrgsRolesDirectorySubscriptionsTests
    {
        private const string Org = "439a3faa-6a04-45a3-8207-a73f43ffef0c";
        private readonly ServerHostFixture _server;

        public OrgsRolesDirectorySubscriptionsTests(ServerHostFixture server) { _server = server; }

        private Task<string> Admin() => _server.Token("admin@alrovel.local", "Alrovel#Admin1");

        [Fact]
        public async Task AnAdminCreatesUpdatesListsAndDeletesAnOrgButNoSecondOfAName()
        {
            var admin = await Admin();

            var (_, created) = await _server.Send(HttpMethod.Post, "1.0/orgs", admin, new { name = "Acme", description = "Acme school" });
            var id = (string)created["Data"]["id"];
            var (_, twice) = await _server.Send(HttpMethod.Post, "1.0/orgs", admin, new { name = "Acme", description = "Again" });
            var (_, updated) = await _server.Send(HttpMethod.Put, $"1.0/orgs/{id}", admin, new { name = "Acme Two" });
            var (_, list) = await _server.Send(HttpMethod.Get, "1.0/orgs?query=Acme", admin, null, ("identity", "admin@alrovel.local"));
            var (_, deleted) = await _server.Send(HttpMethod.Delete, $"1.0/orgs/{id}", admin);
            var (_, gone) = await _server.Send(HttpMethod.Get, $"1.0/orgs/{id}", admin);

            Assert.Equal((int)ApiError.OrgDuplicated, (int)twice["Code"]);
            Assert.True((bool)updated["Success"]);
            var org = list["Data"]["Records"].Single();
            Assert.Equal("Acme Two", (string)org["OrgName"]);
            Assert.Equal("Acme school", (string)org["OrgDescription"]);
            Assert.Equal((int)PermLevel.Write, (int)org["OrgManagementPermissionLevel"]);
            Assert.True((bool)deleted["Success"]);
            Assert.Equal((int)ApiError.OrgDoesNotExists, (int)gone["Code"]);
        }

        /// <summary>An org that the seeded admin creates, and its first user with its Administrator role, verified and signed in.</summary>
        private async Task<(string Org, string UserId, string Email, string Token)> NewOrgWithAdmin(string name)
        {
            var admin = await Admin();
            var (_, created) = await _server.Send(HttpMethod.Post, "1.0/orgs", admin, new { name, description = name + " school" });
            var org = (string)created["Data"]["id"];
            var (_, roles) = await _server.Send(HttpMethod.Get, $"1.0/{org}/roles", admin);
            var roleId = (string)roles["Data"]["Records"].Single(r => (string)r["RoleName"] == "Administrator")["RoleId"];
            var email = $"head@{name.ToLowerInvariant()}.local";
            var (_, user) = await _server.Send(HttpMethod.Post, $"1.0/{org}/users", admin, new { email, password = "Head#Pass1", roleId });
            var userId = (string)user["Data"]["Id"];
            var (verified, _) = await _server.Send(HttpMethod.Put, $"1.0/{org}/users/verify/{userId}", null);
            Assert.Equal(HttpStatusCode.OK, verified);
            return (org, userId, email, await _server.Token(email, "Head#Pass1"));
        }

        [Fact]
        public async Task ANewOrgGetsItsFirstUserThroughRoutesWhoManagesItAndTheirOwnAccount()
        {
            var (org, userId, email, head) = await NewOrgWithAdmin("Brook");

            var (_, details) = await _server.Send(HttpMethod.Get, $"1.0/orgs/{org}", await Admin());
            var (_, users) = await _server.Send(HttpMethod.Get, $"1.0/{org}/users", head);
            var (_, found) = await _server.Send(HttpMethod.Get, $"1.0/{org}/users/find/head@", head);
            var (devices, _) = await _server.Send(HttpMethod.Get, $"1.0/{org}/devices", head);
            var (configurations, _) = await _server.Send(HttpMethod.Get, $"1.0/{org}/full-configuration-lists", head);
            var (changed, _) = await _server.Send(HttpMethod.Put, $"1.0/{org}/users/change-password/", head,
                new Dictionary<string, string> { ["current-password"] = "Head#Pass1", ["new-password"] = "Head#Pass2" });
            var again = await _server.Token(email, "Head#Pass2");
            var (loggedOut, _) = await _server.Send(HttpMethod.Post, $"1.0/{org}/users/logout", head);

            Assert.Equal((int)PermLevel.Write, (int)details["Data"]["OrgManagementPermissionLevel"]);
            Assert.Equal(userId, (string)users["Data"]["Records"].Single()["Id"]);
            Assert.Equal(email, (string)found["Data"].Single()["Email"]);
            Assert.Equal(HttpStatusCode.OK, devices);
            Assert.Equal(HttpStatusCode.OK, configurations);
            Assert.Equal(HttpStatusCode.OK, changed);
            Assert.NotNull(again);
            Assert.Equal(HttpStatusCode.OK, loggedOut);
        }

        [Fact]
        public async Task AnOrgsAdminNeitherSeesNorChangesAnotherOrgOrItsUsersAndAUserTokenIsNoApiKey()
        {
            var (org, _, email, head) = await NewOrgWithAdmin("Creek");
            var (_, otherId, otherEmail, _) = await NewOrgWithAdmin("Dale");

            var (_, list) = await _server.Send(HttpMethod.Get, "1.0/orgs", head, null, ("identity", email));
            var (read, _) = await _server.Send(HttpMethod.Get, $"1.0/orgs/{Org}", head);
            var (update, _) = await _server.Send(HttpMethod.Put, $"1.0/orgs/{Org}", head, new { name = "Taken" });
            var (users, _) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/users", head);
            var (global, _) = await _server.Send(HttpMethod.Put, "1.0/global-properties/", head, new { GlobalPropertyKey = "Retention", GlobalPropertyValue = "1" });
            var (manifest, _) = await _server.Send(HttpMethod.Post, "1.0/default-manifests", await Admin());
            var (_, deleteOther) = await _server.Send(HttpMethod.Delete, $"1.0/{org}/users/{otherId}", head);

            Assert.Equal(org, (string)list["Data"]["Records"].Single()["OrgId"]);
            Assert.Equal(HttpStatusCode.Forbidden, read);
            Assert.Equal(HttpStatusCode.Forbidden, update);
            Assert.Equal(HttpStatusCode.Forbidden, users);
            Assert.Equal(HttpStatusCode.Unauthorized, global);
            Assert.Equal(HttpStatusCode.Unauthorized, manifest);
            Assert.Equal((int)ApiError.UserDeleteFailed, (int)deleteOther["Code"]);
            Assert.NotNull(await _server.Token(otherEmail, "Head#Pass1"));
        }

        [Fact]
        public async Task ARoleGrantsItsUserWhatItsPermissionsSayAndNoMore()
        {
            var admin = await Admin();
            var (_, role) = await _server.Send(HttpMethod.Post, $"1.0/{Org}/roles/", admin, new { role_name = "Viewers" });
            var roleId = (string)role["Data"]["role_id"];
            await _server.Send(HttpMethod.Put, $"1.0/{Org}/roles/{roleId}", admin,
                new { role_name = "Viewers", permissions = new[] { new { Key = "RoleManagement", LevelId = 1 } } });
            var (_, user) = await _server.Send(HttpMethod.Post, $"1.0/{Org}/users", admin, new { email = "vic@alrovel.local", password = "Vic#Pass1", roleId });
            var userId = (string)user["Data"]["Id"];
            await _server.Send(HttpMethod.Put, $"1.0/{Org}/users/verify/{userId}", null);
            var vic = await _server.Token("vic@alrovel.local", "Vic#Pass1");

            var (read, details) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/roles/{roleId}", vic);
            var (write, _) = await _server.Send(HttpMethod.Post, $"1.0/{Org}/roles/", vic, new { role_name = "Mine" });
            var (_, inUse) = await _server.Send(HttpMethod.Delete, $"1.0/{Org}/roles/{roleId}", admin);
            await _server.Send(HttpMethod.Delete, $"1.0/{Org}/users/{userId}", admin);
            var (_, deleted) = await _server.Send(HttpMethod.Delete, $"1.0/{Org}/roles/{roleId}", admin);

            Assert.Equal(HttpStatusCode.OK, read);
            Assert.Equal(1, (int)details["Data"]["Permissions"].Single(p => (string)p["Key"] == "RoleManagement")["LevelId"]);
            Assert.Equal(0, (int)details["Data"]["Permissions"].Single(p => (string)p["Key"] == "UserManagement")["LevelId"]);
            Assert.Equal(HttpStatusCode.Forbidden, write);
            Assert.Equal((int)ApiError.RoleCanNotDeleted, (int)inUse["Code"]);
            Assert.True((bool)deleted["Success"]);
        }

        [Fact]
        public async Task TheDirectorysOrgUnitsAndGroupsAreReadAndAGroupMapsToOneRoleOnly()
        {
            var admin = await Admin();

            var (_, ous) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/ad-ous/{_server.DirectoryServer.Server}", admin);
            var (_, groups) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/ad-groups/Tea", admin);
            var (_, role) = await _server.Send(HttpMethod.Post, $"1.0/{Org}/roles/", admin, new { role_name = "Teachers", group_name = "Teachers" });
            var roleId = (string)role["Data"]["role_id"];
            var (_, clash) = await _server.Send(HttpMethod.Post, $"1.0/{Org}/roles/", admin, new { role_name = "Others", group_name = "Teachers" });
            var (_, mapped) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/roles/{roleId}", admin);
            await _server.Send(HttpMethod.Put, $"1.0/{Org}/roles/{roleId}", admin, new { role_name = "Teachers", permissions = new object[0], group_name = "" });
            var (_, unmapped) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/roles/{roleId}", admin);
            await _server.Send(HttpMethod.Delete, $"1.0/{Org}/roles/{roleId}", admin);

            Assert.Equal("ou=Rooms,dc=localhost", (string)ous["Data"].Single()["Ou"]);
            Assert.Equal("Rooms", (string)ous["Data"].Single()["Name"]);
            Assert.Equal("cn=Teachers,dc=localhost", (string)groups["Data"].Single()["DistinguishedName"]);
            Assert.Equal((int)ApiError.ActiveDirectoryGroupNameAlreadyExists, (int)clash["Code"]);
            Assert.Equal("Teachers", (string)mapped["Data"]["GroupName"]);
            Assert.Null((string)unmapped["Data"]["GroupName"]);
        }

        [Fact]
        public async Task AnOrgActivatesAStoredSubscriptionOnceBeforeItExpiresAndHoldsItsQuantity()
        {
            var admin = await Admin();
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Guid Store(long expires)
            {
                var subscription = new AlrovelCloudSubscription { ActivationId = Guid.NewGuid(), SubscriptionId = Guid.NewGuid(), Name = "Hubs", SubscriptionType = 1, Quantity = 25, ExpirationDate = expires };
                using (var db = new MySqlDataAccess(_server.Db.ConnectionString))
                    db.SaveSubscription(subscription);
                return subscription.ActivationId;
            }
            var valid = Store(now + 86400000);
            var expired = Store(now - 1000);

            var (_, activated) = await _server.Send(HttpMethod.Put, $"1.0/{Org}/subscriptions", admin, new { ActivationId = valid });
            var (_, again) = await _server.Send(HttpMethod.Put, $"1.0/{Org}/subscriptions", admin, new { ActivationId = valid });
            var (_, late) = await _server.Send(HttpMethod.Put, $"1.0/{Org}/subscriptions", admin, new { ActivationId = expired });
            var (_, list) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/subscriptions", admin);
            var (_, one) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/subscriptions/{activated["Data"]["id"]}", admin);
            var (_, quantity) = await _server.Send(HttpMethod.Get, $"1.0/{Org}/subscriptions/quantity", admin);

            Assert.True((bool)activated["Success"]);
            Assert.Equal((int)ApiError.SubscriptionActivationAlreadyActive, (int)again["Code"]);
            Assert.Equal((int)ApiError.SubscriptionExpired, (int)late["Code"]);
            Assert.Equal(valid, (Guid)list["Data"]["Records"].Single()["ActivationId"]);
            Assert.True((bool)one["Data"]["IsActive"]);
            Assert.Equal(25, (int)quantity["Data"]["Quantity"]);
            Assert.Equal(now + 86400000, (long)quantity["Data"]["ExpirationTimestamp"]);
        }
    }
}
