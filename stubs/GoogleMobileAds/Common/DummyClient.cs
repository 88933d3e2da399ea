// Stand-in for the ad plug-in's platform client (README): prints what is shown and hidden; a load
// completes on the next frame.
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    internal class DummyClient : IGoogleMobileAdsBannerClient, IGoogleMobileAdsInterstitialClient
    {
        readonly IAdListener listener;
        bool loaded, shown;
        public DummyClient(IAdListener listener) { this.listener = listener; }

        /// <summary>
        /// The ad unit, size and position are ignored; the plug-in places a banner of that size at
        /// that position.
        /// </summary>
        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public void CreateInterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request)
        {
            Host.Later(() =>
            {
                loaded = true;
                listener?.FireAdLoaded();
            });
        }
        public void ShowBannerView()
        {
            if (!shown) Host.Print("banner shown");
            shown = true;
        }
        public void HideBannerView()
        {
            if (shown) Host.Print("banner hidden");
            shown = false;
        }
        public void DestroyBannerView() => HideBannerView();
        public bool IsLoaded() => loaded;
        public void ShowInterstitial()
        {
            if (loaded) Host.Print("interstitial shown");
        }
        public void DestroyInterstitial() { }
    }
}
