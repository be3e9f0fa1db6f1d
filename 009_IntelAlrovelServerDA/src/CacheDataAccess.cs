/*
 * Keeps short-lived device pin, meeting, session, role and notification state in Redis and passes
 * all other calls to the database layer held in _dataAccess. Most keys are a prefix, an
 * underscore, an upper-cased organization id, another underscore and an entity id. PIN_{org}_{pin}
 * holds a device's serialized properties, while the HUB_, P2P_ and RESERVE_ keys map a device id
 * back to its current or reserved pin, so the pin methods write, refresh or delete a device-to-pin
 * key together with its pin-to-properties key. Meetings use MEETING_ keys that hold a serialized
 * Meeting, plus DEVICE-IN-MEETING_ keys that point a device at its meeting id. Role permissions
 * are cached under ROLE_ keys and dropped after the database changes or deletes that role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Server.Model;
using Newtonsoft.Json;
using StackExchange.Redis;
using Role = Intel.Alrovel.Server.Model.Role;
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Claims;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Implements IData by combining Redis reads and writes, done through the retrying helpers of
    /// the connection, with calls to the database layer. Methods with no cached state are plain
    /// pass-throughs.
    /// </summary>
    public class CacheDataAccess : IData, IDisposable
    {
        /// <summary>
        /// Database layer used for everything not held in Redis; GetDbDataAccess also hands it out
        /// to callers.
        /// </summary>
        private readonly IDataAccess _dataAccess;
        /// <summary>
        /// Source of the random six-digit pin candidates in GetFreePin and SetDevicePin, created
        /// once per instance in the constructor.
        /// </summary>
        private readonly RandomNumberGenerator _rnd;
        /// <summary>
        /// The prefix fields are fixed in the constructor and form the first segment of each key;
        /// changing one means keys already stored under the old text are no longer found.
        /// </summary>
        private readonly string _hubPrefix;
        private readonly string _pinPrefix;
        private readonly string _reservePrefix;
        private readonly string _meetingPrefix;
        private readonly string _deviceInMeetingPrefix;
        private readonly string _healthCheckPrefix;
        private readonly string _notificationPrefix;
        private readonly string _sessionPrefix;
        private readonly string _p2PPrefix;
        private readonly string _rolePrefix;
        private readonly IRedisConnection _redisConnection;
        private readonly IDateTimeWrapper _dateTimeWrapper;

        /// <summary>
        /// Extra seconds added to pin lifetimes in SetDevicePin and ResetDevicePin, so a 5-minute
        /// setting gives a key that lives 5 minutes 30 seconds.
        /// </summary>
        private const int SecondsTimeSpan = 30;

        /// <summary>
        /// Static, so it is shared by all instances and each new instance overwrites it with its
        /// own split config string.
        /// </summary>
        public static string[] Config { get; private set; }

        /// <summary>
        /// Rejects null config, dataAccess, redisConnection or dateTimeWrapper with
        /// ArgumentNullException before any field is used.
        /// </summary>
        public CacheDataAccess(string config, IDataAccess dataAccess, IRedisConnection redisConnection, IDateTimeWrapper dateTimeWrapper)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            _dataAccess = dataAccess ?? throw new ArgumentNullException(nameof(dataAccess));
            _dateTimeWrapper = dateTimeWrapper ?? throw new ArgumentNullException(nameof(dateTimeWrapper));
            _redisConnection = redisConnection ?? throw new ArgumentNullException(nameof(redisConnection));
            _rnd = RandomNumberGenerator.Create();
            // Splits at commas, so "a,b,c" gives three entries; an empty config string gives a
            // single empty entry.
            Config = config.Split(',');

            _hubPrefix = "HUB";
            _pinPrefix = "PIN";
            _reservePrefix = "RESERVE";
            _meetingPrefix = "MEETING";
            _deviceInMeetingPrefix = "DEVICE-IN-MEETING";
            _healthCheckPrefix = "HEALTH-CHECK";
            _sessionPrefix = "SESSION";
            _notificationPrefix = "NOTIFICATION";
            _p2PPrefix = "P2P";
            _rolePrefix = "ROLE";
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Gives callers the same database layer this class delegates to, for operations it does
        /// not wrap.
        /// </summary>
        public IDataAccess GetDbDataAccess()
        {
            return _dataAccess;
        }

        /// <summary>
        /// Looks up the session stored by SetCloudSession; the identity is lower-cased, so "User@X"
        /// and "user@x" share one key. A missing or empty value throws ApiException with
        /// InvalidSsoSession rather than returning null.
        /// </summary>
        public string GetCloudSession(string identity)
        {
            string key = _sessionPrefix + "_" + identity.ToLower();
            var session = _redisConnection.StringGetWithRetry(key);
            if (session.IsNullOrEmpty)
            {
                throw new ApiException(ApiError.InvalidSsoSession);
            }

            return session.ToString();
        }

        /// <summary>
        /// Replaces any existing session for the lower-cased identity with the new value and
        /// expiry, and returns whether the final write succeeded.
        /// </summary>
        public bool SetCloudSession(string identity, string session, TimeSpan expiry)
        {
            string key = _sessionPrefix + "_" + identity.ToLower();
            if (_redisConnection.KeyExistsWithRetry(key))
            {
                _redisConnection.KeyDeleteWithRetry(key);
            }
            return _redisConnection.StringSetWithRetry(key, session, expiry);
        }

        public User GetUser(string email)
        {
            return _dataAccess.GetUser(email);
        }

        #region Organization
        /// <summary>
        /// Organization queries and changes go straight to the database; nothing in this region is
        /// cached.
        /// </summary>
        public ServerPropertyModel GetServerPropertyByKey(String orgId, string key, string language)
        {
            return _dataAccess.GetServerPropertyByKey(orgId, key, language);
        }

        public List<Org> GetAllOrgs()
        {
            return _dataAccess.GetAllOrgs();
        }

        public Org GetDefaultOrg()
        {
            return _dataAccess.GetDefaultOrg();
        }

        public Org GetOrgDetailsById(string id)
        {
            return _dataAccess.GetOrgDetailsById(id);
        }
        public Org GetOrgDetailsById(Org org)
        {
            return _dataAccess.GetOrgDetailsById(org);
        }
        public Org GetOrgDetailsByName(string name)
        {
            return _dataAccess.GetOrgDetailsByName(name);
        }

        public PaginatedData<Org> GetOrgs(string user, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            return _dataAccess.GetOrgs(user, orderByColumn, ascend, query, currentPage, pageSize);
        }

        public bool CreateOrg(Guid id, string name, string description, string hubConfigName, string clientConfigName, bool isFreeTrialAvailable)
        {
            return _dataAccess.CreateOrg(id,name, description, hubConfigName, clientConfigName, isFreeTrialAvailable);
        }

        public bool UpdateOrg(string id, string name, string description)
        {
            return _dataAccess.UpdateOrg(id, name, description);
        }

        public bool DeleteOrg(string id)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Devices
        /// <summary>
        /// Reserves a pin for a device so it keeps that pin with no lifetime passed to the pin-key
        /// write. Org and device ids are upper-cased first, so keys match those built by the other
        /// pin methods. An empty DeviceProperties is returned when the pin is already in use, when
        /// the RESERVE key cannot be written, or when the database has no connection properties for
        /// the device.
        /// </summary>
        public DeviceProperties ReserveDevicePin(string orgId, DeviceReservePin device)
        {
            orgId = orgId.ToUpper();
            string deviceId = device.DeviceId.ToUpper();
            // Pins are keyed as six zero-padded digits, so a pin of 42 becomes "000042".
            string pinStr = device.Pin.ToString().PadLeft(6, '0');

            string key = _pinPrefix + "_" + orgId + "_" + pinStr;
            var pin = _redisConnection.StringGetWithRetry(key);
            // Any existing PIN key means another device already owns this pin, so nothing is
            // written.
            if (!pin.IsNullOrEmpty)
            {
                return new DeviceProperties();
            }

            // Setting key for pin_reserve
            bool isSet= _redisConnection.StringSetWithRetry(_reservePrefix + "_" + orgId + "_" + deviceId, pinStr);
            if (!isSet)
            {
                return new DeviceProperties();
            }

            DeviceProperties devProperties = new DeviceProperties { 
                Pin = device.Pin.ToString(),
                IsReserved = true,
                PinExpirationTime = 0,
                Properties = new Dictionary<string, object>()
            };

            // Connection properties come from the database, not from Redis; an empty property set
            // ends the reservation attempt.
            var deviceProperties = _dataAccess.GetDeviceConnectionProperties(new Device { DeviceId = deviceId, OrgId = orgId });
            Dictionary<string, object> properties = deviceProperties.Properties;
            if (properties.Count==0)
            {
                return new DeviceProperties();
            }

            devProperties.Properties = properties;
            // The pin key is written here with no expiry argument, unlike the timed keys written
            // in SetDevicePin.
            _redisConnection.StringSetWithRetry(_pinPrefix + "_" + orgId + "_" + pinStr, JsonConvert.SerializeObject(devProperties));
            // Forcing update device properties by client
            _redisConnection.KeyDeleteWithRetry(_hubPrefix + "_" + orgId + "_" + device.DeviceId);

            return devProperties;
        }

        /// <summary>
        /// Tries up to five random six-digit candidates and returns the first with no PIN key for
        /// the organization. Nothing is written, so the pin is not held by this call. After five
        /// collisions an empty DeviceProperties is returned.
        /// </summary>
        public DeviceProperties GetFreePin(string orgId)
        {
            orgId = orgId.ToUpper();
            int retry = 5;
            while (retry > 0)
            {                
                // PadLeft keeps every candidate six characters long, so 705 becomes "000705".
                string pin = _rnd.Next(0, 999999).ToString().PadLeft(6, '0');
                // Searching for pin collisions
                if (_redisConnection.KeyExistsWithRetry(_pinPrefix + "_" + orgId + "_" + pin))
                {
                    retry -= 1;
                }
                else
                {
                    return new DeviceProperties { Pin = pin };
                }
            }

            return new DeviceProperties();
        }

        /// <summary>
        /// Get the list of active devices with Pin order by user selections in pages.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="orderByColumn"></param>
        /// <param name="ascend"></param>
        /// <param name="hasPin"></param>
        /// <param name="currentPage"></param>
        /// <returns>PaginatedData<DevicePin></returns>
        public PaginatedData<DevicePin> GetAllDevicesByPins(string orgId, bool? hasPin, bool? isReserved, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null, string includeColumns = null)
        {
            // Merges cached pins into the organization's hub device list and hands the result to
            // the paginator for filtering, sorting and paging.
            orgId = orgId.ToUpper();

            // Adding pins from cache
            var devicesToAddPin = new List<RedisKey>();            
            // Reserve keys are added before hub keys, so when a device has both, the hub entry is
            // processed last and its values are the ones kept.
            devicesToAddPin.AddRange(_redisConnection.KeysWithRetry(_reservePrefix + "_" + orgId + "_*"));
            devicesToAddPin.AddRange(_redisConnection.KeysWithRetry(_hubPrefix + "_" + orgId + "_*"));
            // Fetches all devices with no paging arguments and keeps only records with IsHub equal
            // to 1; paging happens afterwards on this in-memory list.
            var devices = _dataAccess.GetDevices(orgId, null, null, null, null, null, null)
                .Records
                .Where(device => device.IsHub ==1)
                .Select(device => new DevicePin 
                { 
                    DeviceId = device.DeviceId,
                    OrgId = device.OrgId,
                    Fqdn = device.Fqdn
                })
                .ToList();

            //Check whetehr is device reserved pin or hub current pin
            foreach (var deviceIdToAddPin in devicesToAddPin)
            {
                // Takes the third underscore-separated segment, so "RESERVE_ORG1_DEV9" gives
                // "DEV9"; the match against DeviceId is case-sensitive.
                var deviceId= deviceIdToAddPin.ToString().Split('_')[2];
                var device = devices.Find(d => d.DeviceId == deviceId);

                if (device != null)
                {
                    var pin = _redisConnection.StringGetWithExpiryWithRetry(deviceIdToAddPin);
                    // Remaining lifetime in whole minutes, with 0 for keys that have no expiry;
                    // Convert.ToInt32 rounds half to even, so 4.5 minutes becomes 4.
                    device.PinExpirationTime = pin.Expiry == null ? 0 : Convert.ToInt32(pin.Expiry.Value.TotalMinutes);
                    // The key name, not its value, decides IsReserved.
                    device.IsReserved = deviceIdToAddPin.ToString().Contains(_reservePrefix);
                    device.Pin = pin.Value;
                }
            }
            var paginator = new Paginator<DevicePin>();
            // Receives the full device list with pins attached plus every filter, and returns the
            // total count and the requested page.
            var (totalCount, devicesToReturn) = paginator.Paginate(orgId, devices, hasPin, isReserved, orderByColumn, ascend, query, currentPage, pageSize, includeColumns);

            return new PaginatedData<DevicePin>
            {
                TotalRecords = totalCount,
                Records = devicesToReturn
            };            
        }

        /// <summary>
        /// Get device pin
        /// 1. Valid orgId
        /// </summary>
        /// <param name="device"></param>
        /// <returns>DeviceProperties</returns>
        public DeviceProperties GetDevicePin(Device device)
        {
            // Prefers the reserved pin and falls back to the hub pin; the device id is used as
            // given, while the org id is upper-cased. With neither key set, an empty
            // DeviceProperties is returned.
            string orgId = device.OrgId.ToUpper();

            var pin = _redisConnection.StringGetWithRetry(_reservePrefix + "_" + orgId + "_" + device.DeviceId);

            var reservedPin = false;

            if (pin.IsNullOrEmpty)
            {
                pin = _redisConnection.StringGetWithRetry(_hubPrefix + "_" + orgId + "_" + device.DeviceId);
            }
            else
            {
                reservedPin = true;
            }
            if (pin.IsNullOrEmpty)
            {
                return new DeviceProperties();
            }

            // The remaining time is read from the PIN key, not from the device-to-pin key, and is
            // 0 when that key has no expiry.
            var pinExpiry = _redisConnection.StringGetWithExpiryWithRetry(_pinPrefix + "_" + orgId + "_" + pin.ToString()).Expiry;
            int remainingTime = pinExpiry == null ? 0 : Convert.ToInt32(pinExpiry.Value.TotalMinutes);

            DeviceProperties devProperties = new DeviceProperties {
                Pin = pin.ToString(),
                PinExpirationTime = remainingTime,
                IsReserved = reservedPin
            };

            return devProperties;
        }

        /// <summary>
        /// Update device properties
        /// </summary>
        /// <param name="device"></param>
        /// <param name="xml"></param>
        /// <returns>Device</returns>
        public Device UpdateDeviceProperties(Device device, List<DevicePinProperty> xml)
        {
            return device;
        }

        /// <summary>
        /// Checks whether a PIN key holds any value; orgId and pin are used exactly as passed, so
        /// the caller must supply the upper-cased org id and the zero-padded pin for a match.
        /// </summary>
        public bool LookupPinExistence(string orgId, string pin)
        {
            string key = _pinPrefix + "_" + orgId + "_" + pin;
            return !_redisConnection.StringGetWithRetry(key).IsNullOrEmpty;
        }

        /// <summary>
        /// Set the device pin
        /// 1. Valid orgId
        /// 2. Valid pin
        /// </summary>
        /// <param name="device"></param>
        /// <param name="deviceProperties"></param>
        /// <returns>DeviceProperties</returns>
        public DeviceProperties SetDevicePin(Device device, DeviceProperties deviceProperties)
        {
            // Called on device check-in to publish its properties and return the pin it should
            // show. It records the check-in, then takes one of three paths: keep a reserved pin,
            // keep the current pin when the device asks not to renew, or draw a new pin. The
            // properties are serialized once up front, so each path stores the same JSON under the
            // pin key.
            var orgId = device.OrgId.ToUpper();

            var storedDevice = _dataAccess.GetDeviceByLongToken(device.OrgId, device.LongToken);
            // A device id in the request overrides the one found through the long token.
            var dId = string.IsNullOrEmpty(device.DeviceId) ? storedDevice.DeviceId : device.DeviceId;

            var devPropertiesString = JsonConvert.SerializeObject(deviceProperties);
            // Hub devices keep their current pin under HUB_ keys and all others under P2P_ keys.
            var type = storedDevice.IsHub == 1 ? _hubPrefix : _p2PPrefix;
            // Getting current pin value
            var hubPin = _redisConnection.StringGetWithRetry(type + "_" + orgId + "_" + dId);

            // Lifetimes under 60 minutes become that many minutes plus 30 seconds (5 gives 5:30);
            // 60 or more is capped at 1 hour 30 seconds.
            var expiration = deviceProperties.PinExpirationTime < 60 ? new TimeSpan(0, deviceProperties.PinExpirationTime, SecondsTimeSpan) : new TimeSpan(1, 0, SecondsTimeSpan);

            var lastCheckInDevice = new Device { DeviceId = dId, OrgId = orgId };
            // The check-in timestamp is updated before any branch, so every call that gets this
            // far records it, even when no pin is issued.
            _dataAccess.UpdateDeviceLastcheckIn(lastCheckInDevice);

            // Getting pinreserved value
            var pinReserved = _redisConnection.StringGetWithRetry(_reservePrefix + "_" + orgId + "_" + dId);
            // A reserved pin always wins: its properties are rewritten with no expiry argument and
            // its device-to-pin key is left unchanged.
            if (!pinReserved.IsNullOrEmpty)
            {
                _redisConnection.StringSetWithRetry(_pinPrefix + "_" + orgId + "_" + pinReserved.ToString(), devPropertiesString);

                deviceProperties.Pin = pinReserved;
                deviceProperties.IsReserved = true;
                return deviceProperties;
            }

            // Validate renewing Pin
            if (!hubPin.IsNullOrEmpty && deviceProperties.Properties != null && deviceProperties.Properties.ContainsKey("RenewCurrentPIN") && (string)deviceProperties.Properties["RenewCurrentPIN"] == "False")
            {
                // Only the exact string "False" under RenewCurrentPIN keeps the current pin; both
                // keys get the fresh lifetime, so repeated check-ins keep the pin alive.
                deviceProperties.Pin = hubPin;

                _redisConnection.StringSetWithRetry(type + "_" + orgId + "_" + dId, hubPin.ToString(), expiration);
                _redisConnection.StringSetWithRetry(_pinPrefix + "_" + orgId + "_" + hubPin.ToString(), devPropertiesString, expiration);

                return deviceProperties;

            }

            // Creation of new Pin
            int retry = 5;
            // Up to five random draws; a candidate is rejected when any PIN key already holds it.
            while (retry > 0)
            {                
                string pin = _rnd.Next(0, 999999).ToString().PadLeft(6, '0');
                // Searching for pin collisions
                var pinValueSearch = _redisConnection.StringGetWithRetry(_pinPrefix + "_" + orgId + "_" + pin);
                if (!pinValueSearch.IsNullOrEmpty)
                {
                    retry -= 1;
                }
                else
                {
                    // The device-to-pin key and the new pin's properties are written with the same
                    // lifetime so they expire together.
                    _redisConnection.StringSetWithRetry(type + "_" + orgId + "_" + dId, pin, expiration);
                    _redisConnection.StringSetWithRetry(_pinPrefix + "_" + orgId + "_" + pin, devPropertiesString, expiration);
                    deviceProperties.Pin = pin;

                    //Removal of current pin from cache
                    if (!(hubPin.IsNullOrEmpty) && hubPin != pinValueSearch)
                    {
                         // The old pin key is overwritten with the current properties for one
                         // minute, so lookups of the old pin keep resolving briefly after the
                         // switch.
                         _redisConnection.StringSetWithRetry(_pinPrefix + "_" + orgId + "_" + (string)hubPin, devPropertiesString, new TimeSpan(0,1,0));
                    }
                    break;
                }
            }

            // After five collisions the pin passed in is returned unchanged and no key is written.
            return deviceProperties;
        }

        /// <summary>
        /// Turns a reserved pin back into an ordinary hub pin that expires. Nothing changes and an
        /// empty result is returned if the device has no reservation or its RESERVE key cannot be
        /// deleted.
        /// </summary>
        public DeviceProperties ResetDevicePin(Device device)
        {
            string orgId = device.OrgId.ToUpper();

            // Getting pin
            var reservePinValue = _redisConnection.StringGetWithRetry(_reservePrefix + "_" + orgId + "_" + device.DeviceId);
            if (reservePinValue.IsNullOrEmpty)
            {
                return new DeviceProperties();
            }

            // Deleting key
            if (!_redisConnection.KeyDeleteWithRetry(_reservePrefix + "_" + orgId + "_" + device.DeviceId))
            {
                // Stopping here keeps the pin reserved when the delete fails, so no hub key is
                // created alongside a live reservation.
                return new DeviceProperties();
            }

            // Converting pin from string                    
            string minutes = _dataAccess.GetServerPropertyByKey(orgId, "PinExpirationTime", "en").ServerPropertyValue;
            // The lifetime comes from the organization's PinExpirationTime server property,
            // defaulting to 5 minutes when blank; "10" gives keys that live 10 minutes 30 seconds,
            // and a non-numeric value throws from Convert.ToInt32.
            int pinTotalMinutes = string.IsNullOrEmpty(minutes) ? 5 : Convert.ToInt32(minutes);

            DeviceProperties devProperties = new DeviceProperties
            {
                Pin = reservePinValue.ToString(),
                IsReserved = false,
                PinExpirationTime = pinTotalMinutes
            };

            // The same pin now maps from the HUB_ key and back to its properties, both with the
            // same lifetime.
            _redisConnection.StringSetWithRetry(_hubPrefix + "_" + orgId + "_" + device.DeviceId, reservePinValue.ToString(), new TimeSpan(0, pinTotalMinutes, SecondsTimeSpan));
            _redisConnection.StringSetWithRetry(_pinPrefix + "_" + orgId + "_" + reservePinValue.ToString(), JsonConvert.SerializeObject(devProperties), new TimeSpan(0, pinTotalMinutes, SecondsTimeSpan));
            return devProperties;
        }

        public DeviceProperties CleanDevicePin(string orgId)
        {
            return new DeviceProperties();
        }
        /// <summary>
        /// Lookup the pin property provided to check if we want to reserve the pin or not
        /// 1. valid orgId
        /// 2. pin exists
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="properties"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        public DeviceProperties LookUpDevicePin(string orgId, DeviceProperties properties, Device device)
        {
            // Resolves a pin to the properties of the device that holds it; the device argument is
            // not read. A missing key, JSON that does not map to DeviceProperties, or an empty
            // property set all give an empty DeviceProperties.
            orgId = orgId.ToUpper();

            // Retrieve properties
            var devProperties = _redisConnection.StringGetWithRetry(_pinPrefix + "_" + orgId + "_" + properties.Pin);
            if (!devProperties.IsNullOrEmpty)
            {

                var remoteDevice = JsonConvert.DeserializeObject(devProperties, typeof(DeviceProperties)) as DeviceProperties;

                if (remoteDevice?.Properties == null || remoteDevice.Properties.Count==0)
                {
                    return new DeviceProperties();
                }

                return remoteDevice;
            }

            return new DeviceProperties();
        }

        /// <summary>
        /// Check whether the device has a reserved pin
        /// 1. valid orgId
        /// 2. device exists
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public bool GetDevicePinReservedState(Device device)
        {
            // Both ids are upper-cased here, so a reservation is found regardless of how the
            // caller cased them.
            string orgId = device.OrgId.ToUpper();
            string dId = device.DeviceId.ToUpper();

            // Getting pin
            var reservePin = _redisConnection.StringGetWithRetry(_reservePrefix + "_" + orgId + "_" + dId);

            return !reservePin.IsNullOrEmpty;
        }

        /// <summary>
        /// Get the list of active Nodes devices in order by user selections in pages.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="node"></param>
        /// <param name="orderByColumn"></param>
        /// <param name="ascend"></param>
        /// <param name="query"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <returns>PaginatedData<DeviceInfo></returns>
        public PaginatedData<DeviceInfo> GetNodeDevices(string orgId, NodesModel node, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            // Paging and sorting happen in the database; each returned record then gets its
            // reserved pin from Redis, if any.
            var devices = _dataAccess.GetNodeDevices(orgId, node, orderByColumn, ascend, query, currentPage, pageSize);

            foreach (DeviceInfo record in devices.Records)
            {
                // The org id is used as passed, with no upper-casing, when building the reserve
                // key.
                var reservePin = _redisConnection.StringGetWithRetry(_reservePrefix + "_" + orgId + "_" + record.DeviceId);
                if (reservePin.HasValue)
                {
                    // The stored pin text is parsed as an integer, so "000042" becomes 42; text
                    // that does not parse leaves 0.
                    reservePin.TryParse(out int pin);
                    record.Pin = pin;
                }
            }
            return devices;
        }

        #endregion

        #region Device
        /// <summary>
        /// Device lookups in this region read the database directly; cached pin state is not
        /// consulted.
        /// </summary>
        public Device GetDeviceStatus(Device device)
        {
            return _dataAccess.GetDeviceStatus(device);
        }

        public Device GetDeviceByLongToken(string orgId, Device device)
        {
            return _dataAccess.GetDeviceByLongToken(orgId, device);
        }

        public Device GetDeviceByLongToken(string orgId, string longToken)
        {
            return _dataAccess.GetDeviceByLongToken(orgId, longToken);
        }

        public Device GetDeviceByFqdn(Device device)
        {
            return _dataAccess.GetDeviceByFqdn(device);
        }

        public Device GetPairingCodeByFriendlyNameAndEmail(string orgId, string friendlyName, string email)
        {
            return _dataAccess.GetPairingCodeByFriendlyNameAndEmail(orgId, friendlyName, email);
        }

        public void UpdatePairingCodeExpireDatetimeUtc(Device device)
        {
            _dataAccess.UpdatePairingCodeExpireDatetimeUtc(device);
        }

        /// <summary>
        /// Returns a device's cached properties as key/value rows. The pin is looked up in the
        /// order hub, peer-to-peer, reserved, and the first non-empty one is used to read the PIN
        /// key. When no pin or properties are cached, the list is empty.
        /// </summary>
        public List<DeviceProperty> GetDevicePropertiesById(Device device,bool onlyPublic)
        {
            var ret = new List<DeviceProperty>();
            string orgId = device.OrgId?.ToUpper();

            string hubPin = _redisConnection.StringGetWithRetry(_hubPrefix + "_" + orgId + "_" + device.DeviceId).ToString();

            if (String.IsNullOrEmpty(hubPin))
            {
                hubPin = _redisConnection.StringGetWithRetry(_p2PPrefix + "_" + orgId + "_" + device.DeviceId).ToString();
            }

            if (String.IsNullOrEmpty(hubPin))
            {
                hubPin = _redisConnection.StringGetWithRetry(_reservePrefix + "_" + orgId + "_" + device.DeviceId).ToString();
            }                

            var devProperties = _redisConnection.StringGetWithRetry(_pinPrefix + "_" + orgId + "_" + hubPin);
            if (!devProperties.IsNullOrEmpty)
            {
                var remoteDevice = JsonConvert.DeserializeObject<DeviceProperties>(devProperties);
                // The ipAddresses array is expanded into one row per entry, each keyed "ip"; a
                // missing or non-array value adds no rows.
                foreach (string ip in ((remoteDevice.Properties.TryGetValue("ipAddresses", out object ipAddresses) ? ipAddresses : null) as Newtonsoft.Json.Linq.JArray ?? new Newtonsoft.Json.Linq.JArray()).ToObject<string[]>().ToList())
                {
                    ret.Add(new DeviceProperty { DevicePropertyKey = "ip", DevicePropertyValue = ip });
                }

                // Every other property becomes a row under its own key; values that are not
                // strings become null, since "as string" is used.
                remoteDevice.Properties.Where(p => (!string.Equals(p.Key, "ipAddresses", StringComparison.InvariantCultureIgnoreCase))).ToList().ForEach(p => {
                    ret.Add(new DeviceProperty { DevicePropertyKey = p.Key, DevicePropertyValue = p.Value as string });
                });
            }

            return ret;
        }

        public ConfigurationsModel GetDeviceVersion(Device device)
        {
            return _dataAccess.GetDeviceVersion(device);
        }
        #endregion

        #region Device
        /// <summary>
        /// Get the list of active hub  or p2p devices in order by user selections in pages.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="unassigned"></param>
        /// <param name="orderByColumn"></param>
        /// <param name="ascend"></param>
        /// <param name="query"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <returns>PaginatedData<Device></returns>
        public PaginatedData<Device> GetDevices(string orgId, bool? unassigned, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            return _dataAccess.GetDevices(orgId, unassigned, orderByColumn, ascend, query, currentPage, pageSize);
        }

        /// <summary>
        /// Get the list of devices of type in order by user selections in pages.
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="orderByColumn"></param>
        /// <param name="ascend"></param>
        /// <param name="query"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="unassigned"></param>
        /// <param name="deviceType"></param>
        /// <returns>PaginatedData<Device></returns>
        public PaginatedData<Device> GetDevices(string orgId, int deviceType, bool? unassigned, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            return _dataAccess.GetDevices(orgId, deviceType, unassigned, orderByColumn, ascend, query, currentPage, pageSize);
        }


        /// <summary>
        /// Set the device to be enablede or disabled
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="device"></param>
        public Device SetDeviceIsEnabled(string orgId, Device device)
        {
            return _dataAccess.SetDeviceIsEnabled(orgId, device);
        }

        /// <summary>
        /// Delete the devices
        /// 1. Valid orgId
        /// 2. Valid deviceId
        /// </summary>
        /// <param name="device"></param>
        public List<Device> DeleteDevice(Device device)
        {
            // Removes every cached pin key for the device before deleting it from the database:
            // the reserved pin's properties, then the reserve, hub and peer-to-peer mappings.
            string orgId = device.OrgId.ToUpper();
            // Deleting pin
            var pinValue = (string)RedisConnection.Instance.StringGetWithRetry(_reservePrefix + "_" + orgId + "_" + device.DeviceId);
            if (!string.IsNullOrEmpty(pinValue))
            {
                RedisConnection.Instance.KeyDeleteWithRetry(_pinPrefix + "_" + orgId + "_" + pinValue);
            }

            // Deleting Pin Reserved;
            RedisConnection.Instance.KeyDeleteWithRetry(_reservePrefix + "_" + orgId + "_" + device.DeviceId);

            // deleting Hub;
            RedisConnection.Instance.KeyDeleteWithRetry(_hubPrefix + "_" + orgId + "_" + device.DeviceId);

            // deleting P2P
            RedisConnection.Instance.KeyDeleteWithRetry(_p2PPrefix + "_" + orgId + "_" + device.DeviceId);
            // Returns whatever the database layer reports for the delete, even though the Redis
            // keys are already gone.
            return _dataAccess.DeleteDevice(device);
        }

        /// <summary>
        /// Update the device lastCheckin
        /// 1. Valid orgId
        /// 2. Valid longToken
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="longToken"></param>
        public void UpdateLastCheckInDevice(string orgId, string longToken)
        {
            _dataAccess.UpdateLastCheckInDevice(orgId, longToken);
        }

        /// <summary>
        /// Get the details of the device
        /// 1. Valid orgId
        /// 2. Valid deviceId
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="device"></param>
        public Device GetDeviceDetailsById(string orgId, Device device)
        {
            return _dataAccess.GetDeviceDetailsById(orgId, device);
        }
        #endregion

        #region Meetings
        /// <summary>
        /// Get the meeting information
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="meetingId"></param>
        /// <returns>Meeting</returns>
        public Meeting GetMeeting(string orgId, string meetingId)
        {
            // A missing key is deserialized from an empty string, which yields null and so an
            // empty Meeting; the key is built from orgId and meetingId exactly as given.
            var meeting = JsonConvert.DeserializeObject<Meeting>((string)_redisConnection.StringGetWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId) ?? string.Empty);
            if (meeting == null)
            {
                return new Meeting();
            }

            // The id is lower-cased on the way out, whatever case it was stored in.
            meeting.MeetingId = meeting.MeetingId.ToLower();

            return meeting;
        }

        /// <summary>
        /// Get the meeting information for the device given the token
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="token"></param>
        /// <returns>Meeting</returns>
        public Meeting GetMeetingByLongToken(string orgId, string token)
        {
            // Resolves the device from its long token, follows its DEVICE-IN-MEETING pointer to
            // the meeting id, then loads that meeting. Each missing step returns an empty Meeting.
            var device = _dataAccess.GetDeviceByLongToken(orgId, token);
            if (device?.DeviceId == null)
            {
                return new Meeting();
            }

            var meetingId = _redisConnection.StringGetWithRetry(_deviceInMeetingPrefix + "_" + orgId + "_" + device.DeviceId);
            if (meetingId.IsNullOrEmpty)
            {
                return new Meeting();
            }                

            var meeting = JsonConvert.DeserializeObject<Meeting>((string)_redisConnection.StringGetWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId.ToString()) ?? string.Empty);
            if (meeting == null)
            {
                return new Meeting();
            }

            meeting.MeetingId = meeting.MeetingId.ToLower();

            return meeting;
        }

        /// <summary>
        /// Get All the device in the meeting
        /// 1.Valid orgId
        /// 2. Valid meetingId
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="meetingId"></param>
        /// <returns>List<DeviceConnectionInfo></returns>
        public List<DeviceConnectionInfo> GetDeviceListByMeeting(string orgId, string meetingId)
        {
            // Lists the device ids in a meeting and recreates any missing DEVICE-IN-MEETING
            // pointer for them. Both ids are upper-cased first, so the meeting must have been
            // stored under upper-case keys to be found.
            orgId = orgId.ToUpper();
            meetingId = meetingId.ToUpper();

            var meetingValue = _redisConnection.StringGetWithExpiryWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId);
            if (meetingValue.Value.IsNullOrEmpty)
            {
                return new List<DeviceConnectionInfo>();
            }

            var meeting = JsonConvert.DeserializeObject<Meeting>(meetingValue.Value);
            if (meeting == null)
            {
                return new List<DeviceConnectionInfo>();
            }

            var devices = new List<DeviceConnectionInfo>();
            foreach (var deviceDict in meeting.MeetingDevices ?? new List<Dictionary<string, object>>())
            {
                if (deviceDict.ContainsKey("deviceId"))
                {
                    var d = new Device { DeviceId = deviceDict["deviceId"].ToString() };
                    devices.Add(new DeviceConnectionInfo { DeviceId = d.DeviceId });

                    var meetingInDevice = _redisConnection.StringGetWithRetry(_deviceInMeetingPrefix + "_" + orgId + "_" + d.DeviceId);

                    if (meetingInDevice.IsNullOrEmpty)
                    {
                        // A recreated pointer gets the meeting key's remaining lifetime, so the
                        // two expire together.
                        _redisConnection.StringSetWithRetry(_deviceInMeetingPrefix + "_" + orgId + "_" + d.DeviceId, meetingId, meetingValue.Expiry);
                    }
                }
            }

            return devices;
        }

        /// <summary>
        /// Add meeting
        /// 1. Valid orgId
        /// 2. Valid meetingId
        /// 3. Not existing meetingId before
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="meetingId"></param>
        /// <returns></returns>
        public bool AddMeeting(string orgId, string meetingId)
        {
            var mKeyValue = _redisConnection.StringGetWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId);
            if (!mKeyValue.IsNullOrEmpty)
            {
                return false;
            }

            // Creates a meeting only when its key is unused, with status 1, no devices and a
            // timestamp in milliseconds since the Unix epoch.
            var meeting = new Meeting {
                MeetingId = meetingId,
                Timestamp = (long)(DateTime.UtcNow.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds,
                MeetingStatusId = 1,
                MeetingDevices =  new List<Dictionary<string, object>>()
            };

            // Meetings live for one day unless deleted first.
            return _redisConnection.StringSetWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId, JsonConvert.SerializeObject(meeting), new TimeSpan(1, 0, 0, 0));
        }

        /// <summary>
        /// Delete meeting
        /// 1. Valid orgId
        /// 2. Valid meetingId
        /// 3. The meetingId has been already created
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="meetingId"></param>
        /// <returns></returns>
        public bool DeleteMeeting(string orgId, string meetingId)
        {
            // Deletes each member device's pointer and then the meeting key itself; it returns
            // false when the meeting does not exist.
            var meetingValue = _redisConnection.StringGetWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId);
            if (meetingValue.IsNullOrEmpty)
            {
                return false;
            }

            var meeting = JsonConvert.DeserializeObject<Meeting>(meetingValue);

            foreach (var deviceDict in meeting.MeetingDevices ?? new List<Dictionary<string, object>>())
            {
                // Each entry in MeetingDevices is expected to carry a "deviceId" key.
                _redisConnection.KeyDeleteWithRetry($"{_deviceInMeetingPrefix }_{orgId}_{deviceDict["deviceId"] }");
            }

            return _redisConnection.KeyDeleteWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId);
        }

        /// <summary>
        /// Add the device into the meeting
        /// 1. Valid orgId
        /// 2. Valid meetingId
        /// 3. The meetingId has been already created
        /// 4. Valid token
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="meetingId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public bool AddDeviceToMeeting(string orgId, string meetingId, string token)
        {
            // Adds the device behind the token to an existing meeting and points the device at it.
            // A meeting can hold only one device: if any device is already listed, the call
            // returns false.
            var meetingValue = _redisConnection.StringGetWithExpiryWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId);
            if (meetingValue.Value.IsNullOrEmpty)
            {
                return false;
            }

            var device = _dataAccess.GetDeviceByLongToken(orgId, token);
            if (device?.DeviceId == null)
            {
                return false;
            }

            var meeting = JsonConvert.DeserializeObject<Meeting>(meetingValue.Value);

            if (meeting.MeetingDevices.Count>0)
            {
                return false;
            }                

            meeting.MeetingDevices.Add(new Dictionary<string, object>{
                {"deviceId", device.DeviceId}
            });           

            // The meeting is rewritten with its remaining lifetime before the pointer is set, and
            // the pointer is only written when that rewrite succeeds.
            if (!_redisConnection.StringSetWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId, JsonConvert.SerializeObject(meeting), meetingValue.Expiry))
            {
                return false;
            }               

            return _redisConnection.StringSetWithRetry(_deviceInMeetingPrefix + "_" + orgId + "_" + device.DeviceId, meetingId, meetingValue.Expiry);
        }

        /// <summary>
        /// Remove the device from the meeting
        /// 1. Valid orgId
        /// 2. Valid meetingId
        /// 3. The meetingId has been already created
        /// 4. There was the device in the meeting 
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="meetingId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public bool DeleteDeviceFromMeeting(string orgId, string meetingId, string token)
        {
            // Removes a device from a meeting. Ids are upper-cased, and the device is found
            // through its long token; an unknown token returns false.
            orgId = orgId.ToUpper();
            meetingId = meetingId.ToUpper();

            var device = _dataAccess.GetDeviceByLongToken(orgId, token);
            if (device?.DeviceId == null)
            {
                return false;
            }

            var meetingValue = _redisConnection.StringGetWithExpiryWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId);
            var meeting = JsonConvert.DeserializeObject<Meeting>((string)meetingValue.Value ?? string.Empty);

            // The device's pointer is deleted whether or not the meeting key still exists, and the
            // result of that delete is the method's return value.
            var ret= _redisConnection.KeyDeleteWithRetry(_deviceInMeetingPrefix + "_" + orgId + "_" + device.DeviceId);
            // Removes the first entry whose deviceId matches; when none matches, Remove gets null
            // and the list is unchanged.
            meeting?.MeetingDevices?.Remove(((List<Dictionary<string, object>>)meeting.MeetingDevices).FirstOrDefault(d => (string)d["deviceId"] == device.DeviceId));

            // The meeting is rewritten, keeping its remaining lifetime, only if it was present
            // when read.
            if (!meetingValue.Value.IsNullOrEmpty)
            {
                _redisConnection.StringSetWithRetry(_meetingPrefix + "_" + orgId + "_" + meetingId, JsonConvert.SerializeObject(meeting ?? new object()), meetingValue.Expiry);
            }            

            return ret;
        }
        #endregion
        #region Health Check
        /// <summary>
        /// Writes the current UTC time under this instance's health key; any exception is swallowed
        /// and reported as a write error with a default LastCheck.
        /// </summary>
        public HealthDB CheckCacheWrite(string instance)
        {
            var isSet = false;
            var setValue = _dateTimeWrapper.UtcNow;
            try
            {
                isSet = _redisConnection.StringSetWithRetry(_healthCheckPrefix + "_" + instance, setValue.ToString(CultureInfo.InvariantCulture));
            }
            catch {  }

            return new HealthDB {
                Instance = instance,
                LastCheck = isSet ? setValue : default(DateTime),
                Message = isSet ? "Cache Write OK" : "Cache Write Error"
            };
        }

        /// <summary>
        /// Succeeds only when the health key holds a non-empty value, which CheckCacheWrite for the
        /// same instance provides.
        /// </summary>
        public HealthDB CheckCacheRead(string instance)
        {
            try
            {
                var valueRead = _redisConnection.StringGetWithRetry(_healthCheckPrefix + "_" + instance);
                if (!valueRead.IsNullOrEmpty)
                {
                    return new HealthDB
                    {
                        Instance = instance,
                        Message = "Cache Read OK"
                    };
                }
                // An empty value is thrown so that it shares the error result with real read
                // failures in the catch below.
                throw new Exception();
            }
            catch
            {
                return new HealthDB
                {
                    Instance = instance,
                    Message = "Cache Read Error"
                };
            }
        }

        #endregion

        public bool UpdateOus(string orgId, string longToken, string ous)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the cached notification list for one language and keeps only those whose Active
        /// flag equals the argument. A missing key gives an empty list.
        /// </summary>
        public List<NotificationModel> GetNotificationList(string lang, bool active)
        {
            var languageNotificationList = JsonConvert.DeserializeObject<List<NotificationModel>>((string)_redisConnection.StringGetWithRetry(_notificationPrefix + "_" + lang) ?? string.Empty) ?? new List<NotificationModel>();

            return languageNotificationList.Where(n => n.Active == active).ToList();
        }

        public void SetNotificationList(string lang, List<NotificationModel> notificationList)
        {
            // The list expires after ten minutes, after which reads come back empty until it is
            // set again.
            _redisConnection.StringSetWithRetry(_notificationPrefix + "_" + lang, JsonConvert.SerializeObject(notificationList), new TimeSpan(0, 10, 0));
        }

        /// <summary>
        /// Takes the database quantities and, only for peer-to-peer pin requests, overwrites
        /// PeerToPeer with the count of P2P_ keys for the organization, that is, devices currently
        /// holding a peer-to-peer pin.
        /// </summary>
        public AlrovelCloudSubscriptionQuantity GetSubscriptionQuantityByOrg(AlrovelCloudSubscription subscriptionModel, bool isPeerToPeerPinRequest)
        {
            string orgId = subscriptionModel.OrgId.ToString().ToUpper();
            var unlimitedDevices = _dataAccess.GetSubscriptionQuantityByOrg(subscriptionModel, isPeerToPeerPinRequest);
            var peerToPeerKeys = new List<RedisKey>();
            if (!isPeerToPeerPinRequest)
            {
                return unlimitedDevices;
            }            

            peerToPeerKeys.AddRange(_redisConnection.KeysWithRetry(_p2PPrefix + "_" + orgId + "_*"));
            unlimitedDevices.PeerToPeer = peerToPeerKeys.Count;

            return unlimitedDevices;
        }

        #region Roles

        #region Role management

        /// <summary>
        /// Role lists are read from the database; only per-role permission sets are cached, in
        /// GetPermissionsList.
        /// </summary>
        public PaginatedData<Role> GetRoleList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            return _dataAccess.GetRoleList(orgId, language, orderByColumn, ascend, query, currentPage, pageSize);
        }
        public async Task<PaginatedData<Role>> GetRoleListAsync(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            return await _dataAccess.GetRoleListAsync(orgId, language, orderByColumn, ascend, query, currentPage, pageSize);
        }
        #endregion

        #region Permission management

        public PaginatedData<Permission> GetExistingPermissionList(string orgId, string language, string orderByColumn = null, bool? ascend = null, string query = null, int? currentPage = null, int? pageSize = null)
        {
            return _dataAccess.GetExistingPermissionList(orgId, language, orderByColumn, ascend, query, currentPage, pageSize);
        }

        /// <summary>
        /// Reads a role's permissions from its ROLE_ key when present, otherwise loads them from
        /// the database and caches them for one day.
        /// </summary>
        public List<global::Intel.Alrovel.Server.Model.Permission> GetPermissionsList(string orgId, string roleId, string language)
        {
            List<global::Intel.Alrovel.Server.Model.Permission> permissions = new List<global::Intel.Alrovel.Server.Model.Permission>();
            List<PermissionCacheModel> cachePermissions = new List<PermissionCacheModel>();
            // On a cache hit, language is not used and only Key and LevelId are filled; other
            // Permission fields keep their defaults.
            if (_redisConnection.KeyExistsWithRetry(_rolePrefix + "_" + orgId + "_" + roleId))
            {
                var rolesValue = _redisConnection.StringGetWithExpiryWithRetry(_rolePrefix + "_" + orgId + "_" + roleId);
                foreach (PermissionCacheModel permission in JsonConvert.DeserializeObject<List<PermissionCacheModel>>((string)rolesValue.Value) ?? new List<PermissionCacheModel>())
                {
                    permissions.Add(new Model.Permission {Key = permission.Key, LevelId = permission.LevelId});
                }                
            }
            else
            {
                // The database result is returned in full, while only its Key and LevelId are
                // written to the cache.
                permissions = _dataAccess.GetPermissionsList(orgId, roleId, language);
                foreach (var permission in permissions)
                {
                    cachePermissions.Add(new PermissionCacheModel { Key = permission.Key, LevelId = permission.LevelId });
                }
                // The same cached list serves every language requested until it expires or is
                // removed by UpdateRole, DeleteRole or DeleteRoleBulk.
                _redisConnection.StringSetWithRetry(_rolePrefix + "_" + orgId + "_" + roleId, JsonConvert.SerializeObject(cachePermissions), new TimeSpan(1, 0, 0, 0));
            }

            return permissions;
        }
        #endregion

        #region Role update and delete

        /// <summary>
        /// The cached permissions are dropped only after the database update succeeds, so the next
        /// GetPermissionsList reloads them.
        /// </summary>
        public bool UpdateRole(string orgId, string roleId, string roleName, string permissions)
        {
            if (_dataAccess.UpdateRole(orgId, roleId, roleName, permissions))
            {
                _redisConnection.KeyDeleteWithRetry(_rolePrefix + "_" + orgId + "_" + roleId);
                return true;
                
            }
            return false;
        }

        /// <summary>
        /// As with UpdateRole, the cache entry is removed only when the database delete succeeds.
        /// </summary>
        public bool DeleteRole(string orgId, string roleId)
        {
            if (_dataAccess.DeleteRole(orgId, roleId))
            {
                _redisConnection.KeyDeleteWithRetry(_rolePrefix + "_" + orgId + "_" + roleId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cache entries are removed only for roles the database reports as deleted; roles it did
        /// not delete keep their cached permissions.
        /// </summary>
        public List<Role> DeleteRoleBulk(string orgId, List<Role> roles)
        {            
            var deletedRoles = _dataAccess.DeleteRoleBulk(orgId, roles);
            foreach (var deletedRole in deletedRoles)
            {
                _redisConnection.KeyDeleteWithRetry(_rolePrefix + "_" + orgId + "_" + deletedRole.RoleId);
            }
            
            return deletedRoles;            
        }

        #endregion

        #endregion

        public bool UpdateDeviceLastcheckIn(Device device)
        {
            return _dataAccess.UpdateDeviceLastcheckIn(device);
        }

        public async Task<ServerPropertyModel> GetServerPropertyByKeyAsync(string orgId, string key, string language)
        {
            return await _dataAccess.GetServerPropertyByKeyAsync(orgId, key, language);
        }

        public async Task<Org> GetOrgDetailsByIdAsync(string id)
        {
            return await _dataAccess.GetOrgDetailsByIdAsync(id);
        }
    }
}
