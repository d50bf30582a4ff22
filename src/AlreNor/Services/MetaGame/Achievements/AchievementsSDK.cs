using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Achievements.Model;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements
{
    /// <summary>
    /// The achievements catalogue from the server, asked once and then kept; admin calls go to
    /// the /admin route and are kept apart.
    /// </summary>
    public static class AchievementsSDK
    {
        private static readonly Dictionary<string, AchievementsCatalogue> Catalogues = new Dictionary<string, AchievementsCatalogue>();

        /// <summary>
        /// forceReset asks the server again even when a catalogue is kept.
        /// </summary>
        public static IPromise<AchievementsCatalogue> GetAll(bool isAdmin = false, bool forceReset = false)
        {
            string path = isAdmin ? "/admin/achievements/all" : "/achievements/all";
            if (!forceReset && Catalogues.ContainsKey(path))
            {
                return Promise<AchievementsCatalogue>.Resolved(Catalogues[path]);
            }
            return RequestHandler.Post(path, new JSONObject()).Then(
                response =>
                {
                    var catalogue = new AchievementsCatalogue(response.Data);
                    Catalogues[path] = catalogue;
                    return catalogue;
                }
            );
        }
    }
}
