using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// A product's prices, one per currency, read from an object of currency name -> amount,
    /// e.g. {"COINS": 100, "PREMIUM": 3}. Names that are no CURRENCY are skipped.
    /// </summary>
    public class ShopProductPrices
    {
        public Dictionary<CURRENCY, ShopProductPrice> Prices { get; private set; }

        public ShopProductPrices()
        {
            Prices = new Dictionary<CURRENCY, ShopProductPrice>();
        }

        public ShopProductPrices(JSONObject json) : this()
        {
            if (json == null) { return; }
            foreach (string key in json.Keys)
            {
                CURRENCY currency;
                if (!Enum.TryParse(key, out currency)) { continue; }
                Prices[currency] = new ShopProductPrice(currency, json[key].AsInt);
            }
        }

        /// <summary>
        /// -1 when the product has no price in this currency.
        /// </summary>
        public int GetPrice(CURRENCY currency)
        {
            return Prices.ContainsKey(currency) ? Prices[currency].Amount : -1;
        }

        public JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            foreach (var price in Prices.Values)
            {
                json.Add(price.Currency.ToString(), price.Amount);
            }
            return json;
        }
    }
}
