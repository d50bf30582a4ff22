/*
 * Models one shop catalogue product that is read from and written back to JSON, together with a
 * light reference type that names a product by its ids. Init fills the product from a JSON object
 * and then resolves its category asynchronously, through ShopSDK, to copy category-specific
 * fields. ToJSON writes everything back out, and Clone, GetProductRef and GetReference all build
 * on it. Quantity changes go through a check, CheckAuthorizedToAddQuantity, that asks the category
 * whether more than one copy may be owned. When a change is refused, the product can pay coins
 * instead through MoneyController. Update merges another instance's values in by reflection, and
 * can leave the user's quantity and activation untouched.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;
using UnityEngine;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Shop
{
    [System.Serializable]
    public class ShopProduct : JSONBasedClass, ICloneable, IComparable<ShopProduct>
    {
        /// <summary>
        /// The numeric value of a level is used as an index into the per-copy compensation table in
        /// OfferCompensation, so SILVER maps to the first entry and LEGENDARY to the fourth.
        /// </summary>
        public enum LEVELS
        {
            SILVER = 0,
            GOLD = 1,
            EPIC = 2,
            LEGENDARY = 3,
        }

        /// <summary>
        /// Sets non-null defaults so that Init, ToJSON and the asset methods can use these members
        /// even when the JSON lacks the matching keys.
        /// </summary>
        public ShopProduct()
        {
            Prices              = new ShopProductPrices();
            Assets              = new Dictionary<string, ShopProductAsset>();
            AchievementIds      = new List<string>();
            Released            = true;
            Tags                = new List<string>();
            CategoryFields      = new JSONObject();
            CustomData          = new JSONObject();
        }

        /// <summary>
        /// The parameterless constructor runs first, so Init starts from the defaults above.
        /// </summary>
        public ShopProduct(JSONObject json, ShopCategory category = null) : this() => Init(json, category);

        public string             CategoryId         { get; private set; }
        public ShopCategory       Category           { get; private set; }
        public string             ProductId          { get; private set; }
        public LEVELS             Level              { get; private set; }
        public string             IconURL            { get; private set; }
        public string             NameLocale         { get; private set; }
        public string             Name               { get; private set; }
        public ShopProductPrices  Prices             { get; private set; }
        public int                Promotion          { get; private set; }
        public Dictionary<string, ShopProductAsset> Assets { get; private set; }
        public List<string>       AchievementIds     { get; private set; }
        public JSONObject         CategoryFields     { get; private set; }
        public JSONObject         CustomData         { get; private set; }
        public bool               NotBuyable         { get; private set; }
        public bool               NotInChest         { get; private set; }
        public bool               Released           { get; private set; }
        public int                Order              { get; private set; }
        public List<string>       Tags               { get; private set; }

        public int Quantity { get; private set; }

        public bool Activated { get; set; }

        /// <summary>
        /// Ownership means at least one copy. Quantity only changes through Init, Update and the
        /// quantity methods below.
        /// </summary>
        public bool IsOwned => Quantity > 0;

        public string CategoryProductId  => CategoryId + "_" + ProductId;
        /// <summary>
        /// The level is added by its enum name, for example "GOLD", not by its number.
        /// </summary>
        public string CategoryLevelProductId  => CategoryId + "_" + Level + "_" + ProductId;
        /// <summary>
        /// CompareTo sorts by this text using ordinal order, so levels sort by name and not by
        /// rank: "EPIC" comes before "GOLD", which comes before "SILVER". The scaled Order value is
        /// compared as text too.
        /// </summary>
        public string CategoryLevelOrderProductId  => CategoryId + "_" + Level + "_" + (Order * 0.0001f) + "_" + ProductId;

        public override void Init(JSONObject json) { Init(json, null); }

        public virtual void Init(JSONObject json, ShopCategory category)
        {
            // A null category keeps any category already set. The category is stored before the
            // null-json return, so a product can be given a category without any data.
            if (category != null) { Category = category; }
            if (json == null) { return; }
            CategoryId         = json["category_id"].AsString;
            ProductId          = json["product_id"].AsString;
            Level              = (LEVELS) json["level"].AsInt;
            Promotion          = json["promotion"].AsInt;
            IconURL            = json["icon_url"].AsString;
            NameLocale         = json["name_locale"].AsString;
            Name               = json["name"].AsString;
            // Without an "assets" key, the previous or default dictionary is kept and not cleared.
            if (json.Has("assets")) { Assets = json["assets"].AsObject.ConvertIntoDictionary<ShopProductAsset>(); }
            // Prices are always rebuilt, even when the JSON has no "prices" entry.
            Prices             = new ShopProductPrices(json["prices"].AsObject);
            Quantity           = json["quantity"].AsInt;
            Activated          = json["activated"].AsBool;
            NotBuyable         = json["notBuyable"].AsBool;
            NotInChest         = json["notInChest"].AsBool;
            Released           = json["released"].AsBool;
            Order              = json["order"].AsInt;
            CustomData         = json["custom"].AsObject;
            // Tags and achievement ids are replaced only when the JSON holds an array for them.
            // Otherwise the earlier lists stay as they are.
            if (json["tags"] != null && json["tags"].AsArray != null)
            {
                var tags = json["tags"].AsArray;
                Tags.Clear();
                for (int i = 0; i < tags.Count; i++) { Tags.Add(tags[i].AsString); }
            }
            if (json["achievement_ids"] != null && json["achievement_ids"].AsArray != null)
            {
                var achievementIds = json["achievement_ids"].AsArray;
                AchievementIds.Clear();
                for (int i = 0; i < achievementIds.Count; i++) { AchievementIds.Add(achievementIds[i].AsString); }
            }

            // The JSON's "category" object is passed as fallback data for the lookup. The fields
            // copied in the callback may be filled after Init returns, if the promise resolves
            // later.
            GetCategory(json["category"].AsObject).Then(
                newCategory =>
                {
                    CategoryFields = new JSONObject();
                    foreach (var categoryField in Category.Fields)
                    {
                        // Copies this product's value for each field the category declares, keyed
                        // by that field's name. ToJSON writes these values back out.
                        CategoryFields[categoryField.Name] = json[categoryField.Name];
                    }
                }
            );
        }

        public override JSONObject ToJSON()
        {

            JSONArray jsonTags = new JSONArray();
            foreach (var s in Tags)              { jsonTags.Add(s); }
            JSONArray jsonAchievementIds = new JSONArray();
            foreach (var s in AchievementIds)    { jsonAchievementIds.Add(s); }

            JSONObject productJSON = new JSONObject
                            {
                                {"category_id"         , CategoryId           },
                                {"product_id"          , ProductId            },
                                {"level"               , (int) Level          },
                                {"promotion"           , Promotion            },
                                {"icon_url"            , IconURL              },
                                {"name_locale"         , NameLocale           },
                                {"name"                , Name                 },
                                {"assets"              , Assets.ConvertToJSON() },
                                {"prices"              , Prices.ToJSON()      },
                                {"quantity"            , Quantity             },
                                {"activated"           , Activated            },
                                {"notBuyable"          , NotBuyable           },
                                {"notInChest"          , NotInChest           },
                                {"released"            , Released             },
                                {"order"               , Order                },
                                {"tags"                , jsonTags             },
                                {"custom"              , CustomData           },
                                {"sku"                 , ProductId            },
                                {"achievement_ids"     , jsonAchievementIds   },
                            };
            // Category fields are written last, so a category field with the same name as a fixed
            // key replaces that key's value. Null values are left out.
            foreach (var categoryField in CategoryFields.Keys)
            {
                if (CategoryFields[categoryField] != null)
                    productJSON[categoryField] = CategoryFields[categoryField];
            }

            return productJSON;
        }

        /// <summary>
        /// The key argument is ignored. Pages are always indexed by the category, level and product
        /// id.
        /// </summary>
        public override string GetPageIndex(string pageIndexKey = "") => CategoryLevelProductId;


        public IPromise<ShopCategory> GetCategory(JSONObject fallbackJSON = null)
        {
            // The lookup is always made with isAdmin set to false.
            bool isAdmin = false;
            IPromise <ShopCategory> thenCategory;
            // The category is fetched only when none is cached. Either way, the result is stored
            // in Category, so later calls resolve right away.
            if (Category == null)
            {
                thenCategory = ShopSDK.GetCategory(CategoryId, isAdmin, fallbackJSON, this);
            }
            else { thenCategory = Promise<ShopCategory>.Resolved(Category); }
            return thenCategory.Then(
                (newCategory) =>
                {
                    Category = newCategory;
                    return Category;
                }
            );
        }

        public IPromise<Sprite>      GetIcon()
        {
            // Only a null URL is rejected here. An empty string is passed on to Media.GetSprite.
            if (IconURL == null) { return Promise<Sprite>.Rejected(new AlreNorError(ERROR_STATUS.NETWORK_ERROR, "No icon url was found.")); }
            return Media.GetSprite(IconURL, false);
        }

        public bool AddAsset(string key, ShopProductAsset shopProductAsset)
        {
            // An existing key is never overwritten; the call returns false and the dictionary is
            // unchanged.
            if (Assets.ContainsKey(key)) { return false; }
            Assets.Add(key, shopProductAsset);
            return true;
        }

        public bool RemoveAsset(string key)
        {
            // Returns false when the key is absent, so callers can tell whether anything was
            // removed.
            if (!Assets.ContainsKey(key)) { return false; }
            Assets.Remove(key);
            return true;
        }

        public ShopProductAsset GetAsset(string key)
        {
            if (Assets.ContainsKey(key)) { return Assets[key];}
            return null;
        }

        public Dictionary<CURRENCY, ShopProductPrice>           GetPrices() { return Prices.Prices; }
        public int                                              GetPrice(CURRENCY currency) { return Prices.GetPrice(currency); }

        public IPromise<AchievementThreshold> GetAchievementThreshold(bool isAdmin = false)
        {
            return GetAchievementThresholds(isAdmin).Then(
                thresholds =>
                {
                    // Takes the first matching threshold in the order GetAchievementThresholds
                    // builds them. An empty result becomes a rejection.
                    if (thresholds.Count > 0) { return Promise<AchievementThreshold>.Resolved(thresholds[0]); }
                    return Promise<AchievementThreshold>.Rejected(new Exception("This shop product is not linked to any achievement"));
                });
        }
        public IPromise<List<AchievementThreshold>> GetAchievementThresholds(bool isAdmin = false)
        {
            // Loads the whole achievements catalogue. It then keeps only the thresholds that
            // belong to this product's listed achievements and whose prize is this exact product.
            return AchievementsSDK.GetAll(isAdmin, false).Then(
                achievementsCatalogue =>
                {
                    List<AchievementThreshold> achievementThresholds = new List<AchievementThreshold>();
                    foreach (var achievementId in AchievementIds)
                    {
                        // Achievement ids that the catalogue does not know are skipped silently.
                        if (!achievementsCatalogue.Achievements.ContainsKey(achievementId)) { continue; }
                        Achievement achievement = achievementsCatalogue.Achievements[achievementId];
                        foreach (var threshold in achievement.Thresholds)
                        {
                            if (threshold.Prize == null) { continue; }
                            if (threshold.Prize.CategoryId != CategoryId) { continue; }
                            if (threshold.Prize.ProductId != ProductId) { continue; }
                            achievementThresholds.Add(threshold);
                        }
                    }
                    
                    return achievementThresholds;
                }
            );
        }

        public ShopProductRef GetProductRef()
        {
            return new ShopProductRef(this.ToJSON());
        }
        
        /// <summary>
        /// Resolves with the quantity held after the attempt, whether or not the addition was
        /// allowed. A refusal therefore yields the unchanged quantity.
        /// </summary>
        public IPromise<int> AddQuantity(int quantity, bool useCompensation = false)
        {
            return TryAddQuantity(quantity, useCompensation).Then(
                (added) => Promise<int>.Resolved(Quantity)
            );
        }
        
        public IPromise<bool> TryAddQuantity(int quantity, bool useCompensation)
        {
            // Rejects before any lookup if the result would drop below zero. For example, removing
            // 2 when 1 is held gives -1.
            if (Quantity + quantity < 0)
            {
                return Promise<bool>.Rejected(new Exception("Quantity value can not be less than 0"));
            }
            return CheckAuthorizedToAddQuantity(quantity).Then<bool>(
                (canAddQuantity =>
                {
                    if (canAddQuantity) { Quantity += quantity; }
                    // Compensation is started without waiting, so the returned promise does not
                    // wait for the coins to be paid.
                    if (!canAddQuantity && useCompensation) { OfferCompensation(quantity); }
                    return Promise<bool>.Resolved(canAddQuantity); })
            );
        }

        public virtual IPromise<bool> CheckAuthorizedToAddQuantity(int quantity)
        {
            if (Quantity + quantity < 0) { return Promise<bool>.Rejected(new Exception("Quantity value can not be less than 0")); }
            // Totals of zero or one are always allowed. For example, going from 1 to 2 copies
            // reaches the category check, and it succeeds only when the category allows multiple
            // ownership.
            if (Quantity + quantity <= 1) { return Promise<bool>.Resolved(true); }
            return GetCategory().Then(category => category.MultiOwnership);
        }
        
        public IPromise<int> SetQuantity(int quantity, bool useCompensation)
        {
            return TrySetQuantity(quantity, useCompensation).Then(
                wasSet => Quantity
            );
        }
        public IPromise<bool> TrySetQuantity(int quantity, bool useCompensation)
        {
            if (quantity < 0) { return Promise<bool>.Rejected(new Exception("Quantity value can not be less than 0")); }
            
            // The target is turned into a difference for the check. For example, holding 1 and
            // setting 3 checks adding 2.
            return CheckAuthorizedToAddQuantity(quantity - Quantity).Then(
                (canSetQuantity) =>
                {  
                    return GetCategory().Then(category =>
                    {
                        if (!canSetQuantity)
                        {
                            // Pays compensation for the refused difference, so setting 3 while
                            // holding 1 pays for 2 copies.
                            if (useCompensation) { OfferCompensation(quantity - Quantity); }
                            return false;
                        }
                        
                        // Without multiple ownership, the stored quantity is capped at one.
                        if (!category.MultiOwnership && quantity > 1) { Quantity = 1; }
                        else { Quantity = quantity; }
                        return true;
                    });
                }
            );
        }

        public IPromise<int> OfferCompensation(int quantity)
        {
            JSONArray coinsPerCopyByLevel = new JSONArray() { 10, 50, 300, 1000 };
            // The per-copy rate comes from the product's level. For example, a GOLD product reads
            // index 1, 50 coins, so 3 copies pay 150 coins.
            int compensation = (int) coinsPerCopyByLevel[(int) Level] * quantity;
            // The coins are added with TransactionSource.NONE. The promise resolves with the coin
            // amount, not with the wallet.
            return MoneyController.Earn(CURRENCY.COINS, compensation, TransactionSource.NONE).Then<int>(
                (wallet) =>
                {
                    Debug.Log("Offer financial compensation of " + compensation + " coins for shopProduct : " + Name);
                    return compensation;
                }
            );
        }
        /// <summary>
        /// The copy is made through a JSON round trip, so only serialized data is carried over. The
        /// Category object is shared with the original and not copied.
        /// </summary>
        public virtual object Clone() { return new ShopProduct(this.ToJSON(), Category); }

        public override bool IsSame(JSONBasedClass other)
        {
            ShopProduct shopProduct = other as ShopProduct;
            if (shopProduct == null) { return false; }
            // Two products count as the same when their product and category ids match, even if
            // all other data differs.
            return shopProduct.ProductId == ProductId && shopProduct.CategoryId == CategoryId;
        }
        
        public override bool Update(JSONBasedClass other) { return Update(other, false); }
        public bool Update(JSONBasedClass          other, bool keepUserData)
        {
            ShopProduct shopProduct = other as ShopProduct;
            if (shopProduct == null) { return false; }
            bool hasChanged = false;
            // These properties hold per-user state. When keepUserData is true, they are skipped so
            // that catalogue refreshes do not reset ownership.
            List<string> userPropertyNames = new List<string>() { "Quantity", "Activated"};
            List<string> propertyNames = new List<string>() { "CategoryId", "ProductId", "Level", "Promotion", "IconURL", "NameLocale", "Name", "Assets", "Prices", "Quantity", "Activated", "NotBuyable", "NotInChest", "Released", "Order", "Tags", "CategoryFields", "CustomData" };
            foreach (var propertyName in propertyNames)
            {
                if(userPropertyNames.Contains(propertyName) && keepUserData) { continue; }
                // Properties are looked up by name, so renaming a property without updating this
                // list silently drops it from the merge.
                PropertyInfo propertyInfo = shopProduct.GetType().GetProperty(propertyName);
                if (propertyInfo == null) { continue; }
                var otherValue = propertyInfo.GetValue(shopProduct);
                var currentValue = propertyInfo.GetValue(this);
                // A null value on the other product never clears the current value, so Update can
                // only overwrite values and never remove them.
                if (otherValue == null) { continue; }
                if (ValueText(otherValue) == ValueText(currentValue)) { continue; }
                hasChanged = true;
                // Assigns the other product's object itself. Reference values such as Assets,
                // Prices and Tags are then shared between both instances.
                propertyInfo.SetValue(this, otherValue);
            }
            return hasChanged;
        }

        /// <summary>
        /// What Update compares a property by: prices, assets and tags as JSON, any other value as
        /// its text, so equal values held in other instances count as unchanged.
        /// </summary>
        private static string ValueText(object value)
        {
            if (value is ShopProductPrices prices) { return prices.ToJSON().ToString(); }
            if (value is Dictionary<string, ShopProductAsset> assets) { return assets.ConvertToJSON().ToString(); }
            if (value is List<string> tags) { var array = new JSONArray(); tags.ForEach(tag => array.Add(tag)); return array.ToString(); }
            return value?.ToString();
        }

        public int CompareTo(ShopProduct shopProduct)
        {
            // Ordinal comparison of the composite key: category first, then level name, then
            // scaled order, then product id.
            return String.Compare(CategoryLevelOrderProductId, shopProduct.CategoryLevelOrderProductId, StringComparison.Ordinal);
        }

        public ShopProductRef GetReference()
        {
            // Builds the same reference as GetProductRef. The reference keeps only the category
            // id, product id and quantity from the JSON.
            return new ShopProductRef(this.ToJSON());
        }

    } 
    /// <summary>
    /// Points to a product by category and product id, together with a quantity. It is resolved to
    /// the full product through ShopSDK when needed.
    /// </summary>
    public class ShopProductRef : JSONBasedClass
    {
        public ShopProductRef() { }
        public ShopProductRef(JSONObject json) : this() { Init(json); }

        public string       CategoryId          { get; set; }
        public string       ProductId           { get; set; }
        public int          Quantity            { get; set; }

        public override void Init(JSONObject json)
        {
            // Values are taken through the JSON library's implicit conversions, so missing keys
            // give whatever those conversions return.
            CategoryId          = json["category_id"];
            ProductId           = json["product_id"];
            Quantity            = json["quantity"];
        }

        public override JSONObject ToJSON() {
            return new JSONObject
                   {
                       { "category_id", CategoryId },
                       { "product_id", ProductId },
                       { "quantity", Quantity }
                   }; 
        }

        public IPromise<ShopProduct> GetShopProduct(bool isAdmin = false)
        {
            // Products in this category are loaded as ShopProductPack and then returned as their
            // base type. All other categories use the plain product loader.
            if (CategoryId == "product_packs")
            {
                return ShopSDK.GetProduct<ShopProductPack>(CategoryId, ProductId, isAdmin).Then<ShopProduct>(productPack => productPack);
            }
            return ShopSDK.GetProduct(CategoryId, ProductId, isAdmin);
        }

        public IPromise<string> GetName(bool isAdmin = false)
        {
            // Each of these helpers loads the full product again through GetShopProduct before
            // reading a single value from it.
            return GetShopProduct(isAdmin).Then(product => Promise<string>.Resolved(product.Name));
        }
        
        public IPromise<string> GetIconUrl(bool isAdmin = false)
        {
            return GetShopProduct(isAdmin).Then(product => Promise<string>.Resolved(product.IconURL));
        }
        
        public IPromise<Sprite> GetIcon(bool isAdmin = false)
        {
            // Chains into the product's own GetIcon, so a product without an icon URL makes this
            // promise reject as well.
            return GetShopProduct(isAdmin).Then(product => product.GetIcon());
        }
    }
}
