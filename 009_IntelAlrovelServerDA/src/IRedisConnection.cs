/*
 * Declares Redis operations that each carry a WithRetry suffix: get, get with expiry, key listing
 * by pattern, delete, existence check, and set with optional expiry, When and flags.
 */
using StackExchange.Redis;
using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Server.DA
{
    public interface IRedisConnection
    {
        RedisValue StringGetWithRetry(string key);

        RedisValueWithExpiry StringGetWithExpiryWithRetry(string key);

        List<RedisKey> KeysWithRetry(string pattern);

        bool KeyDeleteWithRetry(string key);

        bool KeyExistsWithRetry(string key);

        bool StringSetWithRetry(RedisKey key, RedisValue value, TimeSpan? expiry = null, When when = When.Always, CommandFlags flags = CommandFlags.None);
    }
}
