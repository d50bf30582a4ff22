using AlreNor.Libs.JSON;

namespace AlreNor.Services.DevTools.Request
{
    /// <summary>
    /// A successful answer of the game's server. Data is the whole JSON object it answered.
    /// </summary>
    public class APIResponse
    {
        public JSONObject Data { get; private set; }

        public APIResponse(JSONObject data)
        {
            Data = data;
        }

        /// <summary>
        /// A success with empty data, for calls that had nothing to send. A new instance each
        /// time, so a caller filling its Data changes no other answer.
        /// </summary>
        public static APIResponse SuccessResponse => new APIResponse(new JSONObject());
    }
}
