using System;
using UnityEngine;

namespace AlreNor.Tools.Unity
{
	/// <summary>
	/// A scene picked in the inspector, kept by name. It converts to its scene name.
	/// </summary>
	[Serializable]
	public class SceneField
	{
		[SerializeField]
		private string m_SceneName;

		public static implicit operator string(SceneField sceneField)
		{
			return sceneField == null ? null : sceneField.m_SceneName;
		}
	}
}
