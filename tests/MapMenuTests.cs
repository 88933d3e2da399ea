// The map menu, its opening chapter and unlocking rules, and its resume question.
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the map menu scene. Level records are written to PlayerPrefs under "level"+n before the
/// menu loads, then the tests read the page label, map sprites, star and lock marks, and the
/// records the menu rewrites itself. An open map's button leads to the Tower screen, or to a resume
/// question when a save exists.
/// </summary>
public class MapMenuTests {
	// Map records: levels from..to set to "level_open_stars_won".
	static void Records(int from, int to, string rest) {
		for (int i = from; i <= to; i++) PlayerPrefs.SetString("level" + i, i + "_" + rest);
	}

	[Fact]
	public void ChapterPageShowsItsMapsAndPagesAroundFromTheLastWonChapter() {
		using (G g = new G()) {
			// Levels 1-6 are won with three stars and level7 with two, so the menu opens on page
			// 2, whose first map is level7; txtPrice shows the star count 42.
			Records(1, 6, "1_3_1");
			Records(8, 12, "1_0_0");
			PlayerPrefs.SetString("level7", "7_1_2_1");
			PlayerPrefs.SetInt("star", 42);
			g.Run("wait 1.1", "click btnMapMenu", "wait 0.02");
			Assert.Equal("2/4", g.Text("txtPage"));
			Assert.Equal("42", g.Text("txtPrice"));
			Assert.Equal("level7", g.Sprite("Map1/btnMap"));
			Assert.Equal("**-", g.Stars("Map1/Star"));
			Assert.Equal("---", g.Stars("Map2/Star"));
			Assert.False(g.On("Map1/Lock"));
			g.Run("click btnNext");
			Assert.Equal("3/4", g.Text("txtPage"));
			Assert.Equal("level13", g.Sprite("Map1/btnMap"));
			Assert.True(g.On("Map1/Lock"));
			g.Run("click btnNext");
			Assert.Equal("4/4", g.Text("txtPage"));
			Assert.Equal("level10", g.Sprite("Map1/btnMap"));
			Assert.True(g.On("Map3"));
			// The last page has only three maps, so Map4 to Map6 are hidden. Next from page 4
			// wraps to 1, and Pre from 1 goes back to 4.
			Assert.False(g.On("Map4") || g.On("Map5") || g.On("Map6"));
			g.Run("click btnNext");
			Assert.Equal("1/4", g.Text("txtPage"));
			Assert.Equal("train", g.Sprite("Map1/btnMap"));
			Assert.Equal("***", g.Stars("Map6/Star"));
			Assert.True(g.On("Map6"));
			g.Run("click btnPre");
			Assert.Equal("4/4", g.Text("txtPage"));
			g.NoErrors();
		}
	}

	[Theory]
	[InlineData(0, "1/4")]
	[InlineData(15, "3/4")]
	[InlineData(20, "4/4")]
	public void OpensAtTheChapterOfTheLastWonMap(int won, string page) {
		using (G g = new G()) {
			// With no win the menu opens on page 1; a win on level 15 opens page 3, and a win on
			// 20 opens page 4.
			if (won > 0) PlayerPrefs.SetString("level" + won, won + "_1_1_1");
			Assert.Equal(page, g.Go("MapMenu").Text("txtPage"));
		}
	}

	[Fact]
	public void WinningAChapterOpensTheNext() {
		using (G g = new G()) {
			Records(1, 6, "1_1_1");
			// Loading the menu after levels 1-6 are won writes levels 7-12 as open (second field
			// 1) and level13 as closed.
			g.Go("MapMenu");
			Assert.Equal("7_1_0_0", PlayerPrefs.GetString("level7"));
			Assert.Equal("12_1_0_0", PlayerPrefs.GetString("level12"));
			Assert.Equal("13_0_0_0", PlayerPrefs.GetString("level13"));
			g.Run("click btnNext");
			Assert.DoesNotContain("disabled", g.Show("Map1/btnMap"));
			Assert.False(g.On("Map1/Lock"));

			Records(7, 12, "1_2_1");
			g.Go("MapMenu");
			Assert.Equal("13_1_0_0", PlayerPrefs.GetString("level13"));
			Assert.Equal("18_1_0_0", PlayerPrefs.GetString("level18"));
			Assert.Equal("19_0_0_0", PlayerPrefs.GetString("level19"));
		}
	}

	[Fact]
	public void AChapterNotAllWonKeepsTheNextLocked() {
		using (G g = new G()) {
			// Level 6 has no record, so the chapter is not all won.
			Records(1, 5, "1_3_1");
			g.Go("MapMenu").Run("click btnNext");
			Assert.Equal("7_0_0_0", PlayerPrefs.GetString("level7"));
			Assert.Contains("disabled", g.Show("Map1/btnMap"));
			Assert.True(g.On("Map1/Lock"));
		}
	}

	[Fact]
	public void PickingAnOpenMapGoesToTheTowerScreenALockedOneDoesNothing() {
		using (G g = new G()) {
			g.Go("MapMenu").Run("click Map3/btnMap");
			Assert.Equal("Tower", Host.CurrentScene);
			Assert.Equal("level3", Assets.Scripts.Util.Global.Map);

			g.Go("MapMenu").Run("click btnNext", "click Map2/btnMap");
			Assert.Equal("MapMenu", Host.CurrentScene);
			Assert.Contains("disabled", g.Show("Map2/btnMap"));
		}
	}

	[Fact]
	public void ResumeQuestionGoesOnWithOrWithoutTheSaveOrCloses() {
		const string save = "level2-70-50-0-0@";
		using (G g = new G()) {
			foreach (string b in new[] { "btnClose", "btnOk", "btnCancel" }) {
				PlayerPrefs.SetString("wave", save);
				// Close stays on the menu and hides the question; OK keeps the save and goes to
				// Tower; Cancel clears it and goes to Tower.
				g.Go("MapMenu").Run("click Map4/btnMap", "click pnResume/" + b);
				Assert.Equal(b == "btnClose" ? "MapMenu" : "Tower", Host.CurrentScene);
				Assert.True(b != "btnClose" || !g.On("pnResume"));
				Assert.Equal(b == "btnCancel" ? "" : save, PlayerPrefs.GetString("wave"));
			}
			g.NoErrors();
		}
	}

	[Fact]
	public void NavigatesToStoreTowerScreenAndStart() {
		using (G g = new G()) {
			foreach (string[] c in new[] { new[] { "click btnStore", "Store" }, new[] { "click btnTower", "Tower" },
				new[] { "click btnStart", "Start" }, new[] { "key Escape", "Start" } }) {
				g.Go("MapMenu").Run(c[0]);
				Assert.Equal(c[1], Host.CurrentScene);
			}
		}
	}
}
