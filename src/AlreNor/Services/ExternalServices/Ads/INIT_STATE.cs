namespace AlreNor.Services.ExternalServices.Ads
{
	/// <summary>
	/// Sent by name in the ads initialization event.
	/// </summary>
	public enum INIT_STATE { DONE, FAILED }
}
