// Stand-in for the Google Mobile Ads plugin: banner and interstitial ads that show nothing and
// record what the game asked to show (BannerView.Shown, InterstitialAd.ShowCount).
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top
    }

    public class BannerView
    {
        // Whether a banner is on screen now.
        public static bool Shown { get; private set; }

        public static void Reset() { Shown = false; }

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
        }

        // A loaded banner appears at once, as with the real plugin.
        public void LoadAd(AdRequest request)
        {
            Shown = true;
        }

        public void Show()
        {
            Shown = true;
        }

        public void Hide()
        {
            Shown = false;
        }
    }

    public class InterstitialAd
    {
        // How many interstitials were shown.
        public static int ShowCount { get; private set; }

        public static void Reset() { ShowCount = 0; }

        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // A loaded ad is shown once; showing an unloaded one does nothing.
        public void Show()
        {
            if (loaded)
            {
                ShowCount++;
                loaded = false;
            }
        }
    }
}
