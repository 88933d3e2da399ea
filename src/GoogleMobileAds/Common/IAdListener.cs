/*
 * Callbacks a client raises through the ad lifecycle: loaded, failed with a message, opened,
 * closing, closed and left the app.
 */
namespace GoogleMobileAds.Common
{
    // Internal interface for common listener methods. Only used to condense code, not part of
    // any public API.
    internal interface IAdListener
    {
        void FireAdLoaded();

        void FireAdFailedToLoad(string message);

        void FireAdOpened();

        void FireAdClosing();

        void FireAdClosed();

        void FireAdLeftApplication();
    }
}
