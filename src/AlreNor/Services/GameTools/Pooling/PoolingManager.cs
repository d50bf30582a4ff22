/*
 * Recycles PoolObject instances in queues keyed by concrete type name plus an optional key string.
 * Spawn reuses a queued instance of that key, repositioning and reparenting it, or instantiates a
 * new one. Despawn runs BeforeDespawn at once, but marks the object free and queues it only in a
 * Sequence step after a frame delay. Awake makes this the instance, prewarms prefabs one per frame
 * and queues the scene objects in existingObjects.
 */
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.DevTools;
using UnityEngine;

namespace AlreNor.Services.GameTools.Pooling
{
	public class PoolingManager : MonoBehaviour
	{
		[SerializeField] private List<PoolObject> prefabs;
		[SerializeField] private List<int> numberNeeded;

		[SerializeField] private List<PoolObject> existingObjects;

		Dictionary<string, Queue<PoolObject>> _queues = new Dictionary<string, Queue<PoolObject>>();

		private static PoolingManager _instance;

		public static PoolingManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// When no manager exists, one is created on a new persistent "Pooling" object,
					// with no prefabs or counts configured.
					_instance = new GameObject("Pooling").AddComponent<PoolingManager>();
					DontDestroyOnLoad(_instance.gameObject);
				}

				return _instance;
			}
		}

		private void Awake()
		{
			_instance = this;

			if (prefabs != null)
			{
				for (int i = 0; i < prefabs.Count; i++)
				{
					if (prefabs[i] == null)
						continue;
					// numberNeeded is indexed in step with prefabs, so it needs at least as many
					// entries.
					LoadMultiple(prefabs[i], numberNeeded[i]);
				}
			}

			if (existingObjects != null)
			{
				foreach (PoolObject o in existingObjects)
				{
					if (o == null)
						continue;
					// Scene objects join the pool through their own Despawn, under the type key
					// they carry, so later spawns of that type can reuse them.
					o.Despawn();
				}
			}
		}

		public void LoadMultiple(PoolObject poolObject, int number)
		{
			StartCoroutine(_LoadMultiple(poolObject, number));
		}

		private IEnumerator _LoadMultiple(PoolObject poolObject, int number)
		{
			for (int i = 0; i < number; i++)
			{
				// Each prewarm forces a new instance and despawns it right away; one per frame
				// spreads the instantiation cost over several frames.
				Spawn(poolObject, string.Empty, true).Despawn();
				yield return new WaitForEndOfFrame();
			}
		}

		public T Spawn<T>() where T : PoolObject
		{
			return Spawn<T>(Vector3.zero, Quaternion.identity, transform);
		}

		public T Spawn<T>(Vector3 position) where T : PoolObject
		{
			return Spawn<T>(position, Quaternion.identity, transform);
		}

		public T Spawn<T>(Vector3 position, Quaternion rotation) where T : PoolObject
		{
			return Spawn<T>(position, rotation, transform);
		}

		public T Spawn<T>(Vector3 position, Quaternion rotation, Transform parent) where T : PoolObject
		{
			System.Type searchedType = typeof(T);
			// Matches a prefab whose type is T or a subclass of T, in list order, and returns the
			// first such match.
			foreach (PoolObject o in prefabs)
			{
				if (searchedType.IsAssignableFrom(o.GetType()))
				{
					return Spawn(o as T, position, rotation, parent, string.Empty);
				}
			}
			Debug.LogWarning("This type was not specified in the editor. You should use Spawn<T>(T Object) function.");
			return null;
		}

		public T Spawn<T>(T Object, string key = "", bool forceNew = false) where T : PoolObject
		{
			return Spawn(Object, Vector3.zero, Quaternion.identity, transform, key, forceNew);
		}

		public T Spawn<T>(T Object, Vector3 position, string key = "", bool forceNew = false) where T : PoolObject
		{
			return Spawn(Object, position, Quaternion.identity, transform, key, forceNew);
		}

		public T Spawn<T>(T Object, Vector3 position, Quaternion rotation, string key = "", bool forceNew = false) where T : PoolObject
		{
			return Spawn(Object, position, rotation, transform, key, forceNew);
		}

		public T Spawn<T>(T Object, Vector3 position, Quaternion rotation, Transform parent, string key = "", bool forceNew = false) where T : PoolObject
		{
			Queue<PoolObject> pool = null;
			// The key is the concrete type name plus key, so the same prefab spawned with key ""
			// and with "A" draws from two queues.
			string typekey = Object.GetType() + key;
			if ((!forceNew && _queues.TryGetValue(typekey, out pool)) && pool.Count > 0)
			{
				T instance = null;
				lock (pool)
				{
					// Skips stale entries still flagged as spawned, such as a second entry left by
					// despawning twice; when only those remain, a new instance is made below.
					while (pool.Count > 0 && (instance == null || instance.IsSpawned))
					{
						instance = pool.Dequeue() as T;
					}
					if (instance != null && instance.IsSpawned)
					{
						instance = null;
					}
				}

				if (instance != null)
				{
					instance.transform.SetParent(null);
					instance.transform.position = position;
					instance.transform.rotation = rotation;
					// SetParent keeps the world pose by default, so position and rotation stay
					// world values under the new parent.
					instance.transform.SetParent(parent);
					instance.IsSpawned = true;
					instance.AfterSpawn();
					return instance;
				}
			}

			T returnedValue = Instantiate(Object, position, rotation, parent);
			returnedValue.AfterSpawn();
			returnedValue.TypeKey = key;
			returnedValue.IsSpawned = true;
			return returnedValue;
		}

		public void Despawn(PoolObject Object)
		{
			if (Object == null)
			{
				return;
			}
			string typeKey = Object.GetType() + Object.TypeKey;
			Queue<PoolObject> pool = null;

			// A key's queue is created on its first despawn, so Spawn can reuse objects of a key
			// only after one of them has been despawned.
			if (!_queues.TryGetValue(typeKey, out pool))
			{
				pool = new Queue<PoolObject>();
				_queues.Add(typeKey, pool);
			}
			Object.BeforeDespawn();
			Sequence.Create()
				.AddFrameDelay()
				.AddAction(() => {
					// Until this step runs, the object is neither free nor queued, so a Spawn in
					// between instantiates or reuses another object.
					Object.IsSpawned = false;
					pool.Enqueue(Object);
				})
				.Run();
		}
	}
}
