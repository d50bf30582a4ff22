using System.Collections.Generic;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// A field that every product of a category has, kept in the product's CategoryFields.
    /// </summary>
    public class ShopCategoryField
    {
        public string Name { get; private set; }

        public ShopCategoryField(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// A shop category as the server describes it: {"multi_ownership": bool, "fields": [{"name": ..}]}.
    /// </summary>
    public class ShopCategory
    {
        public List<ShopCategoryField> Fields { get; private set; }

        /// <summary>
        /// Whether a player may own more than one copy of a product of this category.
        /// </summary>
        public bool MultiOwnership { get; private set; }

        public ShopCategory(JSONObject json)
        {
            Fields = new List<ShopCategoryField>();
            MultiOwnership = json["multi_ownership"].AsBool;
            JSONArray fields = json["fields"].AsArray;
            if (fields == null) { return; }
            for (int i = 0; i < fields.Count; i++)
            {
                Fields.Add(new ShopCategoryField(fields[i]["name"].AsString));
            }
        }
    }
}
