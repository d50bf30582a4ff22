using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame;
using RSG;

namespace AlreNor.Hub
{
    /// <summary>
    /// Logs the device in to the game's server and opens the Session.
    /// </summary>
    public static class SDK
    {
        private const string DEVICE_ID_KEY = "sdk_device_id";

        private static LoginResponse _login;

        /// <summary>
        /// With useOpenSession, an open session's login is given again without a request. The
        /// device is known to the server by an id made once and kept in DataCache through logouts.
        /// </summary>
        public static IPromise<LoginResponse> Init(bool useOpenSession)
        {
            if (useOpenSession && _login != null && Session.Instance.IsOpen)
            {
                return Promise<LoginResponse>.Resolved(_login);
            }

            JSONNode storedId = DataCache.GetValue(DEVICE_ID_KEY);
            string deviceId = storedId == null ? null : storedId.AsString;
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = Guid.NewGuid().ToString("N");
                DataCache.CacheValue(DEVICE_ID_KEY, deviceId, keepOnLogout: true);
            }

            JSONObject param = new JSONObject();
            param.Add("device_id", deviceId);
            return RequestHandler.Post("/auth/login", param, true).Then(
                response =>
                {
                    JSONObject user = response.Data["user"].AsObject;
                    if (user == null)
                    {
                        return Promise<LoginResponse>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "The login answer holds no user."));
                    }
                    _login = new LoginResponse(new User(user), response.Data["token"].AsString);
                    Session.Instance.Open(_login.User, _login.Token);
                    return Promise<LoginResponse>.Resolved(_login);
                }
            );
        }
    }
}
