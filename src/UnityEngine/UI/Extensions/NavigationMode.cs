/*
 * Declares two navigation choices, Auto and Manual, for these UI extensions.
 */
namespace UnityEngine.UI.Extensions
{
    public enum NavigationMode { Auto, Manual }
}
