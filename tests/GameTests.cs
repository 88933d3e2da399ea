// The game: the Map scene played through the player.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Model;
using Assets.Scripts.Util;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the Map scene through the in-process player in G. Each test boots a fresh game with its
/// own prefs file, loads a map and sends the player's clicks, taps, drags and waits. It then checks
/// scene objects, printed event lines, GameManager state and PlayerPrefs. Expected positions,
/// counts and money come from the level files through G.Level, so the checks follow whatever the
/// map data holds. Tests that need a mid-game state write the "wave" save string before loading the
/// scene, and others end a game at once with G.Finish.
/// </summary>
public class GameTests {
	[Fact]
	public void LevelSetUpFollowsTheMapFile() {
		using (G g = new G()) {
			// The level is read before the scene loads, so the expectations come from the same map
			// file the scene builds from; G.Level puts Global.Map back afterwards.
			LevelStuffFromXML lvl = G.Level("level19");
			g.Go("Map", "level19");
			// The scale of 2 and the camera size of 11.2 are double the train map's 1 and 5.6
			// checked at the end, which also shows the larger size does not carry over to the next
			// map.
			Assert.Equal("level10", g.Sprite("background"));
			Assert.Equal(2, g.O("background").transform.localScale.x);
			Assert.Equal(11.2f, Camera.main.orthographicSize, 3);
			// Bases are compared in file order, which relies on All yielding children depth-first
			// in hierarchy order, as G.Tree walks them.
			Assert.Equal(lvl.TowerBases, g.All("TowerBases/TowerBase(Clone)").Select(b => (Vector2)b.transform.position));
			Assert.Equal(lvl.Tower, (Vector2)g.O("House(Clone)").transform.position);
			Transform w = g.O("Waypoints").transform;
			// The Waypoints container holds every path's points as one flat child list: the first
			// path, then the second, then the sky path.
			Assert.Equal(lvl.Waypoints.Concat(lvl.Waypoints2).Concat(lvl.Skypoints),
				Enumerable.Range(0, w.childCount).Select(i => (Vector2)w.GetChild(i).position));
			Assert.Equal(lvl.InitialMoney + "", g.Text("money"));
			// Lives start at 50 whatever the map file says; the wave label counts rounds from 1.
			Assert.Equal("50", g.Text("life"));
			Assert.Equal("1/" + lvl.Rounds.Count, g.Text("wave"));
			Assert.Equal(3, g.All("WayLine(Clone)").Count(l => l.activeSelf));
			// Before play the alert markers of the second and sky paths stand on the second point
			// (index 1) of their paths, while the first path's marker is inactive.
			Assert.Equal(lvl.Waypoints2[1], (Vector2)g.Root("WayPoint2(Clone)").transform.position);
			Assert.Equal(lvl.Skypoints[1], (Vector2)g.Root("SkyPoint(Clone)").transform.position);
			Assert.False(g.Root("WayPoint(Clone)").activeSelf);

			// Reloading train in the same G checks that nothing from level19's view carries over.
			g.Go("Map", "train");
			Assert.Equal(5.6f, Camera.main.orthographicSize, 3);
			Assert.Equal(1, g.O("background").transform.localScale.x);
			g.NoErrors();
		}
	}

	[Fact]
	public void PlayPauseResumeAndFastForward() {
		using (G g = new G()) {
			g.Go("Map", "train").Run("click btnPlay");
			// While playing, btnPlay shows the pause icon and the route lines are hidden.
			Assert.Equal("ic_pause", g.Sprite("btnPlay"));
			Assert.False(g.O("WayLine(Clone)").activeSelf);
			// btnForward cycles the time scale 1, 2, 4, 1; the label reads X4 at four times and is
			// empty at normal speed.
			g.Run("click btnForward");
			Assert.Equal(2, Time.timeScale);
			g.Run("click btnForward");
			Assert.Equal("X4", g.Text("txtForward"));
			Assert.Equal(4, Time.timeScale);
			g.Run("click btnForward");
			Assert.Equal("", g.Text("txtForward"));
			Assert.Equal(1, Time.timeScale);
			// Forward once more (speed 2), then pause: the play icon and the route lines come
			// back, and the marker is at normal scale.
			g.Run("click btnForward", "click btnPlay");
			Assert.Equal("ic_play", g.Sprite("btnPlay"));
			Assert.True(g.O("WayLine(Clone)").activeSelf);
			Assert.Equal(Vector3.one, g.O("Waypoints/WayPoint(Clone)").transform.localScale);
			// Time.time does not move during a one-second wait while paused, so pausing stops game
			// time and does not only swap the icon.
			float t = Time.time;
			g.Run("wait 1");
			Assert.Equal(t, Time.time);
			// Resuming starts at speed 1 with an empty label, so the speed of 2 set before pausing
			// is not kept.
			g.Run("click btnPlay");
			Assert.Equal("ic_pause", g.Sprite("btnPlay"));
			Assert.Equal(1, Time.timeScale);
			Assert.Equal("", g.Text("txtForward"));
			Assert.False(g.O("WayLine(Clone)").activeSelf);
		}
	}

	[Fact]
	public void EachGroupComesAlongItsPathWithItsAlertMarkerBlinking() {
		// Searches level1, level2 and so on for the first map with a round whose enemies use all
		// three path numbers. FindIndex gives -1 when none match, and the loop has no upper bound,
		// so it needs such a round in some level file.
		string map = null;
		int round = 0;
		for (int i = 1; map == null; i++) {
			List<RoundModel> rounds = G.Level("level" + i).Rounds;
			round = rounds.FindIndex(r => r.Enemies.Select(e => e.Waypoints).Distinct().Count() == 3);
			if (round >= 0) map = "level" + i;
		}
		LevelStuffFromXML lvl = G.Level(map);
		using (G g = new G()) {
			// Starts the chosen map at that round: the fields are map, money 500, lives 50, round
			// index and finish flag, with nothing after the @ and so no towers.
			PlayerPrefs.SetString("wave", map + "-500-50-" + round + "-0@");
			// No map is passed here, because the map is taken from the save.
			g.Go("Map").Run("click btnPlay");
			var paths = new[] { lvl.Waypoints, lvl.Waypoints2, lvl.Skypoints };
			string[] alerts = { "WayPoint(Clone)", "WayPoint2(Clone)", "SkyPoint(Clone)" };
			bool[] came = new bool[3], alerted = new bool[3];
			var alphas = new HashSet<float>();
			// Polls every 0.1 s of game time for up to 60 s. An enemy within 0.3 of a path's first
			// point marks that path's group as arrived, and each marker must be seen active at
			// least once. The flags are or-ed, so a sighting that passes still counts.
			g.Until(() => {
				for (int p = 0; p < 3; p++) {
					came[p] |= G.Enemies.Any(e => Vector2.Distance(e.transform.position, paths[p][0]) < 0.3f);
					GameObject a = g.Root(alerts[p]);
					alerted[p] |= a.activeSelf;
					if (a.activeSelf) alphas.Add(a.GetComponent<SpriteRenderer>().color.a);
				}
				return came.All(c => c) && alerted.All(c => c);
			});
			// More than two distinct alpha values, all in (0.25, 1], show that the markers fade in
			// and out and do not stay fixed.
			Assert.True(alphas.Count > 2 && alphas.All(a => a > 0.25f && a <= 1));
			// The label shows the round index plus one, so the saved index r reads as r+1.
			Assert.Equal(round + 1 + "/" + lvl.Rounds.Count, g.Text("wave"));
			g.NoErrors();
		}
	}

	[Fact]
	public void AnEnemyAtTheHouseCostsALifeAndTheNextRoundStartsSaved() {
		LevelStuffFromXML lvl = G.Level("train");
		// The total over every enemy group of round one. With no towers all of them reach the
		// house, so the lives left equal 50 minus this total.
		int first = lvl.Rounds[0].Enemies.Sum(e => e.Enemy.Count);
		using (G g = new G()) {
			// Two forward clicks leave the game at four times speed.
			g.Go("Map", "train").Run("click btnPlay", "click btnForward", "click btnForward");
			g.Until(() => g.Text("life") == "49");
			// The house switches to the tower2 sprite when it is hit and is back to tower within
			// three seconds.
			Assert.Equal("tower2", g.Sprite("House(Clone)"));
			g.Run("wait 3");
			Assert.Equal("tower", g.Sprite("House(Clone)"));
			g.Until(() => g.Text("wave") == "2/" + lvl.Rounds.Count);
			Assert.Equal(50 - first + "", g.Text("life"));
			// This is the autosave at the start of round two: money still at the initial amount,
			// the lives lost taken off, round index 1, finish flag 0 and no towers.
			Assert.Equal("train-" + lvl.InitialMoney + "-" + (50 - first) + "-1-0@", PlayerPrefs.GetString("wave"));
			g.NoErrors();
		}
	}

	[Fact]
	public void DraggingATowerOntoAFreeBaseBuildsItForItsPrice() {
		using (G g = new G()) {
			g.Go("Map", "train");
			Vector2 b = G.Level("train").TowerBases[0];
			// Holding the mouse at x -4 (G.Gens index 3, the sky generator) and moving onto base 0
			// shows a green range, meaning the drop is allowed; away from a base the range turns
			// plain.
			g.Mouse(-4, -4.5f, true).Mouse(b.x, b.y, true);
			Assert.Equal("range_green", g.Sprite("Range(Clone)"));
			g.Mouse(0, -4.5f, true);
			Assert.Equal("range", g.Sprite("Range(Clone)"));
			g.Mouse(b.x, b.y, true).Mouse(b.x, b.y, false);
			// Release over the base builds the sky tower there. Train starts with 100, so it cost
			// 60.
			Assert.Equal(b, (Vector2)g.O("SkyTower(Clone)").transform.position);
			Assert.Equal(40, g.Gm.MoneyAvailable);
			Assert.Equal("sound BuildSuccessSound", g.Out.Last());
			// Adding 70 gives 110; frozen and nuclear towers on bases 1 and 2 leave 20, so those
			// two cost 90 together.
			g.Gm.AlterMoneyAvailable(70);
			g.Run("wait 0.3").Build(2, 1).Build(1, 2);
			Assert.Equal(20, g.Gm.MoneyAvailable);
			// btnGun followed by a drag that starts and ends on base 3 builds a gun tower there
			// with the last 20.
			g.Run("click btnGun", "drag " + G.Base("train", 3) + " " + G.Base("train", 3));
			Assert.Equal(0, g.Gm.MoneyAvailable);
			Assert.Single(g.All("FrozenTower(Clone)"));
			Assert.Single(g.All("NuclearTower(Clone)"));
			Assert.Single(g.All("GunTower(Clone)"));
			Assert.Equal(G.Level("train").TowerBases[3], (Vector2)g.O("GunTower(Clone)").transform.position);
			g.NoErrors();
		}
	}

	[Theory]
	[InlineData("GunTower", 0, 1, true)]
	[InlineData("NuclearTower", 1, 1, true)]
	[InlineData("FrozenTower", 2, 1, true)]
	[InlineData("SkyTower", 3, 7, true)]
	[InlineData("NuclearTower", 1, 7, false)]
	[InlineData("FrozenTower", 2, 7, false)]
	[InlineData("SkyTower", 3, 1, false)]
	public void TowersHurtTheEnemiesTheyAreMadeFor(string tower, int gen, int state, bool hurt) {
		using (G g = new G()) {
			g.Go("Map", "train").Build(gen, 0);
			// The enemy stands 2 units above the tower at almost no speed with 1000 health, so
			// only that tower's shots can change it within 8 s. The cases show state 7 is hurt by
			// the sky tower only and state 1 by the other three only.
			Enemy enemy = G.Spawn(g.O(tower + "(Clone)").transform.position + new Vector3(0, 2, 0), state, 1000, 0.001f);
			g.Run("wait 8");
			Assert.Equal(hurt, enemy.mEnemy.Health < 1000);
			// The frozen tower also slows what it hits, so its speed falls below the spawned
			// 0.001.
			if (tower == "FrozenTower") Assert.Equal(hurt, enemy.mEnemy.Speed < 0.001f);
			g.NoErrors();
		}
	}

	/// <summary>
	/// The one active tower of that type. Single throws on zero or several matches, so it also
	/// checks that upgrades leave no second active copy.
	/// </summary>
	static GameObject Tower(G g, string name) {
		return g.All(name + "(Clone)").Single(t => t.activeSelf);
	}

	[Fact]
	public void TowerOptionsSellAndUpgradeForTheirPrices() {
		using (G g = new G()) {
			Vector2 b = G.Level("train").TowerBases[0];
			// The options open with a tap on the tower. In the taps below, the upgrade option is 2
			// above the tower, the two level-3 branches are 2 above and 2 to the left or right,
			// and sell is 1 below.
			string tower = "tap " + b.x + " " + b.y, up = "tap " + b.x + " " + (b.y + 2);
			g.Go("Map", "train").Build(0, 0).Run(tower, "wait 0.3");
			Assert.Equal(2, g.All("TowerOption(Clone)").Count());
			// At level 1 there are two labels: the upgrade price 15 and the sell price 13, which
			// is two thirds of the 20 spent with integer division. They are sorted as strings.
			Assert.Equal(new[] { "13", "15" }, Host.Labels.Select(l => l.Value).OrderBy(v => v));
			g.Run(up, "wait 0.3");
			Gun gun = Tower(g, "GunTower").GetComponent<Gun>();
			Assert.Equal(2, gun.mTower.Level);
			Assert.True(gun.star2.activeSelf);
			// 100 - 20 - 15 = 65.
			Assert.Equal(65, g.Gm.MoneyAvailable);
			Assert.Empty(g.All("TowerOption(Clone)"));
			// A second 15 takes the gun to level 3 with 50 left. Reopened, the options show sell
			// 33 (two thirds of 50) and the branch prices 30 and 60.
			g.Run(tower, "wait 0.3", up, "wait 0.3", tower, "wait 0.3");
			Assert.Equal(3, g.All("TowerOption(Clone)").Count());
			Assert.Equal(new[] { "33", "30", "60" }, Host.Labels.Select(l => l.Value));
			// Money is set to 29, one short of the 30 branch, so the above-left tap is refused
			// with the error sound and the tower stays at level 3.
			g.Gm.AlterMoneyAvailable(29 - g.Gm.MoneyAvailable);
			g.Run("tap " + (b.x - 2) + " " + (b.y + 2), "wait 0.3");
			Assert.Equal(3, gun.mTower.Level);
			Assert.Equal(29, g.Gm.MoneyAvailable);
			Assert.Contains("sound BuildErrorSound", g.Out.Skip(g.Out.Count - 3));
			g.Run(tower, "wait 0.3", "tap " + b.x + " " + (b.y - 1), "wait 0.3");
			// Selling at level 3 pays 50 * 2 / 3 = 33, so the money is 62.
			Assert.Equal(29 + 50 * 2 / 3, g.Gm.MoneyAvailable);
			Assert.Empty(g.All("GunTower(Clone)"));
			// A new gun costs 20: 62 - 20 = 42.
			g.Build(0, 0);
			Assert.Equal(42, g.Gm.MoneyAvailable);
			// After the second level-3 branch the sell pays two thirds of 20 + 15 + 15 + 60.
			g.Gm.AlterMoneyAvailable(100);
			// From 142 the gun goes to level 3 again for 30, then takes the above-right branch for
			// 60, which makes level 11 with 52 left. The sell label, listed first, reads 73 (110 *
			// 2 / 3).
			g.Run(tower, "wait 0.3", up, "wait 0.3", tower, "wait 0.3", up, "wait 0.3", tower, "wait 0.3",
				"tap " + (b.x + 2) + " " + (b.y + 2), "wait 0.3", tower, "wait 0.3");
			Assert.Equal(11, Tower(g, "GunTower").GetComponent<Gun>().mTower.Level);
			Assert.Equal("73", Host.Labels.First().Value);
			g.Run("tap " + b.x + " " + (b.y - 1), "wait 0.3");
			Assert.Equal(142 - 90 + 73, g.Gm.MoneyAvailable);
			g.NoErrors();
		}
	}

	[Fact]
	public void SuperSkillSweepsTheMapFreeAtFirstThenForStarsNotTakenInTraining() {
		using (G g = new G()) {
			g.Go("Map", "train").Run("click btnPlay", "click btnForward", "click btnForward");
			// The finish-price mark is hidden before the first use, which costs nothing.
			Assert.False(g.On("imgFinishPrice"));
			g.Until(() => G.Enemies.Count >= 3);
			var hit = G.Enemies.Select(e => e.GetComponent<Enemy>().mEnemy).ToList();
			int money = g.Gm.MoneyAvailable;
			g.Run("click btnSuperSkill", "wait 1");
			Assert.All(hit, m => Assert.True(m.Health <= 0));
			// At least the sum of their sell costs is paid, more if other enemies died too.
			Assert.True(g.Gm.MoneyAvailable >= money + hit.Sum(m => m.SellCost));
			Assert.Equal("50", g.Text("life"));
			Assert.True(g.On("imgFinishPrice"));
			Assert.Equal("100", g.Text("SuperSkill/txtStar"));
			// A later use fires FinishSkill arrows and the label drops by 10 to 90, while the
			// stored star count stays at 100 on the train map.
			g.Run("wait 1", "click btnSuperSkill");
			Assert.Contains(G.Arrows, a => a.tag == "FinishSkill");
			Assert.Equal("90", g.Text("SuperSkill/txtStar"));
			Assert.Equal(100, PlayerPrefs.GetInt("star"));
			// On a zoom-2 map the turned arrows' rows leave no gap: runners between rows die too.
			g.Go("Map", "level7");
			// Eight standing ground enemies with 100 health each, 4 units apart along y = 5 from x
			// -14 to 14.
			hit = Enumerable.Range(0, 8).Select(i => G.Spawn(new Vector3(-14 + 4 * i, 5, 0), 1, 100, 0).mEnemy).ToList();
			g.Run("click btnSuperSkill", "wait 2");
			Assert.All(hit, m => Assert.True(m.Health <= 0));
		}
	}

	[Fact]
	public void AllRoundsClearedGivesVictoryClearsTheSaveAndShowsAdsAndRating() {
		using (G g = new G()) {
			g.Go("Map", "train");
			// Five gun towers at 20 each spend train's 100, and they must stop every enemy,
			// because the 50 lives are checked at the end.
			foreach (int i in new[] { 0, 1, 2, 6, 4 }) g.Build(0, i);
			g.Run("click btnPlay", "click btnForward", "click btnForward");
			// Allows up to 100 s of game frames at four times speed.
			g.Until(() => g.On("pnVictory"), 100);
			Assert.Equal("VICTORY", g.Text("txtVictory"));
			Assert.Equal(":50", g.Text("txtLife"));
			// Victory clears the wave save, and on train the star count stays at 100.
			Assert.Equal("", PlayerPrefs.GetString("wave"));
			Assert.Equal(100, PlayerPrefs.GetInt("star"));
			Assert.True(g.On("pnRating"));
			// The end panels stop time.
			Assert.Equal(0, Time.timeScale);
			g.Run("wait 0.1");
			Assert.True(g.Printed("interstitial shown"));
			// The last banner event after the end must be a show.
			Assert.Equal("banner shown", g.Out.Last(l => l.StartsWith("banner")));
			g.NoErrors();
		}
	}

	[Fact]
	public void ASavedGameComesBackWithItsMapMoneyLivesRoundAndTowers() {
		Vector2 b = G.Level("level2").TowerBases[0], c = G.Level("level2").TowerBases[1];
		using (G g = new G()) {
			// Save for level2 with money 77, lives 33, round index 1 and finish flag 1. Two tower
			// records follow, split by '*'; each has '_' fields that include its base position and
			// its type name.
			PlayerPrefs.SetString("wave", "level2-77-33-1-1@300_120_22_0_0_0_5_" + b.x + "_" + b.y + "_6_1.2_gun_40_60*"
				+ "6_345_57_0_0.3_3_4_" + c.x + "_" + c.y + "_6.5_2.2_sky_90_90*");
			// From the splash the test goes to training and answers OK to the resume question; the
			// saved map loads in place of train, then play starts.
			g.Run("wait 1.1", "click btnTrain", "click pnResume/btnOk", "click btnPlay", "wait 0.1");
			Assert.Equal("level2", g.Sprite("background"));
			Assert.Equal("77", g.Text("money"));
			Assert.Equal("33", g.Text("life"));
			Assert.Equal("2/" + G.Level("level2").Rounds.Count, g.Text("wave"));
			GameObject gun = Tower(g, "GunTower"), sky = Tower(g, "SkyTower");
			Assert.Equal(b, (Vector2)gun.transform.position);
			// Level, damage, cost and stars come from the saved fields, not from a fresh tower's
			// defaults.
			Assert.Equal(5, gun.GetComponent<Gun>().mTower.Level);
			Assert.Equal(22, gun.GetComponent<Gun>().mTower.Damage);
			Assert.True(gun.GetComponent<Gun>().star2.activeSelf);
			Assert.False(sky.GetComponent<Sky>().star2.activeSelf);
			Assert.Equal(345, sky.GetComponent<Sky>().mTower.Cost);
			// Finish flag 1 brings back the used super skill, shown by the finish-price mark.
			Assert.True(g.On("imgFinishPrice"));
			// Base 0 already holds the restored gun, so this build is refused and the money stays
			// at 77.
			g.Build(0, 0);
			Assert.Equal(77, g.Gm.MoneyAvailable);
			g.NoErrors();
		}
	}

	[Fact]
	public void SettingsPanelEffectsRestartMapMenuEscapeAndAfterTheEnd() {
		using (G g = new G()) {
			g.Go("Map", "train").Run("click btnSetting");
			Assert.True(g.On("pnSetting"));
			Assert.False(g.On("pnConfirm"));
			g.Run("click btnSound");
			// Muting stores MusicSound 1 and switches the icon; a second click switches it back.
			Assert.Equal(1, PlayerPrefs.GetInt("MusicSound"));
			Assert.Equal("ic_sound_off", g.Sprite("btnSound"));
			g.Run("click btnSound", "click pnSetting/btnClose");
			Assert.Equal("ic_sound", g.Sprite("btnSound"));
			Assert.False(g.On("pnSetting"));
			// A save is written so the reset can be seen to clear it.
			PlayerPrefs.SetString("wave", "train-5-5-1-0@");
			// No closes the confirmation and resets nothing; Yes reloads Map, clears the save and
			// brings back train's starting 100.
			g.Run("click btnSetting", "click pnSetting/btnReset", "click btnNo");
			Assert.False(g.On("pnConfirm"));
			g.Run("click pnSetting/btnReset", "click btnYes", "wait 0.02");
			Assert.Equal("Map", Host.CurrentScene);
			Assert.Equal("", PlayerPrefs.GetString("wave"));
			Assert.Equal("100", g.Text("money"));
			g.Run("click btnSetting", "click pnSetting/btnMapMenu", "click btnYes");
			Assert.Equal("MapMenu", Host.CurrentScene);
			// Escape on the map opens the confirmation inside pnSetting, and Yes goes to MapMenu.
			g.Go("Map", "train").Run("key Escape");
			Assert.True(g.On("pnSetting/pnConfirm"));
			g.Run("click btnYes");
			Assert.Equal("MapMenu", Host.CurrentScene);
			// After a game that ended with no lives, time is stopped, and both Restart and Next
			// must set the time scale back to 1 as they leave.
			foreach (string[] c in new[] { new[] { "btnRestart", "Map" }, new[] { "btnNext", "MapMenu" } }) {
				g.Go("Map", "train").Finish(0);
				Assert.Equal(0, Time.timeScale);
				g.Run("click pnVictory/" + c[0]);
				Assert.Equal(c[1], Host.CurrentScene);
				Assert.Equal(1, Time.timeScale);
			}
		}
	}

	[Fact]
	public void RatingOkOpensTheStorePageAndNeverAsksAgainLaterAndNever() {
		using (G g = new G()) {
			// Later closes the panel without setting Rating, so the next victory asks again. Never
			// sets it to 1, and then no panel comes.
			g.Go("Map", "train").Finish(50).Run("click btnLater");
			Assert.False(g.On("pnRating"));
			Assert.Equal(0, PlayerPrefs.GetInt("Rating"));
			g.Go("Map", "train").Finish(50).Run("click btnNever");
			Assert.Equal(1, PlayerPrefs.GetInt("Rating"));
			Assert.False(g.Go("Map", "train").Finish(50).On("pnRating"));
			PlayerPrefs.SetInt("Rating", 0);
			// OK prints the store link it opens and also sets Rating to 1.
			g.Go("Map", "train").Finish(50).Run("click btnOk");
			Assert.True(g.Printed("open market://details?id=com.example.memedefense"));
			Assert.Equal(1, PlayerPrefs.GetInt("Rating"));
			Assert.False(g.Go("Map", "train").Finish(50).On("pnRating"));
		}
	}

	[Fact]
	public void CameraZoomsByDoubleTapAndPinchAndPansInsideTheBorder() {
		using (G g = new G()) {
			Camera cam = g.Go("Map", "train").O("Main Camera").GetComponent<Camera>();
			// At the default size 5.6 a drag does not pan, and the camera stays at x 0.
			g.Run("drag 0 0 3 0", "wait 0.3");
			Assert.Equal(0, cam.transform.position.x);
			// A double tap zooms in to 3.2. A pinch of -100 widens the view to 4.2, and a large
			// pinch the other way stops at 3.2.
			g.Run("tap 0 0", "tap 0 0");
			Assert.Equal(3.2f, cam.orthographicSize, 3);
			g.Run("wait 0.3", "pinch -100");
			Assert.Equal(4.2f, cam.orthographicSize, 3);
			g.Run("pinch 1000");
			Assert.Equal(3.2f, cam.orthographicSize, 3);
			// A drag of (-2, -1) moves the camera by (+2, +1), the opposite of the finger.
			g.Run("drag 0 0 -2 -1", "wait 0.3");
			Assert.Equal(2, cam.transform.position.x, 2);
			Assert.Equal(1, cam.transform.position.y, 2);
			// Repeated drags toward the corner stop at the border: the right edge (x plus the half
			// width at 16:9) ends between 8 and 9.3, and the top edge between 4 and 5.3.
			for (int i = 0; i < 4; i++) g.Run("drag 0 0 -3 -3", "wait 0.3");
			float halfW = 3.2f * 16 / 9, halfH = 3.2f;
			Assert.InRange(cam.transform.position.x + halfW, 8, 9.3f);
			Assert.InRange(cam.transform.position.y + halfH, 4, 5.3f);
			// Zoomed out by a pinch there, the release snaps the wider view back inside the border.
			g.Run("pinch -100", "tap 0 0", "wait 0.3");
			Assert.InRange(cam.transform.position.x + 4.2f * 16 / 9, 8, 9.3f);
			Assert.InRange(cam.transform.position.y + 4.2f, 4, 5.3f);
			// A double tap when zoomed in goes back to 5.6 and centres at x 0.
			g.Run("tap 0 0", "tap 0 0");
			Assert.Equal(5.6f, cam.orthographicSize, 3);
			Assert.Equal(0, cam.transform.position.x);
		}
	}

	[Fact]
	public void AdsShowOnMenusAndPauseHideInPlayAndStayAwayWhenRemoved() {
		using (G g = new G()) {
			g.Run("wait 1.1", "click btnTrain", "click btnPlay", "click btnPlay", "click btnPlay");
			// The banner is shown on the menu and on pause and hidden during play, in that order.
			Assert.Equal(new[] { "banner shown", "banner hidden", "banner shown", "banner hidden" }, g.Out.Where(l => l.StartsWith("banner")));

			// With ads removed, the game restarts on the same prefs file, walks the menus, plays,
			// pauses, finishes a game and quits, and no event line ends in " shown".
			PlayerPrefs.SetInt("IsRemovedAds", 1);
			g.Out.Clear();
			g.Boot();
			g.Run("wait 1.1", "click btnMapMenu", "click btnTower", "click btnPlay", "click btnPlay", "click btnPlay", "key Escape");
			g.Go("Map", "train").Finish(0).Run("wait 0.1");
			g.Go("Start").Run("key Escape", "click btnYes");
			Assert.True(g.Printed("quit"));
			Assert.DoesNotContain(g.Out, l => l.EndsWith(" shown"));
		}
	}

	[Fact]
	public void MenuButtonsOpenTheirScreenAndSetTimeRunning() {
		using (G g = new G()) {
			foreach (string[] c in new[] { new[] { "btnPlayTrain", "Map", "train" }, new[] { "btnPlay", "Map", "level4" },
				new[] { "btnResetMap", "Map", "level4" }, new[] { "btnMapMenu", "MapMenu", "" }, new[] { "btnStart", "Start", "" },
				new[] { "pnInfo/btnClose", "Store", "" }, new[] { "btnTower", "Tower", "" } }) {
				// Every case starts in Store with Global.Map at level4 and time stopped, so each
				// button has to start time itself.
				Global.Map = "level4";
				// Only the btnResetMap case has a save, for level9, so its clearing can be
				// checked; Global.Map still ends at level4.
				PlayerPrefs.SetString("wave", c[0] == "btnResetMap" ? "level9-5-5-1-0@" : "");
				g.Go("Store");
				Time.timeScale = 0;
				g.Run("click " + c[0]);
				Assert.Equal(c[1], Host.CurrentScene);
				if (c[2] != "") Assert.Equal(c[2], Global.Map);
				if (c[0] == "btnResetMap") Assert.Equal("", PlayerPrefs.GetString("wave"));
				if (c[1] == "Store") Assert.False(g.On("pnInfo"));
				Assert.True(Time.timeScale == 1, c[0] + " leaves time stopped");
			}
		}
	}
}
