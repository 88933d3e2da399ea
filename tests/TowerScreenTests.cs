// The tower screen and its second branch's marks and steps.
using System.Linq;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TowerScreenTests {
	// The star marks of steps Map1..Map7 ("*" on), and which steps can be chosen ("1").
	static string Marks(G g) {
		// Joins the seven per-step star strings with spaces; for example, gun1 = 4 gives "*** *--"
		// for the first two steps.
		return string.Join(" ", Enumerable.Range(1, 7).Select(m => g.Stars("Panel/Map" + m + "/Star")));
	}

	/// <summary>
	/// Builds a seven-character string of 1 for an enabled step button and 0 for a disabled one,
	/// checking along the way that each button's alpha is 1 or 0.3 to match.
	/// </summary>
	static string Open(G g) {
		string s = "";
		for (int m = 1; m <= 7; m++) {
			GameObject b = g.O("Panel/Map" + m + "/btnMap");
			bool on = b.GetComponent<Button>().enabled;
			Assert.Equal(on ? 1 : 0.3f, b.GetComponent<Image>().color.a, 3);
			s += on ? "1" : "0";
		}
		return s;
	}

	[Fact]
	public void TabsShowStepsMarksReachableStepsAndStars() {
		using (G g = new G()) {
			// With gun1 = 4, step 1 is full and step 2 has one star; the open steps are 1, 2 and
			// 5.
			PlayerPrefs.SetInt("gun1", 4);
			PlayerPrefs.SetInt("frozen1", 2);
			PlayerPrefs.SetInt("star", 77);
			g.Run("wait 1.1", "click btnMapMenu", "click btnTower", "wait 0.02");
			Assert.Equal("77", g.Text("txtStar"));
			string[] gun = { "gun_1_1", "gun_4_1_1", "gun_7_1_1", "gun_10_1_1", "gun_4_2_1", "gun_7_2_1", "gun_10_2_1" };
			for (int m = 0; m < 7; m++) Assert.Equal(gun[m], g.Sprite("Panel/Map" + (m + 1) + "/btnMap"));
			Assert.Equal("*** *-- --- --- --- --- ---", Marks(g));
			Assert.Equal("1100100", Open(g));
			Assert.True(g.On("imgSky"));
			// The chosen tab is drawn at alpha 1 and the others at 0.3; frozen1 = 2 leaves only
			// step 1 open and hides imgSky.
			g.Run("click btnFrozen");
			Assert.Equal("Frozen_10_2", g.Sprite("Panel/Map7/btnMap"));
			Assert.Equal(1, g.O("btnFrozen").GetComponent<Image>().color.a);
			Assert.Equal(0.3f, g.O("btnGun").GetComponent<Image>().color.a, 3);
			Assert.Equal("**- --- --- --- --- --- ---", Marks(g));
			Assert.Equal("1000000", Open(g));
			Assert.False(g.On("imgSky"));
			g.Run("click btnSky");
			Assert.Equal("sky_1_1", g.Sprite("Panel/Map1/btnMap"));
			Assert.False(g.On("imgLand"));
			g.Run("click btnNuclear");
			Assert.Equal("nuclear_4_1_2", g.Sprite("Panel/Map2/btnMap"));
			g.NoErrors();
		}
	}

	[Fact]
	public void StepDetailsShowTheNextStepAndNoUpgradeAtABranchEnd() {
		using (G g = new G()) {
			PlayerPrefs.SetInt("gun1", 4);
			// At gun1 = 4, Map2 reads "2 Guns", shows detail entry 4 and offers an upgrade for 20
			// stars.
			g.Go("Tower").Run("click Map2/btnMap");
			Assert.Equal("2 Guns", g.Text("txtLevel"));
			Assert.Equal(Constants.Gun_Detail[4], g.Text("txtDetail"));
			Assert.Equal("20", g.Text("txtUpgrade"));
			Assert.True(g.On("btnUpgrade"));

			// sky1 = 10 fills the first four steps, and Map4 shows the index-9 entries with no
			// upgrade button.
			PlayerPrefs.SetInt("sky1", 10);
			g.Go("Tower").Run("click btnSky", "click Map4/btnMap");
			Assert.Equal(Constants.Sky_Level[9], g.Text("txtLevel"));
			Assert.Equal(Constants.Sky_Detail[9], g.Text("txtDetail"));
			Assert.False(g.On("btnUpgrade"));
			Assert.Equal("*** *** *** *** --- --- ---", Marks(g));
		}
	}

	[Fact]
	public void BuyingAStepTakesStarsAndRaisesTheLevelTooFewStarsIsRefused() {
		using (G g = new G()) {
			// The defaults are 100 stars and gun1 = 1; buying costs Gun_Star[1], leaving 95 stars
			// and raising gun1 to 2.
			g.Go("Tower").Run("click btnUpgrade");
			Assert.Equal(100 - Constants.Gun_Star[1], PlayerPrefs.GetInt("star"));
			Assert.Equal("95", g.Text("txtStar"));
			Assert.Equal(2, PlayerPrefs.GetInt("gun1"));
			Assert.Equal("**- --- --- --- --- --- ---", Marks(g));
			Assert.Equal(Constants.Gun_Detail[2], g.Text("txtDetail"));

			// Four stars is too few: "sound error" is the last output line, and the stars, the
			// level and the marks stay as they were.
			PlayerPrefs.SetInt("star", 4);
			g.Run("click btnUpgrade");
			Assert.Equal("sound error", g.Out[g.Out.Count - 1]);
			Assert.Equal(4, PlayerPrefs.GetInt("star"));
			Assert.Equal(2, PlayerPrefs.GetInt("gun1"));
			Assert.Equal("**- --- --- --- --- --- ---", Marks(g));
		}
	}

	[Fact]
	public void SecondBranchStartsAtElevenAndEndsAtSeventeen() {
		using (G g = new G()) {
			// frozen1 = 3 completes step 1; Map5 then offers "Toxic" for 30 stars, and buying it
			// sets frozen2 to 11, leaving 100 - 30 = 70 stars.
			PlayerPrefs.SetInt("frozen1", 3);
			g.Go("Tower").Run("click btnFrozen");
			Assert.Equal("1100100", Open(g));
			g.Run("click Map5/btnMap");
			Assert.Equal("Toxic", g.Text("txtLevel"));
			Assert.Equal("30", g.Text("txtUpgrade"));
			g.Run("click btnUpgrade");
			Assert.Equal(11, PlayerPrefs.GetInt("frozen2"));
			Assert.Equal(70, PlayerPrefs.GetInt("star"));
			Assert.Equal("*** --- --- --- *-- --- ---", Marks(g));
			Assert.Equal("1100100", Open(g));

			// From frozen2 = 16, buying Map7 spends all 240 stars and reaches 17, which fills
			// steps 5 to 7 and removes the upgrade button.
			PlayerPrefs.SetInt("frozen2", 16);
			PlayerPrefs.SetInt("star", 240);
			g.Go("Tower").Run("click btnFrozen", "click Map7/btnMap", "click btnUpgrade");
			Assert.Equal(17, PlayerPrefs.GetInt("frozen2"));
			Assert.Equal(0, PlayerPrefs.GetInt("star"));
			Assert.Equal("*** --- --- --- *** *** ***", Marks(g));
			Assert.Equal("1100111", Open(g));
			Assert.False(g.On("btnUpgrade"));
		}
	}

	[Fact]
	public void PlayMapMenuEscapeAndStoreLeaveTheScreen() {
		using (G g = new G()) {
			// Here Map3 and Play are chosen on MapMenu, and the Map scene shows the level3
			// background.
			g.Run("wait 1.1", "click btnMapMenu", "click Map3/btnMap", "click btnPlay", "wait 0.02");
			Assert.Equal("Map", Host.CurrentScene);
			Assert.Equal("level3", g.Sprite("background"));
			// Each pair gives an input sent on a fresh Tower scene and the scene that input must
			// lead to.
			foreach (string[] c in new[] { new[] { "click btnMapMenu", "MapMenu" }, new[] { "key Escape", "MapMenu" }, new[] { "click btnStore", "Store" } }) {
				g.Go("Tower").Run(c[0]);
				Assert.Equal(c[1], Host.CurrentScene);
			}
		}
	}
}
