/*
 * Base asset for strategies that turn a parameter dictionary into a pattern prefab; Init stores
 * the level generator that concrete pickers can use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public abstract class PatternPicker : ScriptableObject
	{
		protected LevelGeneratorBehaviour levelGeneratorInstance;

		internal abstract PatternDescriptor GetPattern(Dictionary<string, object> data, out Dictionary<string, object> output);
		internal abstract PatternDescriptor GetPattern(Dictionary<string, object> data);

		internal void Init(LevelGeneratorBehaviour instance)
		{
			levelGeneratorInstance = instance;
		}
	}
}
