namespace AlreNor.Services.DevTools.EventListener
{
    /// <summary>
    /// Keys notified through EventListenerCenter when the debug console is shown or hidden.
    /// </summary>
    public static class ConsoleDisplayEvents
    {
        /// <summary>
        /// Value: bool, true when the console opens and false when it closes.
        /// </summary>
        public const string ConsoleStatusChangedNotification = "ConsoleStatusChangedNotification";
    }
}
