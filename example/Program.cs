// The start: does the engine's part for the game's first scene and no more. It makes the manager
// objects as that scene holds them, points the save folder at this machine and runs the engine
// stand-in's frame loop until Application.Quit or the given number of seconds, printing the log.
// Usage: dotnet run --project example -- [seconds] [save folder]
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
        Application.persistentDataPath = Path.GetFullPath(args.Length > 1 ? args[1] : "save");
        Debug.Log("Save folder: " + Application.persistentDataPath);

        // The service managers come first, as the scene's script order runs their Start before the
        // game manager's, which shows or hides the banner.
        GameObject ads = new GameObject("ADSManager");
        ADSManager adsManager = ads.AddComponent<ADSManager>();
        adsManager.analytics = ads.AddComponent<GoogleAnalyticsV3>();

        GameObject iap = new GameObject("IapManager");
        IapManager iapManager = iap.AddComponent<IapManager>();
        iapManager.android = new[] { new IapManager.IapItem { id = "no_ads", productType = ProductType.NonConsumable, OnPurchaseSuccess = new UnityEvent() } };
        iapManager.ios = iapManager.android;

        new GameObject("SocialPlatformManager").AddComponent<SocialPlatformManager>();

        // The manager object: the game manager with the data and sound managers beside it.
        GameObject manager = new GameObject("GameManager");
        manager.AddComponent<M_GameManager>();
        manager.AddComponent<M_DataManager>();
        M_SoundManager sound = manager.AddComponent<M_SoundManager>();
        sound.BGM = AudioSourceObject(manager, "BGM");
        sound.click = AudioSourceObject(manager, "Click");
        sound.click2 = AudioSourceObject(manager, "Click2");
        sound.bugHit = AudioSourceObject(manager, "BugHit");
        sound.bugKill = AudioSourceObject(manager, "BugKill");
        sound.flowerHeal = AudioSourceObject(manager, "FlowerHeal");
        sound.flowerUpgrade = AudioSourceObject(manager, "FlowerUpgrade");
        sound.flowerCreate = AudioSourceObject(manager, "FlowerCreate");
        sound.flowerThrow = AudioSourceObject(manager, "FlowerThrow");
        sound.flowerDie = AudioSourceObject(manager, "FlowerDie");
        sound.breakSound = AudioSourceObject(manager, "Break");
        sound.gameOver = AudioSourceObject(manager, "GameOver");

        float elapsed = 0f;
        while (!Engine.QuitRequested && elapsed < seconds)
        {
            Engine.Step();
            elapsed += 1f / 60f;
        }
        Debug.Log("Loaded scene: " + Engine.LoadedScene);
        return Engine.Exceptions.Count == 0 ? 0 : 1;
    }

    static AudioSource AudioSourceObject(GameObject manager, string name)
    {
        GameObject source = new GameObject(name);
        source.transform.parent = manager.transform;
        return source.AddComponent<AudioSource>();
    }
}
