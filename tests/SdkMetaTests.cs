using System;
using System.Linq;
using AlreNor.Hub;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Facebook;
using Facebook.Unity;
using RSG;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Helpers that read a promise's outcome at once: the promise must already be settled when
    /// called, so deferred work needs an engine tick first.
    /// </summary>
    public abstract class SdkTestBase : TestBase
    {
        /// <summary>
        /// The user object is needed; a reply with only the token makes SDK.Init reject (see the
        /// login failure case).
        /// </summary>
        protected const string Login = "{\"token\":\"t\",\"user\":{\"id\":\"1\"}}";

        /// <summary>
        /// Fails if the promise is still pending or rejected, and then shows the rejection message.
        /// </summary>
        protected static T Val<T>(IPromise<T> p)
        {
            T v = default;
            bool done = false;
            Exception e = null;
            p.Then(x => { v = x; done = true; }).Catch(x => e = x);
            Assert.True(done, e?.Message);
            return v;
        }

        /// <summary>
        /// Fails unless the promise is already rejected; a pending or resolved promise gives null
        /// here.
        /// </summary>
        protected static Exception Err<T>(IPromise<T> p)
        {
            Exception e = null;
            p.Catch(x => e = x);
            Assert.NotNull(e);
            return e;
        }
    }

    public class SdkMetaTests : SdkTestBase
    {
        /// <summary>
        /// Product "cap" with three prices, one "model" asset, two achievement ids and a "color"
        /// field that the category declares.
        /// </summary>
        static JSONObject Product(string category, int quantity = 0, bool multi = false) => JSON.Parse(
            "{\"category_id\":\"" + category + "\",\"product_id\":\"cap\",\"level\":1,\"name\":\"Cap\",\"quantity\":" + quantity
            + ",\"prices\":{\"COINS\":100,\"PREMIUM\":3,\"GEMS\":9},\"assets\":{\"model\":{\"url\":\"m\"}},"
            + "\"achievement_ids\":[\"a0\",\"a1\"],\"color\":\"red\",\"category\":{\"multi_ownership\":"
            + (multi ? "true" : "false") + ",\"fields\":[{\"name\":\"color\"}]}}").AsObject;

        [Fact]
        public void ShopProductRoundTripPricesAssetsThresholdsAndRef()
        {
            // The inline category says multi_ownership false, but the test expects Category to
            // report true, as this reply does.
            Server.SetRoute("/shop/category", "{\"category\":{\"multi_ownership\":true,\"fields\":[{\"name\":\"color\"}]}}");
            var p = new ShopProduct(Product("hats"));
            Assert.True(p.Category.MultiOwnership);
            string json = p.ToJSON().ToString();
            var copy = new ShopProduct(JSON.Parse(json).AsObject);
            Assert.Equal(json, copy.ToJSON().ToString());
            Assert.Equal("red", copy.CategoryFields["color"].AsString);
            // GEMS is in the JSON but the expected count is 2; SOFT, absent, reads as -1.
            Assert.Equal(new[] { 100, 3, -1, 2 }, new[] { copy.GetPrice(CURRENCY.COINS), copy.GetPrice(CURRENCY.PREMIUM), copy.GetPrice(CURRENCY.SOFT), copy.GetPrices().Count });
            // AddAsset refuses a key that already exists; removing it then leaves GetAsset
            // returning null.
            Assert.True(!copy.AddAsset("model", new ShopProductAsset()) && copy.RemoveAsset("model") && copy.GetAsset("model") == null);
            // Updating from an identical copy reports no change.
            Assert.False(p.Update(new ShopProduct(p.ToJSON())));
            JSONObject noAssets = Product("hats");
            noAssets.Remove("assets");
            // With no assets object at all, the first AddAsset still succeeds.
            Assert.True(new ShopProduct(noAssets).AddAsset("model", new ShopProductAsset()));

            // Of a1's three thresholds, only the third prizes this product ("cap" in "hats"), and
            // its quantity 2 is what the lookup must return.
            Server.SetRoute("/achievements/all", "{\"achievements\":{\"a1\":{\"thresholds\":[{},{\"prize\":{\"category_id\":\"hats\",\"product_id\":\"hat\"}},"
                + "{\"prize\":{\"category_id\":\"hats\",\"product_id\":\"cap\",\"quantity\":2}}]}}}");
            // The catalogue has to be loaded before the threshold lookup can resolve
            // synchronously.
            Val(AchievementsSDK.GetAll(false, true));
            Assert.Equal(2, Val(p.GetAchievementThreshold()).Prize.Quantity);

            Server.SetRoute("/shop/product", "{\"product\":" + Product("hats") + "}");
            ShopProductRef productRef = p.GetProductRef();
            Assert.Equal("Cap", Val(productRef.GetName()));
            // GetIcon is expected to reject with NETWORK_ERROR here, while GetName succeeds.
            Assert.Equal(ERROR_STATUS.NETWORK_ERROR, ((AlreNorError)Err(productRef.GetIcon())).Status);
        }

        [Fact]
        public void SearchUsersInSessionAndImportFacebookFriends()
        {
            Server.SetRoute("/auth/login", Login);
            Server.SetRoute("/friendship/search", "{\"users\":[{\"id\":\"7\",\"first_name\":\"Ann\"}]}");
            Server.SetRoute("/friendship/add/facebook", "{}");
            Val(SDK.Init(false));
            Assert.Equal("Ann", Val(Friendship.SearchAlreNorUser("an")).Single().FirstName);

            FB.StandInUser = "42";
            FB.LogInWithReadPermissions();
            FB.StandInGraph["/me/friends?fields=id"] = "{\"data\":[{\"id\":\"1\"},{\"id\":\"2\"}]}";
            var import = Friendship.ImportAllFacebookFriends(false);
            // The import finishes on a later frame; without this tick Val sees a pending promise.
            Engine.Tick();
            Val(import);
            var (path, body) = Server.Posted.Last();
            Assert.Equal("friendship/add/facebook", path);
            // facebook_ids goes out as a string holding a JSON array, not as an array.
            Assert.Equal("[\"1\",\"2\"]", JSON.Parse(body)["facebook_ids"].AsString);
        }

        [Fact]
        public void AchievementsAdminUpdateThenReload()
        {
            Server.SetRoute("/admin/application/module/update", "{}");
            Server.SetRoute("/achievements/all", "{\"achievements\":{\"a9\":{\"thresholds\":[{\"prize\":{\"category_id\":\"c\",\"product_id\":\"p\"}}]}}}");
            // The returned catalogue comes from the reload, not from the input, which gives a9 no
            // thresholds.
            var catalogue = Val(AchievementsAdmin.Update(JSON.Parse("{\"achievements\":{\"a9\":{}}}").AsObject));
            Assert.Equal("p", catalogue.Achievements["a9"].Thresholds.Single().Prize.ProductId);
            // The update is posted first and the reload only after it.
            Assert.Equal(new[] { "admin/application/module/update", "achievements/all" }, Server.Posted.Select(x => x.path));
        }

        [Fact]
        public void FbWraperInitLogInAndGraphCalls()
        {
            FbWraper.Init();
            Assert.True(FB.IsInitialized);
            FB.StandInUser = null;
            Assert.Equal("User cancelled login", Err(FbWraper.Instance.LogIn()).Message);

            FB.StandInUser = "42";
            // The key must match the requested path exactly, spaces included.
            FB.StandInGraph["me?fields=id, first_name, last_name, gender, email, birthday, location"] = "{\"id\":\"42\",\"first_name\":\"Bo\"}";
            var login = FbWraper.Instance.LogIn();
            // No graph reply is set for this path, so its promise must reject naming it.
            var missing = new FBDelegate("/me/unknown");
            missing.StartCall();
            // One tick settles both the login and the graph call.
            Engine.Tick();
            JSONObject me = Val(login);
            Assert.Equal("Bo", me["first_name"].AsString);
            Assert.NotEmpty(me["access_token"].AsString);
            Assert.Contains("/me/unknown", Err(missing.ResultPromise).Message);
        }

        // 0-1 copy always, more with multi-ownership, never below 0; refusals pay 50 coins a GOLD copy.
        [Theory]
        [InlineData(false, 0, 1, false, 1, 0)]
        [InlineData(false, 1, 1, false, 1, 50)]
        [InlineData(true, 1, 2, false, 3, 0)]
        [InlineData(false, 0, 3, true, 0, 150)]
        [InlineData(true, 1, 3, true, 3, 0)]
        [InlineData(false, 2, 0, true, 0, 0)]
        [InlineData(true, 0, -1, false, -1, 0)]
        public void ShopQuantityRules(bool multi, int owned, int change, bool set, int expected, int coins)
        {
            // Refunds go through money/earn; this reply lets them succeed.
            Server.SetRoute("/money/earn", "{\"wallet\":{}}");
            var p = new ShopProduct(Product("quantity_" + multi, owned, multi));
            IPromise<int> result = set ? p.SetQuantity(change, true) : p.AddQuantity(change, true);
            // -1 marks an expected rejection, after which the quantity stays as owned.
            if (expected < 0) { Err(result); }
            else { Assert.Equal(expected, Val(result)); }
            Assert.Equal(expected < 0 ? owned : expected, p.Quantity);
            var paid = Server.Posted.Where(x => x.path == "money/earn").Select(x => JSON.Parse(x.body)["amount"].AsInt);
            // E.g. setting 3 on a single-ownership product left at 0 refuses all three and pays 3
            // × 50 = 150 in one call.
            Assert.Equal(coins == 0 ? new int[0] : new[] { coins }, paid);
        }

        [Theory]
        [InlineData("search", ERROR_STATUS.UNKNOWN_ERROR)]
        [InlineData("login", ERROR_STATUS.UNKNOWN_ERROR)]
        [InlineData("product", ERROR_STATUS.SERVER_ERROR)]
        [InlineData("achievements", ERROR_STATUS.SERVER_ERROR)]
        [InlineData("promotion", ERROR_STATUS.UNKNOWN_ERROR)]
        public void RequestFailuresReachRejections(string call, ERROR_STATUS status)
        {
            Server.SetRoute("/auth/login", Login);
            // users is an object instead of an array, so the search must reject.
            Server.SetRoute("/friendship/search", "{\"users\":{}}");
            Server.SetRoute("/crosspromotion/get", "{\"promotion\":{\"slug\":\"s\",\"name\":\"n\"}}");
            Exception e = null;
            switch (call)
            {
                case "search": Val(SDK.Init(false)); e = Err(Friendship.SearchAlreNorUser("a")); break;
                case "login": Server.SetRoute("/auth/login", "{\"token\":\"t\"}"); e = Err(SDK.Init(false)); break;
                case "product": e = Err(new ShopProductRef { CategoryId = "c", ProductId = "p" }.GetShopProduct()); break;
                case "achievements":
                    e = Err(AchievementsAdmin.Update(new JSONObject()));
                    // A failed update must not go on to reload the catalogue.
                    Assert.DoesNotContain(Server.Posted, x => x.path == "achievements/all");
                    break;
                case "promotion": e = Err(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.INTERSTITIAL_IMAGE, null, false)); break;
            }
            Assert.Equal(status, Assert.IsType<AlreNorError>(e).Status);
        }
    }
}
