// The game's rules: saved game, level files, tower steps, hits, the end of a game,
// unlocking and building.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Assets.Scripts;
using Assets.Scripts.Model;
using Assets.Scripts.Util;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks game rules below the level of whole scenes. It covers the wave save through MemeUtil,
/// every level XML file against Constants, tower steps against each tower's detail text, single
/// hits and explosions set up by hand, end-of-game stars and rewards, the unlocking of later maps,
/// and refused builds and upgrades. Hits are staged by taking enemies and arrows straight from the
/// ObjectPoolerManager pools, placing them and playing a frame, so no round's spawning gets in the
/// way.
/// </summary>
public class RulesTests {
	[Fact]
	public void SavedGameRoundTripsEveryTowerTypeAndNoSaveIsNull() {
		using (G g = new G()) {
			// Before anything is saved, loadWave returns null.
			Assert.Null(MemeUtil.loadWave());
			g.Go("Map", "level2");
			g.Gm.AlterMoneyAvailable(1000);
			for (int i = 0; i < 4; i++) g.Build(i, i);
			// The frozen tower is upgraded once, so a tower above level 1 is part of the round
			// trip.
			g.O("FrozenTower(Clone)").GetComponent<Frozen>().Upgrade();
			MemeUtil.saveWave("level2", 321, 17, 3, 1);
			WaveModel w = MemeUtil.loadWave();
			Assert.Equal(new object[] { "level2", 321, 17, 3, 1 }, new object[] { w.Map, w.Money, w.Life, w.Wave, w.IsFinish });
			Assert.Equal(new[] { "frozen", "gun", "nuclear", "sky" }, w.Towers.Select(t => t.Stype).OrderBy(s => s));
			foreach (TowerModel t in w.Towers) {
				string type = char.ToUpper(t.Stype[0]) + t.Stype.Substring(1);
				// The component class is named by Stype with its first letter capitalised and is
				// looked up in the assembly that holds Gun. Every public field of the loaded model
				// must equal the live tower's.
				dynamic c = g.O(type + "Tower(Clone)").GetComponent(typeof(Gun).Assembly.GetType(type));
				TowerModel m = c.mTower;
				foreach (FieldInfo f in typeof(TowerModel).GetFields()) Assert.Equal(f.GetValue(m), f.GetValue(t));
			}
			Assert.Equal(2, w.Towers.Single(t => t.Stype == "frozen").Level);
		}
	}

	[Fact]
	public void EveryLevelFileLoadsWithPathsToTheHouseAndEnemiesAfterConstants() {
		string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Levels");
		string[] maps = Directory.GetFiles(dir, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(m => m).ToArray();
		// level1 to level21 and train must all be present; other XML files may exist as well.
		Assert.Subset(new HashSet<string>(maps), new HashSet<string>(Enumerable.Range(1, 21).Select(i => "level" + i).Append("train")));
		foreach (string map in maps) {
			LevelStuffFromXML lvl = G.Level(map);
			var paths = new[] { lvl.Waypoints, lvl.Waypoints2, lvl.Skypoints };
			Assert.True(lvl.InitialMoney > 0 && lvl.TowerBases.Count > 0 && lvl.Waypoints.Count > 1 && lvl.Rounds.Count > 0, map);
			// Every path that has points must end on the house position.
			foreach (var p in paths.Where(p => p.Count > 0)) Assert.True(p.Last() == lvl.Tower, map + " path ends off the house");
			var rounds = XDocument.Load(Path.Combine(dir, map + ".xml")).Root.Elements("Round").ToList();
			for (int r = 0; r < rounds.Count; r++) {
				// A round's Health and Pay attributes scale the per-state Constants tables. Health
				// is truncated, and the sell cost is truncated and then raised to at least 1; for
				// example, a table cost of 2 with Pay 0.3 gives (int)0.6 = 0, which becomes 1.
				float health = (float)rounds[r].Attribute("Health"), pay = (float)rounds[r].Attribute("Pay");
				Assert.NotEmpty(lvl.Rounds[r].Enemies);
				foreach (EnemyModel e in lvl.Rounds[r].Enemies.SelectMany(x => x.Enemy)) {
					Assert.InRange(e.State, 1, 9);
					Assert.True(paths[e.Waypoints - 1].Count > 1, map + " enemy on a missing path");
					// Flying states use path 3, the sky path, and only they do.
					Assert.Equal(e.State >= EnemyState.Flying, e.Waypoints == 3);
					Assert.Equal(Constants.Enemy_Speed[e.State], e.Speed);
					Assert.Equal((int)(Constants.Enemy_Heart[e.State] * health), e.Health);
					Assert.Equal(Math.Max(1, (int)(Constants.Enemy_Cost[e.State] * pay)), e.SellCost);
				}
			}
		}
	}

	// Each step of both branches against the tower's detail table (ranges there are 1 km short
	// of Range, as from the first step on), with the price charged and the marks shown.
	[Theory]
	[InlineData("Gun", 0)]
	[InlineData("Nuclear", 1)]
	[InlineData("Frozen", 2)]
	[InlineData("Sky", 3)]
	public void TowerStepsFollowTheDetailTableAndChargeTheirPrice(string type, int gen) {
		// Constants.<Type>_Detail is a static string array with one entry per level, read by
		// reflection.
		string[] detail = (string[])typeof(Constants).GetField(type + "_Detail").GetValue(null);
		var bad = new List<string>();
		using (G g = new G()) {
			g.Go("Map", "train");
			g.Gm.AlterMoneyAvailable(100000);
			for (int branch = 0; branch < 2; branch++) {
				// Branch 0 builds on base 0 and climbs with Upgrade to the top at 10. Branch 1
				// builds on base 1, takes Upgrade2 at level 3 and tops out at 17.
				g.Build(gen, branch);
				dynamic c = g.All(type + "Tower(Clone)").Last().GetComponent(typeof(Gun).Assembly.GetType(type));
				while (true) {
					TowerModel m = c.mTower;
					// The shown stars go 1-2-3 along each branch: (L-1)%3+1 below 10, (L-11)%3+1
					// from 11, and 3 at the tops 10 and 17. For level 5, (5-1)%3+1 = 2.
					int L = m.Level, shown = L == 10 || L == 17 ? 3 : (L - (L > 10 ? 11 : 1)) % 3 + 1;
					// A value is compared only when its pattern appears in that level's text.
					// Differences over 0.006 are collected, so every mismatch is reported at once.
					void Check(string what, string pattern, float value) {
						Match x = Regex.Match(detail[L - 1], pattern);
						if (x.Success && Math.Abs(float.Parse(x.Groups[1].Value) - value) > 0.006f)
							bad.Add(type + " level " + L + " " + what + " " + value + ", table " + x.Groups[1].Value);
					}
					Check("damage", @"Dam\w*:(\d+)", m.Damage);
					// Nuclear's tenth step sets the range to 10 outright.
					if (type == "Nuclear" && L == 10) Assert.Equal(10, m.Range);
					else Check("range-1", @"Range: ([\d.]+)km", m.Range - 1);
					Check("speed", @"\nSpeed: ([\d.]+)s", (float)Math.Round(m.ShootWaitTime, 2));
					Check("slow%", @"Enemy Speed: -(\d+)%", (float)Math.Round(m.FrozenSpeed * 100));
					Check("time", @"(?:Freeze|Toxic) [Tt]ime: (\d+)s", m.FrozenTime);
					Check("poison", @"Toxic damge: (\d+)", m.FrozenDamage);
					Assert.Equal(shown > 1, c.star2.activeSelf);
					Assert.Equal(shown > 2, c.star3.activeSelf);
					if (L == 10 || L == 17) break;
					bool second = branch == 1 && L == 3;
					// Each step charges UpdateCost, or UpdateCost2 for the branch-1 step at level
					// 3, read before the call.
					int money = g.Gm.MoneyAvailable, price = second ? m.UpdateCost2 : m.UpdateCost;
					if (second) c.Upgrade2();
					else c.Upgrade();
					Assert.Equal(money - price, g.Gm.MoneyAvailable);
				}
			}
		}
		Assert.Empty(bad);
	}

	static Enemy Spawn(G g, int state, int health = 100) {
		// Every pooled enemy is switched off, with a 0.4 s wait, before a fresh one is placed at
		// (0, -3) with speed 0.5.
		foreach (GameObject o in ObjectPoolerManager.Instance.EnemyPooler.PooledObjects) o.SetActive(false);
		g.Run("wait 0.4");
		return G.Spawn(new Vector3(0, -3, 0), state, health, 0.5f);
	}

	// A projectile of the tag over the enemy for one frame; its hit leaves an explosion of the state.
	static GameObject Shoot(G g, Enemy e, string tag, TowerModel t, int state) {
		GameObject a = ObjectPoolerManager.Instance.ArrowPooler.GetPooledObject();
		a.tag = tag;
		a.transform.position = e.transform.position;
		a.SetActive(true);
		a.GetComponent<ArrowSkill>().setSkill(t, 1);
		a.GetComponent<ArrowSkill>().setTowerState(state);
		// One frame lets the projectile meet the enemy.
		g.Run("wait 0.02");
		return a;
	}

	/// <summary>
	/// The cases give tag, enemy state, tower level, health after a 10-damage hit from 100, and
	/// whether the projectile is still active. For example, Sky on state 7 hurts and is spent at
	/// level 1, but stays active at level 11.
	/// </summary>
	[Theory]
	[InlineData("Arrow", 1, 1, 90, false)]
	[InlineData("Bomb", 1, 1, 100, false)]
	[InlineData("Bomb", 7, 1, 100, true)]
	[InlineData("Frozen", 1, 1, 90, false)]
	[InlineData("Frozen", 7, 1, 100, true)]
	[InlineData("Sky", 7, 1, 90, false)]
	[InlineData("Sky", 7, 11, 90, true)]
	[InlineData("Sky", 1, 1, 100, true)]
	[InlineData("FinishSkill", 1, 1, 90, true)]
	public void ProjectilesHitTheStatesTheyAreMeantFor(string tag, int state, int level, int health, bool flies) {
		using (G g = new G()) {
			g.Go("Map", "train");
			Enemy e = Spawn(g, state);
			GameObject a = Shoot(g, e, tag, new TowerModel { Damage = 10, Level = level }, 0);
			Assert.Equal(health, e.mEnemy.Health);
			Assert.Equal(flies, a.activeSelf);
			g.NoErrors();
		}
	}

	[Fact]
	public void ExplosionsDamageSlowAndPoisonGroundEnemiesAndOnlySlowFlyingOnes() {
		using (G g = new G()) {
			g.Go("Map", "train");
			TowerModel t = new TowerModel { Damage = 10, FrozenSpeed = 0.4f, FrozenTime = 2, FrozenDamage = 5 };
			// enemy state, explosion state, health and speed after the hit
			foreach (int[] c in new[] { new[] { 1, 3, 80, 50 }, new[] { 1, 7, 90, 30 }, new[] { 1, 14, 90, 50 },
				new[] { 8, 2, 90, 50 }, new[] { 8, 6, 90, 50 }, new[] { 8, 10, 90, 50 }, new[] { 8, 13, 90, 50 }, new[] { 8, 14, 90, 30 }, new[] { 8, 15, 90, 30 } }) {
				Enemy e = Spawn(g, c[0]);
				Shoot(g, e, "Arrow", t, c[1]);
				g.Run("wait 0.04");
				Assert.True(c[2] == e.mEnemy.Health, "state " + c[0] + " explosion " + c[1] + " health " + e.mEnemy.Health);
				Assert.Equal(c[3] / 100f, e.mEnemy.Speed, 4);
				// The Stune mark is at full scale exactly when the enemy is slowed.
				Assert.Equal(c[3] < 50, e.transform.Find("Stune").localScale == Vector3.one);
			}
			// Two slows one second apart do not stack, and the speed is back at 0.5 2.2 s after
			// the second.
			Enemy slow = Spawn(g, 1);
			Shoot(g, slow, "Arrow", t, 8);
			g.Run("wait 1");
			Shoot(g, slow, "Arrow", t, 8);
			g.Run("wait 0.04");
			Assert.Equal(0.3f, slow.mEnemy.Speed, 4);
			g.Run("wait 2.2");
			Assert.Equal(0.5f, slow.mEnemy.Speed);

			// After the hit, explosion state 11 poisons at 5 a tick: health falls from 90 in steps
			// of 5 to between 65 and 75. Then the ticks stop and the Toxic mark shrinks to
			// nothing.
			Enemy poisoned = Spawn(g, 2);
			Shoot(g, poisoned, "Arrow", t, 11);
			g.Run("wait 3");
			int health = poisoned.mEnemy.Health;
			Assert.Equal(0, (90 - health) % 5);
			Assert.InRange(health, 65, 75);
			g.Run("wait 1");
			Assert.Equal(health, poisoned.mEnemy.Health);
			Assert.Equal(Vector3.zero, poisoned.transform.Find("Toxic").localScale);
			// A tick that empties the health kills even when the poison wears off before the next.
			Enemy last = Spawn(g, 2, 5);
			Shoot(g, last, "Arrow", new TowerModel { FrozenDamage = 5, FrozenTime = 0.3f }, 11);
			g.Run("wait 1.5");
			Assert.False(last.gameObject.activeSelf);
			g.NoErrors();
		}
	}

	[Fact]
	public void AKillPaysOnceEvenWhenPoisonAndAHitMeetIt() {
		using (G g = new G()) {
			g.Go("Map", "train");
			int money = g.Gm.MoneyAvailable;
			Enemy e = Spawn(g, 1, 12);
			// Explosion state 10 poisons the 12-health enemy. The two 10-damage hits then kill it,
			// and only one sell cost, the 7 set in G.Spawn, is paid.
			Shoot(g, e, "Arrow", new TowerModel { FrozenDamage = 5, FrozenTime = 3 }, 10);
			g.Run("wait 0.04");
			Shoot(g, e, "Arrow", new TowerModel { Damage = 10 }, 0);
			Shoot(g, e, "Arrow", new TowerModel { Damage = 10 }, 0);
			Assert.Equal(money + 7, g.Gm.MoneyAvailable);
			Assert.Equal("+7", g.Text("txtScorePlus"));
			// Once the score text clears and any poison ticks have passed, the money is still only
			// 7 up.
			g.Run("wait 1.1");
			Assert.Equal(money + 7, g.Gm.MoneyAvailable);
			Assert.False(e.gameObject.activeSelf);
			Assert.Equal("", g.Text("txtScorePlus"));
			g.NoErrors();
		}
	}

	// Map, its earlier stars, lives left; the reward, the stars then kept and the stars shown.
	[Theory]
	[InlineData(2, 0, 50, 40, 3, 3)]
	[InlineData(12, 2, 50, 30, 3, 3)]
	[InlineData(14, 1, 50, 60, 3, 3)]
	[InlineData(19, 3, 50, 12, 3, 3)]
	[InlineData(3, 3, 50, 2, 3, 3)]
	[InlineData(2, 0, 30, 20, 2, 2)]
	[InlineData(8, 1, 49, 15, 2, 2)]
	[InlineData(14, 3, 35, 4, 3, 2)]
	[InlineData(2, 0, 10, 10, 1, 1)]
	[InlineData(20, 2, 29, 3, 2, 1)]
	[InlineData(7, 1, 20, 1, 1, 1)]
	public void VictoryStarsAndRewardFollowLivesChapterAndEarlierStars(int level, int before, int lives, int reward, int kept, int shown) {
		using (G g = new G()) {
			// Records follow level_open_stars_won; the won flag is 1 only when earlier stars
			// exist.
			PlayerPrefs.SetString("level" + level, level + "_1_" + before + "_" + (before > 0 ? 1 : 0));
			g.Go("Map", "level" + level).Finish(lives);
			// Play pressed again after the end neither replays the game nor pays once more.
			g.Run("click btnPlay", "wait 0.02", "click btnPlay", "wait 0.02");
			Assert.Equal("VICTORY", g.Text("txtVictory"));
			Assert.Equal(":" + lives, g.Text("txtLife"));
			Assert.Equal(reward + "", g.Text("txtReward"));
			// The reward adds to the starting 100 stars.
			Assert.Equal(100 + reward, PlayerPrefs.GetInt("star"));
			// The kept stars are the higher of the earlier and the new count: level 14 with 3
			// before shows 2 but keeps 3.
			Assert.Equal(level + "_1_" + kept + "_1", PlayerPrefs.GetString("level" + level));
			Assert.Equal(shown, g.Stars("imgStar").Count(c => c == '*'));
			Assert.Equal(level == 12, g.On("pnRating"));
			g.NoErrors();
		}
	}

	[Fact]
	public void NoLivesLeftIsALossThatKeepsRecordAndStars() {
		using (G g = new G()) {
			PlayerPrefs.SetString("level2", "2_1_2_1");
			// Level2 is saved with 3 lives and no towers.
			PlayerPrefs.SetString("wave", "level2-110-3-0-0@");
			g.Go("Map").Run("click btnPlay", "click btnForward", "click btnForward");
			g.Until(() => g.On("pnVictory"));
			Assert.Equal("LOSE", g.Text("txtVictory"));
			Assert.Equal(":0", g.Text("txtLife"));
			Assert.Equal("---", g.Stars("imgStar"));
			// The loss leaves the map record and the stars as they were, but clears the save.
			Assert.Equal("2_1_2_1", PlayerPrefs.GetString("level2"));
			Assert.Equal(100, PlayerPrefs.GetInt("star"));
			Assert.Equal("", PlayerPrefs.GetString("wave"));
			Assert.Equal(0, Time.timeScale);
			Assert.Empty(G.Enemies);
			g.NoErrors();
		}
	}

	[Fact]
	public void WinningLevel18To20OpensTheNextMapOnly() {
		using (G g = new G()) {
			PlayerPrefs.SetString("level19", "19_1_2_1");
			// With level19 already open, winning 18 leaves its record as it was. Winning 20 opens
			// 21, and winning 21 writes 22 closed. Once level19 is closed again, winning 18 opens
			// it.
			g.Go("Map", "level18").Finish(50);
			Assert.Equal("19_1_2_1", PlayerPrefs.GetString("level19"));
			g.Go("Map", "level20").Finish(50);
			Assert.Equal("21_1_0_0", PlayerPrefs.GetString("level21"));
			g.Go("Map", "level21").Finish(50);
			Assert.Equal("22_0_0_0", PlayerPrefs.GetString("level22"));
			PlayerPrefs.SetString("level19", "19_0_0_0");
			g.Go("Map", "level18").Finish(50);
			Assert.Equal("19_1_0_0", PlayerPrefs.GetString("level19"));
		}
	}

	[Fact]
	public void RefusedBuildsCostNothingAndLeaveTheBaseFree() {
		using (G g = new G()) {
			string b = G.Base("train", 0);
			g.Go("Map", "train");
			// Train's 100 less 81 is 19, one below a gun's 20. A gun on base 0, a gun dropped at
			// (0, -4) and a sky tower on base 0 are all refused and cost nothing.
			g.Gm.AlterMoneyAvailable(-81);
			foreach (string drag in new[] { G.Gens[0] + " " + b, G.Gens[0] + " 0 -4", G.Gens[3] + " " + b }) {
				int n = g.Out.Count;
				g.Run("drag " + drag, "wait 0.3");
				Assert.Equal("sound BuildErrorSound", g.Out.Skip(n).Last(l => l.Contains("Build")));
				Assert.Empty(g.All("GunTower(Clone)").Concat(g.All("SkyTower(Clone)")));
				Assert.Equal(19, g.Gm.MoneyAvailable);
			}
			// With 20 the gun builds. With 50 added, a nuclear tower on the now-occupied base is
			// refused, and the 50 stay.
			g.Gm.AlterMoneyAvailable(1);
			g.Build(0, 0);
			g.Gm.AlterMoneyAvailable(50);
			g.Build(1, 0);
			Assert.Equal(50, g.Gm.MoneyAvailable);
			Assert.Single(g.All("GunTower(Clone)"));
			Assert.Empty(g.All("NuclearTower(Clone)"));
			Assert.Equal("sound BuildErrorSound", g.Out.Last(l => l.Contains("Build")));
		}
	}

	[Theory]
	[InlineData("level2", 1, false)]
	[InlineData("level2", 2, true)]
	[InlineData("train", 1, true)]
	public void AStepNotBoughtIsFadedAndRefusedOutsideTraining(string map, int bought, bool open) {
		using (G g = new G()) {
			// Per the cases, gun1 set to 1 leaves the gun's first step fading to alpha 0.3 and
			// refused on level2, 2 opens it, and on train it is open even at 1.
			PlayerPrefs.SetInt("gun1", bought);
			Vector2 b = G.Level(map).TowerBases[0];
			g.Go("Map", map).Build(0, 0).Run("tap " + b.x + " " + b.y, "wait 0.3");
			int money = g.Gm.MoneyAvailable;
			SpriteRenderer up = g.All("TowerOption(Clone)").Single(o => o.tag == "toUpdate1").GetComponent<SpriteRenderer>();
			Assert.Equal(open ? 1 : 0.3f, up.color.a, 3);
			g.Run("tap " + b.x + " " + (b.y + 2), "wait 0.3");
			Assert.Equal(open ? 2 : 1, g.O("GunTower(Clone)").GetComponent<Gun>().mTower.Level);
			Assert.Equal(open ? money - 15 : money, g.Gm.MoneyAvailable);
		}
	}

	[Fact]
	public void LaterVolleysNeedTwentyStarsAndTakeTenOutsideTraining() {
		using (G g = new G()) {
			// The first use on level2 is free and the second takes 10 of the 100 stars. With 15
			// stars, below 20, nothing is fired and nothing is taken.
			g.Go("Map", "level2").Run("click btnSuperSkill", "wait 3");
			Assert.Equal(100, PlayerPrefs.GetInt("star"));
			g.Run("click btnSuperSkill", "wait 3");
			Assert.Equal(90, PlayerPrefs.GetInt("star"));
			Assert.Equal("90", g.Text("SuperSkill/txtStar"));
			PlayerPrefs.SetInt("star", 15);
			g.Run("click btnSuperSkill");
			Assert.Empty(G.Arrows);
			Assert.Equal(15, PlayerPrefs.GetInt("star"));
		}
	}
}
