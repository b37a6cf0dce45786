using UnityEngine;
using GoogleMobileAds.Api;
using NorvelixLibrary.EnumList;
using NorvelixLibrary;
using UnityEngine.UI;

public class ADSManager : MonoBehaviour
{
    public GoogleAnalyticsV3 analytics;

    public static ADSManager Instance;
    public const string SuperSonicIOS = "YOUR_SUPERSONIC_IOS_APP_KEY";
    public const string SuperSonicAndroid = "YOUR_SUPERSONIC_ANDROID_APP_KEY";

    InterstitialAd interstitial;
    BannerView bannerView;

    public const string admobBannerAndroid = "YOUR_ADMOB_BANNER_ANDROID_UNIT_ID";
    public const string admobBannerIOS = "YOUR_ADMOB_BANNER_IOS_UNIT_ID";

    public const string admobIOS = "YOUR_ADMOB_INTERSTITIAL_IOS_UNIT_ID";
    public const string admobAndroid = "YOUR_ADMOB_INTERSTITIAL_ANDROID_UNIT_ID";
    static bool created = false;

    bool ismainScene;
    float savedTimeScale;

    string uniqueUserId = "FLOWAR";
    AdRequest request;

    void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
            Instance = GetComponent<ADSManager>();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        analytics.StartSession();
        Supersonic.Agent.start();
        request = new AdRequest.Builder().Build();
        RequestInterstitialAdmob();
        RequestBannerAdmob();

        // Add AdInfo Rewarded Video Events
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;

        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;


        Supersonic.Agent.initRewardedVideo(Application.platform == RuntimePlatform.IPhonePlayer ? SuperSonicIOS : SuperSonicAndroid, uniqueUserId);
    }

    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            Supersonic.Agent.onPause();
        }
        else
        {
            Supersonic.Agent.onResume();
        }
    }
    #region RewardVideoEvent....
    public void ShowRewardVideo()
    {
        if (Supersonic.Agent.isRewardedVideoAvailable())
        {
            M_SoundManager.Instance.BGM.Stop();
            Supersonic.Agent.showRewardedVideo();
        }
        else
        {
            // A video loads in the background, so this show finds none yet: the music plays on,
            // and the player can ask again once one is there.
            Supersonic.Agent.initRewardedVideo(Application.platform == RuntimePlatform.IPhonePlayer ? SuperSonicIOS : SuperSonicAndroid, uniqueUserId);
            Supersonic.Agent.showRewardedVideo();
        }
    }

    void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
    {
        M_UIManager.Instance.Reward();
    }

    // Every shown video ends here, rewarded or closed early, so the music comes back here.
    void RewardedVideoAdClosedEvent()
    {
        if (M_DataManager.Instance.dbUser.isBGMMute == false)
            M_SoundManager.Instance.BGM.Play();
    }

    void RewardedVideoInitSuccessEvent()
    {
        Debug.Log("RewardedVideoInitSuccessEvent");
    }

    void RewardedVideoInitFailEvent(SupersonicError error)
    {
        Debug.Log("InterstitialLoadFailedEvent" + ", code: " + error.getCode() + ", description : " + error.getDescription());
    }

    void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("RewardedVideoAdOpenedEvent");
    }



    void VideoAvailabilityChangedEvent(bool available)
    {
    }

    void VideoStartEvent()
    {
        Debug.Log("VideoStartEvent");
    }

    void VideoEndEvent()
    {
        Debug.Log("VideoEndEvent");
    }

    #endregion

    public void RequestInterstitialAdmob()
    {
#if UNITY_EDITOR
        string admobId = admobIOS;
#elif UNITY_ANDROID
        string admobId = admobAndroid;
        // 실제 미디에이션용 안드로이드 admob ID
#elif UNITY_IPHONE
			string admobId = admobIOS;
		// Admob ios key
#else
			string admobId = admobIOS;
		// etc 
#endif

        interstitial = new InterstitialAd(admobId);
        interstitial.LoadAd(request);

        Debug.Log("I LOVE JORDAN\t" + interstitial.IsLoaded().ToString());
    }

    public void RequestBannerAdmob()
    {
#if UNITY_EDITOR
        string admobId = admobBannerIOS;
#elif UNITY_ANDROID
        string admobId = admobBannerAndroid;
        // 실제 미디에이션용 안드로이드 admob ID
#elif UNITY_IPHONE
			string admobId = admobBannerIOS;
		// Admob ios key
#else
			string admobId = admobBannerIOS;
		// etc 
#endif


        bannerView = new BannerView(admobId, AdSize.Banner, AdPosition.Top);
        bannerView.LoadAd(request);
        bannerView.Hide();
        Debug.Log("Bannder Init result: " + bannerView);
    }

    public void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            Debug.Log("show admob interstitial success");
            RequestInterstitialAdmob();
        }
        else
        {
            RequestInterstitialAdmob();
            interstitial.Show();
            Debug.Log("show admob interstitial success!!!!");
        }
    }

    void OnApplicationQuit()
    {
        analytics.StopSession();
    }

    public void ShowBanner()
    {
        Debug.Log("Bannder Show Call!");
        bannerView.Show();
    }

    public void HideBanner()
    {
        Debug.Log("Bannder Hide Call!");
        bannerView.Hide();
    }
}
