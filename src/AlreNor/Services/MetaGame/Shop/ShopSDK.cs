/*
 * Fetches shop categories and products with RequestHandler.Post, sending each call to the /admin
 * route when isAdmin is set. Categories are kept in a shared dictionary, so each one is asked for
 * once; products are asked for again on every call. When a category cannot be read, Fallback
 * builds it from the JSON the caller passed, or rejects when there is none.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using RSG;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// The shop's categories and products from the server. Admin calls go to the /admin routes.
    /// </summary>
    public static class ShopSDK
    {
        /// <summary>
        /// Filled only by GetCategory, and only for a non-null id; nothing here removes entries.
        /// </summary>
        private static readonly Dictionary<string, ShopCategory> Categories = new Dictionary<string, ShopCategory>();

        /// <summary>
        /// A category is asked once and then kept. When the server cannot give it, fallbackJSON (the
        /// category the product's own JSON carried) is used instead; without it the call rejects.
        /// </summary>
        public static IPromise<ShopCategory> GetCategory(string categoryId, bool isAdmin, JSONObject fallbackJSON, ShopProduct product)
        {
            // The prefix keeps admin and player copies apart: "hats" is stored as "admin_hats" for
            // an admin call and as "hats" otherwise.
            string key = (isAdmin ? "admin_" : "") + categoryId;
            // A null id never matches the cache and is never stored, so each call with a null id
            // goes to the server.
            if (categoryId != null && Categories.ContainsKey(key))
            {
                return Promise<ShopCategory>.Resolved(Categories[key]);
            }
            JSONObject param = new JSONObject();
            param.Add("category_id", categoryId);
            // The result is its own promise rather than the chained one, so that a missing
            // category and a failed request both end in Fallback, which may still resolve.
            var result = new Promise<ShopCategory>();
            RequestHandler.Post(Route("/shop/category", isAdmin), param).Then(
                response =>
                {
                    JSONObject json = response.Data["category"].AsObject;
                    if (json == null)
                    {
                        // A null product puts no id in the message. The category is not cached on
                        // this path, so a later call asks the server again.
                        Fallback(result, fallbackJSON, new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "The server gave no category " + categoryId + " for product " + (product == null ? null : product.ProductId) + "."));
                        return;
                    }
                    var category = new ShopCategory(json);
                    if (categoryId != null) { Categories[key] = category; }
                    result.Resolve(category);
                }
            ).Catch(err => Fallback(result, fallbackJSON, err));
            return result;
        }

        /// <summary>
        /// Resolves with a category built from fallbackJSON, which is never cached. Without
        /// fallbackJSON it rejects with err, either the missing-category error or the request's
        /// failure.
        /// </summary>
        private static void Fallback(Promise<ShopCategory> result, JSONObject fallbackJSON, Exception err)
        {
            if (fallbackJSON == null)
            {
                result.Reject(err);
                return;
            }
            result.Resolve(new ShopCategory(fallbackJSON));
        }

        public static IPromise<ShopProduct> GetProduct(string categoryId, string productId, bool isAdmin)
        {
            return GetProduct<ShopProduct>(categoryId, productId, isAdmin);
        }

        /// <summary>
        /// Asks the server for the product each time; rejects when the answer holds none.
        /// </summary>
        public static IPromise<T> GetProduct<T>(string categoryId, string productId, bool isAdmin) where T : ShopProduct, new()
        {
            JSONObject param = new JSONObject();
            param.Add("category_id", categoryId);
            param.Add("product_id", productId);
            // Every call posts a new request, because products are never cached. T only needs a
            // parameterless constructor, and Init fills the new instance from the "product"
            // object.
            return RequestHandler.Post(Route("/shop/product", isAdmin), param).Then(
                response =>
                {
                    JSONObject json = response.Data["product"].AsObject;
                    if (json == null)
                    {
                        return Promise<T>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "The server gave no product " + categoryId + "/" + productId + "."));
                    }
                    T product = new T();
                    product.Init(json);
                    return Promise<T>.Resolved(product);
                }
            );
        }

        private static string Route(string path, bool isAdmin)
        {
            // An example of the mapping: "/shop/product" with isAdmin becomes
            // "/admin/shop/product", and without isAdmin it stays the same.
            return isAdmin ? "/admin" + path : path;
        }
    }
}
