/*
 * Base for assets that decide which pattern comes next; Init stores the owning generator so
 * subclasses can reach its picker.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public abstract class PatternChooser : ScriptableObject
	{
		protected LevelGeneratorBehaviour levelGeneratorInstance;

		internal virtual void Init(LevelGeneratorBehaviour instance)
		{
			levelGeneratorInstance = instance;
		}

		internal abstract PatternDescriptor GetPattern(Dictionary<string, object> data);
	}
}
