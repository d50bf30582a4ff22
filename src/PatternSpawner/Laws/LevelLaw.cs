/*
 * Picks the segment for one position of a stage. GetRandomPattern reads the stage and the position
 * from the caller's parameters, looks up that stage's definition, clamps the position to its last
 * entry and has the picker either take the entry's fixed index or pick at random, passing the pool
 * size on. GetLengthOfLevel counts a stage's positions through the same lookup, so both agree on
 * which definition a stage uses.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using PatternSpawner.Picker;

namespace PatternSpawner.Laws
{
    /// <summary>
    /// Stage-driven law (LAW_TYPE.LEVEL): each stage range lists its segments in order, each one
    /// either a fixed index or a random pick in the league's pool.
    /// </summary>
    [Serializable]
    public class LevelLaw : ISpawnLaw
    {
        [SerializeField]
        internal List<LevelDefinition> LevelDefinitions = new List<LevelDefinition>();

        public IPromise<Transform> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters, bool debugOn = false, PatternController debugPattern = null)
        {
            if (!parameters.ContainsKey(PatternSpawnerManager.LEVEL_KEY))
            {
                // A missing key gives a rejected promise instead of an exception, so the failure
                // reaches the caller's promise chain.
                return Promise<Transform>.Rejected(new Exception("No parameter level founded."));
            }
            if (!parameters.ContainsKey(PatternSpawnerManager.PATTERN_KEY))
            {
                return Promise<Transform>.Rejected(new Exception("No parameter pattern founded."));
            }

            LevelDefinition levelDefinition = GetCurrentLevelDefinition((int)parameters[PatternSpawnerManager.LEVEL_KEY]);
            // Null comes only from an empty LevelDefinitions, since stages past the table fall
            // back to the definition with the highest ToStage.
            if (levelDefinition == null || levelDefinition.Patterns.Count == 0)
            {
                return Promise<Transform>.Rejected(new Exception("No level definition founded."));
            }

            // Positions past the end reuse the last entry: with four entries and position 6,
            // Min(6, 3) gives index 3.
            int patternIndex = Mathf.Min((int)parameters[PatternSpawnerManager.PATTERN_KEY], levelDefinition.Patterns.Count - 1);
            PatternSelection patternSelection = levelDefinition.Patterns[patternIndex];

            // A fresh dictionary, so the caller's parameters stay as they were when a random pick
            // rewrites INDEX_KEY.
            Dictionary<string, object> additionalParameters = new Dictionary<string, object>
            {
                { PatternControllerPicker.INDEX_KEY, patternSelection.Index }
            };
            // Without SIZE_KEY, a random pick may land on any segment in the picker's list.
            if (parameters.ContainsKey(PatternSpawnerManager.SIZE_KEY))
            {
                additionalParameters.Add(PatternSpawnerManager.SIZE_KEY, parameters[PatternSpawnerManager.SIZE_KEY]);
            }

            return patternSelection.IsRandom
                ? patternPicker.GetRandomPattern(additionalParameters, debugOn, debugPattern)
                : patternPicker.GetSpecificPattern(additionalParameters, debugOn, debugPattern);
        }

        public int GetLengthOfLevel(int level)
        {
            LevelDefinition levelDefinition = GetCurrentLevelDefinition(level);
            return levelDefinition == null ? 0 : levelDefinition.Patterns.Count;
        }

        /// <summary>
        /// The first definition whose inclusive range holds the stage; past the table, the one
        /// with the highest ToStage, so later stages keep the hardest one.
        /// </summary>
        internal LevelDefinition GetCurrentLevelDefinition(int level)
        {
            LevelDefinition levelDefMax = null;
            foreach (var item in LevelDefinitions)
            {
                // Overlapping ranges resolve in list order. With ranges 0 to 4 and 5 to 9, stage 3
                // returns the first, and stage 12 matches neither and falls back to 5 to 9.
                if (item.FromStage <= level && level <= item.ToStage)
                {
                    return item;
                }
                // The comparison is strict, so on a tie in ToStage the earlier definition is kept.
                if (levelDefMax == null || levelDefMax.ToStage < item.ToStage)
                {
                    levelDefMax = item;
                }
            }
            return levelDefMax;
        }
    }

    [Serializable]
    internal class LevelDefinition
    {
        [Tooltip("Inclusive number")]
        [SerializeField]
        internal int FromStage;
        [Tooltip("Inclusive number")]
        [SerializeField]
        internal int ToStage;
        [SerializeField]
        internal List<PatternSelection> Patterns = new List<PatternSelection>();
    }

    [Serializable]
    internal class PatternSelection
    {
        /// <summary>
        /// When true, Index is ignored: the picker replaces INDEX_KEY with a random index below the
        /// pool size.
        /// </summary>
        [SerializeField]
        internal bool IsRandom;
        [SerializeField]
        internal int Index;
    }
}
