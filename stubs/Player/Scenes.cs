// Stands in for the Unity player's scene files: builds, in code, the objects each scene holds,
// named as the scripts find them, with their inspector fields, tags, layers and button handlers.
using System.Reflection;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes {
	public static void Register() {
		Host.RegisterScene("Splash", () => Go("SplashManager").AddComponent<SplashManager>());
		Host.RegisterScene("Start", Start);
		Host.RegisterScene("MapMenu", MapMenu);
		Host.RegisterScene("Tower", Tower);
		Host.RegisterScene("Map", Map);
		Host.RegisterScene("Store", Store);
	}

	static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0) {
		return Place(new GameObject(name), parent, x, y, z);
	}

	// A part of a prefab: kept outside the scene like its root.
	static GameObject Pre(string name, GameObject parent = null, float x = 0, float y = 0) {
		return Place(Host.Prefab(name), parent, x, y, 0);
	}

	static GameObject Place(GameObject go, GameObject parent, float x, float y, float z) {
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static Button Btn(string name, GameObject parent, UnityAction click) {
		GameObject go = Go(name, parent);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		// These listeners are added at run time. A Unity scene stores its button handlers as
		// persistent calls, which RemoveAllListeners leaves in place, whereas it removes these.
		if (click != null) b.onClick.AddListener(click);
		return b;
	}

	static Text Txt(string name, GameObject parent = null) {
		return Go(name, parent).AddComponent<Text>();
	}

	static Image Img(string name, GameObject parent = null) {
		return Go(name, parent).AddComponent<Image>();
	}

	static GameObject Snd(string name, GameObject parent = null) {
		GameObject go = Go(name, parent);
		go.AddComponent<AudioSource>();
		return go;
	}

	static Sprite Spr(string name) {
		return ValriroUtil.getSpritePath("Sprites/Background", name);
	}

	static T Runner<T>() where T : Component, new() {
		GameObject go = Go("Runner", null, 0, -4.7f);
		go.AddComponent<Animator>();
		return go.AddComponent<T>();
	}

	// A page slot: a button with a picture, star images and, for the map menu, a lock.
	static void Slot(GameObject panel, string name, bool withLock) {
		GameObject slot = Go(name, panel);
		Btn("btnMap", slot, null);
		for (int i = 1; i <= 3; i++) Img("Star" + i, slot);
		if (withLock) Img("Lock", slot);
	}

	static void Start() {
		StartManager sm = Go("StartManager").AddComponent<StartManager>();
		Btn("btnTrain", null, sm.clickTrain);
		Btn("btnMapMenu", null, sm.clickLoadMapMenu);
		sm.btnBackSound = Btn("btnBackSound", null, sm.clickBGSound);
		sm.btnSound = Btn("btnSound", null, sm.clickMusicSound);
		sm.pnConfirm = Go("pnConfirm");
		Btn("btnYes", sm.pnConfirm, sm.clickYes);
		Btn("btnNo", sm.pnConfirm, sm.clickNo);
		sm.pnResume = Go("pnResume");
		sm.btnOk = Btn("btnOk", sm.pnResume, sm.clickOk);
		sm.btnCancel = Btn("btnCancel", sm.pnResume, sm.clickCancel);
		sm.btnClose = Btn("btnClose", sm.pnResume, sm.clickClose);
		sm.imgLoading = Img("imgLoading");
		sm.clickSound = Snd("clickSound");
		sm.bgSound = Snd("bgSound");
		StartRunning run = Runner<StartRunning>();
		run.mGun = Go("mGun", null, 8, -3);
		run.mGun.AddComponent<Rigidbody2D>();
		run.fAudio = Snd("fAudio");
	}

	static void MapMenu() {
		MapMenuManager mm = Go("MapMenuManager").AddComponent<MapMenuManager>();
		GameObject canvas = Go("Canvas", mm.gameObject);
		GameObject panel = Go("Panel", canvas);
		for (int i = 1; i <= 6; i++) Slot(panel, "Map" + i, true);
		Txt("txtPage", panel);
		Btn("btnPre", canvas, mm.clickPre);
		Btn("btnNext", canvas, mm.clickNext);
		Btn("btnStore", canvas, mm.clickLoadStore);
		Btn("btnTower", canvas, mm.clickLoadTower);
		Btn("btnStart", canvas, mm.clickLoadStart);
		mm.pnResume = Go("pnResume", canvas);
		mm.btnOk = Btn("btnOk", mm.pnResume, mm.clickOk);
		mm.btnCancel = Btn("btnCancel", mm.pnResume, mm.clickCancel);
		mm.btnClose = Btn("btnClose", mm.pnResume, mm.clickClose);
		mm.txtPrice = Txt("txtPrice", canvas);
		mm.imgLoading = Img("imgLoading", canvas);
		mm.clickSound = Snd("clickSound");
		mm.bgSound = Snd("bgSound");
		Runner<MapMenuRunning>();
	}

	static void Tower() {
		TowerManager tm = Go("TowerManager").AddComponent<TowerManager>();
		GameObject towers = Go("PanelTowers", tm.gameObject);
		foreach (string n in new[] { "btnGun", "btnFrozen", "btnNuclear", "btnSky" }) Btn(n, towers, null);
		GameObject panel = Go("Panel", tm.gameObject);
		for (int i = 1; i <= 7; i++) Slot(panel, "Map" + i, false);
		tm.txtStar = Txt("txtStar");
		tm.txtLevel = Txt("txtLevel");
		tm.txtDetail = Txt("txtDetail");
		tm.txtUpgrade = Txt("txtUpgrade");
		tm.imgLand = Img("imgLand");
		tm.imgSky = Img("imgSky");
		tm.btnUpgrade = Btn("btnUpgrade", null, null).GetComponent<Image>();
		Btn("btnPlay", null, tm.clickMap);
		Btn("btnMapMenu", null, tm.clickLoadMap);
		Btn("btnStore", null, tm.clickLoadStore);
		tm.imgLoading = Img("imgLoading").gameObject;
		tm.clickSound = Snd("clickSound");
		tm.error = Snd("error");
		tm.bgSound = Snd("bgSound");
	}

	// The store's own script is not in the code; it holds the StartClick buttons.
	static void Store() {
		StartClick sc = Go("Store").AddComponent<StartClick>();
		Btn("btnMapMenu", null, StartClick.clickLoadMap);
		Btn("btnStart", null, sc.clickLoadStart);
		Btn("btnTower", null, sc.clickLoadTower);
		Btn("btnPlayTrain", null, () => sc.clickMap("train"));
		Btn("btnPlay", null, sc.clickMap);
		Btn("btnResetMap", null, StartClick.clickResetMap);
		GameObject info = Go("pnInfo");
		Btn("btnClose", info, info.AddComponent<StartClick>().clickClose);
	}

	static GameObject Alert(string name) {
		GameObject go = Pre(name);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<AlerSprite>();
		return go;
	}

	static void Box(GameObject go, float size, bool trigger) {
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(size, size);
		box.isTrigger = trigger;
	}

	static GameObject TowerPrefab<T>(string name) where T : Component, new() {
		GameObject go = Pre(name);
		go.tag = "Bunny";
		Box(go, 1, false);
		T tower = go.AddComponent<T>();
		// A Unity scene keeps these references as serialised inspector values; here they are set
		// by field name through reflection. GetField sees only public fields, so a tower type
		// without a public star2, star3 or ArrowSpawnPosition field throws here.
		typeof(T).GetField("star2").SetValue(tower, Pre("star2", go));
		typeof(T).GetField("star3").SetValue(tower, Pre("star3", go));
		Pre("Body", go).AddComponent<Animator>();
		typeof(T).GetField("ArrowSpawnPosition").SetValue(tower, Pre("ArrowSpawnPosition", go, 0, 0.6f).transform);
		return go;
	}

	static ObjectPooler Pool(string name, GameObject parent, GameObject prefab, int amount) {
		ObjectPooler pool = Go(name, parent).AddComponent<ObjectPooler>();
		pool.PooledObject = prefab;
		pool.PooledAmount = amount;
		return pool;
	}

	static void Map() {
		GameObject towerBase = Pre("TowerBase");
		towerBase.tag = "TowerBase";
		towerBase.AddComponent<TowerBase>();
		Box(towerBase, 1, false);
		GameObject wayLine = Pre("WayLine");
		wayLine.AddComponent<LineRenderer>();
		GameObject house = Pre("House");
		house.AddComponent<SpriteRenderer>().sprite = Spr("tower");

		GameObject enemy = Pre("Enemy");
		enemy.AddComponent<Enemy>();
		// Unity's Sprite has no public constructor, so a real sprite comes from an imported asset
		// or Sprite.Create; this one is named and sized in place.
		enemy.AddComponent<SpriteRenderer>().sprite = new Sprite("enemy", new Vector2(1, 1.5f));
		enemy.AddComponent<BoxCollider2D>();
		Pre("Body", enemy).AddComponent<Animator>();
		foreach (string n in new[] { "HeathLive", "HeathEmpty" }) Pre(n, enemy).AddComponent<SpriteRenderer>().sprite = new Sprite(n, new Vector2(1, 0.1f));
		Pre("Stune", enemy);
		Pre("Toxic", enemy);

		GameObject explosion = Pre("Explosion");
		explosion.tag = "Explosion";
		explosion.AddComponent<GunExplosion>();
		Box(explosion, 2, true);
		GameObject arrow = Pre("Arrow");
		arrow.AddComponent<ArrowSkill>().ExplosionPrefab = explosion;
		Box(arrow, 0.5f, true);
		arrow.AddComponent<Rigidbody2D>();
		arrow.AddComponent<Animator>();

		GameObject range = Pre("Range");
		range.AddComponent<Range>();
		range.AddComponent<SpriteRenderer>();
		GameObject option = Pre("TowerOption");
		option.AddComponent<TowerOption>();
		option.AddComponent<SpriteRenderer>();
		Pre("TextPos", option, 0, -0.5f);
		Pre("IconTowerOption", option).AddComponent<SpriteRenderer>();
		GameObject options = Pre("TowerOptions");
		options.AddComponent<TowerOptions>().TowerOptionPrefab = option;

		GameObject cam = Go("Main Camera", null, 0, 0, -10);
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 5.6f;
		cam.AddComponent<moveCamera>();
		string[] names = { "BunnyGenerator", "NuclearGenerator", "FrozenGenerator", "SkyGenerator" };
		GameObject[] gens = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			gens[i] = Go(names[i], cam, -8.5f + 1.5f * i, -4.5f, 10);
			gens[i].layer = LayerMask.NameToLayer("BunnyGenerator");
			gens[i].AddComponent<CircleCollider2D>().radius = 0.6f;
			gens[i].AddComponent<SpriteRenderer>();
		}

		Go("background").AddComponent<SpriteRenderer>();
		Go("bg_border").AddComponent<SpriteRenderer>().sprite = new Sprite("bg_border", new Vector2(18, 10));
		Go("TowerBases");
		Go("Waypoints");
		Go("Enemies");
		Snd("DeathSound");
		Snd("DeathSoundSky");
		Txt("txtScorePlus");

		GameManager gm = Go("GameManager").AddComponent<GameManager>();
		gm.Lives = 50;
		gm.HousePrefab = house;
		gm.PathPrefab = wayLine;
		gm.TowerBasePrefab = towerBase;
		gm.WayLinePrefab = wayLine;
		gm.WayPoint = Alert("WayPoint");
		gm.WayPoint2 = Alert("WayPoint2");
		gm.SkyPoint = Alert("SkyPoint");
		gm.GunPre = TowerPrefab<Gun>("GunTower");
		gm.FrozenPre = TowerPrefab<Frozen>("FrozenTower");
		gm.NuclearPre = TowerPrefab<Nuclear>("NuclearTower");
		gm.SkyPre = TowerPrefab<Sky>("SkyTower");
		gm.BunnyGeneratorSprite = gens[0].GetComponent<SpriteRenderer>();
		gm.money = Txt("money");
		gm.life = Txt("life");
		gm.wave = Txt("wave");
		gm.txtForward = Txt("txtForward");
		gm.btnPlay = Btn("btnPlay", null, gm.playOrPause);
		gm.btnPlay.GetComponent<Image>().sprite = Spr("ic_play");
		gm.btnForward = Btn("btnForward", null, gm.fordward);
		gm.btnSetting = Btn("btnSetting", null, gm.showPanel);
		gm.btnSound = Btn("btnSound", null, gm.clickMusicSound);
		gm.pnSetting = Go("pnSetting");
		Btn("btnClose", gm.pnSetting, gm.clickHidePanel);
		Btn("btnReset", gm.pnSetting, gm.clickReset);
		Btn("btnMapMenu", gm.pnSetting, gm.clickMap);
		// Escape shows both panels: the question sits inside the settings.
		gm.pnConfirm = Go("pnConfirm", gm.pnSetting);
		Btn("btnYes", gm.pnConfirm, gm.clickYes);
		Btn("btnNo", gm.pnConfirm, gm.clickNo);
		gm.pnVictory = Go("pnVictory");
		gm.txtVictory = Txt("txtVictory", gm.pnVictory);
		gm.txtLife = Txt("txtLife", gm.pnVictory);
		gm.txtReward = Txt("txtReward", gm.pnVictory);
		gm.txtReward.text = "0";
		gm.imgStar1 = Img("imgStar1", gm.pnVictory);
		gm.imgStar2 = Img("imgStar2", gm.pnVictory);
		gm.imgStar3 = Img("imgStar3", gm.pnVictory);
		gm.imgStar1.sprite = gm.imgStar2.sprite = gm.imgStar3.sprite = Spr("ic_star_off");
		Btn("btnRestart", gm.pnVictory, gm.clickResetMap);
		Btn("btnNext", gm.pnVictory, gm.clickNext);
		gm.pnRating = Go("pnRating");
		Btn("btnOk", gm.pnRating, gm.clickOkRate);
		Btn("btnLater", gm.pnRating, gm.clickLateRate);
		Btn("btnNever", gm.pnRating, gm.clickNeverRate);
		gm.imgLoading = Img("imgLoading").gameObject;
		gm.clickSound = Snd("clickSound");

		DragDropBunny dd = Go("DragDropBunny").AddComponent<DragDropBunny>();
		dd.BunnyPrefab = gm.GunPre;
		dd.NuclearPrefab = gm.NuclearPre;
		dd.FrozenPrefab = gm.FrozenPre;
		dd.SkyPrefab = gm.SkyPre;
		dd.SmokePrefab = Pre("Smoke");
		dd.BunnyGenerator = gens[0];
		dd.NuclearGenerator = gens[1];
		dd.FrozenGenerator = gens[2];
		dd.SkyGenerator = gens[3];
		dd.RangePrefab = range;
		dd.TowerOptionsPrefab = options;
		Btn("btnGun", null, () => dd.createGenerator(1));

		SuperSkill ss = Go("SuperSkill").AddComponent<SuperSkill>();
		ss.txtStar = Txt("txtStar", ss.gameObject);
		ss.imgFinishPrice = Img("imgFinishPrice", ss.gameObject);
		Btn("btnSuperSkill", ss.gameObject, ss.createLevelSkill);

		ObjectPoolerManager pools = Go("ObjectPoolerManager").AddComponent<ObjectPoolerManager>();
		pools.EnemyPooler = Pool("EnemyPooler", pools.gameObject, enemy, 20);
		pools.ArrowPooler = Pool("ArrowPooler", pools.gameObject, arrow, 40);

		AudioManager audio = Go("AudioManager").AddComponent<AudioManager>();
		// Each public GameObject field of AudioManager gets its own child, named after the field,
		// holding an AudioSource with no clip. A Unity scene would assign these objects, clips
		// included, in the inspector.
		foreach (FieldInfo f in typeof(AudioManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(GameObject)) f.SetValue(audio, Snd(f.Name, audio.gameObject));
	}
}
