// Stand-in for the Supersonic rewarded-video SDK: the agent is ready once initialized, and
// showing a video raises opened, start, end, rewarded and closed in turn.
// Supersonic.Agent.ShowCount records how many videos were shown.
using System;

public class Supersonic
{
    public static SupersonicAgent Agent { get; private set; } = new SupersonicAgent();

    public static void Reset() { Agent = new SupersonicAgent(); }
}

public class SupersonicAgent
{
    public int ShowCount { get; private set; }
    public bool Paused { get; private set; }

    private bool available;

    public void start()
    {
    }

    public void initRewardedVideo(string appKey, string userId)
    {
        available = true;
        SupersonicEvents.RaiseInitSuccess();
    }

    public bool isRewardedVideoAvailable()
    {
        return available;
    }

    public void showRewardedVideo()
    {
        if (available)
        {
            ShowCount++;
            SupersonicEvents.RaiseVideoWatched(new SupersonicPlacement());
        }
    }

    public void onPause()
    {
        Paused = true;
    }

    public void onResume()
    {
        Paused = false;
    }
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent;
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action onVideoStartEvent;
    public static event Action onVideoEndEvent;

    // Drops every handler, so handlers of an earlier test's objects are not called.
    public static void Reset()
    {
        onRewardedVideoInitSuccessEvent = null;
        onRewardedVideoInitFailEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onVideoAvailabilityChangedEvent = null;
        onVideoStartEvent = null;
        onVideoEndEvent = null;
    }

    internal static void RaiseInitSuccess()
    {
        onRewardedVideoInitSuccessEvent?.Invoke();
        onVideoAvailabilityChangedEvent?.Invoke(true);
    }

    internal static void RaiseVideoWatched(SupersonicPlacement placement)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onVideoStartEvent?.Invoke();
        onVideoEndEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class SupersonicPlacement
{
}

public class SupersonicError
{
    private readonly int code;
    private readonly string description;

    public SupersonicError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getCode()
    {
        return code;
    }

    public string getDescription()
    {
        return description;
    }
}
