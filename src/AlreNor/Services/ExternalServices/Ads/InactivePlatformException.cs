/*
 * Exception with a fixed message saying the current platform is not active.
 */
namespace AlreNor.Services.ExternalServices.Ads
{
    using System;

    public class InactivePlatformException : Exception
    {
        public InactivePlatformException() : base("THE CURRENT PLATFORM IS NOT ACTIVE")
        {

        }
    }
}
