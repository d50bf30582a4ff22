using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using RSG;

namespace AlreNor.Services.DevTools
{
    /// <summary>
    /// Server data kept in DataCache: a request is sent only when the cache holds no valid answer
    /// for the same path and body.
    /// </summary>
    public static class DataLoader
    {
        /// <summary>
        /// Posts json to path and builds T from the answer's data, cached for cacheTime units of
        /// cacheIn under a key made of the path and the body. A failed request rejects and caches
        /// nothing.
        /// </summary>
        public static IPromise<T> GetOne<T>(string path, JSONObject json, TIME_UNIT cacheIn, long cacheTime) where T : JSONBasedClass, new()
        {
            string key = "DataLoader_" + path + "_" + (json == null ? "{}" : json.ToString());
            T cached = DataCache.GetOne<T>(key);
            if (cached != null)
            {
                return Promise<T>.Resolved(cached);
            }
            return RequestHandler.Post(path, json).Then(
                response =>
                {
                    T result = new T();
                    result.Init(response.Data);
                    DataCache.CacheOne(key, result, cacheTime, cacheIn);
                    return result;
                }
            );
        }
    }
}
