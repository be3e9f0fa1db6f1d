/*
 * Requests a hub PIN from the ranger service, sending this hub's listen port, certificate hash and
 * algorithm, renew flag, hostname and IP addresses. BeginRequestPin runs the request under a lock.
 * It hands a 200 reply to ProcessValidCodeResponse and any other code to
 * ProcessInvalidCodeResponse, which raises the event for that code. Every failure becomes an empty
 * PIN with a short timer interval. Whatever PIN results is then written to the current user's
 * registry and raised through PinReceived together with the interval.
 */
using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Registry;
using Intel.Alrovel.Windows.Core.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Linq;


namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
  public class HubTcpRangerPinRequester
  {
    private const double OneSecond = 1.0;
    private const double OneHundredMilliseconds = 100.0;
    private const double ThirtySeconds = 30.0;

    private const string HubRegistryLocation = "SOFTWARE\\Intel\\Intel Alrovel\\Hub";
    private const string PinValueName = "Pin";

    private readonly int _tcpPort;
    private readonly string _alrovelCertHashString;
    private readonly string _certificateAlgorithm;
    private readonly ILoggingManager _loggingManager;
    private readonly IRangerService _rangerService;
    private readonly INetwork _network;
    private readonly IShouldPinChangeProvider _shouldPinChangeProvider;
    private readonly IHubCoreRuntimeContext _hubCoreRuntimeContext;
    private readonly IRegistryKeyHelper _registryHelper;

    /// <summary>
    /// Serializes concurrent BeginRequestPin calls so only one ranger request runs at a time; the
    /// registry write and PinReceived run after the lock is released.
    /// </summary>
    private readonly object _beginRequestPinLock = new object();

    public event EventHandler UnauthorizedPairingToken;
    public event EventHandler UnrecognizedOrgId;
    public event EventHandler ServerError;
    public event EventHandler<PinChangedArgs> PinReceived;

    /// <summary>
    /// Every dependency, plus the certificate hash and algorithm, must be non-null or
    /// ArgumentNullException is thrown; TcpPort is copied without checks.
    /// </summary>
    public HubTcpRangerPinRequester(HubTcpRangerConnectionBodyParameters bodyParameters,
                                    ILoggingManager loggingManager, IRangerService rangerService, INetwork network,
                                    IShouldPinChangeProvider shouldPinChangeProvider,
                                    IHubCoreRuntimeContext hubCoreRuntimeContext,
                                    IRegistryKeyHelper registryHelper)
    {
      if (bodyParameters == null)
      {
        throw new ArgumentNullException(nameof(bodyParameters));
      }

      _registryHelper = registryHelper ?? throw new ArgumentNullException(nameof(registryHelper));

      _tcpPort = bodyParameters.TcpPort;
      _alrovelCertHashString =
        bodyParameters.AlrovelCertHashString ?? throw new ArgumentNullException(nameof(bodyParameters),
          nameof(bodyParameters.AlrovelCertHashString));
      _certificateAlgorithm =
        bodyParameters.CertificateAlgorithm ?? throw new ArgumentNullException(nameof(bodyParameters),
          nameof(bodyParameters.CertificateAlgorithm));

      _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
      _rangerService = rangerService ?? throw new ArgumentNullException(nameof(rangerService));
      _network = network ?? throw new ArgumentNullException(nameof(network));
      _shouldPinChangeProvider = shouldPinChangeProvider ?? throw new ArgumentNullException(nameof(shouldPinChangeProvider));

      _hubCoreRuntimeContext = hubCoreRuntimeContext ?? throw new ArgumentNullException(nameof(hubCoreRuntimeContext));
    }

    public void BeginRequestPin()
    {
      string pin;
      TimeSpan timerInterval;
      // Every path inside the lock, the catch included, assigns both pin and timerInterval before
      // they are used below.
      lock (_beginRequestPinLock)
      {
        try
        {
          List<string> ipAddresses = _network.GetIpAddresses();
          if (ipAddresses.Count == 0)
          {
            //Most likely the NIC card is disabled, but we are still receiving the power up event.
            //OR
            //The device does not have a NIC available on startup.
            // stoped beelining a zero length payload to ranger every second.
            timerInterval = TimeSpan.FromSeconds(OneSecond);
            pin = string.Empty;
          }
          else
          {
            // All body values are sent as strings, e.g. a port of 8080 becomes "8080".
            var body = new List<KeyValuePair>
            {
              new KeyValuePair("listenPort", _tcpPort.ToString()),
              new KeyValuePair("certificateHash", _alrovelCertHashString),
              new KeyValuePair("certificateAlgorithm", _certificateAlgorithm),
              new KeyValuePair("RenewCurrentPIN", _shouldPinChangeProvider.ShouldRenewCurrentPin().ToString()),
              new KeyValuePair("hostname", _hubCoreRuntimeContext.SessionContext.MyHubInfo.Name)
            };
            _loggingManager.LogMessage(LogLevel.Verbose, GetType().Name,
              $"At RequestPinFromRanger, hub ipAddresses: {ipAddresses.PrintListWithLock()}");

            // The IP list travels in the "ipAddresses" header rather than in the body.
            var header = new Dictionary<string, List<string>> { { "ipAddresses", ipAddresses } };

            JObject jsonResponse = _rangerService.RequestPin(_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.PairingToken, body, header);
            if (jsonResponse == null)
            {
              //The ranger is unreachable.
              timerInterval = TimeSpan.FromMilliseconds(OneHundredMilliseconds);
              pin = string.Empty;
            }
            else
            {
              // The code is looked up case-insensitively; if it is missing or not an integer, the
              // resulting exception falls to the catch below.
              int code = jsonResponse.GetValue(nameof(code), StringComparison.OrdinalIgnoreCase).Value<int>();

              switch (code)
              {
                case 200:
                  pin = ProcessValidCodeResponse(jsonResponse, out timerInterval);
                  break;
                default:
                  // Preset to 100 ms because ProcessInvalidCodeResponse only overrides the
                  // interval for code 1809.
                  timerInterval = TimeSpan.FromMilliseconds(OneHundredMilliseconds);
                  pin = ProcessInvalidCodeResponse(code, ref timerInterval);
                  break;
              }
            }
          }
        }
        catch (Exception ex)
        {
          // Any exception, including malformed reply fields from either helper, yields an empty
          // PIN and a 100 ms interval.
          _loggingManager.LogException(GetType().Name, "At RequestPinFromRanger, ", ex);
          timerInterval = TimeSpan.FromMilliseconds(OneHundredMilliseconds);
          pin = string.Empty;
        }
      }

      // Runs on every path, so a failed request stores an empty string as the Pin value.
      _registryHelper.SaveRegistry(HubRegistryLocation, PinValueName,
        pin, RegistryKeyType.CURRENT_USER, RegistryValueKind.String);

      _loggingManager.LogMessage(LogLevel.Info, GetType().Name,
        $"Saved key {PinValueName} of type {RegistryValueKind.String}" +
        $" in {RegistryKeyType.CURRENT_USER} at {HubRegistryLocation}");

      // Handlers receive the interval chosen above with the PIN; with no subscribers nothing is
      // raised.
      PinReceived?.Invoke(this, new PinChangedArgs(timerInterval, pin));
    }

    /// <summary>
    /// Reads "data" from the reply, whose pinExpirationTime is a string of whole seconds: "120"
    /// gives a 120 s interval and the received pin, while "abc" gives a warning, 100 ms and an
    /// empty pin.
    /// </summary>
    private string ProcessValidCodeResponse(JObject jsonResponse, out TimeSpan timerInterval)
    {
      string pin;
      JObject data = jsonResponse.GetValue(nameof(data), StringComparison.OrdinalIgnoreCase).Value<JObject>();
      if (!int.TryParse(
            data.GetValue("pinExpirationTime", StringComparison.OrdinalIgnoreCase).Value<string>(),
            out int pinExpirationTime))
      {
        _loggingManager.LogMessage(LogLevel.Warn, GetType().Name, "Invalid value for pinExpirationTime from the ranger.");
        timerInterval = TimeSpan.FromMilliseconds(OneHundredMilliseconds);
        pin = string.Empty;
      }
      else
      {
        string receivedPin = data.GetValue(nameof(pin), StringComparison.OrdinalIgnoreCase).Value<string>();

        timerInterval = TimeSpan.FromSeconds(pinExpirationTime);
        pin = receivedPin;
      }

      return pin;
    }

    /// <summary>
    /// Raises the event matching the code and always returns an empty PIN; timerInterval keeps the
    /// caller's 100 ms unless the code is 1809.
    /// </summary>
    private string ProcessInvalidCodeResponse(int code, ref TimeSpan timerInterval)
    {
      string pin;
      switch (code)
      {
        // Code 400 is reported as UnauthorizedPairingToken.
        case 400:
          UnauthorizedPairingToken?.Invoke(this, EventArgs.Empty);
          pin = string.Empty;
          break;
        // Code 2 is reported as UnrecognizedOrgId.
        case 2:
          UnrecognizedOrgId?.Invoke(this, EventArgs.Empty);
          pin = string.Empty;
          break;
        // Code 808 is reported as ServerError.
        case 808:
          ServerError?.Invoke(this, EventArgs.Empty);
          pin = string.Empty;
          break;
        case 1809:
          // Lengthens the interval to 30 s instead of the default 100 ms.
          timerInterval = TimeSpan.FromSeconds(ThirtySeconds);
          _loggingManager.LogMessage(LogLevel.Warn, GetType().Name, "Subscription has Expired.");
          //Subscription has expired -> do nothing, desktop should apprise user somehow so they can fix the issue.
          pin = string.Empty;
          break;
        // Unlisted codes are only logged and keep the 100 ms interval.
        default:
          _loggingManager.LogMessage(LogLevel.Warn, GetType().Name,
            "Unknown server response at RequestPinFromRanger, server return: " + code);
          pin = string.Empty;
          break;
      }

      return pin;
    }
  }
}
