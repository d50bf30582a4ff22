/*
 * Base for spawned level pieces; subclasses supply spawn and despawn hooks, and endPoint is set in
 * the inspector.
 */
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public abstract class PatternDescriptor : MonoBehaviour
	{
		[SerializeField]
		protected Transform endPoint;

		public Transform EndPoint { get { return endPoint; } }

		public abstract void AfterSpawn();
		public abstract void BeforeDespawn();
	}
}
