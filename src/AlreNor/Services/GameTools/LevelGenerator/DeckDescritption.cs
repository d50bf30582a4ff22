/*
 * A named, inspector-serialized list of pattern prefabs that DeckPicker selects from by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	[Serializable]
	class DeckDescritption
	{
		[SerializeField]
		internal string Name;
		[SerializeField]
		internal List<PatternDescriptor> Patterns;
	}
}
