using System.Collections.Generic;
using RSG;

namespace AlreNor.Services.GameTools.PatternSpawner
{
	/// <summary>
	/// Turns the spawner's parameters into a request to the picker.
	/// </summary>
	public interface ISpawnLaw
	{
		IPromise<PatternController> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters);
	}
}
