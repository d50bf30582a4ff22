/*
 * Picks patterns for an endless run: scripted patterns are served in order first, then each call
 * chooses a procedural config by the caller's score and asks the generator's picker for a pattern
 * from a weighted-random deck of that config.
 */
using System.Collections.Generic;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public class InfiniteChooser : PatternChooser
	{
		[SerializeField]
		private List<PatternDescriptor> ScriptedPatterns;

		[SerializeField]
		private List<ProceduralInfiniteConfig> ProceduralConfigs;

		private int nbSpawned;

		internal override void Init(LevelGeneratorBehaviour instance)
		{
			base.Init(instance);
			nbSpawned = 0;
		}

		internal override PatternDescriptor GetPattern(Dictionary<string, object> data)
		{
			// With no procedural configs the last scripted pattern repeats, since the clamp keeps
			// the index inside the list.
			if (nbSpawned < ScriptedPatterns.Count || ProceduralConfigs.Count == 0)
			{
				int index = Mathf.Clamp(nbSpawned, 0, ScriptedPatterns.Count - 1);
				PatternDescriptor spawnedPattern = ScriptedPatterns[index];
				nbSpawned++;

				return spawnedPattern;
			}

			// data must hold "score" as a boxed int; unboxing any other numeric type throws.
			int score = (int)data["score"];
			ProceduralInfiniteConfig currentConfig = null;
			foreach (ProceduralInfiniteConfig config in ProceduralConfigs)
			{
				// The first config whose UntilScore is at least the score wins, so order matters:
				// limits 100 and 500 with score 250 pick the second, and score 900 falls back to
				// the last.
				if (score > config.UntilScore)
				{
					continue;
				}

				currentConfig = config;
				break;
			}

			if (currentConfig == null)
			{
				currentConfig = ProceduralConfigs.Last();
			}

			Dictionary<string, object> pickerData = new Dictionary<string, object>();
			pickerData["name"] = currentConfig.RandomDeckName();

			return levelGeneratorInstance.GetPicker().GetPattern(pickerData);
		}
	}

	[System.Serializable]
	internal class ProceduralInfiniteConfig
	{
		[SerializeField]
		private string Description;

		[SerializeField]
		internal int UntilScore;

		[SerializeField]
		internal List<ProceduralInfiniteWeight> Probabilities;

		internal string RandomDeckName()
		{
			float sum = 0;

			foreach (ProceduralInfiniteWeight weight in Probabilities)
			{
				sum += weight.Weight;
			}

			// Cumulative walk: weights 1 and 3 sum to 4; a draw of 2.5 passes 1, then reaches 4,
			// so the second deck is returned.
			float random = UnityEngine.Random.Range(0, sum);

			sum = 0;
			foreach (ProceduralInfiniteWeight weight in Probabilities)
			{
				sum += weight.Weight;
				if (sum >= random)
				{
					return weight.DeckName;
				}
			}

			return Probabilities.Last().DeckName;
		}
	}

	[System.Serializable]
	internal class ProceduralInfiniteWeight
	{
		[SerializeField]
		internal string DeckName;

		[SerializeField]
		internal float Weight;
	}
}
