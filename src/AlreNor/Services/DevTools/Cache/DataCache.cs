/*
 * Reads and writes of every typed shape end up in CacheJSONArray or GetJSONArray: raw values,
 * dictionaries, single objects, lists and JSON objects. A write replaces the memory entry at once
 * and hands the PlayerPrefs save, plus any update of the removable-key list, to the main thread. A
 * read looks in memory first, falls back to PlayerPrefs and keeps what it loads in memory. It
 * returns a fresh copy of the payload only while the entry is still valid. RemoveOne clears
 * memory, the stored key and the key list, and RemoveAll runs it for each listed key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using UnityEngine;
using Application = UnityEngine.Application;

namespace AlreNor.Services.DevTools.Cache
{
    /// <summary>
    /// An in-memory cache backed by PlayerPrefs. Every entry is stored as a JSON array with a
    /// lifetime and a write timestamp, and the persisted key is prefixed with the product name and
    /// environment. Keys cached without keepOnLogout are recorded under KEY_FOR_KEYS so RemoveAll
    /// can delete them. The memory copy is keyed like the stored one, and every thread takes the
    /// _cacheData lock to touch it or the key list.
    /// </summary>
    public static class DataCache
    {
        /// <summary>
        /// Keyed by the full string from GetCacheKey, so the same key in two environments gets two
        /// entries. The dictionary is also the lock object that guards _keysToRemove.
        /// </summary>
        private static Dictionary<string, CachedData> _cacheData = new Dictionary<string, CachedData>();
        /// <summary>
        /// Stays null until Initialize and holds keys as callers passed them, without the prefix.
        /// One list serves all environments. It is loaded from the current environment's
        /// KEY_FOR_KEYS entry but written back under whichever environment a call names.
        /// </summary>
        private static JSONArray _keysToRemove;

        private const string KEY_FOR_KEYS = "key_for_keys";

        /// <summary>
        /// This captures whichever thread first touches the class. PlayerPrefs reads and writes are
        /// routed to that thread.
        /// </summary>
        private static readonly Thread MainThread = Thread.CurrentThread;
        private static readonly DateTime JAN1_ST1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static bool IsInitialized = false;
        

        /// <summary>
        /// Loads the list of removable keys once. The null check on _keysToRemove stops a second
        /// call from reloading it, even though IsInitialized is public and can be reset.
        /// </summary>
        private static void Initialize()
        {
            if (_keysToRemove != null)
            {
                return;
            }

            _keysToRemove = new JSONArray();
            // No environment is passed, so the current one from WorkspaceSettings picks which
            // stored list is read.
            String strKeysToRemove = GetData(KEY_FOR_KEYS);

            if (!string.IsNullOrEmpty(strKeysToRemove))
            {
                JSONNode node = JSON.Parse(strKeysToRemove);
                if (node != null)
                {
                    _keysToRemove = node.AsArray;
                }
            }

            IsInitialized = true;
        }

        #region RAW VALUE
        /// <summary>
        /// Wraps the value as {"value": value} so scalars fit the object-in-array storage.
        /// CacheValue("coins", 5) stores [{"value":5}], and GetValue unwraps it.
        /// </summary>
        public static void CacheValue(string key, JSONNode value, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            JSONObject json = new JSONObject();
            json.Add("value", value);
            CacheJSONObject(key, json, time, timeUnit, keepOnLogout, environment);
        }

        public static JSONNode GetValue(string key, JSONNode defaultValue = null, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            JSONObject rawValue = GetJSONObject(key, forceReset, environment);
            if (rawValue == null)
            {
                return defaultValue;
            }

            return rawValue["value"];
        }
        #endregion

        #region DICTIONNARY
        public static void CacheDictionary<T>(string key, Dictionary<string, T> dictionary, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass
        {
            CacheJSONObject(key, dictionary.ConvertToJSON(), time, timeUnit, keepOnLogout, environment);
        }

        public static Dictionary<string, T> GetDictionary<T>(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new()
        {
            JSONObject json = GetJSONObject(key, forceReset, environment);
            // Null means missing, expired or empty; conversion is left to the JSON extension
            // helpers.
            if (json == null) { return null; }
            return json.ConvertIntoDictionary<T>();
        }

        public static void CacheListedDictionary<T>(string key, Dictionary<string, List<T>> dictionary, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass
        {
            CacheJSONObject(key, dictionary.ConvertToJSON(), time, timeUnit, keepOnLogout, environment);
        }

        public static Dictionary<string, List<T>> GetListedDictionary<T>(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new()
        {
            JSONObject json = GetJSONObject(key, forceReset, environment);
            if (json == null) { return null; }
            return json.ConvertIntoListedDictionary<T>();
        }
        #endregion

        #region ONE
        public static void CacheOne<T>(string key, T obj, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new()
        {
            // Stored as a one-element list, so GetOne reads element 0.
            CacheList(key, new List<T>(){ obj }, time, timeUnit, keepOnLogout, environment);
        }

        public static T GetOne<T>(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new()
        {
            CachedData cachedData = null;
            return GetOne<T>(key, out cachedData, forceReset, environment);
        }

        public static T GetOne<T>(string key, out CachedData cachedData, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new()
        {
            // GetList is called for its out entry, and its list is dropped. The entry is the live
            // cached object, so by the time Extract runs, ConvertToList has cleared FromCache and
            // Extract takes its cast branch. Extract also writes back into the cached data.
            GetList<T>(key, out cachedData, forceReset, environment);
            return (cachedData != null && cachedData.IsValid()) ? cachedData.Extract<T>() : null;
        }
        #endregion

        #region LIST
        public static void CacheList<T>(string key, List<T> list, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass
        {
            CheckIfInitialized();
            JSONArray array = list.SetIntoJSONArray<T>();
            // When SetIntoJSONArray gives null, the key is removed rather than stored.
            if (array == null)
            {
                RemoveOne(key, environment);
                return;
            }
            CacheJSONArray(key, array, time, timeUnit, keepOnLogout, environment);
        }

        public static List<T> GetList<T>(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new()
        {
            CachedData cachedData = null;
            return GetList<T>(key, out cachedData, forceReset, environment);
        }

        public static List<T> GetList<T>(string key, out CachedData cachedData, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new()
        {
            GetJSONArray(key, out cachedData, forceReset, environment);
            // cachedData is the live entry rather than the copy GetJSONArray returned. The typed
            // list is therefore built from the cached payload, and ConvertToList's flag change
            // sticks.
            return (cachedData != null && cachedData.IsValid()) ? cachedData.ConvertToList<T>() : null;
        }
        #endregion

        #region JSON OBJECT
        public static void CacheJSONObject(string key, JSONObject jsonObj, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            CacheJSONArray(key, new JSONArray() { jsonObj }, time, timeUnit, keepOnLogout, environment);
        }

        public static JSONObject GetJSONObject(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            CachedData cachedData = null;
            return GetJSONObject(key, out cachedData, forceReset, environment);
        }

        public static JSONObject GetJSONObject(string key, out CachedData cachedData, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            GetJSONArray(key, out cachedData, forceReset, environment);
            // Null for a missing, expired or empty entry; otherwise element 0 as an object.
            return (cachedData == null || !cachedData.IsValid() || cachedData.Data.Count == 0) ? null : cachedData.Data[0].AsObject;
        }
        #endregion

        #region JSON ARRAY
        public static void CacheJSONArray(string key, JSONArray array, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            CheckIfInitialized();

            // The lifetime is time multiplied by the millisecond factor of timeUnit, so -1 in
            // milliseconds stays negative and means no expiry. The memory copy is updated at once,
            // while the PlayerPrefs write may be deferred to the main thread; it stores this entry
            // even if the memory copy is cleared or removed meanwhile.
            CachedData cachedData = new CachedData(array, time * (long)timeUnit, GetTimeStamp());
            lock (_cacheData)
            {
                // The memory entry is replaced before the save is queued, so a read right after
                // this call sees the new value even when the save runs later.
                _cacheData[GetCacheKey(key, environment)] = cachedData;
            }

            Action onMainThread = () =>
            {
                // Saves the serialized CachedData; GetJSONArray later parses this text back
                // through CachedData's Init.
                StoreData(key, cachedData.ToString(), environment);

                lock (_cacheData)
                {
                    // Keys kept on logout are never listed, and a listed key isn't added twice. A
                    // key listed by an earlier write stays listed even if this write passes
                    // keepOnLogout.
                    if (keepOnLogout || _keysToRemove.Contains(key))
                    {
                        return;
                    }

                    _keysToRemove.Add(key);

                    // The whole list is rewritten on each addition, under this call's environment.
                    StoreData(KEY_FOR_KEYS, _keysToRemove.ToString(), environment);
                }
            };

            ExecuteOnMainThread(onMainThread);
        }

        public static JSONArray GetJSONArray(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            CachedData cachedData = null;
            return GetJSONArray(key, out cachedData, forceReset, environment);
        }

        public static JSONArray GetJSONArray(string key, out CachedData cachedData, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            CheckIfInitialized();

            cachedData = null;
            bool inMemory;
            lock (_cacheData)
            {
                // Only the lookup is locked; the validity check and the copy below run outside the
                // lock.
                inMemory = _cacheData.TryGetValue(GetCacheKey(key, environment), out cachedData);
            }
            if (inMemory)
            {
                // A key mapped to null is treated as missing and passed to RemoveOne.
                if (cachedData == null)
                {
                    RemoveOne(key, environment);
                    return null;
                }

                JSONNode value;

                // A valid payload is returned as a fresh parse of its text, so callers can't alter
                // the cached node. An expired entry gives null but stays in memory and in
                // PlayerPrefs.
                return cachedData.IsValid(out value) ? JSON.Parse(value.ToString()).AsArray : null;
            }
            else if (HasDataKey(key, environment))
            {
                // Off the main thread, HasDataKey above and this GetData each wait for an Update,
                // so this path costs two waits.
                string strCacheData = GetData(key, environment);

                // An empty or absent stored string gives null without removing anything.
                if (!string.IsNullOrEmpty(strCacheData))
                {
                    try
                    {
                        JSONObject json = JSONNode.Parse(strCacheData).AsObject;
                        // Built through Init, so FromCache is true and object or string payloads
                        // are normalized to arrays.
                        cachedData = new CachedData(json);
                        lock (_cacheData)
                        {
                            // Kept in memory even if it has already expired, so later reads skip
                            // PlayerPrefs.
                            _cacheData[GetCacheKey(key, environment)] = cachedData;
                        }

                        // Like the memory path, the caller gets a copy, not the cached node.
                        JSONNode value;
                        return cachedData.IsValid(out value) ? JSON.Parse(value.ToString()).AsArray : null;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error : " + e.Message);
                    }

                    // Reached only when parsing or building threw; the unreadable stored entry is
                    // then deleted.
                    RemoveOne(key, environment);
                }

            }

            return null;
        }
        #endregion

        #region REMOVE
        /// <summary>
        /// Drops only the memory copies. PlayerPrefs and the key list are untouched, so the next
        /// read reloads each entry from storage.
        /// </summary>
        public static void ClearLists()
        {
            CheckIfInitialized();

            lock (_cacheData)
            {
                _cacheData.Clear();
            }
        }

        public static void RemoveAll(WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            CheckIfInitialized();

            Debug.Log("DATACACHE : REMOVE ALL");

            if (_keysToRemove == null || _keysToRemove.Count == 0)
            {
                return;
            }

            // Walks backwards because RemoveOne deletes from _keysToRemove during the loop: with
            // [a, b, c], removing c at index 2 leaves index 1 valid. A key with nothing stored in
            // the given environment stays listed, since RemoveOne returns early for it. The one
            // environment applies to every listed key.
            for (int i = _keysToRemove.Count - 1; i >= 0; i--)
            {
                try
                {
                    RemoveOne(_keysToRemove[i].AsString, environment);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.GetBaseException());
                }
            }
        }

        public static void RemoveOne(string key, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            CheckIfInitialized();

            Debug.Log("DATACACHE : REMOVE ONE " + key);

            // Only a stored key is removed. An entry held only in memory, such as one whose save
            // is still queued, is left in place.
            if (!HasDataKey(key, environment))
            {
                return;
            }

            lock (_cacheData)
            {
                // Scans from the end and drops the first match. Writes never add a key twice, so
                // one match is expected.
                for (int i = _keysToRemove.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        if (!_keysToRemove[i].AsString.Equals(key))
                        {
                            continue;
                        }

                        _keysToRemove.Remove(i);
                        break;
                    }
                    catch (Exception e)
                    {
                        // An entry without a string value makes Equals throw; it is logged and the
                        // scan goes on.
                        Debug.LogError(e.GetBaseException());
                    }
                }

                // Memory and the list change at once under the lock; the stored key is deleted
                // later on the main thread.
                _cacheData.Remove(GetCacheKey(key, environment));
            }



            Action action = () =>
            {
                DeleteKey(key, environment);

                lock (_cacheData)
                {
                    // Rewrites the trimmed list under this call's environment, inside the lock
                    // that guards the list.
                    StoreData(KEY_FOR_KEYS, _keysToRemove.ToString(), environment);
                }
            };

            ExecuteOnMainThread(action);
        }
        #endregion

        /// <summary>
        /// Whole milliseconds since the Unix epoch in UTC, the unit that CachedData's date and
        /// lifetime use. A fractional 1234.9 truncates to 1234.
        /// </summary>
        public static double GetTimeStamp()
        {
            return Math.Truncate((DateTime.UtcNow - JAN1_ST1970).TotalMilliseconds);
        }

        #region DataManager
        private static string GetData(string key, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            key = GetCacheKey(key, environment);
            // The lambda captures the prefixed key; a missing key gives the null default.
            return ReadOnMainThread(() => PlayerPrefs.GetString(key, null));
        }
            
        /// <summary>
        /// Not routed to the main thread itself: each call sits inside an action passed to
        /// ExecuteOnMainThread. Save flushes to disk on every write.
        /// </summary>
        private static void StoreData(string key, string value, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            key = GetCacheKey(key, environment);
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Like StoreData, this is only called inside a main-thread action.
        /// </summary>
        private static void DeleteKey(string key, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            key = GetCacheKey(key, environment);
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
        }

        public static bool HasDataKey(string key, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            key = GetCacheKey(key, environment);
            return ReadOnMainThread(() => PlayerPrefs.HasKey(key));
        }

        /// <summary>
        /// With productName "My Game" and key "coins", PRODUCTION gives "My_Game_coins". Any other
        /// environment inserts its enum name, as in "My_Game_&lt;NAME&gt;_coins". A null
        /// environment means the current one from WorkspaceSettings.
        /// </summary>
        private static string GetCacheKey(string key, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            if (!environment.HasValue)
            {
                environment = WorkspaceSettings.GetEnvironment();
            }
            if (NeedProdKey(key, environment))
            {
                return new StringBuilder().Append(Application.productName.Replace(" ", "_")).Append('_').Append(key).ToString();
            }
            return new StringBuilder().Append(Application.productName.Replace(" ", "_")).Append('_').Append(environment.Value).Append("_").Append(key).ToString();
        }

        private static bool NeedProdKey(string key, WorkspaceSettings.ENVIRONMENT? environment)
        {
            // && binds before ||. The key is unprefixed when the environment is PRODUCTION, or in
            // any environment when the key is WORKSPACE_SETTINGS or SYMBOLS, so those two keys are
            // shared by all environments.
            return environment == WorkspaceSettings.ENVIRONMENT.PRODUCTION && environment.HasValue || "WORKSPACE_SETTINGS" == key || "SYMBOLS" == key;
        }
        #endregion

        #region UTILS
        private static void CheckIfInitialized()
        {
            // Called first by the methods that use _keysToRemove, so the list is loaded before it
            // is read or changed.
            if (!IsInitialized)
            {
                Initialize();
            }
        }

        /// <summary>
        /// PlayerPrefs must be used from the main thread, so writes from other threads are queued
        /// for the next Update.
        /// </summary>
        private static void ExecuteOnMainThread(Action action)
        {
            if (MainThread.Equals(Thread.CurrentThread))
            {
                action.Invoke();
            }
            else
            {
                MainThreadExecutor.ExecuteInUpdate(action);
            }
        }

        /// <summary>
        /// PlayerPrefs reads must run on the main thread too: a read from another thread waits for
        /// the next Update to make it. No lock is held meanwhile.
        /// </summary>
        private static T ReadOnMainThread<T>(Func<T> read)
        {
            T result = default(T);
            ManualResetEventSlim done = new ManualResetEventSlim();
            // result is set inside the action. On the main thread the action runs inline, so done
            // is already set and Wait returns at once.
            ExecuteOnMainThread(() =>
            {
                try
                {
                    result = read();
                }
                finally
                {
                    // Set in finally so a throwing read still releases the waiting thread.
                    done.Set();
                }
            });
            done.Wait();
            return result;
        }
        #endregion
    }
}
