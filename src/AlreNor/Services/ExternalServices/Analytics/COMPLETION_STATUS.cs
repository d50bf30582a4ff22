/*
 * There are two members: COMPLETE is 0, so an unassigned field reads COMPLETE, and FAIL is 1.
 */
namespace AlreNor.Services.ExternalServices.Analytics
{
    public enum COMPLETION_STATUS { COMPLETE, FAIL }
}
