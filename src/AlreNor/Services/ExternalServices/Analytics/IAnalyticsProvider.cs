using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    /// <summary>
    /// What AnalyticsCenter calls on each provider: Init once when the center is created, IsReady
    /// before each event goes out, then SendEvent.
    /// </summary>
    public interface IAnalyticsProvider
    {
        bool IsReady { get; }

        void Init();

        void SendEvent(string key, Dictionary<string, object> parameters = null);
    }
}
