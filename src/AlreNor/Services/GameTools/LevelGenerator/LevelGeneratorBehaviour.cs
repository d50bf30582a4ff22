/*
 * Scene component that joins an inspector-set picker, chooser and spawner: Awake hands itself to
 * each, and Spawn gives the spawner the chooser's pick.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public class LevelGeneratorBehaviour : MonoBehaviour
	{
		[SerializeField]
		internal PatternPicker PatternPicker;

		[SerializeField]
		internal PatternChooser PatternChooser;

		[SerializeField]
		internal PatternSpawner PatternSpawner;

		public PatternPicker GetPicker()
		{
			return PatternPicker;
		}

		/// <summary>
		/// Hard cast: asking for the wrong subtype throws InvalidCastException.
		/// </summary>
		public T GetPicker<T>() where T : PatternPicker
		{
			return (T)PatternPicker;
		}

		public PatternChooser GetChooser()
		{
			return PatternChooser;
		}

		public T GetChooser<T>() where T : PatternChooser
		{
			return (T)PatternChooser;
		}

		public PatternSpawner GetSpawner()
		{
			return PatternSpawner;
		}

		public T GetSpawner<T>() where T : PatternSpawner
		{
			return (T)PatternSpawner;
		}

		void Awake()
		{
			Init();
		}

		public void Init()
		{
			PatternPicker.Init(this);
			PatternChooser.Init(this);
			PatternSpawner.Init(this);
		}

		/// <summary>
		/// The keys in data depend on the chooser, e.g. "score" for InfiniteChooser, "level" and
		/// "index" for StageChooser.
		/// </summary>
		public PatternDescriptor Spawn(Dictionary<string, object> data)
		{
			return PatternSpawner.SpawnPattern(PatternChooser.GetPattern(data));
		}
	}
}
