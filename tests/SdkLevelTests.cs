using System;
using System.Collections.Generic;
using System.Reflection;
using AlreNor.Services.GameTools.LevelGenerator;
using UnityEngine;
using Xunit;

namespace Tests
{
    // LevelGenerator and the deck picks it rests on.
    public class SdkLevelTests : TestBase
    {
        class Chunk : PatternDescriptor
        {
            public override void AfterSpawn() { }
            public override void BeforeDespawn() { }
        }

        List<PatternDescriptor> forest, desert;

        // Fills serialized fields (name, value, ...) as a scene would.
        static T Set<T>(T o, params object[] f)
        {
            for (int i = 0; i < f.Length; i += 2) o.GetType().GetField((string)f[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, f[i + 1]);
            return o;
        }

        // Chunks 10 long: the EndPoint child sits 10 up.
        static List<PatternDescriptor> Deck(string prefix)
        {
            var list = new List<PatternDescriptor>();
            for (int i = 0; i < 3; i++)
            {
                var c = new GameObject(prefix + i).AddComponent<Chunk>();
                var end = new GameObject("End").transform;
                end.SetParent(c.transform, false);
                end.localPosition = Vector3.up * 10;
                list.Add(Set(c, "endPoint", end));
            }
            return list;
        }

        DeckPicker Picker()
        {
            forest = Deck("f");
            desert = Deck("d");
            return Set(ScriptableObject.CreateInstance<DeckPicker>(), "Decks", new List<DeckDescritption>
            {
                new DeckDescritption { Name = "Forest", Patterns = forest },
                new DeckDescritption { Name = "Desert", Patterns = desert }
            });
        }

        static LevelGeneratorBehaviour Generator(PatternPicker picker, PatternChooser chooser)
        {
            var go = new GameObject("Level");
            go.SetActive(false);
            var g = go.AddComponent<LevelGeneratorBehaviour>();
            g.PatternPicker = picker;
            g.PatternChooser = chooser;
            g.PatternSpawner = ScriptableObject.CreateInstance<ClassicSpawner>();
            go.SetActive(true);
            return g;
        }

        static string Spawn(LevelGeneratorBehaviour g, string key, int value, int index = 0)
        {
            return g.Spawn(new Dictionary<string, object> { { key, value }, { "index", index } }).name.Replace("(Clone)", "");
        }

        [Fact]
        public void StageChooserChainsChunksAndReplaysPicksAfterRestart()
        {
            var runs = new List<string>();
            for (int run = 0; run < 2; run++)
            {
                UnityEngine.Random.InitState(run);
                var picker = Picker();
                var random = new ProceduralStagePattern { DeckName = "Forest,Desert", isRandom = true };
                var chooser = Set(ScriptableObject.CreateInstance<StageChooser>(),
                    "ScriptedLevels", new List<ScriptedStageLevel> { new ScriptedStageLevel { Patterns = new List<PatternDescriptor> { forest[0], desert[0] } } },
                    "ProceduralLevels", new List<ProceduralStageLevel> { new ProceduralStageLevel { FromLevel = 1, ToLevel = 9, Patterns = new List<ProceduralStagePattern> { random, random, random, random } } });
                var g = Generator(picker, chooser);
                Assert.Equal("d0", Spawn(g, "level", 0, 5));
                string picks = "";
                for (int i = 0; i < 4; i++) picks += Spawn(g, "level", 1, i);
                runs.Add(picks);
                var chunks = g.GetSpawner().GetCurrentPatterns();
                for (int i = 0; i < chunks.Count; i++) Assert.Equal(new Vector3(0, 10 * i, 0), chunks[i].transform.position);
                Restart();
            }
            Assert.Equal(runs[0], runs[1]);
        }

        [Fact]
        public void InfiniteChooserFollowsScoreAndDebugChooserCycles()
        {
            Func<string, int, ProceduralInfiniteConfig> config = (deck, until) => new ProceduralInfiniteConfig
            { UntilScore = until, Probabilities = new List<ProceduralInfiniteWeight> { new ProceduralInfiniteWeight { DeckName = deck, Weight = 1 } } };
            var picker = Picker();
            var infinite = Set(ScriptableObject.CreateInstance<InfiniteChooser>(), "ScriptedPatterns", new List<PatternDescriptor> { forest[2] },
                "ProceduralConfigs", new List<ProceduralInfiniteConfig> { config("Forest", 10), config("Desert", 100) });
            var g = Generator(picker, infinite);
            Assert.Equal("f2", Spawn(g, "score", 500));
            Assert.StartsWith("f", Spawn(g, "score", 10));
            Assert.StartsWith("d", Spawn(g, "score", 11));
            Assert.StartsWith("d", Spawn(g, "score", 5000));

            g = Generator(picker, Set(ScriptableObject.CreateInstance<DebugChooser>(), "DebugMode", 1, "DebugLevel", new List<PatternDescriptor> { forest[1], desert[2] }));
            Assert.Equal("f1d2f1", Spawn(g, "level", 0) + Spawn(g, "level", 0) + Spawn(g, "level", 0));
        }

        [Theory]
        [InlineData("forest", 1, "Forest", 1)]
        [InlineData("DESERT", 7, "Desert", 2)]
        [InlineData("desert,DESERT", 0, "Desert", 0)]
        [InlineData("Jungle", 0, null, 0)]
        public void DeckPickerMatchesNamesWithoutCaseClampsIndexAndRejectsUnknownDecks(string name, int index, string deck, int expected)
        {
            var picker = Picker();
            Dictionary<string, object> output = null;
            Func<PatternDescriptor> pick = () => picker.GetPattern(new Dictionary<string, object> { { "name", name }, { "index", index } }, out output);
            if (deck == null)
            {
                Assert.Throws<Exception>(pick);
                return;
            }
            Assert.Same((deck == "Forest" ? forest : desert)[expected], pick());
            Assert.Equal(deck, output["name"]);
            Assert.Equal(expected, output["index"]);
        }
    }
}
