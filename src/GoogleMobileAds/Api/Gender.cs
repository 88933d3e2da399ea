/*
 * Unknown is value 0, the default when no gender is set.
 */
namespace GoogleMobileAds.Api
{
    // Values used when specifying an ad's intended audience gender.
    public enum Gender
    {
        Unknown,
        Male,
        Female,
    }
}
