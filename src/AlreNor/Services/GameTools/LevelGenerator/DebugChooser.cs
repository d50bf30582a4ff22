/*
 * Test chooser: in PATTERN mode every call returns DebugPattern, while LEVEL mode walks DebugLevel
 * in order and wraps round, and an empty list yields null.
 */
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public class DebugChooser : PatternChooser
	{
		enum DEBUG_MODE { PATTERN, LEVEL }

		[SerializeField]
		private DEBUG_MODE DebugMode;

		[SerializeField]
		private PatternDescriptor DebugPattern;

		[SerializeField]
		private List<PatternDescriptor> DebugLevel;

		private int nbSpawned;

		internal override void Init(LevelGeneratorBehaviour instance)
		{
			base.Init(instance);
			nbSpawned = 0;
		}

		internal override PatternDescriptor GetPattern(Dictionary<string, object> data)
		{
			if (DebugMode == DEBUG_MODE.PATTERN)
			{
				return DebugPattern;
			}

			if (DebugLevel.Count <= 0)
			{
				return null;
			}

			// Init resets the counter; with three patterns, the fourth call gives 3 % 3 = 0, the
			// first pattern again.
			int index = nbSpawned % DebugLevel.Count;
			PatternDescriptor result = DebugLevel[index];
			nbSpawned++;

			return result;
		}
	}
}
