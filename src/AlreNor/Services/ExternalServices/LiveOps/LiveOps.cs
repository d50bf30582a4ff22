using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using RSG;

namespace AlreNor.Services.ExternalServices.LiveOps
{
    /// <summary>
    /// Remote configuration held by the game's server.
    /// </summary>
    public static class LiveOps
    {
        const string GET_ROUTE = "/liveops/get";

        /// <summary>
        /// Posts the key and resolves with the object the server's data holds under it, or with null
        /// when it holds none. A failed request rejects.
        /// </summary>
        public static IPromise<JSONObject> GetJsonObject(string key)
        {
            JSONObject param = new JSONObject();
            param.Add("key", key);

            return RequestHandler.Post(GET_ROUTE, param).Then(response =>
            {
                if (response.Data == null || response.Data[key] == null)
                {
                    return null;
                }
                return response.Data[key].AsObject;
            });
        }
    }
}
