namespace Intel.Alrovel.Server.DA
{
    using StackExchange.Redis;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Wraps one database handle and gives each cache call up to five attempts. Every key or
    /// pattern is upper-cased first, so callers never reach mixed-case keys through this class.
    /// </summary>
    public sealed class RedisConnectionDbTransactions
    {
        private readonly IDatabase _database;

        public RedisConnectionDbTransactions(IDatabase database)
        {
            this._database = database ?? throw new ArgumentNullException("database");
        }

        /// <summary>
        /// This method provides retry for KeyDelete method.
        /// </summary>
        /// <param name="key"> Key, which need to be deleted</param>
        public bool KeyDeleteWithRetry(string key)
        {
            // Convert the key to Upper because of the FxCop Validation.
            key = key.ToUpper();
            // Attempts are counted from zero, and the catch block rethrows only on the fifth
            // failure (retryCnt 4). Earlier exceptions are swallowed and the loop tries again at
            // once, with no delay.
            var retryCnt = 0;
            var keyDelete = false;
            var maxRetry = 5;

            // The loop also ends when KeyDelete returns false, as well as when it throws. If the
            // key does not exist, the delete is sent five times and the method returns false.
            while (!keyDelete && retryCnt < maxRetry)
            {
                try
                {
                    keyDelete = _database.KeyDelete(key);
                }
                catch (Exception)
                {
                    // Rethrows current exception after the max retries . This exception will be handled in try catch block in calling method.
                    if (retryCnt >= maxRetry - 1)
                    {
                        // this will preserve the stack trace
                        throw;
                    }
                }

                retryCnt = retryCnt + 1;
            }

            // This is true only if one of the attempts reported that a key was removed.
            return keyDelete;
        }

        /// <summary>
        /// This method provides retry for StringGet method.
        /// </summary>
        /// <param name="key"> Key, which need to be read</param>
        public RedisValue StringGetWithRetry(string key)
        {
            // Convert the key to Upper because of the FxCop Validation.
            key = key.ToUpper();
            var retryCnt = 0;
            var stringGet = false;
            // If every attempt throws, the fifth rethrows, so this default value is returned only
            // when the loop is never entered.
            RedisValue result = new RedisValue();
            var maxRetry = 5;

            // A missing key is not an error here. StringGet returns a null RedisValue, which ends
            // the loop on the first attempt.
            while (!stringGet && retryCnt < maxRetry)
            {
                try
                {
                    result = _database.StringGet(key);
                    stringGet = true;
                }
                catch (Exception)
                {
                    // Rethrows current exception after the max retries . This exception will be handled in try catch block in calling method.
                    if (retryCnt >= maxRetry - 1)
                    {
                        // this will preserve the stack trace
                        throw;
                    }
                }

                retryCnt = retryCnt + 1;
            }

            return result;
        }

        /// <summary>
        /// This method provides retry for StringGetWithExpiry method.
        /// </summary>
        /// <param name="key"> Key, which need to be read</param>
        public RedisValueWithExpiry StringGetWithExpiryWithRetry(string key)
        {
            // Convert the key to Upper because of the FxCop Validation.
            key = key.ToUpper();
            var retryCnt = 0;
            var stringGet = false;
            RedisValueWithExpiry result = new RedisValueWithExpiry();
            var maxRetry = 5;

            // A successful read ends the loop even when the key is absent or has no expiry.
            while (!stringGet && retryCnt < maxRetry)
            {
                try
                {
                    result = _database.StringGetWithExpiry(key);
                    stringGet = true;
                }
                catch (Exception)
                {
                    // Rethrows current exception after the max retries . This exception will be handled in try catch block in calling method.
                    if (retryCnt >= maxRetry - 1)
                    {
                        // this will preserve the stack trace
                        throw;
                    }
                }

                retryCnt = retryCnt + 1;
            }

            return result;
        }

        /// <summary>
        /// This method provides retry for GetKeys method.
        /// </summary>
        /// <param name="pattern"> Pattern the keys must match</param>
        /// <param name="server"> Server whose keys are listed</param>
        public List<RedisKey> KeysWithRetry(string pattern, IServer server)
        {
            // Convert the key to Upper because of the FxCop Validation.
            pattern = pattern.ToUpper();
            var retryCnt = 0;
            IEnumerable<RedisKey> result = null;
            var maxRetry = 5;

            // The loop stops as soon as Keys returns a sequence, even an empty one. A null result
            // can only remain if the loop never succeeded without throwing.
            while (result == null && retryCnt < maxRetry)
            {
                try
                {
                    // This lists keys in the same database number as the injected handle, on the
                    // server passed in.
                    result = server.Keys(_database.Database, pattern).ToList<RedisKey>();
                }
                catch (Exception)
                {
                    // Rethrows current exception after the max retries . This exception will be handled in try catch block in calling method.
                    if (retryCnt >= maxRetry - 1)
                    {
                        // this will preserve the stack trace
                        throw;
                    }
                }

                retryCnt = retryCnt + 1;
            }

            if (result == null)
            {
                return null;
            }

            // The sequence is copied into a list here, so callers get a materialized list.
            return result.ToList<RedisKey>();
        }

        /// <summary>
        /// This method provides retry for KeyExists method.
        /// </summary>
        /// <param name="key"> Key, which need to be checked</param>
        public bool KeyExistsWithRetry(string key)
        {
            // Convert the key to Upper because of the FxCop Validation.
            key = key.ToUpper();
            var retryCnt = 0;
            var keyExists = false;
            bool result = false;
            var maxRetry = 5;

            // A separate flag records that the call completed, because a false result is a valid
            // answer and must not trigger another attempt.
            while (!keyExists && retryCnt < maxRetry)
            {
                try
                {
                    result = _database.KeyExists(key);
                    keyExists = true;
                }
                catch (Exception)
                {
                    // Rethrows current exception after the max retries . This exception will be handled in try catch block in calling method.
                    if (retryCnt >= maxRetry - 1)
                    {
                        // this will preserve the stack trace
                        throw;
                    }
                }

                retryCnt = retryCnt + 1;
            }

            return result;
        }

        /// <summary>
        /// Unlike the reads, a false result from StringSet counts as not done and is retried. With
        /// When.NotExists and an existing key, the write is attempted five times and the method
        /// returns false.
        /// </summary>
        public bool StringSetWithRetry(string key, RedisValue value, TimeSpan? expiry = null, When when = When.Always, CommandFlags flags = CommandFlags.None)
        {
            // Convert the key to Upper because of the FxCop Validation.
            RedisKey redisKey = key.ToUpper();
            var retryCnt = 0;
            var stringSet = false;
            var maxRetry = 5;

            while (!stringSet && retryCnt < maxRetry)
            {
                try
                {
                    // The expiry, when and flags values pass through unchanged on every attempt.
                    stringSet = _database.StringSet(redisKey, value, expiry, when, flags);
                }
                catch (Exception)
                {
                    // Rethrows current exception after the max retries . This exception will be handled in try catch block in calling method.
                    if (retryCnt >= maxRetry - 1)
                    {
                        // this will preserve the stack trace
                        throw;
                    }
                }

                retryCnt = retryCnt + 1;
            }

            return stringSet;
        }
    }
}
