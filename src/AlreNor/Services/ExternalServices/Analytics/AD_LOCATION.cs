namespace AlreNor.Services.ExternalServices.Analytics
{
    /// <summary>
    /// Where an ad or a premium spend happens. Sent by name through ToString, so renaming a member
    /// changes the "location" value the providers receive.
    /// </summary>
    public enum AD_LOCATION
    {
        END_GAMES,
        WELCOMEBACK,
        MONEY,
        COOLDOWN,
        KIWI_WAVE,
        KIWI_BLOB,
        KIWI_FEVER,
        KIWI_FREEZE,
        KIWI_MONET,
        LEAGUE,
        SUBSCRIPTION
    }
}
