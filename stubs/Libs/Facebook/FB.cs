// Stand-in for the Facebook SDK for Unity (Facebook.Unity), the sign-in and events service.
// Init calls back initialised at once; LogAppEvent prints and records in FB.LoggedEvents; login
// succeeds only for FB.StandInUser (a user id a run gives; null -> the login is cancelled); API
// answers, for a logged-in user, with the raw JSON FB.StandInGraph holds for the query (query ->
// JSON, matched with or without a leading '/'), else a result with Error set.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET here; the SDK's HttpMethod also has POST and DELETE.
    /// </summary>
    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    /// <summary>
    /// Holds only the token string; the SDK's AccessToken also has user id, expiry and permissions.
    /// </summary>
    public class AccessToken
    {
        public AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }

        public string TokenString { get; private set; }
    }

    internal class StandInResult : IGraphResult, ILoginResult
    {
        public StandInResult(string rawResult, string error, bool cancelled, AccessToken accessToken)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            AccessToken = accessToken;
            ResultDictionary = error == null && !cancelled ? MiniJson.JsonDecode(rawResult) as IDictionary<string, object> : null;
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; private set; }
    }

    public static class FB
    {
        /// <summary>Stand-in setting: the user a login signs in, or null (login cancelled).</summary>
        public static string StandInUser;

        /// <summary>Stand-in setting: Graph query -> raw JSON answer.</summary>
        public static readonly Dictionary<string, string> StandInGraph = new Dictionary<string, string>();

        /// <summary>Stand-in record: each app event logged ("name value {key=value, ...}").</summary>
        public static readonly List<string> LoggedEvents = new List<string>();

        private static AccessToken token;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return token != null; } }

        /// <summary>
        /// onHideUnity is ignored and the callback runs before Init returns; the SDK calls back
        /// once initialised and calls onHideUnity when its screens cover the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            Debug.Log("FB: Init");
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Record("ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string text = logEvent;
            if (valueToSum.HasValue)
            {
                text += " " + valueToSum.Value.ToString(CultureInfo.InvariantCulture);
            }
            if (parameters != null && parameters.Count > 0)
            {
                text += " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
            }
            Record(text);
        }

        /// <summary>
        /// No dialog opens and permissions are only logged; the callback comes at once, not after
        /// the user acts on the SDK's login dialog.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Debug.Log("FB: log in asking " + string.Join(", ", permissions ?? new string[0]));
            StandInResult result;
            if (StandInUser == null)
            {
                token = null;
                result = new StandInResult("{\"cancelled\":true}", null, true, null);
            }
            else
            {
                token = new AccessToken("stand-in-token-" + StandInUser);
                string raw = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "user_id", StandInUser },
                    { "access_token", token.TokenString }
                });
                result = new StandInResult(raw, null, false, token);
            }
            callback?.Invoke(result);
        }

        public static void LogOut()
        {
            Debug.Log("FB: log out");
            token = null;
        }

        /// <summary>
        /// formData is ignored and no request is made; the SDK sends the Graph request and calls
        /// back when the answer arrives.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Debug.Log("FB: API " + method + " " + query);
            StandInResult result;
            string raw;
            if (!IsLoggedIn)
            {
                result = Failed("No access token: not logged in");
            }
            else if (StandInGraph.TryGetValue(query, out raw)
                     || StandInGraph.TryGetValue(query.TrimStart('/'), out raw)
                     || StandInGraph.TryGetValue("/" + query.TrimStart('/'), out raw))
            {
                result = new StandInResult(raw, null, false, null);
            }
            else
            {
                result = Failed("Unknown query: " + query);
            }
            callback?.Invoke(result);
        }

        private static StandInResult Failed(string error)
        {
            string raw = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "error", new Dictionary<string, string> { { "message", error } } }
            });
            return new StandInResult(raw, error, false, null);
        }

        private static void Record(string text)
        {
            Debug.Log("FB: event " + text);
            LoggedEvents.Add(text);
        }
    }
}
