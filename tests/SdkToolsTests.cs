/*
 * Builds the pattern spawner, the pooling manager and the upgrade window tabs in code, then checks
 * what they hand out. Spawner sets up a manager with two difficulties and a score law and a stage
 * law. Spawn passes it a parameter dictionary and turns the result into the pattern's name, or "!"
 * plus the error message. Pool sets the pooling manager's private lists by reflection, and the
 * tests count Coin Awake calls to tell new objects from pooled ones. Engine.Tick and
 * Engine.Advance let frames pass between a despawn and the reuse it allows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlreNor.Services.GameTools.PatternSpawner;
using AlreNor.Services.GameTools.Pooling;
using EasyUtils.EasyUpgradeWindow;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using LAW = PatternSpawner.LAW_TYPE;

namespace Tests
{
    // The pattern spawner and its laws, pooling, upgrade window tabs.
    public class SdkToolsTests : TestBase
    {
        /// <summary>
        /// A bare pattern whose spawn and despawn hooks do nothing, so the tests see only the
        /// manager's chaining and reuse.
        /// </summary>
        class Block : PatternController
        {
            protected override void AfterSpawn() { }
            protected override void BeforeDespawn() { }
        }

        class Coin : PoolObject
        {
            /// <summary>
            /// Counts Awake calls across Coin and GoldCoin, the prefab included, so a test can tell
            /// a new instance from a pooled one; it is static, so tests zero it themselves.
            /// </summary>
            public static int Made;
            void Awake() { Made++; }
            public override void AfterSpawn() { }
            public override void BeforeDespawn() { }
        }

        /// <summary>
        /// A subclass with nothing of its own, used to check that asking the pool for Coin can
        /// yield a GoldCoin prefab.
        /// </summary>
        class GoldCoin : Coin { }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the local position set afterwards instead of adjusting it to
            // preserve a world position.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static PatternController Block10(string name)
        {
            var b = new GameObject(name).AddComponent<Block>();
            // The end marker sits 10 units up, so each pattern chained after this one starts 10
            // higher: 0, 10, then 20.
            b.EndObject = Child(b.gameObject, "End").transform;
            b.EndObject.localPosition = new Vector3(0, 10, 0);
            return b;
        }

        // Difficulty 0 holds A, B; 1 holds C. Stage 5 asks for a missing difficulty, then index;
        // 2..8 has the highest ToStage, not last.
        static PatternSpawnerManager Spawner(int law, int picker = 0)
        {
            var m = new GameObject("Spawner").AddComponent<PatternSpawnerManager>();
            m.selectionType = (PICKER_TYPE)picker;
            m.selectedLaw = (LAW)law;
            Func<int, PatternController[], PatternControllerLevelList> tag = (t, p) => new PatternControllerLevelList { Tag = t, Patterns = new List<PatternController>(p) };
            m.DifficultyPicker = new DifficultyPicker { DebugPattern = new DebugPatternSelection(), Difficulties = new List<PatternControllerLevelList>
                { tag(0, new[] { Block10("A"), Block10("B") }), tag(1, new[] { Block10("C") }) } };
            Func<float, int, ProbabilitiesDefinition> level = (max, d) => new ProbabilitiesDefinition
            { MaxValue = max, Probabilities = new List<ProbabiltyDefinition> { new ProbabiltyDefinition { Difficulty = d, Weight = 1 } } };
            Func<int, int, int[], LevelDefinition> stages = (from, to, p) => new LevelDefinition { FromStage = from, ToStage = to, Patterns = new List<PatternSelection>
                { new PatternSelection { Difficulty = p[0], Index = p[1] }, new PatternSelection { Difficulty = p[2], Index = p[3] } } };
            // With MaxValue 100 then 500, a score of 99.9 picks difficulty 0, while exactly 100
            // already picks difficulty 1.
            m.firstLaw = new ScoreLaw { DebugProbability = new DebugProbability(), DifficultyLevels = new List<ProbabilitiesDefinition> { level(100, 0), level(500, 1) } };
            // Each definition is from, to, then two (difficulty, index) picks; 5..5 asks first for
            // difficulty 7 and second for index 5 of difficulty 0, neither present.
            m.secondLaw = new StageLaw { DebugLevel = new DebugLevel(), LevelDefinitions = new List<LevelDefinition>
                { stages(5, 5, new[] { 7, 0, 0, 5 }), stages(2, 8, new[] { 0, 0, 0, 0 }), stages(0, 1, new[] { 0, 1, 1, 0 }) } };
            return m;
        }

        static string Spawn(PatternSpawnerManager m, string key, float value, int pattern = 0)
        {
            string got = null;
            // The score goes in as a float and any other key as an int; a rejection is kept as "!"
            // plus its message so both outcomes return as one string.
            m.SpawnPattern(new Dictionary<string, object> { { "pattern", pattern }, { key, key == "score" ? value : (object)(int)value } }).Then(p => { got = p.name; }).Catch(e => { got = "!" + e.Message; });
            // got is read right after the call, so it holds a value only if the promise settled
            // inside SpawnPattern; otherwise null is returned.
            return got;
        }

        [Fact]
        public void PatternSpawnerChainsClonesBusyOnesAndResets()
        {
            var m = Spawner((int)LAW.LEVEL);
            // Stage 0 falls in 0..1, whose first pick is difficulty 0 index 1 (B) and second is
            // difficulty 1 index 0 (C).
            Assert.Equal("B", Spawn(m, "level", 0, 0));
            Assert.Equal("C", Spawn(m, "level", 0, 1));
            // The first C is still spawned, so the manager hands out a copy carrying Unity's Clone
            // suffix.
            Assert.Equal("C(Clone)", Spawn(m, "level", 0, 1));
            Assert.Equal(new Vector3(0, 20, 0), m.SpawnedPatterns[2].transform.position);
            // After Reset the first C is free again and the chain restarts at the origin.
            m.Reset();
            Assert.Equal("C", Spawn(m, "level", 0, 1));
            Assert.Equal(Vector3.zero, m.SpawnedPatterns[0].transform.position);
            // The length comes from the definition whose range holds the stage.
            m.secondLaw.LevelDefinitions[2].Patterns.Add(new PatternSelection());
            // Stage -1, below every range, gets 3 from 0..1; stage 9, above every range, gets 2.
            Assert.Equal(new[] { 3, 3, 2, 2 }, new[] { -1, 1, 2, 9 }.Select(m.GetLengthOfStage));
        }

        /// <summary>
        /// Pattern 7 at stage 0 still yields C, the second entry of 0..1; score 900, above every
        /// MaxValue, still lands in difficulty 0.
        /// </summary>
        [Theory]
        [InlineData(1, "level", 0f, 7, "C")]
        [InlineData(1, "level", -2f, 0, "B")]
        [InlineData(1, "level", 9f, 0, "A")]
        [InlineData(1, "level", 5f, 0, "!No difficulty level")]
        [InlineData(1, "level", 5f, 1, "!No Pattern founded")]
        [InlineData(0, "score", 99.9f, 0, "AB")]
        [InlineData(0, "score", 100f, 0, "C")]
        [InlineData(0, "score", 900f, 0, "AB")]
        [InlineData(0, "level", 0f, 0, "!No score")]
        [InlineData(4, "level", 0f, 0, "!No law")]
        [InlineData(-1, "level", 0f, 0, "!No picker")]
        public void LawsPickByStageOrScoreAndRejectWhatTheyCannotServe(int law, string key, float value, int pattern, string expected)
        {
            // A negative law runs law 0 with picker type 1, which the spawner rejects; every other
            // row uses picker 0.
            string got = Spawn(Spawner(Math.Max(law, 0), law < 0 ? 1 : 0), key, value, pattern);
            // Success rows list the acceptable names, so "AB" passes for either pattern of
            // difficulty 0.
            if (expected.StartsWith("!")) Assert.StartsWith(expected, got);
            else Assert.Contains(got, expected);
        }

        static PoolingManager Pool(Coin prefab, int prewarm)
        {
            var go = new GameObject("Pool");
            // A component added to an inactive object gets its Awake only on activation, so the
            // lists written by reflection below are in place when it runs.
            go.SetActive(false);
            var m = go.AddComponent<PoolingManager>();
            Action<string, object> set = (f, v) => typeof(PoolingManager).GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m, v);
            set("prefabs", new List<PoolObject> { prefab });
            set("numberNeeded", new List<int> { prewarm });
            go.SetActive(true);
            return m;
        }

        [Fact]
        public void PoolingManagerPrewarmsAndSpawnsByTypeFromThePool()
        {
            Coin.Made = 0;
            var m = Pool(new GameObject("Coin").AddComponent<Coin>(), 2);
            Engine.Advance(0.1f);
            // Three Awake calls: the prefab's own plus the two prewarmed copies.
            Assert.Equal(3, Coin.Made);
            Coin a = m.Spawn<Coin>(new Vector3(1, 2, 0)), b = m.Spawn<Coin>();
            // Both spawns took prewarmed copies, so nothing new was made.
            Assert.Equal(3, Coin.Made);
            Assert.Equal(new Vector3(1, 2, 0), a.transform.position);
            m.Spawn<Coin>();
            // The pool is now empty, so this spawn instantiates one more.
            Assert.Equal(4, Coin.Made);
        }

        [Fact]
        public void SpawnByTypeTakesASubclassPrefab_AndATwiceDespawnedObjectIsHandedOutOnce()
        {
            var m = Pool(new GameObject("Gold").AddComponent<GoldCoin>(), 0);
            Coin a = m.Spawn<Coin>();
            Assert.IsType<GoldCoin>(a);
            a.Despawn();
            a.Despawn();
            Engine.Tick();
            // The double despawn must not pool the object twice: two spawns after a frame still
            // get two distinct objects.
            Assert.NotSame(m.Spawn<Coin>(), m.Spawn<Coin>());
        }

        [Fact]
        public void ADespawnedObjectIsReusedFromTheNextFrameUnderItsOwnKey()
        {
            Coin prefab = new GameObject("Coin").AddComponent<Coin>();
            var m = Pool(prefab, 0);
            Coin gold = m.Spawn(prefab, "gold");
            gold.Despawn();
            // Despawned in this same frame, gold is not handed out yet, so a new object is made.
            Assert.NotSame(gold, m.Spawn(prefab, "gold"));
            Engine.Tick();
            Coin.Made = 0;
            // A keyless spawn does not take gold, pooled under "gold"; it instantiates, the single
            // Awake counted below.
            Assert.NotSame(gold, m.Spawn(prefab));
            Assert.Same(gold, m.Spawn(prefab, "gold"));
            Assert.Equal(1, Coin.Made);
        }

        static (Button[] buttons, GameObject[] pages) UpgradeWindow()
        {
            var root = new GameObject("Upgrade");
            // The root stays inactive while built, so the groups, tabs and windows wake only once
            // every tab's toggledObj is set.
            root.SetActive(false);
            GameObject tabs = Child(root, "Tabs"), windows = Child(root, "Windows");
            tabs.AddComponent<TabsGroup>();
            windows.AddComponent<WindowsGroup>();
            var pages = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                pages[i] = Child(Child(windows, "W").AddComponent<Window>().gameObject, "Page");
                Child(tabs, "T").AddComponent<Tab>().toggledObj = pages[i];
            }
            root.AddComponent<UpgradeWindow>();
            root.SetActive(true);
            // Tabs are created in order, so buttons[i] goes with pages[i].
            return (tabs.GetComponentsInChildren<Button>(), pages);
        }

        [Fact]
        public void UpgradeWindowTabsSelectTheirWindows()
        {
            // Two windows in the scene: each one's tabs switch its own pages.
            var (buttons, pages) = UpgradeWindow();
            // A second window built the same way checks that its tabs leave the first one's pages
            // alone.
            var (otherButtons, otherPages) = UpgradeWindow();
            Func<bool> first = () => pages[0].activeSelf && !pages[1].activeSelf;
            Assert.True(first());
            buttons[1].onClick.Invoke();
            Assert.True(pages[1].activeSelf && !first());
            buttons[0].onClick.Invoke();
            Assert.True(first());
            // The window holding page 0, selected again, ends at sibling index 1, the last of two.
            Assert.Equal(1, pages[0].transform.parent.GetSiblingIndex());
            otherButtons[1].onClick.Invoke();
            Assert.True(otherPages[1].activeSelf && first());
        }
    }
}
