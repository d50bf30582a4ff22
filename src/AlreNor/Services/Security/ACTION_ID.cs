/*
 * Lists security action identifiers; DISPLAY_REWARDED is the only value.
 */
namespace AlreNor.Services.Security
{
    public enum ACTION_ID {DISPLAY_REWARDED}
}
