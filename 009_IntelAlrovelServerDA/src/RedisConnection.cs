/*
 * Opens one shared Redis connection per process, using endpoints read from application settings,
 * and exposes retrying key and string operations. Each public operation forwards to a
 * RedisConnectionDbTransactions built around the single database handle. Key listing also passes
 * along one chosen server, because key scans run per server rather than per database.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using StackExchange.Redis;

namespace Intel.Alrovel.Server.DA
{
    public sealed class RedisConnection : IRedisConnection
    {
        /// <summary>
        /// Lazy's default thread-safe mode runs the private constructor at most once, on the first
        /// read of Instance.
        /// </summary>
        private static readonly Lazy<RedisConnection> Lazy =
            new Lazy<RedisConnection>(() => new RedisConnection());

        /// <summary>
        /// Created last in the constructor from Db, and the single target of every wrapper below.
        /// </summary>
        private readonly RedisConnectionDbTransactions _redisConnectionFactoryDbTransactions;

        public static RedisConnection Instance => Lazy.Value;

        private IDatabase Db { get; }
        /// <summary>
        /// Only KeysWithRetry uses this server, so keys that exist only on other endpoints are not
        /// listed.
        /// </summary>
        private IServer Server { get; }

        private RedisConnection()
        {
            // Each comma-separated entry becomes one endpoint, so a value with two entries adds
            // two endpoints.
            var redisInstances = ConfigurationManager.AppSettings["redisInstances"].Split(new string[] { "," }, StringSplitOptions.None);
            var configurationOptions = new ConfigurationOptions
            {
                AbortOnConnectFail = false,
                KeepAlive = 5,
                ConnectTimeout = 60000,
                SyncTimeout = 60000,
                Ssl = true
            };
            foreach (var redisInstance in redisInstances)
            {
                configurationOptions.EndPoints.Add(redisInstance);
            }

            // With AbortOnConnectFail off, Connect returns even if no endpoint answers yet, and
            // the multiplexer keeps trying in the background. The timeouts are in milliseconds, so
            // 60000 gives 60 seconds.
            var redis = ConnectionMultiplexer.Connect(configurationOptions);

            Db = redis.GetDatabase();
            // Server ends as the first replica found, or as the last endpoint if none reports as a
            // replica.
            foreach (var endpoint in redis.GetEndPoints())
            {
                Server = redis.GetServer(endpoint);
                if (Server.IsSlave)
                {
                    break;
                }
            }

            // Db must already be set here, because the constructed object keeps this handle for
            // all of its calls.
            _redisConnectionFactoryDbTransactions = new RedisConnectionDbTransactions(Db);
        }

        #region Redis Operation Using Database

        /// <summary>
        /// This is wrapper for RedisConnectionDbTransactions StringGetWithRetry Method
        /// </summary>
        public RedisValue StringGetWithRetry(string key)
        {
            return _redisConnectionFactoryDbTransactions.StringGetWithRetry(key);
        }

        /// <summary>
        /// This is wrapper for RedisConnectionDbTransactions StringGetWithExpiryWithRetry Method
        /// </summary>
        public RedisValueWithExpiry StringGetWithExpiryWithRetry(string key)
        {
            return _redisConnectionFactoryDbTransactions.StringGetWithExpiryWithRetry(key);
        }

        /// <summary>
        /// This is wrapper for RedisConnectionDbTransactions KeysWithRetry Method
        /// </summary>
        public List<RedisKey> KeysWithRetry(string pattern)
        {
            return _redisConnectionFactoryDbTransactions.KeysWithRetry(pattern, Server);
        }

        /// <summary>
        /// This is wrapper for RedisConnectionDbTransactions KeyDeleteWithRetry Method
        /// </summary>
        public bool KeyDeleteWithRetry(string key)
        {
            return _redisConnectionFactoryDbTransactions.KeyDeleteWithRetry(key);
        }

        /// <summary>
        /// This is wrapper for RedisConnectionDbTransactions KeyExistsWithRetry Method
        /// </summary>
        public bool KeyExistsWithRetry(string key)
        {
            return _redisConnectionFactoryDbTransactions.KeyExistsWithRetry(key);
        }

        /// <summary>
        /// This is wrapper for RedisConnectionDbTransactions StringSetWithRetry Method
        /// </summary>
        public bool StringSetWithRetry(RedisKey key, RedisValue value, TimeSpan? expiry = null, When when = When.Always, CommandFlags flags = CommandFlags.None)
        {
            return _redisConnectionFactoryDbTransactions.StringSetWithRetry(key, value, expiry, when, flags);
        }

        #endregion
    }
}
