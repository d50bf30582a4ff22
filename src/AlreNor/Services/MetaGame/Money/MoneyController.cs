using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Shop;
using RSG;

namespace AlreNor.Services.MetaGame.Money
{
    /// <summary>
    /// The player's wallet, kept by the server.
    /// </summary>
    public static class MoneyController
    {
        /// <summary>
        /// Credits amount of currency and resolves with the wallet the server answers (its
        /// "wallet" object, null when it gave none).
        /// </summary>
        public static IPromise<JSONObject> Earn(CURRENCY currency, int amount, TransactionSource source)
        {
            JSONObject param = new JSONObject();
            param.Add("currency", currency.ToString());
            param.Add("amount", amount);
            param.Add("source", source.ToString());
            return RequestHandler.Post("/money/earn", param).Then(response => response.Data["wallet"].AsObject);
        }
    }
}
