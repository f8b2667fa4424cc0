/*
 * Stores values by key either in a Redis database or in an in-memory dictionary owned by each
 * instance. Every operation picks the dictionary when offlineparameters.offlinemode is set or when
 * its own FromDictionaryOnly argument is true. Otherwise it goes through the nested helper's
 * single shared connection. DeleteAllKeysStartWith is built on GetAllKeys and DeleteData, so it
 * follows whichever store each of those two picks.
 */
using System;
using System.Collections.Generic;
using ABGeneral;
using StackExchange.Redis;

namespace ABServer
{
    public class AbRedis
    {
        /// <summary>
        /// Backing store for offline mode and for calls made with FromDictionaryOnly. It belongs to
        /// this instance, so two AbRedis objects never see each other's offline entries.
        /// </summary>
        private Dictionary<string, RedisValue> dicOfflineData = new Dictionary<string, RedisValue>();

        public AbRedis()
        {
        }

        public List<string> GetAllKeys()
        {
            List<string> keys = new List<string>();
            // Only the global offline flag is checked here, so no caller can ask for the
            // dictionary's keys while online.
            if (offlineparameters.offlinemode)
            {
                foreach (string key in dicOfflineData.Keys)
                {
                    keys.Add(key);
                }
            }
            else
            {
                IServer server = RedisConnectorHelper.Connection.GetServer("localhost:6379");
                if (server != null)
                {
                    // Enumerates database 0 only; keys in other databases are not listed.
                    foreach (RedisKey redisKey in server.Keys(0))
                    {
                        keys.Add(redisKey.ToString());
                    }
                }
            }
            return keys;
        }

        public void DeleteAllKeysStartWith(string StartWith, bool FromDictionaryOnly = false)
        {
            // With FromDictionaryOnly true and offline mode off, the prefix match runs over the
            // Redis key list, and only those names are then removed from the dictionary.
            foreach (string key in GetAllKeys())
            {
                if (key.StartsWith(StartWith))
                {
                    DeleteData(key, FromDictionaryOnly);
                }
            }
        }

        public RedisValue GetData(string key, bool FromDictionaryOnly = false)
        {
            if (offlineparameters.offlinemode || FromDictionaryOnly)
            {
                if (dicOfflineData.ContainsKey(key))
                    return dicOfflineData[key];
                // A missing key yields the default RedisValue rather than throwing.
                return default(RedisValue);
            }
            return RedisConnectorHelper.Connection.GetDatabase().StringGet(key);
        }

        public void DeleteData(string key, bool FromDictionaryOnly = false)
        {
            if (offlineparameters.offlinemode || FromDictionaryOnly)
            {
                if (dicOfflineData.ContainsKey(key))
                    dicOfflineData.Remove(key);
            }
            else
            {
                RedisConnectorHelper.Connection.GetDatabase().KeyDelete(key);
            }
        }

        public void SetData(string key, RedisValue value, bool FromDictionaryOnly = false)
        {
            if (offlineparameters.offlinemode || FromDictionaryOnly)
            {
                // Adds a new key or overwrites an existing one, so repeated sets keep the last
                // value.
                if (!dicOfflineData.ContainsKey(key))
                    dicOfflineData.Add(key, value);
                else
                    dicOfflineData[key] = value;
                return;
            }
            RedisConnectorHelper.Connection.GetDatabase().StringSet(key, value);
        }

        public class RedisConnectorHelper
        {
            /// <summary>
            /// Lazy creates a single shared connection on first use, and the initializer runs only
            /// once. A failed connect does not abort; the connection keeps retrying in the
            /// background, and calls made while Redis is unreachable throw a connection error.
            /// </summary>
            private static Lazy<ConnectionMultiplexer> lazyConnection;

            static RedisConnectorHelper()
            {
                lazyConnection = new Lazy<ConnectionMultiplexer>(() =>
                {
                    ConfigurationOptions options = new ConfigurationOptions();
                    options.ConnectTimeout = 1000;
                    options.AbortOnConnectFail = false;
                    // With FailFast, commands issued while disconnected fail at once instead of
                    // waiting in a backlog.
                    options.BacklogPolicy = BacklogPolicy.FailFast;
                    options.EndPoints.Add("localhost");
                    try
                    {
                        return ConnectionMultiplexer.Connect(options);
                    }
                    catch (Exception)
                    {
                        // If Connect throws, Connection returns null from then on, because Lazy
                        // keeps that result and does not run the factory again.
                        return null;
                    }
                });
            }

            public static ConnectionMultiplexer Connection
            {
                get { return lazyConnection.Value; }
            }

            public RedisConnectorHelper()
            {
            }
        }
    }
}
