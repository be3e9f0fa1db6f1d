using System;
using System.Linq;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Utilities.Helper.Stub;
using Intel.Alrovel.Windows.Core.Configuration.Hub;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Credentials;
using Intel.Alrovel.Windows.Core.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The hub's configuration as its update timer reloads it from the server. The hub context is the process's
    /// single instance: these run alone.
    /// </summary>
    [CollectionDefinition(nameof(HubConfigurationManagerTests), DisableParallelization = true), Collection(nameof(HubConfigurationManagerTests))]
    public class HubConfigurationManagerTests
    {
        private class Tick : StubTimerHelper, ITimerHelperFactory
        {
            public ITimerHelper Create() => this;
            public ITimerHelper Create(double interval) => this;
            public void Fire() => OnElapsed(null);
        }

        private static readonly string Module = Guid.NewGuid().ToString(), Credentials = Guid.NewGuid().ToString();
        private readonly Tick _tick = new Tick();
        private readonly HubConfigurationManager _manager;
        private JObject _profile;

        public HubConfigurationManagerTests()
        {
            var hub = HubCoreRuntimeContext.Instance;
            hub.TimerHelperFactory = _tick;
            // A credentials module whose secrets are stored reversed.
            hub.CredentialsManager = HostedSessionTests.Given<ICredentialsManager>.Make(call => new string(((string)call.InArgs[0]).Reverse().ToArray()));
            var ranger = HostedSessionTests.Given<IRangerService>.Make(call => call.MethodName == nameof(IRangerService.GetProfile)
                ? _profile : JObject.FromObject(new { code = "200", data = new { lastUpdateDateTime = "1700000000000" } }));
            _manager = new HubConfigurationManager(ranger, new HubTcpUserConnectionTests.ListLog(), HostedSessionTests.Given<IKeyboardLockHelper>.Make());
        }

        private static JObject Profile(params (string module, string name, string value, string credentials)[] items) => JObject.FromObject(new
        {
            code = "200",
            data = items.Select(x => new { alrovelModuleId = x.module, propertyName = x.name, propertyValue = x.value, credentialsModuleId = x.credentials })
        });

        [Fact]
        public void CredentialsAreTranslatedOnceOnEveryRead()
        {
            // PasswordToCloseApp is one of the hub's defaults as well.
            _profile = Profile((MessageConstants.HubId, "PasswordToCloseApp", "terces", Credentials), (Module, "Password", "terces", Credentials));
            _tick.Fire();

            Assert.Equal("secret", _manager.GetCoreProperties().Single(x => x.Property.Key == "PasswordToCloseApp").Property.Value);
            Assert.Equal("secret", _manager.GetCoreProperty("PasswordToCloseApp").Value);
            Assert.Equal("secret", _manager.GetModuleProperties(Guid.Parse(Module)).Single().Property.Value);
            Assert.Equal("secret", _manager.GetModuleProperties(Guid.Parse(Module)).Single().Property.Value);
        }

        [Fact]
        public void AFailedReloadKeepsTheDefaultsAndIsTriedAgainOnTheNextTick()
        {
            _profile = JObject.FromObject(new { code = "200" });
            _tick.Fire();
            Assert.Equal("#FFFFFF", _manager.GetCoreProperty("PinColor")?.Value);

            _profile = Profile((MessageConstants.HubId, "PinColor", "#000000", null));
            _tick.Fire();
            Assert.Equal("#000000", _manager.GetCoreProperty("PinColor").Value);
        }
    }
}
