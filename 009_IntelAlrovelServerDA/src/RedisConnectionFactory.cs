using System;
using System.Configuration;
using StackExchange.Redis;
using System.Collections.Generic;
using System.Linq;


namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Process-wide singleton that shares one multiplexer, one database handle and one chosen
    /// server across all callers.
    /// </summary>
    public sealed class RedisConnectionFactory
    {
        #region Instance
        /// <summary>
        /// Lazy in its default mode runs the constructor once even under concurrent first access;
        /// if the constructor throws, that exception is cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<RedisConnectionFactory> lazy = new Lazy<RedisConnectionFactory>(() => new RedisConnectionFactory());

        public static RedisConnectionFactory Instance { get { return lazy.Value; } }

        #endregion Instance

        #region Properties

        ConnectionMultiplexer _multiplexer;

        public IDatabase Db { get; }

        public IServer Server { get; }

        private RedisConnectionFactory()
        {
            // The setting must be present. Entries are split on commas only, so any spaces stay
            // part of each address.
            string[] redisInstances = ConfigurationManager.AppSettings["redisInstances"].Split(',');

            // With AbortOnConnectFail false, Connect returns even when no node answers and keeps
            // reconnecting in the background. Timeouts are in milliseconds, so 60 * 1000 is 60
            // seconds.
            var config = new ConfigurationOptions()
            {
                AbortOnConnectFail = false,
                KeepAlive = 5,
                ConnectTimeout = 60 * 1000,
                SyncTimeout = 60 * 1000,
                Ssl = true,
            };
            foreach (var instance in redisInstances)
            {
                config.EndPoints.Add(instance);
            }
            _multiplexer = ConnectionMultiplexer.Connect(config);
            Db = _multiplexer.GetDatabase();
            // use a foreach-break to get the endpoint for this connection
            foreach (var endPoint in _multiplexer.GetEndPoints())
            {
                // Server ends up as the first replica found, or the last listed endpoint if none
                // is a replica. Key scans run only against this one node.
                Server = _multiplexer.GetServer(endPoint);

                // stop at the first slave mode node
                if (Server.IsSlave)
                    break;
            }
        }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Calls the StringGet method with retry logic (retries: 5). Reads a key's value by key name from the Redis cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public RedisValue StringGetWithRetry(string key)
        {
            int tryCounter = 0;
            bool bSuccess = false;
            int maxAttempts = 5;
            RedisValue redisValue = new RedisValue();
            // Allows at most five attempts with no delay between them. Failures on attempts one to
            // four are swallowed, and the fifth is rethrown.
            while ((!bSuccess) && (tryCounter < maxAttempts))
            {
                try
                {
                    redisValue = this.Db.StringGet(key);
                    bSuccess = true;
                }
                catch (Exception ex)
                {
                    if (tryCounter >= maxAttempts - 1)
                    {
                        throw;
                    }
                }
                tryCounter++;
            }
            return redisValue;
        }

        /// <summary>
        /// Calls the StringGetWithExpiry method with retry logic (retries: 5). Reads a key's value with expiry (remaining time to live) by key name from the Redis cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public RedisValueWithExpiry StringGetWithExpiryWithRetry(string key)
        {
            int tryCounter = 0;
            bool bSuccess = false;
            int maxAttempts = 5;
            RedisValueWithExpiry redisValueWithExpiry = new RedisValueWithExpiry();
            while ((!bSuccess) && (tryCounter < maxAttempts))
            {
                try
                {
                    redisValueWithExpiry = this.Db.StringGetWithExpiry(key);
                    bSuccess = true;
                }
                catch (Exception ex)
                {
                    if (tryCounter >= maxAttempts - 1)
                    {
                        throw;
                    }
                }
                tryCounter++;
            }
            return redisValueWithExpiry;
        }

        /// <summary>
        /// Calls the Keys method with retry logic (retries: 5). Reads keys in cache by name or pattern.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <returns></returns>
        public List<RedisKey> KeysWithRetry(string pattern)
        {
            int tryCounter = 0;
            int maxAttempts = 5;
            IEnumerable<RedisKey> redisKeys = null;
            // The scan, in pages of 10 keys, is read into a list inside the loop, so errors
            // raised while scanning are retried too.
            while ((redisKeys == null) && (tryCounter < maxAttempts))
            {
                try
                {
                    redisKeys = this.Server.Keys(this.Db.Database, pattern, 10).ToList();
                }
                catch (Exception ex)
                {
                    if (tryCounter >= maxAttempts - 1)
                    {
                        throw;
                    }
                }
                tryCounter++;
            }
            var listCachedKeys = redisKeys.ToList();
            return listCachedKeys;
        }

        /// <summary>
        /// Calls the KeyDelete method with retry logic (retries: 5). Removes / deletes cache record for provided key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool KeyDeleteWithRetry(string key)
        {
            int tryCounter = 0;
            bool bSuccess = false;
            int maxAttempts = 5;
            while ((!bSuccess) && (tryCounter < maxAttempts))
            {
                try
                {
                    // KeyDelete returns false for a missing key, so a missing key is sent five
                    // delete calls before this returns false.
                    bSuccess = this.Db.KeyDelete(key);
                }
                catch (Exception ex)
                {
                    if (tryCounter >= maxAttempts - 1)
                    {
                        throw;
                    }
                }
                tryCounter++;
            }
            return bSuccess;
        }

        /// <summary>
        /// Calls the KeyExists method with retry logic (retries: 5). Determines whether the specified cache key exists.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool KeyExistsWithRetry(string key)
        {
            int tryCounter = 0;
            bool bSuccess = false;
            int maxAttempts = 5;
            bool redisKeyExists = false;
            while ((!bSuccess) && (tryCounter < maxAttempts))
            {
                try
                {
                    redisKeyExists = this.Db.KeyExists(key);
                    bSuccess = true;
                }
                catch (Exception ex)
                {
                    if (tryCounter >= maxAttempts - 1)
                    {
                        throw;
                    }
                }
                tryCounter++;
            }
            return redisKeyExists;
        }

        /// <summary>
        /// Calls the StringSet method with retry logic (retries: 5). Adds a new cache record or updates existing cache key-value pair.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="expiry">The expiry.</param>
        /// <param name="when">The when.</param>
        /// <param name="flags">The flags.</param>
        /// <returns></returns>
        public bool StringSetWithRetry(RedisKey key, RedisValue value, TimeSpan? expiry = null, When when = When.Always, CommandFlags flags = CommandFlags.None)
        {
            int tryCounter = 0;
            bool bSuccess = false;
            int maxAttempts = 5;
            while ((!bSuccess) && (tryCounter < maxAttempts))
            {
                try
                {
                    // A false result, for example when When.NotExists finds the key already set,
                    // repeats the call up to five times before returning false.
                    bSuccess = this.Db.StringSet(key, value, expiry, when, flags);
                }
                catch (RedisCommandException redisCommandExceptionEx)
                {
                    throw;
                }
                catch (RedisConnectionException redisConnectionExceptionEx)
                {
                    throw;
                }
                catch (RedisServerException redisServerExceptionEx)
                {
                    throw;
                }
                catch (RedisTimeoutException redisTimeoutExceptionEx)
                {
                    throw;
                }
                catch (RedisException redisExceptionEx)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (tryCounter >= maxAttempts - 1)
                    {
                        throw;
                    }
                }
                tryCounter++;
            }
            return bSuccess;
        }
        #endregion Public Methods
    }
}
