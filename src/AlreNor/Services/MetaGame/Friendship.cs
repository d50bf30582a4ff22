/*
 * Talks to the game server about friendships: it searches users by prefix and adds friends by
 * Facebook id, and returns every result as an RSG promise. ImportAllFacebookFriends chains the
 * other two steps. It first collects friend ids from the Facebook Graph call and then posts them,
 * so the server request starts only after the Facebook promise resolves. No state is kept between
 * calls.
 */
using RSG;
using System.Collections.Generic;
using AlreNor.Services.DevTools.Request;
using AlreNor.Tools.Facebook;
using AlreNor.Libs.JSON;


namespace AlreNor.Services.MetaGame
{
    public static class Friendship
    {
        public static IPromise<List<User>> SearchAlreNorUser(string prefix)
        {
            var prm = new Promise<List<User>>();
            // Without an open session the promise is rejected at once and no request is sent.
            if(Session.Instance.IsOpen == false)
            {
                prm.Reject(new AlreNorError(ERROR_STATUS.NOT_LOGGED_IN, "You are not logged in."));
                return prm;
            }

            var call = "/friendship/search";
            var param = new JSONObject();
            param.Add("prefix", prefix);

            // Request failures reach the returned promise through Catch, and Done ends the inner
            // chain.
            RequestHandler.Post(call, param).Then(
                (res) =>
                {
                    List<User> result = new List<User>();
                    var array = res.Data["users"].AsArray;
                    // A response that lacks a users array rejects instead of resolving with an
                    // empty list.
                    if (array == null)
                    {
                        prm.Reject(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "Could not parse JSONObject."));
                        return;
                    }
                    foreach(JSONObject userJson in array)
                    { 
                        result.Add(new User(userJson));
                    }
                    prm.Resolve(result);
                }
            ).Catch(err => { prm.Reject(err); }).Done();
            return prm;
        }

        public static IPromise<APIResponse> ImportAllFacebookFriends(bool forceAdd)
        {
            return FetchAllFacebookFriends().Then(
                (array) =>
                {
                    return AddFacebookFriends(array, forceAdd);
                }
            );
        }

        public static IPromise<JSONArray> FetchAllFacebookFriends()
        {
            FBDelegate Call = new FBDelegate("/me/friends?fields=id");
            Call.StartCall();

            return Call.ResultPromise.Then(
                (response) =>
                {
                    var data = response["data"].AsArray;
                    var array = new JSONArray();
                    // Only the id of each friend is kept, as a string; two friends give a
                    // two-element array of ids.
                    foreach(JSONObject friend in data)
                    {
                        array.Add(friend["id"].AsString);
                    }
                    return array;
                }
            );
        }

        public static IPromise<APIResponse> AddFacebookFriends(JSONArray facebookIds, bool forceAdd)
        {
            // An empty id list resolves with the success response without contacting the server.
            if (facebookIds.Count == 0)
            {
                var prm = new Promise<APIResponse>();
                prm.Resolve(APIResponse.SuccessResponse);
                return prm;
            }
            // forceAdd picks the endpoint, and the id array is sent as one serialized string
            // rather than as a nested array.
            var call = (forceAdd) ? "/friendship/add/facebook/friends" : "/friendship/add/facebook";
            var param = new JSONObject().Accumulate("facebook_ids", facebookIds.ToString());
            return RequestHandler.Post(call, param);
        }

        public static IPromise<APIResponse> AddFacebookFriend(string facebookId, bool forceAdd)
        {
            JSONArray ids = new JSONArray();
            ids.Add(facebookId);
            return AddFacebookFriends(ids, forceAdd);
        }
    }
}
