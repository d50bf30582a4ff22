namespace AlreNor.Services.MetaGame.LocalNotification
{
    /// <summary>
    /// The unit of a notification's delay; Seconds is also what any unhandled unit falls back to.
    /// </summary>
    public enum LOCALNOTIFICATION_UNIT { Seconds, Minutes, Hours, Days, Months, Years }
}
