// Stand-in for the IronSource ad mediation SDK (the ad service). As the SDK does, calls on
// IronSource.Agent answer later through the static events of IronSourceEvents, delivered by an
// IronSourceEvents component's Update (the frame after the call), in the SDK's order:
//   init               -> rewarded availability changed(Fill)
//   loadBanner         -> banner loaded (shown) | banner load failed when Fill is off
//   loadInterstitial   -> interstitial ready | load failed when Fill is off
//   showInterstitial   -> opened, show succeeded, closed | show failed when none is ready
//   showRewardedVideo  -> opened, started, rewarded (when Reward), ended, closed, then availability
//                         changed(Fill) | show failed when none is available
// Settings: IronSourceStandIn.Fill and .Reward (true by default). Record: IronSourceStandIn.Shown.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public static class IronSourceStandIn
{
    /// <summary>Whether ads load (banner, interstitial, rewarded).</summary>
    public static bool Fill = true;

    /// <summary>Whether a rewarded video raises its rewarded event.</summary>
    public static bool Reward = true;

    /// <summary>Stand-in record: "banner", "interstitial", "rewarded" for each ad shown.</summary>
    public static readonly List<string> Shown = new List<string>();
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}

/// <summary>
/// Only BOTTOM here; the SDK also has TOP.
/// </summary>
public enum IronSourceBannerPosition
{
    BOTTOM
}

/// <summary>
/// Only the BANNER size is defined; the SDK also offers LARGE, RECTANGLE and SMART.
/// </summary>
public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");

    private readonly string description;

    public IronSourceBannerSize(string description)
    {
        this.description = description;
    }

    public string Description { get { return description; } }
}

/// <summary>
/// Code and description show only through ToString; the SDK's error also has getCode and
/// getDescription.
/// </summary>
public class IronSourceError
{
    private readonly int code;
    private readonly string description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        code = errorCode;
        description = errorDescription;
    }

    public override string ToString()
    {
        return "code: " + code + ", description: " + description;
    }
}

/// <summary>
/// Values show only through ToString; the SDK's placement also has getPlacementName, getRewardName
/// and getRewardAmount.
/// </summary>
public class IronSourcePlacement
{
    private readonly string placementName;
    private readonly string rewardName;
    private readonly int rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName;
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public override string ToString()
    {
        return "placement: " + placementName + ", reward: " + rewardName + " x" + rewardAmount;
    }
}

public class IronSource
{
    private static IronSource agent;

    private bool interstitialReady;
    private bool rewardedAvailable;

    public static IronSource Agent
    {
        get
        {
            if (agent == null)
            {
                agent = new IronSource();
            }
            return agent;
        }
    }

    private static IronSourceError NoFill()
    {
        return new IronSourceError(1, "No fill (IronSourceStandIn.Fill is off)");
    }

    public void init(string appKey, params string[] adUnits)
    {
        Debug.Log("IronSource: init " + appKey + " [" + string.Join(", ", adUnits) + "]");
        bool fill = IronSourceStandIn.Fill;
        IronSourceEvents.Later(() =>
        {
            rewardedAvailable = fill;
            IronSourceEvents.Raise(nameof(IronSourceEvents.onRewardedVideoAvailabilityChangedEvent), fill);
        });
    }

    /// <summary>
    /// Only logs; the SDK uses this to make rewarded availability follow the device's connection.
    /// </summary>
    public void shouldTrackNetworkState(bool track)
    {
        Debug.Log("IronSource: track network state " + track);
    }

    /// <summary>
    /// Only logs; the SDK forwards the consent to its ad networks.
    /// </summary>
    public void setConsent(bool consent)
    {
        Debug.Log("IronSource: consent " + consent);
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        Debug.Log("IronSource: load banner " + size.Description + " " + position);
        bool fill = IronSourceStandIn.Fill;
        IronSourceEvents.Later(() =>
        {
            if (!fill)
            {
                IronSourceEvents.Raise(nameof(IronSourceEvents.onBannerAdLoadFailedEvent), NoFill());
                return;
            }
            IronSourceStandIn.Shown.Add("banner");
            IronSourceEvents.Raise(nameof(IronSourceEvents.onBannerAdLoadedEvent));
        });
    }

    public void hideBanner()
    {
        Debug.Log("IronSource: hide banner");
    }

    public void loadInterstitial()
    {
        Debug.Log("IronSource: load interstitial");
        bool fill = IronSourceStandIn.Fill;
        IronSourceEvents.Later(() =>
        {
            if (!fill)
            {
                IronSourceEvents.Raise(nameof(IronSourceEvents.onInterstitialAdLoadFailedEvent), NoFill());
                return;
            }
            interstitialReady = true;
            IronSourceEvents.Raise(nameof(IronSourceEvents.onInterstitialAdReadyEvent));
        });
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    public void showInterstitial()
    {
        Debug.Log("IronSource: show interstitial");
        if (!interstitialReady)
        {
            IronSourceEvents.Later(() => IronSourceEvents.Raise(nameof(IronSourceEvents.onInterstitialAdShowFailedEvent),
                                                                new IronSourceError(2, "No interstitial ready")));
            return;
        }
        interstitialReady = false;
        IronSourceEvents.Later(() =>
        {
            IronSourceStandIn.Shown.Add("interstitial");
            IronSourceEvents.Raise(nameof(IronSourceEvents.onInterstitialAdOpenedEvent));
            IronSourceEvents.Raise(nameof(IronSourceEvents.onInterstitialAdShowSucceededEvent));
            IronSourceEvents.Raise(nameof(IronSourceEvents.onInterstitialAdClosedEvent));
        });
    }

    public bool isRewardedVideoAvailable()
    {
        return rewardedAvailable;
    }

    public void showRewardedVideo()
    {
        Debug.Log("IronSource: show rewarded video");
        if (!rewardedAvailable)
        {
            IronSourceEvents.Later(() => IronSourceEvents.Raise(nameof(IronSourceEvents.onRewardedVideoAdShowFailedEvent),
                                                                new IronSourceError(2, "No rewarded video available")));
            return;
        }
        rewardedAvailable = false;
        bool reward = IronSourceStandIn.Reward;
        IronSourceEvents.Later(() =>
        {
            IronSourceStandIn.Shown.Add("rewarded");
            IronSourceEvents.Raise(nameof(IronSourceEvents.onRewardedVideoAdOpenedEvent));
            IronSourceEvents.Raise(nameof(IronSourceEvents.onRewardedVideoAdStartedEvent));
            // The reward always comes before the ended and closed events here; with the SDK it may
            // also arrive after the close, so code that relies on this order works here but not
            // always with the SDK.
            if (reward)
            {
                IronSourceEvents.Raise(nameof(IronSourceEvents.onRewardedVideoAdRewardedEvent),
                                       new IronSourcePlacement("DefaultRewardedVideo", "reward", 1));
            }
            IronSourceEvents.Raise(nameof(IronSourceEvents.onRewardedVideoAdEndedEvent));
            IronSourceEvents.Raise(nameof(IronSourceEvents.onRewardedVideoAdClosedEvent));
            // Availability returns in the same frame as the close; the SDK reports it only once it
            // has loaded the next video.
            rewardedAvailable = IronSourceStandIn.Fill;
            IronSourceEvents.Raise(nameof(IronSourceEvents.onRewardedVideoAvailabilityChangedEvent), rewardedAvailable);
        });
    }
}

/// <summary>The SDK's callbacks; the component delivers the answers waiting since the last frame.</summary>
public class IronSourceEvents : MonoBehaviour
{
    private static readonly Queue<Action> waiting = new Queue<Action>();

    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    /// <summary>
    /// Never raised here, as nothing is clicked; the SDK raises it when the user taps the ad.
    /// </summary>
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdClosedEvent;

    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    /// <summary>
    /// Banner click and screen events are never raised by this stub.
    /// </summary>
    public static event Action onBannerAdClickedEvent;
    public static event Action onBannerAdScreenPresentedEvent;
    public static event Action onBannerAdScreenDismissedEvent;
    public static event Action onBannerAdLeftApplicationEvent;

    internal static void Later(Action answer)
    {
        lock (waiting)
        {
            waiting.Enqueue(answer);
        }
    }

    /// <summary>Invokes the static event of that name with the given arguments.</summary>
    internal static void Raise(string eventName, params object[] args)
    {
        FieldInfo field = typeof(IronSourceEvents).GetField(eventName, BindingFlags.NonPublic | BindingFlags.Static);
        Delegate handlers = (Delegate)field.GetValue(null);
        Debug.Log("IronSource: " + eventName + (args.Length > 0 ? " " + args[0] : ""));
        if (handlers == null)
        {
            return;
        }
        try
        {
            handlers.DynamicInvoke(args);
        }
        catch (TargetInvocationException ex)
        {
            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
        }
    }

    void Update()
    {
        int count;
        lock (waiting)
        {
            count = waiting.Count;
        }
        for (int i = 0; i < count; i++)
        {
            Action answer;
            lock (waiting)
            {
                answer = waiting.Dequeue();
            }
            answer();
        }
    }
}
