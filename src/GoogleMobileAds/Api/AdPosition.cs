/*
 * CreateBannerView takes one of these values to place a banner; Top is value 0.
 */
using System;

namespace GoogleMobileAds.Api
{
    // Enum describes the edge where an ad will show.
    public enum AdPosition
    {
        Top,
        Bottom
    }
}
