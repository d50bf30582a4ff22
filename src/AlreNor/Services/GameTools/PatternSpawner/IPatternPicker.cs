using System.Collections.Generic;
using RSG;

namespace AlreNor.Services.GameTools.PatternSpawner
{
	/// <summary>
	/// Picks and spawns a pattern from the parameters a law gives it.
	/// </summary>
	public interface IPatternPicker
	{
		IPromise<PatternController> GetRandomPattern(Dictionary<string, object> parameters);
		IPromise<PatternController> GetSpecificPattern(Dictionary<string, object> parameters);
	}
}
