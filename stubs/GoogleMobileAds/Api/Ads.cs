// Stand-in for the Google Mobile Ads plug-in (README): no network; a banner and an interstitial
// that report to the host what a user would see. A request always loads.
using System;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        readonly IGoogleMobileAdsBannerClient client = new DummyClient(null);
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) => client.CreateBannerView(adUnitId, adSize, position);
        public void LoadAd(AdRequest request) => client.LoadAd(request);
        public void Show() => client.ShowBannerView();
        public void Hide() => client.HideBannerView();
    }

    public class InterstitialAd : IAdListener
    {
        readonly IGoogleMobileAdsInterstitialClient client;
        public event EventHandler<EventArgs> AdLoaded;
        public InterstitialAd(string adUnitId)
        {
            client = new DummyClient(this);
            client.CreateInterstitialAd(adUnitId);
        }
        public void LoadAd(AdRequest request) => client.LoadAd(request);
        public void Show() => client.ShowInterstitial();
        public void Destroy() => client.DestroyInterstitial();

        void IAdListener.FireAdLoaded() => AdLoaded?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// A failed load, an opening or a closing raises no event in this stub, while the plug-in
        /// reports each of them to the interstitial's listeners.
        /// </summary>
        void IAdListener.FireAdFailedToLoad(string message) { }
        void IAdListener.FireAdOpened() { }
        void IAdListener.FireAdClosing() { }
        void IAdListener.FireAdClosed() { }
        void IAdListener.FireAdLeftApplication() { }
    }
}
