using AlreNor.Libs.JSON;

namespace AlreNor.Services.GamingCloud
{
    /// <summary>
    /// An application of the workspace as the server describes it.
    /// </summary>
    public class Application
    {
        public string Slug { get; private set; }
        public string AndroidAppId { get; private set; }

        public Application(JSONObject json)
        {
            Slug = json["slug"].AsString;
            AndroidAppId = json["android_app_id"].AsString;
        }
    }
}
