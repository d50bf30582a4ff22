/*
 * Pairs a picker, chosen by selectionType, with a spawn law, chosen by selectedLaw. The law turns
 * caller parameters such as score or level into difficulty and index entries and asks the picker
 * for a pattern. Each resolved pattern is appended to spawnedPatterns. Reset despawns and clears
 * that list, then drops the end anchor so the next pattern starts at the origin. The static keys
 * name the dictionary entries that laws and pickers share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Tools.Extensions;
using RSG;
using UnityEngine;
using LAW_TYPE = global::PatternSpawner.LAW_TYPE;

namespace AlreNor.Services.GameTools.PatternSpawner
{
	[Obsolete("If you are begining a project, use the LevelGenerator module")]
	public class PatternSpawnerManager : MonoBehaviour
	{
		public static string DIFFICULTY_KEY = "difficulty";
		public static string POSITION_KEY = "position";
		public static string SCORE_KEY = "score";
		public static string INDEX_KEY = "index";
		public static string LEVEL_KEY = "level";
		public static string PATTERN_KEY = "pattern";
		[SerializeField]
		internal PICKER_TYPE selectionType;
		[SerializeField]
		internal DifficultyPicker DifficultyPicker;
		[SerializeField]
		internal LAW_TYPE selectedLaw;
		[SerializeField]
		internal ScoreLaw firstLaw;
		[SerializeField]
		internal StageLaw secondLaw;
		List<PatternController> spawnedPatterns = new List<PatternController>();

		public List<PatternController> SpawnedPatterns {
			get {
				return spawnedPatterns;
			}
		}

		public IPromise<PatternController> SpawnPattern(Dictionary<string, object> parameters)
		{
			IPatternPicker patternPicker = null;
			ISpawnLaw law = null;

			// Only the difficulty picker is mapped; any other selection leaves the picker null and
			// rejects the promise.
			switch (selectionType)
			{
				case PICKER_TYPE.DIFFICULTY :
					patternPicker = DifficultyPicker;
					break;
			}

			if (patternPicker == null)
			{
				return Promise<PatternController>.Rejected(
					new SystemException("No picker was founded for " + selectionType)
				);
			}

			switch (selectedLaw)
			{
				case LAW_TYPE.RANDOM_PROBA :
					law = firstLaw;
					break;
				case LAW_TYPE.LEVEL :
					law = secondLaw;
					break;
			}

			if (law == null)
			{
				return Promise<PatternController>.Rejected(
					new SystemException("No law was founded for " + selectedLaw)
				);
			}

			return law
				.GetRandomPattern(patternPicker, parameters)
				.Then((PatternController pattern) => {

					lock (spawnedPatterns)
					{
						// Removing before adding moves a reused instance to the end of the list
						// instead of listing it twice.
						if (spawnedPatterns.Contains(pattern))
						{
							spawnedPatterns.Remove(pattern);
						}
						spawnedPatterns.Add(pattern);
					}
					return pattern;
				});
		}

		/// <summary>
		/// Stage lengths exist only for the level law; any other law throws.
		/// </summary>
		public int GetLengthOfStage(int level)
		{
			if (selectedLaw == LAW_TYPE.LEVEL)
			{
				return secondLaw.GetLengthOfLevel(level);
			}
			throw new SystemException("No.");
		}

		public Vector3 GetOldEndPosition()
		{
			// Requires an anchor to be set; after Reset the anchor is null.
			return DifficultyPicker.OldEnd.position;
		}

		public void SetOldEndPosition(Transform initSpawnTransf)
		{
			DifficultyPicker.OldEnd = initSpawnTransf;
		}

		public void Reset()
		{
			lock (spawnedPatterns)
			{
				foreach (var item in spawnedPatterns)
				{
					item.Despawn();
				}
				spawnedPatterns.Clear();
			}
			SetOldEndPosition(null);
		}
	}

	[Serializable]
	class PatternTransformDefinition
	{
		[SerializeField]
		internal int difficulty;
		[SerializeField]
		internal List<PatternController> patterns;
	}
}
