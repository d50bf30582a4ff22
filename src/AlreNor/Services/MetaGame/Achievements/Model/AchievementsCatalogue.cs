/*
 * Builds the id-to-achievement map from the catalogue JSON, which AchievementsSDK.GetAll keeps per
 * route.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    /// <summary>
    /// Every achievement of the application by id ({"achievements": {id: {..}}}).
    /// </summary>
    public class AchievementsCatalogue
    {
        public Dictionary<string, Achievement> Achievements { get; private set; }

        public AchievementsCatalogue(JSONObject json)
        {
            Achievements = new Dictionary<string, Achievement>();
            JSONObject achievements = json["achievements"].AsObject;
            // When no object is found, the map stays empty, and GetAll still keeps that empty
            // catalogue.
            if (achievements == null) { return; }
            foreach (string id in achievements.Keys)
            {
                JSONObject achievement = achievements[id].AsObject;
                // An id whose value is not an object is left out.
                if (achievement != null) { Achievements[id] = new Achievement(achievement); }
            }
        }
    }
}
