namespace AlreNor.Hub
{
    /// <summary>
    /// The hub's pages in the order of its page and button lists.
    /// </summary>
    public enum BUTTONS { Settings, Profile, Unlockable }
}
