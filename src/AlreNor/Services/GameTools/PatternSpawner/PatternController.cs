/*
 * Base component for a pattern that hands out copies of itself while it is in use.
 * CheckBeforeSpawn returns the original if it is free, else the first free clone, else a new clone
 * under the same parent. Spawn and Despawn set IsSpawned around the subclass hooks, and Awake
 * caches the transform before Init runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
	public abstract class PatternController : MonoBehaviour
	{
		public Transform MyTransform { get; private set; }
		public bool IsSpawned { get; protected set; }

		public Transform EndObject;

		List<PatternController> Clones;
		bool IsClone;

		public PatternController CheckBeforeSpawn()
		{
			if (IsSpawned == false)
			{
				return this;
			}

			if (IsClone)
			{
				// This is only reached while spawned, so a clone answers null, which makes the
				// original's loop pass over it.
				return IsSpawned ? null : this;
			}

			if (Clones == null)
			{
				Clones = new List<PatternController>();
			}
			PatternController existingOne = null;
			foreach (var item in Clones)
			{
				if (item.CheckBeforeSpawn() == null)
				{
					continue;
				}
				existingOne = item;
				break;
			}

			if (existingOne != null)
			{
				return existingOne;
			}

			existingOne = UnityEngine.Object.Instantiate(this, MyTransform.parent);
			existingOne.IsClone = true;
			Clones.Add(existingOne);
			return existingOne;
		}

		void Awake()
		{
			MyTransform = transform;
			Init();
		}

		public Transform GetEndPoint()
		{
			return EndObject;
		}

		public void Spawn()
		{
			IsSpawned = true;
			AfterSpawn();
		}

		protected virtual void Init()
		{}

		protected abstract void AfterSpawn();

		public void Despawn()
		{
			BeforeDespawn();
			IsSpawned = false;
		}

		protected abstract void BeforeDespawn();
	}
}
