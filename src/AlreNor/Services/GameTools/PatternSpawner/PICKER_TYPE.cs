namespace AlreNor.Services.GameTools.PatternSpawner
{
	/// <summary>
	/// DIFFICULTY is 0, so an unassigned PICKER_TYPE field selects it.
	/// </summary>
	public enum PICKER_TYPE { DIFFICULTY }
}
