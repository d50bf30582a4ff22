/*
 * Turns a score into a difficulty by weighted draw and asks the picker for a random pattern of
 * that difficulty. DifficultyLevels are score bands tried in list order. The first band whose
 * MaxValue exceeds the score supplies the weights, and a score beyond all of them gives difficulty
 * 0. Only the difficulty entry, plus the position entry when present, is passed on. An active
 * debug probability supplies the score.
 */
using System;
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using RSG;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
	[Serializable]
	public class ScoreLaw : ISpawnLaw
	{
		[SerializeField]
		internal List<ProbabilitiesDefinition> DifficultyLevels;
		[SerializeField]
		internal DebugProbability DebugProbability;
		public IPromise<PatternController> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters)
		{

			if (DebugProbability.IsActive == false && parameters.ContainsKey(PatternSpawnerManager.SCORE_KEY) == false)
			{
				return Promise<PatternController>.Rejected(
					new SystemException("No " + PatternSpawnerManager.SCORE_KEY + " founded in parameters.")
				);
			}

			// The score entry must be a boxed float; a boxed int or double makes this cast throw.
			float score = DebugProbability.IsActive ? DebugProbability.DebugScore : (float)parameters[PatternSpawnerManager.SCORE_KEY];

			int difficulty = GetRandomDifficulty(score);
			Dictionary<string, object> additionalParameters;

			additionalParameters = new Dictionary<string, object>
			{
				{ PatternSpawnerManager.DIFFICULTY_KEY, difficulty }
			};

			if (parameters.ContainsKey(PatternSpawnerManager.POSITION_KEY))
			{
				additionalParameters.Add(PatternSpawnerManager.POSITION_KEY, parameters[PatternSpawnerManager.POSITION_KEY]);
			}

			return patternPicker.GetRandomPattern(additionalParameters);

		}

		internal int GetRandomDifficulty(float value)
		{
			// With a single band, its weights apply to every score, whatever its MaxValue.
			if (DifficultyLevels.Count == 1)
			{
				return DifficultyLevels[0].GetRandomDifficulty();
			}
			foreach (var probabilitiesDefinition in DifficultyLevels)
			{
				// The first match wins and the test is strict: with bands of MaxValue 10 then 50,
				// a score of 5 uses the first, 30 the second, and 50 neither, returning 0.
				if (value < probabilitiesDefinition.MaxValue)
				{
					return probabilitiesDefinition.GetRandomDifficulty();
				}
			}
			return 0;
		}
	}

	[Serializable]
	class ProbabilitiesDefinition
	{
		[SerializeField]
		internal float MaxValue;
		[SerializeField]
		internal List<ProbabiltyDefinition> Probabilities;

		internal int GetRandomDifficulty()
		{
			int weight = 0;
			foreach (var probability in Probabilities)
			{
				weight += probability.Weight;
			}

			// The upper bound of Range is exclusive for ints, so this draws 0..weight - 1. With
			// weights 2 and 3, draws 0–1 give the first entry and 2–4 the second. If Probabilities
			// is empty, 0 is returned.
			int chosenWeight = UnityEngine.Random.Range(0, weight);
			foreach (var probability in Probabilities)
			{
				chosenWeight -= probability.Weight;
				if (chosenWeight < 0)
				{
					return probability.Difficulty;
				}
			}
			return 0;
		}
	}

	[Serializable]
	class ProbabiltyDefinition
	{
		[SerializeField]
		internal int Difficulty;
		[SerializeField]
		internal int Weight;
	}

	[Serializable]
	class DebugProbability
	{
		[SerializeField]
		internal bool IsActive;
		[SerializeField]
		internal float DebugScore;
	}
}
