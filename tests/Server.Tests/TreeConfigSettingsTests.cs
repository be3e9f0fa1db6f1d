using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Intel.Alrovel.Server.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Server.Tests
{
   /// <summary>
   /// Through the running host: the tree of nodes and property overrides, configuration lists, server and global
   /// properties, data types and the server configuration that devices read, device metadata.
   /// </summary>
   [Collection("server")]
   public class TreeConfigSettingsTests
   {
      private const string Org = "439a3faa-6a04-45a3-8207-a73f43ffef0c";
      private const string ClientsRoot = "5b0f3c1e-8a47-4f6e-9d2a-1c7e0b9a4d02";
      private readonly ServerHostFixture _server;
      private readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 8);

      public TreeConfigSettingsTests(ServerHostFixture server) { _server = server; }

      private async Task<JObject> Send(HttpMethod method, string path, object body = null, HttpStatusCode expected = HttpStatusCode.OK)
      {
         var (status, json) = await _server.Send(method, path, await _server.Token("admin@alrovel.local", "Alrovel#Admin1"), body);
         Assert.True(expected == status, json.ToString());
         return json;
      }

      /// <summary>A client device and three client modules: A 1.0 and A 2.0 (each with "color"), B ("size", a number).</summary>
      private string InsertDeviceAndModules()
      {
         _server.Db.Execute(@"INSERT INTO device (device_id, org_id, friendly_name, long_token, is_hub, is_paired) VALUES (CONCAT('d', @id), @org, CONCAT('Laptop ', @id), CONCAT('t', @id), 0, 1);
            INSERT INTO module (module_id, org_id, alrovel_module_id, version, is_client_module) VALUES
              (CONCAT('a1', @id), @org, CONCAT('A', @id), '1.0', 1), (CONCAT('a2', @id), @org, CONCAT('A', @id), '2.0', 1), (CONCAT('b', @id), @org, CONCAT('B', @id), '1.0', 1);
            INSERT INTO module_property (property_id, module_id, property_key_name, data_type_id, property_default_value) VALUES
              (CONCAT('c1', @id), CONCAT('a1', @id), 'color', 0, 'blue'), (CONCAT('c2', @id), CONCAT('a2', @id), 'color', 0, 'blue'), (CONCAT('s', @id), CONCAT('b', @id), 'size', 1, '1');
            INSERT INTO strings VALUES (CONCAT('c1', @id), 'name', 'en', 0, 'Colour'), (CONCAT('s', @id), 'name', 'en', 0, 'Size');", ("@id", _id), ("@org", Org));
         return "d" + _id;
      }

      private async Task<string> CreateNode(string parent, string name) =>
         (string)(await Send(HttpMethod.Post, $"1.0/{Org}/trees/nodes", new { ParentId = parent, NodeName = name + _id }))["Data"]["NodeId"];

      private async Task<string> CreateConfiguration(string name, params string[] modules) =>
         (string)(await Send(HttpMethod.Post, $"1.0/{Org}/full-configuration-lists",
            new { VersionName = name + _id, IsHub = 0, Modules = modules.Select(m => new { ModuleId = m + _id }) }))["Data"]["ConfigurationId"];

      [Fact]
      public async Task ATreeWithConfigurationsAndOverridesMovesANodeAndMigratesItsValues()
      {
         var device = InsertDeviceAndModules();
         var first = await CreateConfiguration("First", "a1", "b");
         var second = await CreateConfiguration("Second", "a2");
         var roots = await Send(HttpMethod.Get, $"1.0/{Org}/trees/roots");
         var a = await CreateNode(ClientsRoot, "A");
         var b = await CreateNode(ClientsRoot, "B");
         var c = await CreateNode(a, "C");
         await Send(HttpMethod.Put, $"1.0/{Org}/trees/nodes/{a}/versions", new { VersionId = first });
         await Send(HttpMethod.Put, $"1.0/{Org}/trees/nodes/{b}/versions", new { VersionId = second });
         await Send(HttpMethod.Put, $"1.0/{Org}/trees/nodes/{c}/devices-bulk", new[] { new { DeviceId = device } });
         await Send(HttpMethod.Put, $"1.0/{Org}/trees/children/{a}/properties-bulk?type=node", new[] { new { PropertyId = "c1" + _id, PropertyValue = "red" } });
         await Send(HttpMethod.Put, $"1.0/{Org}/trees/children/{c}/properties-bulk?type=node", new[] { new { PropertyId = "c1" + _id, PropertyValue = "green" } });
         await Send(HttpMethod.Put, $"1.0/{Org}/trees/children/{device}/properties-bulk?type=device", new[] { new { PropertyId = "s" + _id, PropertyValue = "3" } });
         var before = await Send(HttpMethod.Get, $"1.0/{Org}/trees/children/{device}/properties?type=device");
         var status = await Send(HttpMethod.Post, $"1.0/{Org}/trees/nodes/{b}/nodemoved-status", new { NodeId = c });
         await Send(HttpMethod.Put, $"1.0/{Org}/trees/nodes/{b}", new[] { new { NodeId = c } });
         var after = await Send(HttpMethod.Get, $"1.0/{Org}/trees/children/{device}/properties?type=device");
         var children = await Send(HttpMethod.Get, $"1.0/{Org}/trees/{b}/children");
         var version = await Send(HttpMethod.Get, $"1.0/{Org}/trees/nodes/{c}/versions");
         var configuration = await Send(HttpMethod.Get, $"1.0/{Org}/full-configuration-lists/{first}");

         Assert.Contains(roots["Data"], r => (string)r["Id"] == ClientsRoot);
         Assert.Equal(new[] { "Colour:green:False", "Size:3:True" },
            before["Data"].Select(p => $"{p["PropertyName"]}:{p["PropertyValue"]}:{p["IsMine"]}").OrderBy(p => p));
         Assert.False((bool)status["Data"]["MigrationStatus"]);
         Assert.Equal(new[] { "Colour:True", "Size:False" }, status["Data"]["AffectedCustomProperties"].Select(p => $"{p["Name"]}:{p["Found"]}"));
         Assert.Equal("c2" + _id + ":green", after["Data"].Select(p => $"{p["PropertyId"]}:{p["PropertyValue"]}").Single());
         Assert.Equal(c, (string)children["Data"].Single()["Id"]);
         Assert.Equal(second, (string)version["Data"]["VersionId"]);
         Assert.True((bool)version["Data"]["IsInherit"]);
         Assert.Equal(new[] { "color", "size" }, configuration["Data"]["Modules"].SelectMany(m => m["Properties"]).Select(p => (string)p["PropertyKeyName"]));
      }

      [Fact]
      public async Task NodeMovesAndValuesThatBreakTheRulesAreRefused()
      {
         InsertDeviceAndModules();
         var first = await CreateConfiguration("Rules", "b");
         var a = await CreateNode(ClientsRoot, "Outer");
         var inner = await CreateNode(a, "Inner");
         await Send(HttpMethod.Put, $"1.0/{Org}/trees/nodes/{a}/versions", new { VersionId = first });

         var intoItself = await Send(HttpMethod.Put, $"1.0/{Org}/trees/nodes/{inner}", new[] { new { NodeId = a } }, HttpStatusCode.Forbidden);
         var root = await Send(HttpMethod.Put, $"1.0/{Org}/trees/nodes/{a}", new[] { new { NodeId = ClientsRoot } }, HttpStatusCode.Forbidden);
         var notANumber = await Send(HttpMethod.Put, $"1.0/{Org}/trees/children/{inner}/properties-bulk?type=node",
            new[] { new { PropertyId = "s" + _id, PropertyValue = "big" } }, HttpStatusCode.Forbidden);
         var sameName = await Send(HttpMethod.Post, $"1.0/{Org}/trees/nodes", new { ParentId = ClientsRoot, NodeName = "Outer" + _id }, HttpStatusCode.BadRequest);
         var inUse = await Send(HttpMethod.Delete, $"1.0/{Org}/full-configuration-lists", new { ConfigurationId = first }, HttpStatusCode.BadRequest);
         var notTheOrgs = await Send(HttpMethod.Post, $"1.0/{Org}/full-configuration-lists",
            new { VersionName = "Refused" + _id, IsHub = 0, Modules = new[] { new { ModuleId = "b" + _id }, new { ModuleId = "none" } } }, HttpStatusCode.BadRequest);
         await CreateConfiguration("Empty");
         var configurations = await Send(HttpMethod.Get, $"1.0/{Org}/full-configuration-lists?query={_id}");

         Assert.Equal(ApiError.DestinationIsASubNode, (ApiError)(int)intoItself["Data"].Single()["Result"]);
         Assert.Equal(ApiError.NodeIsRoot, (ApiError)(int)root["Data"].Single()["Result"]);
         Assert.Equal(ApiError.PropertyValueIncorrect, (ApiError)(int)notANumber["Data"].Single()["Result"]);
         Assert.Equal(ApiError.NodeNameAlreadyExist, (ApiError)(int)sameName["Code"]);
         Assert.Equal(ApiError.ConfigurationUnableDelete, (ApiError)(int)inUse["Code"]);
         Assert.Equal(ApiError.ModuleNotLinkedToConfiguration, (ApiError)(int)notTheOrgs["Code"]);
         Assert.Equal(new[] { $"Empty{_id}:0", $"Rules{_id}:1" }, configurations["Data"]["Records"].Select(c => $"{c["VersionName"]}:{c["Modules"].Count()}"));
      }

      [Fact]
      public async Task ServerAndGlobalPropertiesChangeAndDevicesReadTheServerConfiguration()
      {
         InsertDeviceAndModules();
         _server.Db.Execute("INSERT INTO global_property VALUES (CONCAT('Retention', @id), '30', '^[0-9]+$');", ("@id", _id));
         var asDevice = new HttpRequestMessage(HttpMethod.Get, $"1.0/{Org}/server-configuration");
         asDevice.Headers.Add("Token", "t" + _id);

         var list = await Send(HttpMethod.Get, $"1.0/{Org}/server-properties?query=maxCapacity");
         await Send(HttpMethod.Put, $"1.0/{Org}/server-properties", new { Key = "maxCapacityAllowed", Value = "80" });
         var refused = await Send(HttpMethod.Put, $"1.0/{Org}/server-properties", new { Key = "privacyMode", Value = "Sometimes" }, HttpStatusCode.BadRequest);
         var configuration = JObject.Parse(await (await _server.Client.SendAsync(asDevice)).Content.ReadAsStringAsync());
         await _server.Send(HttpMethod.Put, "1.0/global-properties/", null, new { GlobalPropertyKey = "Retention" + _id, GlobalPropertyValue = "60" }, ("ApiKey", ServerHostFixture.ApiKey));
         var (_, global) = await _server.Send(HttpMethod.Get, $"1.0/global-properties/Retention{_id}", null, null, ("ApiKey", ServerHostFixture.ApiKey));
         var dataTypes = await Send(HttpMethod.Get, $"1.0/{Org}/data-types");

         Assert.Equal("100", (string)list["Data"]["Records"].Single()["ServerPropertyValue"]);
         Assert.Equal(ApiError.PropertyValueIncorrect, (ApiError)(int)refused["Code"]);
         var data = configuration["Data"];
         Assert.Equal(new[] { "Default", "80", "PromptUser", "Enhanced", "true", "true" },
            new[] { "orgName", "maxCapacityAllowed", "privacyMode", "pairingMode", "otaUpdatesEnabled", "verifyPluginsBeforeLoading" }.Select(k => (string)data[k]));
         Assert.Equal("60", (string)global["Data"]["GlobalPropertyValue"]);
         Assert.Contains(dataTypes["Data"], t => (string)t["DataTypeName"] == "Number");
      }

      [Fact]
      public async Task MetadataIsDefinedOnceAndADeviceTakesAValue()
      {
         var device = InsertDeviceAndModules();

         var id = (string)(await Send(HttpMethod.Post, $"1.0/{Org}/metadata", new { Metadata = "Asset tag " + _id }))["Data"]["MetadataId"];
         var again = await Send(HttpMethod.Post, $"1.0/{Org}/metadata", new { Metadata = "Asset tag " + _id }, HttpStatusCode.BadRequest);
         await Send(HttpMethod.Put, $"1.0/{Org}/devices/{device}/metadata", new[] { new { MetadataId = id, Value = "A-17" } });
         var values = await Send(HttpMethod.Get, $"1.0/{Org}/devices/{device}/metadata?query={_id}");

         Assert.Equal(ApiError.MetadataAlreadyExists, (ApiError)(int)again["Code"]);
         Assert.Equal("A-17", (string)values["Data"]["Records"].Single()["Value"]);
      }
   }
}
