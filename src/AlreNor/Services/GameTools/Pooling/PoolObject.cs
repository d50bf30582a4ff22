/*
 * Base for pooled components; Despawn returns the object to the singleton pool, queued by concrete
 * type plus TypeKey.
 */
using UnityEngine;

namespace AlreNor.Services.GameTools.Pooling
{
	public abstract class PoolObject : MonoBehaviour
	{
		internal string TypeKey;
		public bool IsSpawned { get; internal set; }

		public void Despawn()
		{
			PoolingManager.Instance.Despawn(this);
		}

		public abstract void AfterSpawn();
		public abstract void BeforeDespawn();
	}
}
