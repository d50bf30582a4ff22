using System;
using AlreNor.Services.ExternalServices.Analytics;
using RSG;

namespace AlreNor.Services.MetaGame.Rating
{
    /// <summary>
    /// Asks the player to rate the app through the device's own rating dialog.
    /// </summary>
    public static class RatingPopUp
    {
        /// <summary>
        /// Reports the popup at its location, then resolves with the player's answer. An answer the
        /// dialog gives outside MESSAGE_STATE rejects.
        /// </summary>
        public static IPromise<MESSAGE_STATE> ShowRatePopUp(string title, string message, string location)
        {
            PopupEvents.ShowRatingPopUp(location);

            Promise<MESSAGE_STATE> promise = new Promise<MESSAGE_STATE>();

            RatingDialog.Show(title, message, answer =>
            {
                MESSAGE_STATE state;
                if (Enum.TryParse(answer, out state) && Enum.IsDefined(typeof(MESSAGE_STATE), state))
                {
                    promise.Resolve(state);
                }
                else
                {
                    promise.Reject(new Exception("Unknown rating answer: " + answer));
                }
            });

            return promise;
        }
    }
}
