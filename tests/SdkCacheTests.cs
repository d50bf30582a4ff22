/*
 * Checks DataCache and the JSON library. Values are cached and read again after Restart to show
 * they survive an app start, and the tests cover removal, lifetimes, environment-specific stored
 * keys, corrupt stored entries and concurrent writes. The JSON tests check that parse and print
 * round-trip, including after a trip through the cache, and how missing keys and JSON null
 * compare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using UnityEngine;
using Application = UnityEngine.Application;
using Xunit;
using ENV = AlreNor.Services.GamingCloud.WorkspaceSettings.ENVIRONMENT;

namespace Tests
{
    public class SdkCacheTests : TestBase
    {
        /// <summary>
        /// A minimal JSONBasedClass that round-trips one name so the typed cache calls have
        /// something to rebuild.
        /// </summary>
        public class Item : JSONBasedClass
        {
            public string Name;
            public override void Init(JSONObject json) { Name = json["name"]; }
            public override JSONObject ToJSON() { return new JSONObject { { "name", Name } }; }
        }

        [Fact]
        public void DataCache_KeepsEntriesAcrossRestart_AndRemoves()
        {
            DataCache.CacheValue("value", "hi");
            DataCache.CacheOne("one", new Item { Name = "one" });
            DataCache.CacheList("list", new List<Item> { new Item { Name = "a" }, new Item { Name = "b" } });
            DataCache.CacheDictionary("dictionary", new Dictionary<string, Item> { { "x", new Item { Name = "c" } } });
            // Only this entry is marked to survive RemoveAll.
            DataCache.CacheValue("kept", 7, keepOnLogout: true);
            Restart();
            DataCache.GetJSONArray("one", out CachedData stored);
            // Extract gives back the same instance on repeated calls.
            Assert.Same(stored.Extract<Item>(), stored.Extract<Item>());
            Assert.Equal("hi", (string)DataCache.GetValue("value"));
            Assert.Equal("one", DataCache.GetOne<Item>("one").Name);
            Assert.Equal("a,b", string.Join(",", DataCache.GetList<Item>("list").Select(i => i.Name)));
            Assert.Equal("c", DataCache.GetDictionary<Item>("dictionary")["x"].Name);
            DataCache.RemoveOne("value");
            Assert.Null(DataCache.GetValue("value"));
            // RemoveAll drops every entry except the keepOnLogout one, which still reads 7.
            DataCache.RemoveAll();
            Assert.Null(DataCache.GetList<Item>("list"));
            Assert.False(DataCache.HasDataKey("one"));
            Assert.Equal(7, (int)DataCache.GetValue("kept"));
        }

        [Fact]
        public void DataCache_WorkerThreadsCacheWhileTheMainThreadReads()
        {
            Exception error = null;
            // Two workers each write 20000 keys, prefixed a and b, while the main thread keeps
            // reading. The last exception thrown by a worker is kept in error.
            Thread[] workers = new[] { "a", "b" }.Select(prefix => new Thread(() =>
            {
                try { for (int i = 0; i < 20000; i++) DataCache.CacheValue(prefix + i, i); }
                catch (Exception e) { error = e; }
            })).ToArray();
            foreach (Thread worker in workers) worker.Start();
            while (workers.Any(worker => worker.IsAlive)) DataCache.GetValue("a0");
            Assert.Null(error);
            // Every b key must hold its own index.
            Assert.All(Enumerable.Range(0, 20000), i => Assert.Equal(i, (int)DataCache.GetValue("b" + i)));
        }

        [Theory]
        [InlineData(20, TIME_UNIT.Milliseconds, false)]
        [InlineData(1, TIME_UNIT.Seconds, true)]
        [InlineData(-1, TIME_UNIT.Hours, true)]
        public void DataCache_EntryIsGoneAfterItsLifetime_InMemoryAndStored(long time, TIME_UNIT unit, bool kept)
        {
            DataCache.CacheValue("life", 5, time, unit);
            Thread.Sleep(60);
            Assert.Equal(kept, DataCache.GetValue("life") != null);
            Restart();
            // The same result after Restart shows expiry applies to the stored copy as well.
            Assert.Equal(kept, DataCache.GetValue("life") != null);
        }

        /// <summary>
        /// Each space in the product name becomes an underscore, so a double space gives two.
        /// STAGING is added only for staging, while production and no environment both omit it.
        /// </summary>
        [Theory]
        [InlineData("Marble Race", ENV.STAGING, "k1", "Marble_Race_STAGING_k1")]
        [InlineData("Marble Race", ENV.PRODUCTION, "k1", "Marble_Race_k1")]
        [InlineData("Marble Race", null, "k2", "Marble_Race_k2")]
        [InlineData("My  Big Game", ENV.STAGING, "SYMBOLS", "My__Big_Game_SYMBOLS")]
        public void DataCache_StoredKeyIsProductEnvironmentKey(string product, ENV? env, string key, string stored)
        {
            Application.productName = product;
            DataCache.CacheValue(key, 1, environment: env);
            Assert.True(PlayerPrefs.HasKey(stored));
            Restart();
            Assert.Equal(1, (int)DataCache.GetValue(key, environment: env));
            // Only key SYMBOLS is expected to be found under the other environment too.
            Assert.Equal(key == "SYMBOLS", DataCache.HasDataKey(key, env == ENV.STAGING ? ENV.PRODUCTION : ENV.STAGING));
        }

        [Theory]
        [InlineData("{oops")]
        [InlineData("[1]")]
        public void DataCache_CorruptStoredEntryIsDeleted(string text)
        {
            // The stored name uses the default product name "Marble Race".
            PlayerPrefs.SetString("Marble_Race_bad", text);
            // Unparsable text and a bare array both read as null, and their stored key is deleted.
            Assert.Null(DataCache.GetValue("bad"));
            Assert.False(PlayerPrefs.HasKey("Marble_Race_bad"));
        }

        [Theory]
        [InlineData("{\"s\":\"q\\\"\\\\\\/\\n\\t\\u0001\\u00E9\"}", "{\"s\":\"q\\\"\\\\/\\n\\t\\u0001\u00e9\"}")]
        [InlineData(" [0, -1.5, 1e3, 2.5E-3, 1712345678901, 1e21] ", "[0,-1.5,1000,0.0025,1712345678901,1E+21]")]
        [InlineData("{\"a\":[true,false,null,{},[]],\"b\":{\"c\":\"\"}}", "{\"a\":[true,false,null,{},[]],\"b\":{\"c\":\"\"}}")]
        public void Json_ParsePrintRoundTrip_ThroughDataCache(string text, string printed)
        {
            Assert.Equal(printed, JSON.Parse(text).ToString());
            DataCache.CacheValue("json", JSON.Parse(text));
            Restart();
            Assert.Equal(printed, DataCache.GetValue("json").ToString());
        }

        [Fact]
        public void Json_MissingKeysAndJsonNullEqualNull()
        {
            JSONNode n = JSON.Parse("{\"z\":null,\"zero\":0,\"e\":\"\",\"g\":-1}");
            // A missing key, JSON null, a chain below a missing key and an index on an object all
            // compare equal to null.
            Assert.True(n["none"] == null && n["z"] == null && n["none"]["deeper"] == null && n[3] == null);
            // 0 and the empty string are not null, and -1 compares equal to the int -1.
            Assert.True(n["zero"] != null && n["e"] != null && n["g"] == -1 && n["zero"] != -1);
            // A missing key converts to 0 as an int.
            Assert.Equal(0, (int)n["none"]);
        }
    }
}
