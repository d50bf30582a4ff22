/*
 * Chooses patterns for numbered stages: levels below the scripted count, or any level when no
 * procedural levels exist, use fixed lists, while later levels fill each slot through the picker
 * and record the deck name and index it returns in DataCache, so revisiting a level and slot
 * replays the same pattern across sessions. Init must run before GetPattern to load that record.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public class StageChooser : PatternChooser
	{
		/// <summary>
		/// The saved record maps level number to slot index to {name, index}, with all keys as
		/// strings.
		/// </summary>
		private const string CACHE_KEY = "LEVEL_GENERATOR_STAGE_SAVED";

		[SerializeField]
		private bool ResetCounterForProceduralLevels;

		[SerializeField]
		private List<ScriptedStageLevel> ScriptedLevels;

		[SerializeField]
		private List<ProceduralStageLevel> ProceduralLevels;

		JSONObject savedPattern;

		internal override void Init(LevelGeneratorBehaviour instance)
		{
			base.Init(instance);

			savedPattern = DataCache.GetJSONObject(CACHE_KEY);

			if (savedPattern == null)
			{
				savedPattern = new JSONObject();
			}
		}

		/// <summary>
		/// Mirrors GetPattern's branch rule; e.g. two scripted levels and no procedural ones map
		/// level 7 to level 1.
		/// </summary>
		public int GetLevelLength(int level)
		{
			if (level < ScriptedLevels.Count || ProceduralLevels.Count == 0)
			{
				level = Mathf.Clamp(level, 0, ScriptedLevels.Count - 1);
				return ScriptedLevels[level].Patterns.Count;
			}
			else
			{
				return GetProceduralLevel(level).Patterns.Count;
			}
		}

		internal override PatternDescriptor GetPattern(Dictionary<string, object> data)
		{
			// Both values must be boxed ints; out-of-range scripted levels and slots are clamped
			// to the ends.
			int level = (int)data["level"];
			int index = (int)data["index"];

			if (level < ScriptedLevels.Count || ProceduralLevels.Count == 0)
			{
				level = Mathf.Clamp(level, 0, ScriptedLevels.Count - 1);
				ScriptedStageLevel stageLevel = ScriptedLevels[level];

				index = Mathf.Clamp(index, 0, stageLevel.Patterns.Count - 1);
				return stageLevel.Patterns[index];
			}
			else
			{
				// Replay happens only when both the level and this slot are recorded; otherwise a
				// fresh pattern is picked and saved.
				if (savedPattern.Has(level.ToString()))
				{
					JSONObject levelHistory = savedPattern[level.ToString()].AsObject;
					if (levelHistory.Has(index.ToString()))
					{
						JSONObject patternDetails = levelHistory[index.ToString()].AsObject;

						Dictionary<string, object> pickerData = new Dictionary<string, object>();
						pickerData.Add("name", patternDetails["name"].AsString);
						pickerData.Add("index", patternDetails["index"].AsInt);

						return levelGeneratorInstance.GetPicker().GetPattern(pickerData);
					}
				}

				Dictionary<string, object> passData;
				// passData comes back from the picker and must carry "name" and "index", which the
				// casts below read.
				PatternDescriptor pattern = GetProceduralPattern(GetProceduralLevel(level), index, out passData);

				if (!savedPattern.Has(level.ToString()))
				{
					savedPattern.Add(level.ToString(), new JSONObject());
				}

				JSONObject thisLevelJson = savedPattern[level.ToString()].AsObject;

				if (!thisLevelJson.Has(index.ToString()))
				{
					thisLevelJson.Add(index.ToString(), new JSONObject());
				}

				JSONObject thisPatternJson = thisLevelJson[index.ToString()].AsObject;
				thisPatternJson.Add("name", (string)passData["name"]);
				thisPatternJson.Add("index", (int)passData["index"]);

				// Writes the nested entries back into their parents before the whole record is
				// cached, after every newly picked slot.
				thisLevelJson[index.ToString()] = thisPatternJson;
				savedPattern[level.ToString()] = thisLevelJson;

				DataCache.CacheJSONObject(CACHE_KEY, savedPattern);

				return pattern;
			}
		}

		private ProceduralStageLevel GetProceduralLevel(int level)
		{
			// With the flag set, procedural ranges count from the first procedural level: three
			// scripted levels turn level 5 into 2.
			if (ResetCounterForProceduralLevels)
			{
				level -= ScriptedLevels.Count;
			}

			ProceduralStageLevel result = null;
			foreach (ProceduralStageLevel stageLevel in ProceduralLevels)
			{
				// The first range holding the level wins; with none matching, the last procedural
				// level serves.
				if (!stageLevel.isInThisRange(level))
				{
					continue;
				}

				result = stageLevel;
				break;
			}

			if (result == null)
			{
				result = ProceduralLevels.Last();
			}

			return result;
		}

		private PatternDescriptor GetProceduralPattern(ProceduralStageLevel level, int index)
		{
			Dictionary<string, object> passData;
			return GetProceduralPattern(level, index, out passData);
		}

		private PatternDescriptor GetProceduralPattern(ProceduralStageLevel level, int index, out Dictionary<string, object> output)
		{
			index = Mathf.Clamp(index, 0, level.Patterns.Count - 1);

			ProceduralStagePattern pattern = level.Patterns[index];

			Dictionary<string, object> pickerData = new Dictionary<string, object>();
			pickerData["name"] = pattern.DeckName;

			// Fixed patterns send their stored index; random ones send only the deck name.
			if (!pattern.isRandom)
			{
				pickerData["index"] = pattern.index;
			}

			return levelGeneratorInstance.GetPicker().GetPattern(pickerData, out output);
		}
	}

	[System.Serializable]
	internal class ScriptedStageLevel
	{
		[SerializeField]
		string LevelDescription;

		[SerializeField]
		internal List<PatternDescriptor> Patterns;
	}

	[System.Serializable]
	internal class ProceduralStageLevel
	{
		[SerializeField]
		string LevelDescription;

		[Tooltip("Includes this value")]
		[SerializeField]
		internal int FromLevel;

		[Tooltip("Includes this value")]
		[SerializeField]
		internal int ToLevel;

		[SerializeField]
		internal List<ProceduralStagePattern> Patterns;

		internal bool isInThisRange(int level)
		{
			return level >= FromLevel && level <= ToLevel;
		}
	}

	[System.Serializable]
	internal class ProceduralStagePattern
	{
		[SerializeField]
		internal string DeckName;

		[SerializeField]
		internal bool isRandom;

		[SerializeField]
		internal int index;
	}
}
