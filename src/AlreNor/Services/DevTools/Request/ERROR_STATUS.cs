namespace AlreNor.Services.DevTools.Request
{
    /// <summary>
    /// Why a request or an SDK call failed. NETWORK_ERROR covers a missing server address and a
    /// request that got no answer; SERVER_ERROR an answer with a non-2xx status.
    /// </summary>
    public enum ERROR_STATUS { NETWORK_ERROR, SERVER_ERROR, NOT_LOGGED_IN, UNKNOWN_ERROR }
}
