using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Tools.Unity
{
	/// <summary>
	/// Runs work on Unity's main thread: actions queued from any thread run in the next Update, and
	/// coroutines run on this behaviour. The behaviour lives on its own object, created on first use
	/// and kept across scene loads.
	/// </summary>
	public class MainThreadExecutor : MonoBehaviour
	{
		private static readonly object _lock = new object();
		private static readonly Queue<Action> _actions = new Queue<Action>();
		private static MainThreadExecutor _instance;

		private static MainThreadExecutor GetInstance()
		{
			lock (_lock)
			{
				if (_instance == null)
				{
					var executorObject = new GameObject("MainThreadExecutor");
					DontDestroyOnLoad(executorObject);
					_instance = executorObject.AddComponent<MainThreadExecutor>();
				}
				return _instance;
			}
		}

		public static Coroutine ExecuteCoroutine(IEnumerator routine)
		{
			return GetInstance().StartCoroutine(routine);
		}

		/// <summary>
		/// Queues the action for the next Update. Safe to call from any thread.
		/// </summary>
		public static void ExecuteInUpdate(Action action)
		{
			GetInstance();
			lock (_lock)
			{
				_actions.Enqueue(action);
			}
		}

		/// <summary>
		/// Runs the actions queued before this frame; actions they queue run next frame. A failing
		/// action is logged and the others still run.
		/// </summary>
		private void Update()
		{
			Action[] actions;
			lock (_lock)
			{
				actions = _actions.ToArray();
				_actions.Clear();
			}

			foreach (Action action in actions)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
			}
		}
	}
}
