using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using RSG;

namespace AlreNor.Services.GamingCloud
{
    /// <summary>
    /// The selected application: the server's description of the running game, found by its
    /// product name.
    /// </summary>
    public static class ApplicationController
    {
        private static Application _application;

        /// <summary>
        /// The first read asks the server (requests settle before they return); null while the
        /// server cannot tell.
        /// </summary>
        public static Application Application
        {
            get
            {
                if (_application == null) { GetSelectedApplication(true); }
                return _application;
            }
        }

        /// <summary>
        /// With useCache, an application already fetched is given again without a request.
        /// </summary>
        public static IPromise<Application> GetSelectedApplication(bool useCache)
        {
            if (useCache && _application != null)
            {
                return Promise<Application>.Resolved(_application);
            }
            JSONObject param = new JSONObject();
            param.Add("name", UnityEngine.Application.productName);
            return RequestHandler.Post("/application/get", param).Then(
                response =>
                {
                    JSONObject json = response.Data["application"].AsObject;
                    if (json == null)
                    {
                        return Promise<Application>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "The server gave no application."));
                    }
                    _application = new Application(json);
                    return Promise<Application>.Resolved(_application);
                }
            );
        }
    }
}
