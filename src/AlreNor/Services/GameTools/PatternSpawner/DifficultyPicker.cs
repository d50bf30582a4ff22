/*
 * Picks and places pattern controllers grouped by integer difficulty tag. GetRandomPattern draws
 * an index inside the matching group, adds it to the parameters and delegates to
 * GetSpecificPattern. That method gets a free instance of the pattern through CheckBeforeSpawn,
 * spawns it and moves it onto the end point left by the previous call. OldEnd carries that end
 * point between calls. An active debug selection replaces the difficulty and index parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Tools.Extensions;
using RSG;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
	[Serializable]
	public class DifficultyPicker : IPatternPicker
	{
		[SerializeField]
		internal Transform OldEnd;
		[SerializeField]
		internal List<PatternControllerLevelList> Difficulties;
		[SerializeField]
		internal DebugPatternSelection DebugPattern;

		public IPromise<PatternController> GetRandomPattern(Dictionary<string, object> parameters)
		{
			if (DebugPattern.IsActive == false && parameters.ContainsKey(PatternSpawnerManager.DIFFICULTY_KEY) == false)
			{
				return Promise<PatternController>.Rejected(
					new SystemException(
						"No " + PatternSpawnerManager.DIFFICULTY_KEY + " key founded."
					)
				);
			}

			int difficulty = DebugPattern.IsActive ? DebugPattern.DifficultyTag : (int)parameters[PatternSpawnerManager.DIFFICULTY_KEY];

			PatternControllerLevelList levelList = null;
			// There is no break, so if several groups share the tag, the last one is used to draw
			// the index.
			foreach (var item in Difficulties)
			{
				if (item.Tag == difficulty)
				{
					levelList = item;
				}
			}

			// The caller's dictionary is changed in place: any index it held is removed so the
			// drawn one can be added, since Add throws on an existing key.
			if (parameters.ContainsKey(PatternSpawnerManager.INDEX_KEY))
			{
				parameters.Remove(PatternSpawnerManager.INDEX_KEY);
			}
			if (levelList == null)
			{
				return Promise<PatternController>.Rejected(
					new SystemException("No difficulty level founded for difficulty : " + difficulty)
				);
			}
			// Draws 0 to Count - 1; an empty group gives 0, which GetSpecificPattern then rejects
			// as out of range.
			parameters.Add(PatternSpawnerManager.INDEX_KEY, levelList.GetRandomIndex());

			return GetSpecificPattern(parameters);
		}

		public IPromise<PatternController> GetSpecificPattern(Dictionary<string, object> parameters)
		{
			if (DebugPattern.IsActive == false)
			{
				if (parameters.ContainsKey(PatternSpawnerManager.DIFFICULTY_KEY) == false)
				{
					return Promise<PatternController>.Rejected(
						new SystemException(
							"No " + PatternSpawnerManager.DIFFICULTY_KEY + " key founded."
						)
					);
				}

				if (parameters.ContainsKey(PatternSpawnerManager.INDEX_KEY) == false)
				{
					return Promise<PatternController>.Rejected(
						new SystemException(
							"No " + PatternSpawnerManager.INDEX_KEY + " key founded."
						)
					);
				}
			}

			int difficulty = DebugPattern.IsActive ? DebugPattern.DifficultyTag : (int)parameters[PatternSpawnerManager.DIFFICULTY_KEY];
			int index = DebugPattern.IsActive ? DebugPattern.PatternIndex : (int)parameters[PatternSpawnerManager.INDEX_KEY];

			PatternController pattern = null;
			// For each level
			foreach (PatternControllerLevelList item in Difficulties)
			{
				// Corresponding to one

				if (item.Tag != difficulty)
				{
					continue;
				}

				// Makes up to 10 tries of the same lookup and CheckBeforeSpawn, stopping at the
				// first usable instance.
				int attempts = 0;
				do
				{
					pattern = item.GetSpecificPattern(index);
					if (pattern != null)
					{
						pattern = pattern.CheckBeforeSpawn();
					}
					attempts++;
				}
				while (pattern == null && attempts < 10);

				if (pattern == null)
				{
					return Promise<PatternController>.Rejected(
						new SystemException("No Pattern founded for difficulty : " + difficulty + " or index : " + index)
					);
				}

				pattern.Spawn();
				// Only the position moves, onto the previous end or the origin; the rotation stays
				// as it was, and the new end point becomes the anchor for the next call.
				pattern.MyTransform.position = OldEnd != null ? OldEnd.position : Vector3.zero;
				OldEnd = pattern.GetEndPoint();

				return Promise<PatternController>.Resolved(pattern);
			}
			return Promise<PatternController>.Rejected(
				new SystemException("No difficulty level founded for difficulty : " + difficulty)
			);
		}
	}

	[Serializable]
	class PatternControllerLevelList
	{
		[SerializeField]
		internal int Tag;
		[SerializeField]
		internal List<PatternController> Patterns;

		internal PatternController GetRandomPattern()
		{
			if (Patterns.Count == 0)
				return null;
			return Patterns.GetRandomElement();
		}

		internal PatternController GetSpecificPattern(int index)
		{
			// Any index outside 0 to Count - 1 returns null, for example 3 in a three-pattern
			// list.
			if (Patterns.Count - 1 < index || index < 0)
			{
				return null;
			}
			return Patterns[index];
		}

		internal int GetRandomIndex()
		{
			return UnityEngine.Random.Range(0, Patterns.Count);
		}
	}
	[Serializable]
	class DebugPatternSelection
	{
		[SerializeField]
		internal bool IsActive;
		[SerializeField]
		internal int DifficultyTag;
		[SerializeField]
		internal int PatternIndex;
	}
}
