// The Splash and Start screens, their decoration, and the resume question's Cancel paths.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Util;
using OnePF;
using UnityEngine;
using Xunit;

public class SplashStartTests {
	/// <summary>
	/// A saved-wave string the resume tests store under the "wave" key; the tests only check
	/// whether it is kept unchanged or cleared to an empty string.
	/// </summary>
	const string Save = "train-60-40-1-0@";

	[Fact]
	public void FirstStartSetsUpTheSaveDataThenStartFollowsAndALaterStartKeepsIt() {
		// Reflection reaches OpenIAB's private static "skus" dictionary and empties it, so the
		// count of 7 checked below counts only the mappings added while the G below is created.
		var skus = (Dictionary<string, string>)typeof(OpenIAB).GetField("skus", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		skus.Clear();
		using (G g = new G()) {
			// On a first start, levels 1 and 6 get a second field of 1 and levels 7 and 24 get 0,
			// so the assertions cover both kinds of record.
			Assert.Equal("1_1_0_0", PlayerPrefs.GetString("level1"));
			Assert.Equal("6_1_0_0", PlayerPrefs.GetString("level6"));
			Assert.Equal("7_0_0_0", PlayerPrefs.GetString("level7"));
			Assert.Equal("24_0_0_0", PlayerPrefs.GetString("level24"));
			// Each tower type starts at level 1 in its "1" key and 0 in its "2" key; the tower
			// tests treat "2" as the second branch.
			foreach (string t in new[] { "gun", "frozen", "nuclear", "sky" }) {
				Assert.Equal(1, PlayerPrefs.GetInt(t + "1"));
				Assert.Equal(0, PlayerPrefs.GetInt(t + "2"));
			}
			Assert.Equal(100, PlayerPrefs.GetInt("star"));
			Assert.Equal(7, skus.Count);
			// The key joins the Google store name and the SKU with "/", and the value is the bare
			// SKU.
			Assert.Equal(Constants.SKURemoveAds, skus[OpenIAB_Android.STORE_GOOGLE + "/" + Constants.SKURemoveAds]);
			Assert.NotNull(Global.bannerView);
			// The scene is still Splash at 0.9 s and has become Start by 1.1 s, which is why the
			// other tests wait 1.1 s to reach Start.
			g.Run("wait 0.9");
			Assert.Equal("Splash", Host.CurrentScene);
			g.Run("wait 0.2");
			Assert.Equal("Start", Host.CurrentScene);
			Assert.True(g.Printed("banner shown"));

			// These values are changed before the second boot, so finding them unchanged
			// afterwards shows that a later start does not overwrite existing save data.
			PlayerPrefs.SetInt("star", 7);
			PlayerPrefs.SetString("level7", "7_1_2_1");
			g.Boot();
			Assert.Equal(7, PlayerPrefs.GetInt("star"));
			Assert.Equal("7_1_2_1", PlayerPrefs.GetString("level7"));
			g.NoErrors();
		}
	}

	[Fact]
	public void SoundSettingsToggleAndAreRemembered() {
		using (G g = new G()) {
			// Each click toggles its setting, and a stored 1 means off: it shows the "_off" sprite
			// and a background volume of 0.
			g.Run("wait 1.1", "click btnBackSound", "click btnSound");
			Assert.Equal(1, PlayerPrefs.GetInt("BGSound"));
			Assert.Equal(1, PlayerPrefs.GetInt("MusicSound"));
			Assert.Equal("ic_music_off", g.Sprite("btnBackSound"));
			Assert.Equal("ic_sound_off", g.Sprite("btnSound"));
			Assert.Equal(0, g.O("bgSound").GetComponent<AudioSource>().volume);
			// n marks where the output stood, so only lines printed after the menu click are
			// checked; with sound off, that click must print no "sound" line.
			int n = g.Out.Count;
			g.Run("click btnMapMenu", "wait 0.02");
			Assert.Equal(0, g.O("bgSound").GetComponent<AudioSource>().volume);
			Assert.DoesNotContain(g.Out.Skip(n), l => l.StartsWith("sound"));

			// The reboot shows that the off state is read back from PlayerPrefs.
			g.Boot();
			g.Run("wait 1.1");
			Assert.Equal("ic_music_off", g.Sprite("btnBackSound"));
			Assert.Equal("ic_sound_off", g.Sprite("btnSound"));
			Assert.Equal(0, g.O("bgSound").GetComponent<AudioSource>().volume);
			g.Run("click btnBackSound", "click btnSound");
			// A sum of 0 means both keys are back to 0, which is on.
			Assert.Equal(0, PlayerPrefs.GetInt("BGSound") + PlayerPrefs.GetInt("MusicSound"));
			Assert.Equal("ic_music", g.Sprite("btnBackSound"));
			Assert.Equal("ic_sound", g.Sprite("btnSound"));
			Assert.Equal(1, g.O("bgSound").GetComponent<AudioSource>().volume);
			g.Run("click btnSound");
			Assert.Equal("sound clickSound", g.Out.Last());
		}
	}

	[Fact]
	public void TrainPlaysTheTrainingMap() {
		using (G g = new G()) {
			// Global.Map is first set to another level, so this shows that Train loads the
			// training map whatever Global.Map held before.
			Global.Map = "level5";
			g.Run("wait 1.1", "click btnTrain", "wait 0.02");
			Assert.Equal("Map", Host.CurrentScene);
			Assert.Equal("train", g.Sprite("background"));
			// The wave text reads "1/" plus the number of rounds in the training level.
			Assert.Equal("1/" + G.Level("train").Rounds.Count, g.Text("wave"));
		}
	}

	[Fact]
	public void MapMenuButtonOpensTheMapMenu() {
		using (G g = new G()) {
			g.Run("wait 1.1", "click btnMapMenu");
			Assert.Equal("MapMenu", Host.CurrentScene);
		}
	}

	[Fact]
	public void WithASaveTrainAndMapMenuAskToResumeCloseHidesOkGoesOn() {
		using (G g = new G()) {
			// A stored wave does not show the panel on entering Start; it only makes Train and
			// MapMenu ask first.
			PlayerPrefs.SetString("wave", Save);
			g.Run("wait 1.1");
			Assert.False(g.On("pnResume"));
			g.Run("click btnTrain");
			Assert.True(g.On("pnResume"));
			// Close only hides the panel and stays on Start, while Ok goes to Tower and keeps the
			// save.
			g.Run("click pnResume/btnClose");
			Assert.False(g.On("pnResume"));
			Assert.Equal("Start", Host.CurrentScene);
			g.Run("click btnMapMenu");
			Assert.True(g.On("pnResume"));
			g.Run("click pnResume/btnOk");
			Assert.Equal("Tower", Host.CurrentScene);
			Assert.Equal(Save, PlayerPrefs.GetString("wave"));
		}
	}

	[Fact]
	public void ResumeQuestionCancelDropsTheSaveAndGoesOnFresh() {
		using (G g = new G()) {
			// Each pair gives a button and the scene expected after Cancel; g.Go("Start") resets
			// the scene before each pass.
			foreach (string[] c in new[] { new[] { "btnTrain", "Map" }, new[] { "btnMapMenu", "MapMenu" } }) {
				PlayerPrefs.SetString("wave", Save);
				g.Go("Start").Run("click " + c[0], "click pnResume/btnCancel");
				Assert.Equal(c[1], Host.CurrentScene);
				Assert.Equal("", PlayerPrefs.GetString("wave"));
			}
			g.NoErrors();
		}
	}

	[Fact]
	public void EscapeAsksToQuitNoHidesYesShowsAnInterstitialAndQuits() {
		using (G g = new G()) {
			g.Run("wait 1.1", "key Escape");
			Assert.True(g.On("pnConfirm"));
			g.Run("click btnNo");
			Assert.False(g.On("pnConfirm"));
			Assert.False(Host.Quit);
			// Yes both quits and prints "quit", with "interstitial shown" as the last output line.
			g.Run("key Escape", "click btnYes");
			Assert.True(Host.Quit);
			Assert.True(g.Printed("quit"));
			Assert.Equal("interstitial shown", g.Out.Last());
		}
	}

	[Fact]
	public void RunnerCrossesAndTheProjectileLoops() {
		using (G g = new G()) {
			g.Run("wait 1.1");
			GameObject runner = g.O("Runner"), gun = g.O("mGun");
			// Counting "sound fAudio" lines now and again later shows that the projectile keeps
			// firing.
			int shots = g.Out.Count(l => l == "sound fAudio");
			g.Run("wait 3");
			// At 4.1 s the runner is between x = -7 and -5; between 8.1 s and 9.1 s its x grows.
			Assert.InRange(runner.transform.position.x, -7, -5);
			g.Run("wait 4");
			float x = runner.transform.position.x;
			g.Run("wait 1");
			Assert.True(runner.transform.position.x > x);
			Assert.True(g.Out.Count(l => l == "sound fAudio") > shots);
			Assert.InRange(gun.transform.position.y, -3, 6);
			g.Go("MapMenu").Run("wait 1");
			// A new MapMenu scene, after 1 s, has its own Runner at x ≈ -2, checked to one decimal
			// place.
			Assert.Equal(-2, g.O("Runner").transform.position.x, 1);
		}
	}
}
