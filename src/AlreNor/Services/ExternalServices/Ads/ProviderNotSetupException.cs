/*
 * Exception whose fixed message says no ads provider has been set up before use.
 */
using System;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class ProviderNotSetupException : Exception
    {
        public ProviderNotSetupException() : base(message: "YOU DO NOT SETUP ANY PROVIDER, DON'T TRY TO USE SOMETHING THAT DOESN'T EXIST. IT'S BAD")
        {
        }
    }
}
