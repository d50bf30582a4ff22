/*
 * Builds the achievement's threshold list from its JSON, keeping the server's order.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    /// <summary>
    /// An achievement and its thresholds in order ({"thresholds": [..]}).
    /// </summary>
    public class Achievement
    {
        public List<AchievementThreshold> Thresholds { get; private set; }

        public Achievement(JSONObject json)
        {
            Thresholds = new List<AchievementThreshold>();
            JSONArray thresholds = json["thresholds"].AsArray;
            // When the field yields no array, Thresholds stays empty rather than null.
            if (thresholds == null) { return; }
            for (int i = 0; i < thresholds.Count; i++)
            {
                JSONObject threshold = thresholds[i].AsObject;
                // Entries that are not objects are skipped, so [obj, 3, obj] gives two thresholds
                // and later indices shift.
                if (threshold != null) { Thresholds.Add(new AchievementThreshold(threshold)); }
            }
        }
    }
}
