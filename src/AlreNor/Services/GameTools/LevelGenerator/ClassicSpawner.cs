/*
 * Chains pattern clones end to end. Each clone is instantiated under the level generator's
 * transform, at the pose of the previous clone's end point, or at the origin with no rotation when
 * no end point is known. The clone's own end point then becomes the next anchor. Clones are
 * recorded in the shared list, which DespawnAll notifies and then empties.
 */
using System.Collections.Generic;
using AlreNor.Services.DevTools;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public class ClassicSpawner : PatternSpawner
	{
		internal Transform previousEnd;

		public void SetPreviousEndTransform(Transform newEndTransform)
		{
			previousEnd = newEndTransform;
		}

		internal override PatternDescriptor SpawnPattern(PatternDescriptor pattern)
		{
			if (currentPatternList == null)
			{
				currentPatternList = new List<PatternDescriptor>();
			}
			Vector3 position = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			if (previousEnd != null)
			{
				position = previousEnd.position;
				rotation = previousEnd.rotation;
			}
			PatternDescriptor clone = Instantiate(pattern, position, rotation, levelGeneratorInstance.transform);
			lock (currentPatternList)
			{
				currentPatternList.Add(clone);
			}

			// A clone without an end point leaves the anchor unchanged, so the next clone lands on
			// the same pose.
			if (clone.EndPoint != null)
			{
				previousEnd = clone.EndPoint;
			}
			clone.AfterSpawn();
			return clone;
		}

		internal override void DespawnAll()
		{
			if (currentPatternList == null)
			{
				currentPatternList = new List<PatternDescriptor>();
			}
			lock (currentPatternList)
			{
				foreach (var item in currentPatternList)
				{
					if (item == null)
						continue;
					item.BeforeDespawn();
				}
				currentPatternList.Clear();
			}
		}
	}
}
