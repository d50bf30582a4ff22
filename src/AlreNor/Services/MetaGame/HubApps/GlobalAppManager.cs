/*
 * Loads the hub's application list from the server and splits it into the running application and
 * the others, caching both in static fields. Each getter returns its cached value when present.
 * Otherwise it triggers InitApps and reads the field only after that promise resolves.
 */
using System.Collections.Generic;
using RSG;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Services.GamingCloud;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.HubApps
{
    public static class GlobalAppManager
    {
        static List<CrossPromotionModel> apps = null;
        static CrossPromotionModel thisApp = null;

        public static IPromise<CrossPromotionModel> GetThisApp(string prefix="")
        {
            if(thisApp != null)
            {
                return RSG.Promise<CrossPromotionModel>.Resolved(thisApp);
            }
            // thisApp stays null, and so resolves as null, if no loaded entry's slug matches the
            // running application.
            return InitApps().Then(res => { return thisApp; });
        }

        public static IPromise<List<CrossPromotionModel>> GetOtherApps(string prefix = "")
        {
            if(apps != null)
            {
                return RSG.Promise<List<CrossPromotionModel>>.Resolved(apps);
            }
            return InitApps().Then(res => { return apps; });
        }

        static IPromise<bool> InitApps()
        {
            JSONObject param = new AlreNor.Libs.JSON.JSONObject();
            param.Add("prefix", "PeldeLix");
            return RequestHandler.Post("/application/get/hub", param, true).Then(
                response =>
                {
                    // The list is rebuilt on every load, so a later load replaces it rather than
                    // extending it.
                    apps = new List<CrossPromotionModel>();
                    var JsonApps = response.Data["applications"].AsArray;
                    for(int i = 0; i < JsonApps.Count; i = i + 1)
                    {
                        var app = new CrossPromotionModel();
                        // Entries that fail InitWithCheck are dropped. The entry whose Slug equals
                        // the running application's goes to thisApp, and all others go to apps.
                        if (app.InitWithCheck(JsonApps[i].AsObject))
                        {
                            if (app.Slug == ApplicationController.Application.Slug)
                                thisApp = app;
                            else
                                apps.Add(app);
                        }
                    }
                    return true;
                }
            );
        }
    }
}
