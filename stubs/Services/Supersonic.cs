// Stand-in for the Supersonic rewarded-video SDK: a video loads in the background, so the agent is
// ready from the frame after it is initialized; showing a video raises opened, start, end, rewarded
// and closed in turn, or only opened, start and closed when the user closes it early.
// Supersonic.Agent.ShowCount records how many videos were shown.
using System;
using UnityEngine;

public class Supersonic
{
    public static SupersonicAgent Agent { get; private set; } = new SupersonicAgent();

    public static void Reset() { Agent = new SupersonicAgent(); }
}

public class SupersonicAgent
{
    public int ShowCount { get; private set; }
    public bool Paused { get; private set; }

    // Set by a test: the user closes each video before its end, so no reward is given.
    public bool ClosedEarly { get; set; }

    private bool available;

    public void start()
    {
    }

    public void initRewardedVideo(string appKey, string userId)
    {
        Engine.Updated += Loaded;
    }

    void Loaded()
    {
        Engine.Updated -= Loaded;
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
            SupersonicEvents.RaiseVideoShown(new SupersonicPlacement(), !ClosedEarly);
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

    internal static void RaiseVideoShown(SupersonicPlacement placement, bool watched)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onVideoStartEvent?.Invoke();
        if (watched)
        {
            onVideoEndEvent?.Invoke();
            onRewardedVideoAdRewardedEvent?.Invoke(placement);
        }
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
