/*
 * Runs on launch: it seeds default save data, sets up the bottom banner ad and registers in-app
 * purchase SKUs. One second later, Invoke switches to the Start scene.
 */
using UnityEngine;
using Assets.Scripts.Util;
using OnePF;
using GoogleMobileAds.Api;


public class SplashManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		InitDatabase ();
		RequestBanner ();	
		Invoke ("loadStart", 1f);
		initPurchase ();
	}

	/// <summary>
	/// Seeds only when "level1" is empty, so existing progress is kept. Each record reads
	/// "number_open_stars_win", with levels 1 to 6 open and 7 to 24 locked. The gun, frozen,
	/// nuclear and sky "1" keys are set to 1 and their "2" keys to 0, and the star balance starts
	/// at 100.
	/// </summary>
	private void InitDatabase() {
		if (PlayerPrefs.GetString ("level1").Equals (string.Empty)) {
			for (int i = 1; i <= 24; i++) {
				if (i <= 6) {
					PlayerPrefs.SetString("level"+ i, i + "_1_0_0");
				} else {
					PlayerPrefs.SetString("level"+ i, i + "_0_0_0");
				}
			}
			PlayerPrefs.SetInt ("gun1", 1);
			PlayerPrefs.SetInt ("gun2", 0);
			PlayerPrefs.SetInt ("frozen1", 1);
			PlayerPrefs.SetInt ("frozen2", 0);
			PlayerPrefs.SetInt ("nuclear1", 1);
			PlayerPrefs.SetInt ("nuclear2", 0);
			PlayerPrefs.SetInt ("sky1", 1);
			PlayerPrefs.SetInt ("sky2", 0);
			PlayerPrefs.SetInt ("star", 100);
		}
	}

	/// <summary>
	/// Picks ad unit ids by platform, then creates the banner in Global.bannerView; the ad is
	/// requested only while IsRemovedAds is 0.
	/// </summary>
	private void RequestBanner() {
		if (Application.platform == RuntimePlatform.Android) {
			Constants.adUnitId1 = Constants.android_ads1; 
			Constants.adUnitId2 = Constants.android_ads2;  
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Constants.adUnitId1 = Constants.ios_ads1;
			Constants.adUnitId2 = Constants.ios_ads2;
		} else if (Application.platform == RuntimePlatform.WindowsPlayer) {
			Constants.adUnitId1 = Constants.wf_ads1;
			Constants.adUnitId2 = Constants.wf_ads2;
		}   
		Global.bannerView = new BannerView(Constants.adUnitId1, AdSize.Banner, AdPosition.Bottom);

		if (PlayerPrefs.GetInt ("IsRemovedAds") == 0) {
			AdRequest request = new AdRequest.Builder().Build();
			Global.bannerView.LoadAd(request);	
		}
	}

	private void loadStart() {
		Application.LoadLevel ("Start");
	}

	/// <summary>
	/// Maps each SKU to the same id on the Google store.
	/// </summary>
	private void initPurchase() {
		OpenIAB.mapSku(Constants.SKU50, OpenIAB_Android.STORE_GOOGLE, Constants.SKU50);
		OpenIAB.mapSku(Constants.SKU150, OpenIAB_Android.STORE_GOOGLE, Constants.SKU150);
		OpenIAB.mapSku(Constants.SKU250, OpenIAB_Android.STORE_GOOGLE, Constants.SKU250);
		OpenIAB.mapSku(Constants.SKU600, OpenIAB_Android.STORE_GOOGLE, Constants.SKU600);
		OpenIAB.mapSku(Constants.SKU1500, OpenIAB_Android.STORE_GOOGLE, Constants.SKU1500);
		OpenIAB.mapSku(Constants.SKU5000, OpenIAB_Android.STORE_GOOGLE, Constants.SKU5000);
		OpenIAB.mapSku(Constants.SKURemoveAds, OpenIAB_Android.STORE_GOOGLE, Constants.SKURemoveAds);
	}
}
