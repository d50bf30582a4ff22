using System;
using System.IO;
using System.Net.Http;
using System.Text;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame;
using RSG;

namespace AlreNor.Services.DevTools.Request
{
    /// <summary>
    /// Every call to the game's server goes through Post: the JSON is posted to
    /// WorkspaceSettings.ServerUrl + path and the answer, a JSON object, comes back as an
    /// APIResponse. The request runs to its end before Post returns, so the promise is already
    /// settled when the caller gets it.
    ///
    /// The server's routes (request body -> answer):
    ///   /auth/login                        {device_id}                          -> {token, user}
    ///   /application/get                   {name}                               -> {application}
    ///   /application/get/hub               {prefix}                             -> {applications: [..]}
    ///   /crosspromotion/get                {ads_type, slug}                     -> {promotion}
    ///   /shop/category, /admin/shop/category   {category_id}                    -> {category}
    ///   /shop/product, /admin/shop/product     {category_id, product_id}        -> {product}
    ///   /achievements/all, /admin/achievements/all   {}                         -> {achievements: {id: ..}}
    ///   /admin/application/module/update   the achievements JSON                -> any object
    ///   /money/earn                        {currency, amount, source}           -> {wallet}
    ///   /friendship/search                 {prefix}                             -> {users: [..]}
    ///   /friendship/add/facebook, /friendship/add/facebook/friends  {facebook_ids}  -> any object
    /// </summary>
    public static class RequestHandler
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Rejects with NETWORK_ERROR when no server address is set or the server cannot be
        /// reached, SERVER_ERROR on a non-2xx answer and UNKNOWN_ERROR when the answer is not a
        /// JSON object. An empty answer gives empty Data. Unless withoutSession, an open session's
        /// token goes in the Authorization header.
        /// </summary>
        public static IPromise<APIResponse> Post(string path, JSONObject json, bool withoutSession = false)
        {
            string serverUrl = WorkspaceSettings.ServerUrl;
            if (string.IsNullOrEmpty(serverUrl))
            {
                return Promise<APIResponse>.Rejected(new AlreNorError(ERROR_STATUS.NETWORK_ERROR, "No server address is set (WorkspaceSettings.ServerUrl)."));
            }
            string url = serverUrl.TrimEnd('/') + "/" + path.TrimStart('/');
            string body = json == null ? "{}" : json.ToString();

            int statusCode;
            string answer;
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    if (!withoutSession && Session.Instance.IsOpen && Session.Instance.Token != null)
                    {
                        request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + Session.Instance.Token);
                    }
                    using (HttpResponseMessage response = Client.Send(request))
                    using (var reader = new StreamReader(response.Content.ReadAsStream()))
                    {
                        statusCode = (int) response.StatusCode;
                        answer = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                return Promise<APIResponse>.Rejected(new AlreNorError(ERROR_STATUS.NETWORK_ERROR, "POST " + url + " failed: " + e.Message));
            }

            if (statusCode < 200 || statusCode >= 300)
            {
                return Promise<APIResponse>.Rejected(new AlreNorError(ERROR_STATUS.SERVER_ERROR, "POST " + url + " answered " + statusCode + ": " + answer));
            }

            JSONObject data = null;
            if (string.IsNullOrWhiteSpace(answer))
            {
                data = new JSONObject();
            }
            else
            {
                try
                {
                    JSONNode node = JSON.Parse(answer);
                    data = node == null ? null : node.AsObject;
                }
                catch (Exception)
                {
                    data = null;
                }
            }
            if (data == null)
            {
                return Promise<APIResponse>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "POST " + url + " did not answer a JSON object: " + answer));
            }
            return Promise<APIResponse>.Resolved(new APIResponse(data));
        }
    }
}
