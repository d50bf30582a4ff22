namespace AlreNor.Services.GameTools.FeedbackHaptic
{
    /// <summary>
    /// One feedback generator per member, 0 to 4. The values from ImpactHeavy (3) up vibrate on
    /// Android.
    /// </summary>
    public enum FeedbackHapticType
    {
        Selection,
        ImpactLight,
        ImpactMedium,
        ImpactHeavy,
        NotificationSuccess
    }
}
