/*
 * Base asset for strategies that instantiate and despawn patterns. Subclasses fill
 * currentPatternList, which stays null until a subclass creates it and which GetCurrentPatterns
 * returns directly.
 */
using System.Collections.Generic;
using AlreNor.Services.DevTools;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public abstract class PatternSpawner : ScriptableObject
	{
		protected List<PatternDescriptor> currentPatternList;
		protected LevelGeneratorBehaviour levelGeneratorInstance;

		internal abstract PatternDescriptor SpawnPattern(PatternDescriptor pattern);

		internal abstract void DespawnAll();

		internal void Init(LevelGeneratorBehaviour instance)
		{
			levelGeneratorInstance = instance;
		}

		internal List<PatternDescriptor> GetCurrentPatterns()
		{
			return currentPatternList;
		}
	}
}
