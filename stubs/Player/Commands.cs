// Stands in for the Unity player's input and screen: typed commands play frames, feed the mouse,
// touches and keys, press buttons and print what the scene shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Commands {
	static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
	// The commands with numbers and how many each needs.
	static readonly string[] Inputs = { "click", "tap", "drag", "pinch", "key", "show" };
	static readonly Dictionary<string, int> Numbers = new Dictionary<string, int> { { "wait", 1 }, { "tap", 2 }, { "drag", 4 }, { "pinch", 1 } };

	// Runs one command line; false ends the player (quit, or the game quit).
	public static bool Run(string line) {
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		// Names may hold blanks ("Main Camera").
		string rest = string.Join(" ", words.Skip(1));
		float[] values = words.Skip(1).Select(x => float.TryParse(x, NumberStyles.Float, Invariant, out float v) ? v : float.NaN).ToArray();
		int need;
		KeyCode key = KeyCode.None;
		if (Numbers.TryGetValue(words[0], out need) && (values.Length < need || values.Take(need).Any(float.IsNaN))
			|| words[0] == "key" && !Enum.TryParse(rest, true, out key)) {
			Host.Print("error: bad command: " + line);
			return true;
		}
		if (Array.IndexOf(Inputs, words[0]) >= 0) Ready();
		switch (words[0]) {
		case "quit":
			return false;
		case "wait":
			for (int n = (int)Math.Round(values[0] * 50); n > 0 && !Host.Quit; n--) Frame();
			break;
		case "click":
			Click(rest);
			break;
		case "tap":
			Vector3 p = ToScreen(values[0], values[1]);
			Mouse(p, true);
			Mouse(p, false);
			break;
		case "drag":
			Vector3 from = ToScreen(values[0], values[1]), to = ToScreen(values[2], values[3]);
			for (int i = 0; i <= 10; i++) Mouse(from + (to - from) * (i / 10f), true);
			Mouse(to, false);
			break;
		case "pinch":
			// Two touches about the screen centre whose spacing grows from s to s + d.
			float d = values[0], s = Math.Max(300, 100 - d);
			Input.SetTouches(Finger(-1, s, d), Finger(1, s, d));
			Frame();
			break;
		case "key":
			Input.PressKey(key);
			Frame();
			break;
		case "show":
			Show(words.Length > 1 ? rest : null);
			break;
		default:
			Host.Print("error: unknown command: " + words[0]);
			break;
		}
		return !Host.Quit;
	}

	static GameObject first;

	static void Frame() {
		first = Host.Roots.FirstOrDefault();
		Host.Frame();
	}

	static Touch Finger(int side, float s, float d) {
		Touch t = new Touch();
		t.position = new Vector2(Screen.width / 2f + side * (s + d) / 2, Screen.height / 2f);
		t.deltaPosition = new Vector2(side * d / 2, 0);
		return t;
	}

	static void Mouse(Vector3 p, bool held) {
		Input.SetMouse(p, held);
		Frame();
	}

	// Through the main camera; a scene without one puts the world origin at the screen centre,
	// 72 pixels a unit.
	static Vector3 ToScreen(float x, float y) {
		Camera cam = Camera.main;
		if (cam != null) return cam.WorldToScreenPoint(new Vector3(x, y, 0));
		return new Vector3(Screen.width / 2f + 72 * x, Screen.height / 2f + 72 * y, 0);
	}

	// The active objects under t (active all the way up), each with its path.
	static IEnumerable<KeyValuePair<string, GameObject>> Active(Transform t, string prefix) {
		if (!t.gameObject.activeSelf) yield break;
		string path = prefix == null ? t.name : prefix + "/" + t.name;
		yield return new KeyValuePair<string, GameObject>(path, t.gameObject);
		for (int i = 0; i < t.childCount; i++)
			foreach (KeyValuePair<string, GameObject> e in Active(t.GetChild(i), path)) yield return e;
	}

	static IEnumerable<KeyValuePair<string, GameObject>> All() {
		return Host.Roots.ToList().SelectMany(r => Active(r.transform, null));
	}

	// The objects whose path is name or ends with it, the whole path first.
	static IEnumerable<KeyValuePair<string, GameObject>> Named(string name) {
		return All().Where(e => e.Key == name || e.Key.EndsWith("/" + name)).OrderBy(e => e.Key == name ? 0 : 1);
	}

	// A new scene is drawn and takes input from its first frame on, after its Start messages.
	static void Ready() {
		if (!ReferenceEquals(Host.Roots.FirstOrDefault(), first)) Frame();
	}

	static void Click(string name) {
		Button b = Named(name).Select(e => e.Value.GetComponent<Button>())
			.FirstOrDefault(x => x != null && x.enabled);
		if (b == null) {
			Host.Print("error: no active enabled button " + name);
			return;
		}
		try {
			b.onClick.Invoke();
		} catch (Exception e) {
			Host.Print("error " + e.GetType().Name + " in click " + name + ": " + e.Message);
		}
		Frame();
	}

	static void Show(string name) {
		IEnumerable<KeyValuePair<string, GameObject>> list = All();
		if (name != null) {
			KeyValuePair<string, GameObject> top = Named(name).FirstOrDefault();
			if (top.Value == null) {
				Host.Print("error: no active object " + name);
				return;
			}
			int cut = top.Key.Length - top.Value.name.Length - 1;
			list = Active(top.Value.transform, cut > 0 ? top.Key.Substring(0, cut) : null);
		}
		foreach (KeyValuePair<string, GameObject> e in list.ToList()) Host.Print(Describe(e.Key, e.Value));
		foreach (KeyValuePair<Rect, string> l in Host.Labels) Host.Print("label (" + Format(l.Key.x) + ", " + Format(l.Key.y) + ") " + l.Value);
	}

	static string Format(float v) {
		return (Math.Round(v, 2) + 0.0).ToString("0.00", Invariant);
	}

	static string Describe(string path, GameObject go) {
		Vector3 p = go.transform.position, scale = go.transform.localScale;
		string s = path + " (" + Format(p.x) + ", " + Format(p.y) + ")";
		Text text = go.GetComponent<Text>();
		if (text != null) s += " text=\"" + (text.text + "").Replace("\n", "\\n") + "\"";
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		Image img = go.GetComponent<Image>();
		Sprite sprite = sr != null ? sr.sprite : img != null ? img.sprite : null;
		if (sprite != null) s += " sprite=" + sprite.name;
		float alpha = sr != null ? sr.color.a : img != null ? img.color.a : 1;
		if (alpha < 1) s += " alpha=" + Format(alpha);
		if (scale != Vector3.one) s += " scale=(" + Format(scale.x) + ", " + Format(scale.y) + ", " + Format(scale.z) + ")";
		Button b = go.GetComponent<Button>();
		if (b != null && !b.enabled) s += " disabled";
		Camera cam = go.GetComponent<Camera>();
		if (cam != null) s += " size=" + Format(cam.orthographicSize);
		return s;
	}
}
