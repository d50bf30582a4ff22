/*
 * Maps a stage index and a position within that stage to a pattern request. Each LevelDefinition
 * covers an inclusive stage range and lists pattern selections. The level key chooses the
 * definition and the pattern key chooses the selection. That selection's difficulty and index go
 * to the picker's random or specific lookup. Stages past every range fall back to the definition
 * with the highest ToStage. The debug level fixes the stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RSG;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
	[Serializable]
	public class StageLaw : ISpawnLaw
	{
		[SerializeField]
		internal List<LevelDefinition> LevelDefinitions;
		[SerializeField]
		internal DebugLevel DebugLevel;

		public IPromise<PatternController> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters)
		{
			if (DebugLevel.IsActive == false)
			{
				if (parameters.ContainsKey(PatternSpawnerManager.LEVEL_KEY) == false)
				{
					return Promise<PatternController>.Rejected(new Exception("No parameter level founded."));
				}
				if (parameters.ContainsKey(PatternSpawnerManager.PATTERN_KEY) == false)
				{
					return Promise<PatternController>.Rejected(new Exception("No parameter pattern founded."));
				}
			}

			int levelIndex = (int)parameters[PatternSpawnerManager.LEVEL_KEY];
			int patternIndex = (int)parameters[PatternSpawnerManager.PATTERN_KEY];

			if (DebugLevel.IsActive)
			{
				levelIndex = DebugLevel.LevelIndex;
			}

			LevelDefinition levelDefinition = GetCurrentLevelDefinition(levelIndex);

			// Pattern indexes past the end reuse the last selection: with 4 selections, index 6
			// gives selection 3.
			if (patternIndex >= levelDefinition.Patterns.Count)
			{
				patternIndex = levelDefinition.Patterns.Count - 1;
			}

			PatternSelection patternSelection = levelDefinition.Patterns[patternIndex];

			Dictionary<string, object> additionalParameters;

			// With DifficultyPicker, a random selection's Index is discarded and a new one is
			// drawn.
			additionalParameters = new Dictionary<string, object>
			{
				{ PatternSpawnerManager.DIFFICULTY_KEY, patternSelection.Difficulty },
				{ PatternSpawnerManager.INDEX_KEY, patternSelection.Index }
			};

			return patternSelection.IsRandom ? patternPicker.GetRandomPattern(additionalParameters) : patternPicker.GetSpecificPattern(additionalParameters);
		}

		public int GetLengthOfLevel(int level)
			{
			// GetCurrentLevelDefinition applies the debug level and negative stages.
			return GetCurrentLevelDefinition(level).Patterns.Count;
		}

		internal LevelDefinition GetCurrentLevelDefinition(int levelIndex)
		{
			LevelDefinition levelDefMax = null;
			if (DebugLevel.IsActive)
			{
				levelIndex = DebugLevel.LevelIndex;
			}
			// Negative stages are treated as stage 0.
			if (levelIndex < 0)
			{
				levelIndex = 0;
			}
			// Returns the first definition whose range holds the stage, while tracking the one
			// with the largest ToStage as a fallback. With ranges 0 to 4 and 5 to 9, stage 12
			// returns the 5 to 9 definition; an empty list returns null.
			foreach (var item in LevelDefinitions)
			{
				if (item.IsInRange(levelIndex))
				{
					return item;
				}
				// The overloaded < compares ToStage only, so on a tie the earlier definition
				// stays.
				if (levelDefMax == null || levelDefMax < item)
				{
					levelDefMax = item;
				}
			}
			return levelDefMax;
		}
	}

	[Serializable]
	class LevelDefinition
	{
		[Tooltip("Inclusive number")]
		[SerializeField]
		internal int FromStage;
		[Tooltip("Inclusive number")]
		[SerializeField]
		internal int ToStage;
		[SerializeField]
		internal List<PatternSelection> Patterns;

		internal bool IsInRange(int StageIndex)
		{
			return FromStage <= StageIndex && StageIndex <= ToStage;
		}
		public static bool operator >(LevelDefinition a, LevelDefinition b)
		{
			return a.ToStage > b.ToStage;
		}
		public static bool operator <(LevelDefinition a, LevelDefinition b)
		{
			return a.ToStage < b.ToStage;
		}
	}

	[Serializable]
	class PatternSelection
	{
		[SerializeField]
		internal int Difficulty;
		[SerializeField]
		internal bool IsRandom;
		[SerializeField]
		internal int Index;
	}

	[Serializable]
	class DebugLevel
	{
		[SerializeField]
		internal bool IsActive;
		[SerializeField]
		internal int LevelIndex;
	}
}
