// The player in-process: a fresh engine and game statics, a prefs file of the test's own, the
// player's command lines, the printed events, and scene objects found by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Model;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class G : IDisposable {
	public readonly string Prefs = Path.GetTempFileName();
	public readonly List<string> Out = new List<string>();

	static G() {
		Scenes.Register();
	}

	// Starts the program: the splash scene and its first frame (the save data set up).
	public G() {
		Host.Output = Out.Add;
		Boot();
	}

	// A start of the program on the same prefs file.
	public void Boot() {
		DragDropBunny.isDragging = false;
		Global.Map = "train";
		Global.zoomSize = 1;
		Global.rangeSize = 1;
		Global.bannerView = null;
		SuperSkill.isFirstTime = false;
		Host.Reset(Prefs);
		Host.LoadScene("Splash");
		Run("wait 0.02");
	}

	public void Dispose() {
		Host.Output = Console.WriteLine;
		File.Delete(Prefs);
	}

	public G Run(params string[] lines) {
		foreach (string l in lines) Commands.Run(l);
		return this;
	}

	// Loads a scene as the game does and plays its first frame.
	public G Go(string scene, string map = null) {
		if (map != null) Global.Map = map;
		Host.LoadScene(scene);
		return Run("wait 0.02");
	}

	// What the player's show prints for the object (and its children).
	public string Show(string path) {
		int n = Out.Count;
		Run("show " + path);
		string s = string.Join("\n", Out.Skip(n));
		Out.RemoveRange(n, Out.Count - n);
		return s;
	}

	public string Text(string path) {
		return O(path).GetComponent<Text>().text;
	}

	public string Sprite(string path) {
		GameObject o = O(path);
		Image i = o.GetComponent<Image>();
		return (i != null ? i.sprite : o.GetComponent<SpriteRenderer>().sprite).name;
	}

	// The three star marks path1..path3: "*" on, "-" off.
	public string Stars(string path) {
		return string.Concat(Enumerable.Range(1, 3).Select(i => Sprite(path + i) == "ic_star_on" ? "*" : "-"));
	}

	public bool On(string path) {
		return O(path).activeInHierarchy;
	}

	// Scene objects, active or not, whose path is the name or ends with it.
	public IEnumerable<GameObject> All(string name) {
		return Host.Roots.ToList().SelectMany(r => Tree(r.transform, r.name))
			.Where(e => e.Key == name || e.Key.EndsWith("/" + name)).Select(e => e.Value);
	}

	public GameObject O(string name) {
		return All(name).First();
	}

	static IEnumerable<KeyValuePair<string, GameObject>> Tree(Transform t, string path) {
		yield return new KeyValuePair<string, GameObject>(path, t.gameObject);
		for (int i = 0; i < t.childCount; i++)
			foreach (var e in Tree(t.GetChild(i), path + "/" + t.GetChild(i).name)) yield return e;
	}

	// Plays frames until done holds, for at most max seconds of frames.
	public G Until(Func<bool> done, float max = 60) {
		for (float t = 0; t < max && !done(); t += 0.1f) Run("wait 0.1");
		Assert.True(done(), "not reached in time");
		return this;
	}

	// The mouse held (or released) over the world point for one frame.
	public G Mouse(float x, float y, bool held) {
		Input.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)), held);
		Host.Frame();
		return this;
	}

	public GameObject Root(string name) {
		return Host.Roots.First(r => r.name == name);
	}

	public bool Printed(string line) {
		return Out.Contains(line);
	}

	public void NoErrors() {
		Assert.DoesNotContain(Out, l => l.StartsWith("error"));
	}

	public static LevelStuffFromXML Level(string map) {
		string was = Global.Map;
		Global.Map = map;
		try {
			return Utilities.ReadXMLFile();
		} finally {
			Global.Map = was;
		}
	}

	// The world point of tower base i of the map, as "x y".
	public static string Base(string map, int i) {
		Vector2 p = Level(map).TowerBases[i];
		return p.x + " " + p.y;
	}

	public GameManager Gm => GameManager.Instance;

	public static readonly string[] Gens = { "-8.5 -4.5", "-7 -4.5", "-5.5 -4.5", "-4 -4.5" };

	// Drags a tower from generator gen (gun, nuclear, frozen, sky) onto base i of the map played.
	public G Build(int gen, int i) {
		return Run("drag " + Gens[gen] + " " + Base(Global.Map, i), "wait 0.3");
	}

	// An enemy from the game's pool, put on the map by hand, walking path 1 from the point.
	public static Enemy Spawn(Vector3 at, int state, int health, float speed) {
		GameObject e = ObjectPoolerManager.Instance.EnemyPooler.GetPooledObject();
		e.transform.position = at;
		Enemy enemy = e.GetComponent<Enemy>();
		enemy.mEnemy = new EnemyModel { State = state, Health = health, Speed = speed, Waypoints = 1, SellCost = 7 };
		e.SetActive(true);
		return enemy;
	}

	public static List<GameObject> Enemies => ObjectPoolerManager.Instance.EnemyPooler.PooledObjects.Where(e => e.activeSelf).ToList();
	public static List<GameObject> Arrows => ObjectPoolerManager.Instance.ArrowPooler.PooledObjects.Where(e => e.activeSelf).ToList();

	// Plays, then ends the last round at once with the given lives (the game's own end check).
	public G Finish(int lives) {
		Run("click btnPlay");
		Gm.Lives = lives;
		Gm.FinalRoundFinished = true;
		return Run("wait 0.02");
	}
}
