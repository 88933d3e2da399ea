/*
 * Holds the game's fixed tuning tables together with shared runtime settings and the ad helpers.
 * Constants keeps store product IDs, ad unit IDs and base tower numbers as static fields. It also
 * keeps parallel string and int arrays that give each upgrade step a name, a star price and a text
 * description. Global holds map and zoom values that any script can read or change, and it drives
 * one banner and one interstitial. Both ad paths check the "IsRemovedAds" preference first and
 * request nothing once it is nonzero.
 */
using Assets.Scripts.Model;
using Assets.Scripts.Util;
using GoogleMobileAds.Api;
using System;
using UnityEngine;

namespace Assets.Scripts.Util
{
    public static class Constants
    {
        public static string SKU = "sku";
        //Product IDs
        public static string SKU50 = "com.valriro.memedefense.50";
        public static string SKU150 = "com.valriro.memedefense.150";
        public static string SKU250 = "com.valriro.memedefense.250";
        public static string SKU600 = "com.valriro.memedefense.600";
        public static string SKU1500 = "com.valriro.memedefense.1500";
        public static string SKU5000 = "com.valriro.memedefense.5000";
        public static string SKURemoveAds = "com.valriro.memedefense.removeads";
        /// <summary>
        /// SKUTest is the reserved product ID Google Play uses for a test purchase that always
        /// succeeds.
        /// </summary>
        public static string SKUTest = "android.test.purchased";

        /// <summary>
        /// Global.showFullScreen builds every interstitial from adUnitId2.
        /// </summary>
        public static string adUnitId1 = "ADMOB_AD_UNIT_ID_1";
        public static string adUnitId2 = "ADMOB_AD_UNIT_ID_2";

        public static string android_ads1 = "ADMOB_AD_UNIT_ID_1";   
        public static string android_ads2 = "ADMOB_AD_UNIT_ID_3";
        public static string ios_ads1 = "ADMOB_AD_UNIT_ID_4";
        public static string ios_ads2 = "ADMOB_AD_UNIT_ID_5";

        public static string wf_ads1 = "ADMOB_AD_UNIT_ID_6";
        public static string wf_ads2 = "ADMOB_AD_UNIT_ID_7";

        /// <summary>
        /// Opaque light gray, with each RGB channel at 75% and alpha at 1.
        /// </summary>
        public static readonly Color GrayColor = new Color(0.75f, 0.75f, 0.75f, 1);

        /// <summary>
        /// Each tower type gets one block: price to place, base damage, a minimum distance, seconds
        /// between shots and a force value. The Speed values match the first "Speed" line of each
        /// detail table, for example GunSpeed 1.2 and NuclearSpeed 5, and the base damages match
        /// too (Gun 10, Sky 30).
        /// </summary>
        public static readonly int GunCost = 20;
        public static readonly int GunUpdate = 20;
        public static readonly int GunDamage = 10;
        public static readonly float MinDistanceForGun = 4;
        public static readonly float GunSpeed = 1.2f;
        public static readonly float GunForce = 300;

        public static readonly int NuclearCost = 50;
        public static readonly int NuclearDamage = 10;
        public static readonly float MinDistanceForNuclear = 4;
        public static readonly float NuclearSpeed = 5;
        public static readonly float NuclearForce = 200;

        public static readonly int FrozenCost = 40;
        public static readonly int FrozenDamage = 1;
        public static readonly float MinDistanceForFrozen = 4;
        public static readonly float FrozenSpeed = 1;
        public static readonly float FrozenForce = 300;

        public static readonly int SkyCost = 60;
        public static readonly int SkyDamage = 30;
        public static readonly float MinDistanceForSky = 6;
        public static readonly float SkySpeed = 2.2f;
        public static readonly float SkyForce = 300;

        //Game configurations
        public static float[] Enemy_Speed = { 0.75f, 0.75f, 0.75f, 1.25f, 3, 0.6f, 0.5f, 0.75f, 1.25f, 0.5f };
        /// <summary>
        /// Enemy_Speed, Enemy_Heart and Enemy_Cost are parallel, with ten entries each, so one
        /// index reads all three. Index 0 has zero hearts and zero cost.
        /// </summary>
        public static float[] Enemy_Heart = { 0, 1, 3, 2, 1.5f, 12, 60, 1, 2, 30 };
        public static float[] Enemy_Cost = { 0, 1, 2, 1.2f, 1.5f, 5, 50, 1, 2, 15 };

        //Normal Gun configurations
        public static string[] Gun_Level = {"Gun","Gun","Gun","2 Guns","2 Guns","2 Guns","3 Guns","3 Guns","3 Guns", "5 Guns",
            "Canon","Canon","Canon","Canon","Canon","Canon","Canon",};
        /// <summary>
        /// Gun_Level, Gun_Star and Gun_Detail each hold 17 entries: ten gun steps, then seven Canon
        /// steps. Any index valid for one is valid for all three. The trailing comma in Gun_Level
        /// adds no element.
        /// </summary>
        public static int[] Gun_Star = {5,5,5,20,20,20,40,40,40,160,
            10,10,10,20,20,20,80 };
        /// <summary>
        /// Percentages in these texts compound on the previous step and drop fractions. Damage 10
        /// at +50% gives 15, and 15 at +50% gives 22 (22.5). Speed 1.2s at -15% gives 1.02s, then
        /// 0.87s, then 0.74s.
        /// </summary>
        public static string[] Gun_Detail ={"Damge:10 points\nRange: 3km\nSpeed: 1.2s","Damge:15 points (+50%)\nRange: 3km\nSpeed: 1.2s","Damge:22 points (+50%)\nRange: 3km\nSpeed: 1.2s",
            "Damge:22 points\nRange: 4km (+1)\nSpeed: 1.2s","Damge:22 points\nRange: 5km (+1)\nSpeed: 1.2s", "Damge:22 points\nRange: 6km (+1)\nSpeed: 1.2s",
            "Damge:22 points\nRange: 6km\nSpeed: 1.02s (-15%)","Damge:22 points\nRange: 6km\nSpeed: 0.87s (-15%)","Damge:22 points\nRange: 6km\nSpeed: 0.74s (-15%)",
            "Damge:44 points (+100%)\nRange: 9km (+3)\nSpeed: 0.74s","Damge:66 points (+200%)\nRange: 5km (+2)\nSpeed: 3s (+150%)","Damge:99 points (+50%)\nRange: 5km\nSpeed: 3s",
            "Damge:148 points (+50%)\nRange: 5km\nSpeed: 3s","Damge:296 points (+100%)\nRange: 6km (+1)\nSpeed: 3s","Damge:592 points (+100%)\nRange: 7km (+1)\nSpeed: 3s",
            "Damge:1184 points (+100%)\nRange: 8km (+1)\nSpeed: 3s","Damge:2368 points (+100%)\nRange: 11km (+3)\nSpeed: 3s"};

        //Frozen configurations
        public static string[] Frozen_Level = { "Frozen","Frozen","Frozen","Frozen","Frozen","Frozen","Frozen","Frozen","Frozen", "Frozen",
            "Toxic","Toxic","Toxic","Toxic","Toxic","Toxic","Toxic",};
        /// <summary>
        /// Uses the same 17-entry layout, with ten Frozen steps and then seven Toxic steps. Star
        /// prices run 10, 30, 60, then 240 for the tenth step, and the Toxic branch starts again at
        /// 30.
        /// </summary>
        public static int[] Frozen_Star = {10,10,10,30,30,30,60,60,60,240,
            30,30,30,60,60,60,240 };
        /// <summary>
        /// From the second step on, range grows by 0.5 km per step (3, 3.5, 4 km). The Toxic texts
        /// list hit damage and toxic time in place of slow and freeze time.
        /// </summary>
        public static string[] Frozen_Detail ={"Enemy Speed: -30%\nFreeze Time: 2s\nRange: 3km\nSpeed: 1s","Enemy Speed: -30%\nFreeze Time: 4s (+2)\nRange: 3.5km (+0.5)\nSpeed: 1s","Enemy Speed: -30%\nFreeze Time: 6s (+2)\nRange: 4km (+0.5)\nSpeed: 1s",
            "Enemy Speed: -40% (-10%)\nFreeze Time: 6s\nRange: 4.5km (+0.5)\nSpeed: 1s","Enemy Speed: -50% (-10%)\nFreeze Time: 6s\nRange: 5km (+0.5)\nSpeed: 1s", "Enemy Speed: -60% (-10%)\nFreeze Time: 6s\nRange: 5.5km (+0.5)\nSpeed: 1s",
            "Enemy Speed: -63% (-3%)\nFreeze Time: 8s (+2)\nRange: 6km (+0.5)\nSpeed: 1s","Enemy Speed: -66% (-3%)\nFreeze Time: 10s (+2)\nRange: 6.5km (+0.5)\nSpeed: 1s","Enemy Speed: -69% (-3%)\nFreeze Time: 12s  (+2)\nRange: 7km (+0.5)\nSpeed: 1s",
            "Enemy Speed: -80% (-11%)\nFreeze Time: 24s  (+12)\nRange: 7.5km (+0.5)\nSpeed: 1s","Damage:25\nToxic damge: 5\nToxic time: 6s\nRange: 4.5km (+0.5)\nSpeed: 1s","Damage:31 (+25%)\nToxic damge: 5\nToxic time: 6s\nRange: 5km (+0.5)\nSpeed: 1s",
            "Damage:38 (+25%)\nToxic damge: 5\nToxic time: 6s\nRange: 5.5km (+0.5)\nSpeed: 1s","Damage:57 (+50%)\nToxic damge: 7 (+40%)\nToxic time: 8s (+2)\nRange: 6km (+0.5)\nSpeed: 1s","Damage:85 (+50%)\nToxic damge: 10 (+50%)\nToxic time: 10s (+2)\nRange: 6.5km (+0.5)\nSpeed: 1s",
            "Damage:127 (+50%)\nToxic damge: 15 (+50%)\nToxic time: 12s (+2)\nRange: 7km (+0.5)\nSpeed: 1s","Damage:254 (+100%)\nToxic damge: 30 (+100%)\nToxic time: 24s (+12)\nRange: 7.5km (+0.5)\nSpeed: 1s"};

        //Nuclear configurations
        public static string[] Nuclear_Level = { "Bomb","Bomb","Bomb","Rocket","Rocket","Rocket","2 Rockets","2 Rockets","2 Rockets", "Nuclear rocket",
            "5 Flames","5 Flames","5 Flames","10 Flames","10 Flames","10 Flames","20 Flames",};
        /// <summary>
        /// Ten Bomb and Rocket steps come first, then seven Flames steps, with the same star prices
        /// as Frozen_Star.
        /// </summary>
        public static int[] Nuclear_Star = {10 ,10 ,10 ,30 ,30 ,30 ,60 ,60 ,60 ,240 ,
           30 ,30 ,30 ,60 ,60 ,60 ,240};
        /// <summary>
        /// The +20% steps work like this: 176 × 1.2 = 211.2 is shown as 211, then 253, then 303.
        /// The tenth step shows 1212, which is four times 303.
        /// </summary>
        public static string[] Nuclear_Detail ={"Damge:10 points\nRange: 3km\nSpeed: 5s","Damge:15 points (+50%)\nRange: 3km\nSpeed: 5s","Damge:22 points (+50%)\nRange: 3km\nSpeed: 5s","Damge:44 points (+100%)\nRange: 4km (+1)\nSpeed: 5s",
            "Damge:88 points (+100%)\nRange: 5km (+1)\nSpeed: 5s","Damge:176 points (+100%)\nRange: 6km (+1)\nSpeed: 5s","Damge:211 points (+20%)\nRange: 6.5km (+0.5)\nSpeed: 5s","Damge:253 points (+20%)\nRange: 7km (+0.5)\nSpeed: 5s",
            "Damge:303 points (+20%)\nRange: 7.5km (+0.5)\nSpeed: 5s","Damge:1212 points (+300%)\nRange: 10km (+2.5)\nSpeed: 5s", "Damge:10 points\nRange: 3km\nSpeed: 5s","Damge:13 points (+30%)\nRange: 3.5km (+0.5)\nSpeed: 5s",
            "Damge:17 points (+30%)\nRange: 4km (+0.5)\nSpeed: 5s", "Damge:17 points\nRange: 4km\nSpeed: 5s","Damge:25 points (+50%)\nRange: 4km\nSpeed: 4.5s (-10%)","Damge:37 points (+50%)\nRange: 4km\nSpeed: 4.05s (-10%)",
            "Damge:74 points (+100%)\nRange: 6km (+2)\nSpeed: 4.05s"};

        //Sky configurations
        public static string[] Sky_Level = { "Ice Arrow","Ice Arrow","Ice Arrow","3 Ice Arrows","3 Ice Arrows","3 Ice Arrows","5 Ice Arrows","5 Ice Arrows","5 Ice Arrows", "10 Ice Arrows",
            "Flame Arrow","Flame Arrow","Flame Arrow","Flame Arrow","Flame Arrow","Flame Arrow","Flame Arrow",};
        /// <summary>
        /// Sky_Star matches Gun_Star for the first nine steps (5, 20, 40) but charges 240 for the
        /// tenth.
        /// </summary>
        public static int[] Sky_Star = { 5 ,5 ,5 ,20 ,20 ,20 ,40 ,40 ,40 ,240 ,
            20 ,20 ,20 ,60 ,60 ,60 ,240};
        /// <summary>
        /// The first text matches the base Sky constants: 30 damage and 2.2s between shots. The
        /// Flame Arrow texts drop the slow and freeze lines.
        /// </summary>
        public static string[] Sky_Detail ={"Enemy Speed: -30%\nFreeze Time: 2s\nDamge:30 points\nRange: 5km\nSpeed: 2.2s","Enemy Speed: -30%\nFreeze Time: 2s\nDamge:37 points (+25%)\nRange: 5km\nSpeed: 2.2s","Enemy Speed: -30%\nFreeze Time: 2s\nDamge:46 points (+25%)\nRange: 5km\nSpeed: 2.2s",
            "Enemy Speed: -30%\nFreeze Time: 3s (+1)\nDamge:57 points (+25%)\nRange: 5.5km (+0.5)\nSpeed: 2.2s","Enemy Speed: -30%\nFreeze Time: 4s (+1)\nDamge:71 points (+25%)\nRange: 6km (+0.5)\nSpeed: 2.2s","Enemy Speed: -30%\nFreeze Time: 5s (+1)\nDamge:88 points (+25%)\nRange: 6.5km (+0.5)\nSpeed: 2.2s",
            "Enemy Speed: -50% (-20%)\nFreeze Time: 7s (+2)\nDamge:117 points (+30%)\nRange: 7.5km (+1)\nSpeed: 2.2s","Enemy Speed: -50%\nFreeze Time: 9s (+2)\nDamge:156 points (+30%)\nRange: 8.5km (+1)\nSpeed: 2.2s","Enemy Speed: -50%\nFreeze Time: 11s (+2)\nDamge:208 points (+30%)\nRange: 9.5km (+1)\nSpeed: 2.2s",
            "Enemy Speed: -70% (-20%)\nFreeze Time: 22s (+11)\nDamge:416 points (+100%)\nRange: 12.5km (+3)\nSpeed: 2.2s","Damge:57 points (+25%)\nRange: 5.5km (+0.5)\nSpeed: 2.2s","Damge:71 points (+25%)\nRange: 6km (+0.5)\nSpeed: 2.2s",
            "Damge:88 points (+25%)\nRange: 6.5km (+0.5)\nSpeed: 2.2s","Damge:117 points (+30%)\nRange: 7.5km (+1)\nSpeed: 2.2s","Damge:156 points (+30%)\nRange: 8.5km (+1)\nSpeed: 2.2s","Damge:208 points (+30%)\nRange: 9.5km (+1)\nSpeed: 2.2s",
            "Damge:416 points (+100%)\nRange: 12.5km (+3)\nSpeed: 2.2s"};
    }

    /// <summary>
    /// Every member is static, so callers use the shared map name, zoom and range values and the ad
    /// calls without creating an instance.
    /// </summary>
    public class Global
    {
        public static string Map = "train";
        public static int zoomSize = 1;
        public static float rangeSize = 1;
        /// <summary>
        /// Another script must create and assign this view before showBanner or hideBanner take
        /// effect; both do nothing while it is null.
        /// </summary>
        public static BannerView bannerView;
        /// <summary>
        /// Holds only the most recent interstitial. Each showFullScreen call destroys and replaces
        /// it.
        /// </summary>
        private static InterstitialAd interstitial;
        /// <summary>
        /// Builds and sends a new request on every call before showing, so each call fetches a
        /// fresh banner.
        /// </summary>
        public static void showBanner()
        {
            if (bannerView != null)
            {
                // PlayerPrefs.GetInt returns 0 for a missing key, so ads show until a nonzero
                // "IsRemovedAds" value is stored.
                if (PlayerPrefs.GetInt("IsRemovedAds") == 0)
                {
                    AdRequest request = new AdRequest.Builder().Build();
                    bannerView.LoadAd(request);
                    bannerView.Show();
                }
                else
                {
                    // The banner is hidden rather than destroyed, so the same view stays available
                    // for later calls.
                    bannerView.Hide();
                }
            }
        }
        public static void hideBanner()
        {
            if (bannerView != null)
            {
                bannerView.Hide();
            }
        }
        /// <summary>
        /// The InterstitialAd object is created even when ads were removed. In that case no request
        /// is sent, so nothing loads and nothing is shown.
        /// </summary>
        public static void showFullScreen()
        {
            if (interstitial != null)
            {
                interstitial.Destroy();
            }
            interstitial = new InterstitialAd(Constants.adUnitId2);
            if (PlayerPrefs.GetInt("IsRemovedAds") == 0)
            {
                AdRequest request = new AdRequest.Builder().Build();
                interstitial.LoadAd(request);
                // Showing waits for the AdLoaded event, so the ad appears only when the network
                // returns it, not at the moment of the call.
                interstitial.AdLoaded += HandleAdLoaded;
            }
        }
        /// <summary>
        /// Shows the interstitial that has loaded, the sender of the event.
        /// </summary>
        public static void HandleAdLoaded(object sender, EventArgs args)
        {
            ((InterstitialAd)sender).Show();
        }
    }

    /// <summary>
    /// Inactive is value 0, the default for an uninitialized field of this type.
    /// </summary>
    public enum BunnyState
    {
        Inactive,
        Searching,
        Targeting
    }

    /// <summary>
    /// Start is value 0, the default for an uninitialized GameState field.
    /// </summary>
    public enum GameState
    {
        Start,
        Playing,
        Pause,
        Won,
        Lost
    }
}
