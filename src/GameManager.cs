/*
 * Runs one tower-defense level in a Unity scene. Awake restores any saved wave snapshot (map,
 * money, lives, round, towers) and picks the background and zoom for the map. Start reads the
 * level data, builds tower bases, three routes of markers, the house, path lines and spawn alerts,
 * and then rebuilds saved towers. The play button starts the NextRound coroutine, which runs one
 * createEnemies coroutine per group; each spawned enemy reports to OnEnemyKilled, which opens the
 * next round once every group has spawned its last enemy and the pool check passes. Update watches
 * lives and the final-round flag and ends the level through setVictory, which shows the result
 * panel and stores stars and rewards in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.Model;
using Assets.Scripts;
using Assets.Scripts.Util;

// Handles the entire level initialization and running logic. 
public class GameManager : MonoBehaviour
{
    #region Public Fields

    /// <summary>
    /// Loading overlay, hidden in Start and shown just before a scene change is requested from
    /// clickYes, clickResetMap or clickNext.
    /// </summary>
    public GameObject imgLoading;

    // These are all the prefabs that will be visible in the editor's inspector
    // We just initialized it from within the editor itself.
    public GameObject HousePrefab;
    public GameObject PathPrefab;
    /// <summary>
    /// Instantiated once for each tower-base position in the level data; initTower later matches
    /// saved towers against these by exact position.
    /// </summary>
    public GameObject TowerBasePrefab;
    /// <summary>
    /// Used both for each sky-route marker and for the sky spawn alert created in initAlertWay.
    /// </summary>
    public GameObject SkyPoint;
    public GameObject WayLinePrefab;
    /// <summary>
    /// Used both for each first-route marker and for that route's spawn alert; WayPoint2 plays the
    /// same role for the second route.
    /// </summary>
    public GameObject WayPoint;
    public GameObject WayPoint2;
    /// <summary>
    /// initTower picks among these four prefabs by the saved Stype strings "gun", "frozen",
    /// "nuclear" and "sky".
    /// </summary>
    public GameObject GunPre;
    public GameObject FrozenPre;
    public GameObject NuclearPre;
    public GameObject SkyPre;
    /// <summary>
    /// Rating prompt, shown by setVictory only while the "Rating" pref is 0 and the map is train,
    /// level6 or level12.
    /// </summary>
    public GameObject pnRating;

    /// <summary>
    /// Start replaces these lists, so anything assigned in the inspector is discarded.
    /// CreateLevelFromXML fills them in data order: index 0 is where enemies spawn and index 1 is
    /// where the route's alert sits.
    /// </summary>
    public List<Transform> Waypoints;
    public List<Transform> Waypoints2;
    public List<Transform> Skypoints;

    // Every progressing level has an others tatus effects. Int for lives
    // and coins make perfect sense in this regard.
    public int Lives;

    // The current GameState of the game which doesnt often change
    [HideInInspector]
    public GameState CurrentGameState;

    public SpriteRenderer BunnyGeneratorSprite;

    /// <summary>
    /// Set by CheckAndStartNewRound when no round is left; Update only declares a win once this is
    /// true and the pool check passes.
    /// </summary>
    [HideInInspector]
    public bool FinalRoundFinished;

    // TextFields
    public Text money;
    public Text life;
    public Text wave;
    /// <summary>
    /// Shows the speed multiplier ("X2", "X4") set by fordward; cleared on wrap-around and on
    /// resume from pause.
    /// </summary>
    public Text txtForward;

    // Các nút điều khiển
    public Button btnPlay;
    public Button btnSetting;
    public Button btnForward;

    // Bảng cài đặt
    public GameObject pnSetting;
    #endregion Public Properties

    #region Private Memebers

    // The instance holding the 'House' or 'Destination' for enemies
    private GameObject House;
    /// <summary>
    /// Normal house sprite; tower2 is the one resetTower shows for two seconds.
    /// </summary>
    private Sprite tower;
    private Sprite tower2;

    // The simple class instance that holds all the level objects and status
    // information. For more information on LevelStuffFromXML refer
    // class LevelStuffFromXML in the current directory
    private LevelStuffFromXML levelStuffFromXML;

    // Stores the current running rounds and the one that just started
    // Each round has its own enemies and generation logic
    private int currentRoundIndex;

    // Stores the parents consisting all the tower bases
    private GameObject TowerBasesParent;

    // Stores the parent consisting all the waypoints
    private GameObject WaypointsParent;

    // Stores the parent consisting all the enemies dynmically generated
    private GameObject EnemiesParent;

    // Was the last enemy spawned the last enemy of the round?
    // This is important to identify the round finish.
    private bool isClear;

    // The groups of the current round that still have enemies to spawn.
    private int groupsLeft;

    /// <summary>
    /// Line renderers for the three routes, built in initLine; drawWay shows them only while the
    /// markers are shown at non-zero scale.
    /// </summary>
    private GameObject SkyLine;
    private GameObject WayLine2;
    private GameObject WayLine ;
    /// <summary>
    /// Alert markers, one per route, placed on the route's second point and shown while a group on
    /// that route waits to spawn.
    /// </summary>
    private GameObject AlertSky ;
    private GameObject AlertWay ;
    private GameObject AlertWay2 ;

    #endregion Private Memebers

    /// <summary>
    /// Instance is set first so other objects can reach the manager from their own Start. initWave
    /// must run before initLevel because it may overwrite Global.Map from the saved snapshot, and
    /// initLevel picks the background and zoom from that map.
    /// </summary>
    void Awake()
    {
        Instance = this;
        initWave();
        initLevel();
    }

    #region Unity Callback Methods
    // Use this for initialization
    void Start()
    {
        // The lists are created before CreateLevelFromXML adds markers to them, and before
        // initLine and initAlertWay read them.
        Skypoints = new List<Transform>();
        Waypoints = new List<Transform>();
        Waypoints2 = new List<Transform>();


        // CreateLevelFromXML parents every created object under these, so the scene needs objects
        // with these exact names.
        TowerBasesParent = GameObject.Find("TowerBases");
        WaypointsParent = GameObject.Find("Waypoints");
        EnemiesParent = GameObject.Find("Enemies");
        // tower and tower2 are the two house sprites swapped by resetTower; spriteStar marks
        // earned stars on the result panel.
        tower = ValriroUtil.getSpritePath("Sprites/Background", "tower");
        tower2 = ValriroUtil.getSpritePath("Sprites/Background", "tower2");
        spriteStar = ValriroUtil.getSpritePath("Sprites/Background", "ic_star_on");

        pnVictory.SetActive(false);
        pnSetting.SetActive(false);
        pnConfirm.SetActive(false);
        imgLoading.SetActive(false);
        pnRating.SetActive(false);
        // Start state means the first press of play launches round one through playOrPause.
        CurrentGameState = GameState.Start;
        FinalRoundFinished = false;

        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install shows the sound-on
        // icon; any other value shows the off icon.
        if (PlayerPrefs.GetInt("MusicSound") == 0)
        {
            btnSound.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Background/StartBackground", "ic_sound");
        }
        else
        {
            btnSound.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Background/StartBackground", "ic_sound_off");
        }

        // Order matters: the level objects must exist and the route lists be filled before
        // initLine and initAlertWay, or the lines get no vertices and the alerts stay at the
        // origin.
        levelStuffFromXML = Utilities.ReadXMLFile();
        CreateLevelFromXML();
        initLine();
        initAlertWay();

        // Saved towers are rebuilt only after the tower bases exist, because initTower looks for
        // bases at the same positions to mark them as occupied.
        if (fWave != null)
        {
            initTower(fWave.Towers);
        }

        Global.hideBanner();
    }

    /// <summary>
    /// Maps "level1", "level19", "level20" and "level21" borrow other background sprites; every
    /// other map uses the sprite named after the map.
    /// </summary>
    private void initLevel()
    {
        if (Global.Map.Equals("level1"))
        {
            GameObject.Find("background").GetComponent<SpriteRenderer>().sprite = ValriroUtil.getSpritePath("Sprites/Background", "train");
        }
        else if (Global.Map.Equals("level19"))
        {
            GameObject.Find("background").GetComponent<SpriteRenderer>().sprite = ValriroUtil.getSpritePath("Sprites/Background", "level10");
        }
        else if (Global.Map.Equals("level20"))
        {
            GameObject.Find("background").GetComponent<SpriteRenderer>().sprite = ValriroUtil.getSpritePath("Sprites/Background", "level12");
        }
        else if (Global.Map.Equals("level21"))
        {
            GameObject.Find("background").GetComponent<SpriteRenderer>().sprite = ValriroUtil.getSpritePath("Sprites/Background", "level18");
        }
        else
        {
            GameObject.Find("background").GetComponent<SpriteRenderer>().sprite = ValriroUtil.getSpritePath("Sprites/Background", Global.Map);
        }

        // The train map and level1 to level6 use zoom 1 and range 1; all others use zoom 2 and
        // range 1.5. For example "level7" scales the background and border to (2, 2, 2).
        if (Global.Map.Equals("train")
            || Global.Map.Equals("level1")
            || Global.Map.Equals("level2")
            || Global.Map.Equals("level3")
            || Global.Map.Equals("level4")
            || Global.Map.Equals("level5")
            || Global.Map.Equals("level6"))
        {
            Global.rangeSize=1;
            Global.zoomSize = 1;
        }
        else
        {
            Global.zoomSize = 2;
            Global.rangeSize=1.5f;
        }
        GameObject.Find("background").transform.localScale = new Vector3(Global.zoomSize, Global.zoomSize, 2);
        GameObject.Find("bg_border").transform.localScale = new Vector3(Global.zoomSize, Global.zoomSize, 2);
    }

    /// <summary>
    /// With no snapshot, lives keep their inspector value, the round index stays 0, and
    /// CreateLevelFromXML later takes money from the level data. SuperSkill.isFirstTime stays true
    /// unless the snapshot's IsFinish is 1.
    /// </summary>
    private void initWave()
    {
        fWave = MemeUtil.loadWave();
        SuperSkill.isFirstTime = true;
        if (fWave != null)
        {
            // The saved map replaces Global.Map, and initLevel then uses it.
            Global.Map = fWave.Map;
            MoneyAvailable = fWave.Money;
            Lives = fWave.Life;
            currentRoundIndex = fWave.Wave;
            if (fWave.IsFinish == 1)
            {
                SuperSkill.isFirstTime = false;
            }
        }
    }

    /// <summary>
    /// For each saved tower, the prefab matching its Stype is created at the saved position and
    /// given the model; an unknown Stype creates nothing and marks no base.
    /// </summary>
    private void initTower(List<TowerModel> tower)
    {
        for (int a = 0; a < tower.Count; a++)
        {
            GameObject fTower = null;
            if (tower[a].Stype.Equals("gun"))
            {
                fTower = Instantiate(GunPre, new Vector3(tower[a].PosX, tower[a].PosY, 0), Quaternion.identity) as GameObject;
                fTower.GetComponent<Gun>().setTower(tower[a]);
            }
            else if (tower[a].Stype.Equals("frozen"))
            {
                fTower = Instantiate(FrozenPre, new Vector3(tower[a].PosX, tower[a].PosY, 0), Quaternion.identity) as GameObject;
                fTower.GetComponent<Frozen>().setTower(tower[a]);
            }
            else if (tower[a].Stype.Equals("nuclear"))
            {
                fTower = Instantiate(NuclearPre, new Vector3(tower[a].PosX, tower[a].PosY, 0), Quaternion.identity) as GameObject;
                fTower.GetComponent<Nuclear>().setTower(tower[a]);
            }
            else if (tower[a].Stype.Equals("sky"))
            {
                fTower = Instantiate(SkyPre, new Vector3(tower[a].PosX, tower[a].PosY, 0), Quaternion.identity) as GameObject;
                fTower.GetComponent<Sky>().setTower(tower[a]);
            }
            // Marks the first tower base whose position equals the tower's exactly. Bases are
            // created from 2D positions with z 0 and towers with z 0, so a tower saved at (2.5,
            // -1) matches a base built at (2.5, -1).
            if (fTower != null)
            {
                GameObject[] listTag = GameObject.FindGameObjectsWithTag("TowerBase");

                for (int i = 0; i < listTag.Length; i++)
                {
                    if (listTag[i].transform.position.Equals(fTower.transform.position))
                    {
                        listTag[i].GetComponent<TowerBase>().isHasTower = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Result panel used for both outcomes; setVictory fills its title, lives and reward text.
    /// </summary>
    public GameObject pnVictory;
    /// <summary>
    /// Confirmation dialog; stateConfirm decides what its Yes button does.
    /// </summary>
    public GameObject pnConfirm;

    public GameObject clickSound;

    public Button btnSound;
    public Text txtVictory;
    public Image imgStar1;
    public Image imgStar2;
    public Image imgStar3;
    public Text txtLife;
    public Text txtReward;
    private Sprite spriteStar;
    /// <summary>
    /// Saved wave snapshot from MemeUtil.loadWave; null when there is none, and several steps check
    /// for that.
    /// </summary>
    private WaveModel fWave;

    /// <summary>
    /// Called from Update when the level ends; life is the remaining lives, and 0 or less shows
    /// "LOSE" with no reward.
    /// </summary>
    private void setVictory(int life)
    {
        if (PlayerPrefs.GetInt("Rating") == 0)
        {
            if (Global.Map.Equals("train") || Global.Map.Equals("level6") || Global.Map.Equals("level12"))
            {
                pnRating.SetActive(true);
            }
            else
            {
                pnRating.SetActive(false);
            }
        }
        else
        {
            pnRating.SetActive(false);
        }
        Global.showBanner();
        Global.showFullScreen();
        AudioManager.Instance.PlayVictory();
        // Clearing the "wave" pref drops the mid-level snapshot once the level ends.
        PlayerPrefs.SetString("wave", string.Empty);
        pnVictory.SetActive(true);
        txtLife.text = ":" + life;
        if (life <= 0)
        {
            txtVictory.text = "LOSE";
        }
        else
        {
            txtVictory.text = "VICTORY";

            if (!Global.Map.Equals("train"))
            {
                // The map's pref holds underscore-separated numbers: level, open flag, stars. It
                // must have at least three numeric parts, or the int.Parse calls throw. The train
                // map skips this whole reward step.
                string[] textFromFile = PlayerPrefs.GetString(Global.Map).Split('_');
                MapMenuModel fMap = new MapMenuModel();
                fMap.Level = int.Parse(textFromFile[0]);
                fMap.IsOpen = int.Parse(textFromFile[1]);
                fMap.Star = int.Parse(textFromFile[2]);

                // Reward multiplier by level: 1 for levels 1 to 6, 1.5 for 7 to 12, 2 for 13 to
                // 18, and 3 for 19 to 24. Every product below comes out whole or is cast to int,
                // so the int.Parse of txtReward later succeeds.
                float reWard = 1;

                if (fMap.Level >= 7 && fMap.Level <= 12)
                {
                    reWard = 1.5f;
                }
                else if (fMap.Level >= 13 && fMap.Level <= 18)
                {
                    reWard = 2f;
                }
                else if (fMap.Level >= 19 && fMap.Level <= 24)
                {
                    reWard = 3f;
                }

                // Losing no lives (50 left) gives three stars. The reward shrinks as the stars
                // already held grow: 0 gives 40, 1 gives 30, 2 gives 20, and otherwise 4, each
                // times the multiplier. At multiplier 1 the repeat reward "4" is cut to "2", while
                // level 10 with 3 stars gives "6".
                if (life == 50)
                {
                    if (fMap.Star == 0)
                    {
                        txtReward.text = (40 * reWard) + string.Empty;
                    }
                    else if (fMap.Star == 2)
                    {
                        txtReward.text = (20 * reWard) + string.Empty;
                    }
                    else if (fMap.Star == 1)
                    {
                        txtReward.text = (30 * reWard) + string.Empty;
                    }
                    else
                    {
                        txtReward.text = (4 * reWard) + string.Empty;
                    }
                    if (txtReward.text.Equals("4"))
                    {
                        txtReward.text = "2";
                    }
                    imgStar3.sprite = spriteStar;
                    imgStar2.sprite = spriteStar;
                    imgStar1.sprite = spriteStar;

                    fMap.Star = 3;
                }
                else if (life >= 30)
                {
                    imgStar1.sprite = spriteStar;
                    imgStar2.sprite = spriteStar;
                    if (fMap.Star == 0)
                    {
                        txtReward.text = (20 * reWard) + string.Empty;
                        fMap.Star = 2;
                    }
                    else if (fMap.Star == 1)
                    {
                        txtReward.text = (10 * reWard) + string.Empty;
                        fMap.Star = 2;
                    }
                    else
                    {
                        txtReward.text = 2*reWard + string.Empty;
                    }
                }
                else if (life >= 10)
                {
                    imgStar1.sprite = spriteStar;
                    if (fMap.Star == 0)
                    {
                        txtReward.text = (10 * reWard) + string.Empty;
                        fMap.Star = 1;
                    }
                    else
                    {
                        txtReward.text = (int)(1*reWard) + string.Empty;
                    }
                }

                // Rewrites the map's pref as level_1_stars_1, so the map stays open and stores the
                // best stars reached.
                PlayerPrefs.SetString(Global.Map, fMap.Level + "_" + "1" + "_" + fMap.Star + "_" + "1");
                // The reward adds to the running total kept in the "star" pref.
                PlayerPrefs.SetInt("star", PlayerPrefs.GetInt("star") + int.Parse(txtReward.text));
                // Winning level 18, 19 or 20 unlocks the next one. For example a win on level 18
                // rewrites "level19" to "19_1_0_0" if its open flag is "0"; the next level's pref
                // must already exist with at least two parts.
                if (fMap.Level >= 18 && fMap.Level <= 20)
                {
                    if (PlayerPrefs.GetString("level" + (fMap.Level + 1)).Split('_')[1].Equals("0"))
                    {
                        PlayerPrefs.SetString("level" + (fMap.Level + 1), fMap.Level + 1 + "_" + "1" + "_" + "0" + "_" + "0");
                    }
                }
            }
        }
    }

    /// <summary>
    /// One line per route, drawn through its markers in list order: the sky line keeps the prefab's
    /// colors, route one is black, and route two uses Constants.GrayColor. The lines start visible
    /// and stay so until the first play press.
    /// </summary>
    private void initLine()
    {
        SkyLine = Instantiate(WayLinePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        SkyLine.GetComponent<LineRenderer>().SetVertexCount(Skypoints.Count);
        SkyLine.SetActive(true);
        for (int a = 0; a < Skypoints.Count; a++)
        {
            SkyLine.GetComponent<LineRenderer>().SetPosition(a, Skypoints[a].position);
        }

        WayLine = Instantiate(WayLinePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        WayLine.GetComponent<LineRenderer>().SetVertexCount(Waypoints.Count);
        WayLine.GetComponent<LineRenderer>().SetColors(Color.black, Color.black);

        WayLine.SetActive(true);
        for (int a = 0; a < Waypoints.Count; a++)
        {
            WayLine.GetComponent<LineRenderer>().SetPosition(a, Waypoints[a].position);
        }

        WayLine2 = Instantiate(WayLinePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        WayLine2.GetComponent<LineRenderer>().SetVertexCount(Waypoints2.Count);
        WayLine2.GetComponent<LineRenderer>().SetColors(Constants.GrayColor, Constants.GrayColor);
        WayLine2.SetActive(true);
        for (int a = 0; a < Waypoints2.Count; a++)
        {
            WayLine2.GetComponent<LineRenderer>().SetPosition(a, Waypoints2[a].position);
        }
    }

    // Creates the markers that warn where the next enemies will come from.
    private void initAlertWay()
    {
        // If a route has fewer than two points, its alert stays at the origin; createEnemies can
        // still switch it on.
        AlertWay = Instantiate(WayPoint, Vector3.zero, Quaternion.identity) as GameObject;
        AlertWay2 = Instantiate(WayPoint2, Vector3.zero, Quaternion.identity) as GameObject;
        AlertSky = Instantiate(SkyPoint, Vector3.zero, Quaternion.identity) as GameObject;

        if (Skypoints.Count > 1)
        {
            AlertSky.transform.position = Skypoints[1].position;
        }
        if (Waypoints.Count > 1)
        {
            AlertWay.transform.position = Waypoints[1].position;
        }
        if (Waypoints2.Count > 1)
        {
            AlertWay2.transform.position = Waypoints2[1].position;
        }

        AlertSky.SetActive(false);
        AlertWay.SetActive(false);
        AlertWay2.SetActive(false);
    }

    /// <summary>
    /// Start goes to Playing and launches the first round; Playing and Pause toggle with
    /// Time.timeScale 0 and 1; Won and Lost only reopen the result panel.
    /// </summary>
    public void playOrPause()
    {
        AudioManager.PlaySound(clickSound);
        switch (CurrentGameState)
        {
            case GameState.Start:
                Global.hideBanner();
                btnPlay.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Background", "ic_pause");
                CurrentGameState = GameState.Playing;
                // Only the first round is started here; later rounds come from
                // CheckAndStartNewRound.
                StartCoroutine(NextRound());
                // Scale zero hides every route marker and line while playing; pausing shows them
                // again at unit scale.
                drawWay(Vector3.zero);
                break;

            case GameState.Playing:
                Global.showBanner();
                btnPlay.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Background", "ic_play");
                CurrentGameState = GameState.Pause;
                // WaitForSeconds runs on scaled time, so a time scale of 0 also freezes the
                // spawning coroutines.
                Time.timeScale = 0;
                drawWay(new Vector3(1, 1, 1));

                break;

            case GameState.Pause:
                Global.hideBanner();
                btnPlay.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Background", "ic_pause");
                CurrentGameState = GameState.Playing;
                // Resuming resets the time scale to 1, so any fast-forward chosen before the pause
                // is dropped and its label cleared.
                Time.timeScale = 1;
                txtForward.text = string.Empty;
                drawWay(Vector3.zero);
                break;

            case GameState.Won:
                pnVictory.SetActive(true);
                break;

            case GameState.Lost:
                pnVictory.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Any non-zero scale shows the three route lines, and zero hides them along with the markers.
    /// </summary>
    private void drawWay(Vector3 scale)
    {
        Gizmos.color = Color.blue;

        for (int i = 0; i < Skypoints.Count; i++)
        {
            Skypoints[i].localScale = scale;
        }

        for (int i = 0; i < Waypoints.Count; i++)
        {
            Waypoints[i].localScale = scale;
        }

        for (int i = 0; i < Waypoints2.Count; i++)
        {
            Waypoints2[i].localScale = scale;
        }

        if (scale.Equals(Vector3.zero))
        {
            SkyLine.SetActive(false);
            WayLine.SetActive(false);
            WayLine2.SetActive(false);
        }
        else
        {
            SkyLine.SetActive(true);
            WayLine.SetActive(true);
            WayLine2.SetActive(true);
        }
    }

    /// <summary>
    /// Works only while Playing. Each press doubles the time scale from 1 to 2 to 4; the press that
    /// reaches 8 wraps back to 1 and clears the label.
    /// </summary>
    public void fordward()
    {
        AudioManager.PlaySound(clickSound);
        switch (CurrentGameState)
        {
            case GameState.Playing:

                Time.timeScale *= 2;
                txtForward.text = "X" + (int)Time.timeScale;
                if (Time.timeScale == 8)
                {
                    Time.timeScale = 1;
                    txtForward.text = string.Empty;
                }
                break;
        }
    }

    /// <summary>
    /// Reads the level data in order: tower bases, the two ground routes, the sky route, then the
    /// house at the data's Tower position. The route lists keep the data's point order, which fixes
    /// spawn points, alert points and line shape.
    /// </summary>
    private void CreateLevelFromXML()
    {
        // This will loop through all the towerbases in the levelStuffFromXML
        // list and creates them
        foreach (Vector2 TowerBasePosition in levelStuffFromXML.TowerBases)
        {
            GameObject GameObjectInstance = (GameObject)Instantiate(TowerBasePrefab, TowerBasePosition, Quaternion.identity);
            GameObjectInstance.transform.parent = TowerBasesParent.transform;
        }

        // This will loop through all the waypoints and creates them, one after another
        for (int i = 0; i < levelStuffFromXML.Waypoints.Count; i++)
        {
            GameObject GameObjectInstance = (GameObject)Instantiate(WayPoint, levelStuffFromXML.Waypoints[i], Quaternion.identity);
            GameObjectInstance.transform.parent = WaypointsParent.transform;
            Waypoints.Add(GameObjectInstance.transform);
        }

        for (int i = 0; i < levelStuffFromXML.Waypoints2.Count; i++)
        {
            GameObject GameObjectInstance = (GameObject)Instantiate(WayPoint2, levelStuffFromXML.Waypoints2[i], Quaternion.identity);
            GameObjectInstance.transform.parent = WaypointsParent.transform;
            Waypoints2.Add(GameObjectInstance.transform);
        }

        for (int i = 0; i < levelStuffFromXML.Skypoints.Count; i++)
        {
            GameObject GameObjectInstance = (GameObject)Instantiate(SkyPoint, levelStuffFromXML.Skypoints[i], Quaternion.identity);
            GameObjectInstance.transform.parent = WaypointsParent.transform;
            Skypoints.Add(GameObjectInstance.transform);
        }

        // And finally the House
        House = (GameObject)Instantiate(
            HousePrefab,
            new Vector2(levelStuffFromXML.Tower.x, levelStuffFromXML.Tower.y),
            Quaternion.identity);

        House.transform.parent = TowerBasesParent.transform;

        // A saved snapshot already set the money in initWave, so the level's starting money is
        // used only for a fresh game.
        if (fWave == null)
        {
            MoneyAvailable = levelStuffFromXML.InitialMoney;
        }
    }

    // The very important coRoutine that makes the game really work. 
    // This coRoutine waits for the WaitTime of the current round. Once the
    // WaitTime is up, it starts spawning the enemies 
    // within the Round composite class.
    private IEnumerator NextRound()
    {
        // currentRoundIndex must be within Rounds; a restored snapshot or CheckAndStartNewRound
        // sets it.
        RoundModel currentRound = levelStuffFromXML.Rounds[currentRoundIndex];
        // Currently, we are waiting for the specifiedtime for the current round.
        // second
        yield return new WaitForSeconds(currentRound.WaitTime);

        // We will spawn the enemies after the specified time period.
        groupsLeft = currentRound.Enemies.Count;
        for (int i = 0; i < currentRound.Enemies.Count; i++)
        {
            EnemiesModel fEnemies = currentRound.Enemies[i];
            StartCoroutine(createEnemies(fEnemies, currentRound.Enemies.Count, i));
        }
    }

    /// <summary>
    /// Waypoints value 3 is the sky route, 1 the first ground route and 2 the second. Each enemy
    /// waits its own WaitTime after the one before it, so a group wait of 2 with enemy waits of 1,
    /// 1 and 3 spawns at 3, 4 and 7 seconds.
    /// </summary>
    private IEnumerator createEnemies(EnemiesModel fEnemies, int currentRound, int i)
    {
        if (fEnemies.Waypoints == 3)
        {
            AlertSky.SetActive(true);
        }
        else if (fEnemies.Waypoints == 1)
        {
            AlertWay.SetActive(true);
        }
        else if (fEnemies.Waypoints == 2)
        {
            AlertWay2.SetActive(true);
        }
        // Wait time mentioned in each of the enemies
        yield return new WaitForSeconds(fEnemies.WaitTime);

        for (int j = 0; j < fEnemies.Enemy.Count; j++)
        {
            yield return new WaitForSeconds(fEnemies.Enemy[j].WaitTime);
            // The spawn point follows the enemy's own Waypoints value, not the group's; any other
            // value leaves the pooled object where it was.
            GameObject enemy = ObjectPoolerManager.Instance.EnemyPooler.GetPooledObject();
            enemy.transform.rotation = Quaternion.identity;

            if (fEnemies.Enemy[j].Waypoints == 3)
            {
                enemy.transform.position = Skypoints[0].position;
            }
            else if (fEnemies.Enemy[j].Waypoints == 1)
            {
                enemy.transform.position = Waypoints[0].position;
            }
            else if (fEnemies.Enemy[j].Waypoints == 2)
            {
                enemy.transform.position = Waypoints2[0].position;
            }
            // We will get the Enemy component and call back the 
            // method EnemyKilled once its killed
            Enemy enemyComponent = enemy.GetComponent<Enemy>();
            enemyComponent.mEnemy = fEnemies.Enemy[j];
            enemyComponent.EnemyKilled += OnEnemyKilled;
            // If every group has spawned its last enemy, this
            // enemy is the last enemy of the wave, so we set the flag to true.
            // We dont want this to become false once more enemies are spawned.
            // This bool value is really important to decide the fate of the
            // game.
            if (j == fEnemies.Enemy.Count - 1 && --groupsLeft == 0)
            {
                isClear = true;
            }
            // Any group finishing hides all three alerts, including those of groups still
            // spawning.
            if (j == fEnemies.Enemy.Count - 1)
            {
                AlertSky.SetActive(false);
                AlertWay.SetActive(false);
                AlertWay2.SetActive(false);
            }
            // The enemy is activated only after its position, model and kill handler are set.
            enemy.SetActive(true);
        }
    }

    // This method is called when an enemy is killed
    // This method acts as the listener to the event
    // because we sbuscribed the method once the enemy
    // is created. Once the enemy is killed, this method is called
    // and will take care of the next enemy spawn
    private void OnEnemyKilled(object sender, EventArgs e)
    {
        // isClear is tested and cleared under the lock, so only one kill passes it and starts the
        // next round. The call itself is made after the lock is released.
        bool isSpawn = false;
        lock (lockerObject)
        {
            if (ValriroUtil.isListDisable(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects)
                && CurrentGameState == GameState.Playing)//Đang chơi và tất cả quái đã chết
            {
                if (isClear)
                {
                    isSpawn = true;
                    isClear = false;
                }
            }
        }
        if (isSpawn)
        {
            CheckAndStartNewRound();
        }
    }

    /// <summary>
    /// Guards the test and reset of isClear in OnEnemyKilled.
    /// </summary>
    object lockerObject = new object();

    // This just simply checks if the round has any other enemies remaining?
    // If yes then do nothing, but if the round has no enemies remaining
    // then it means that the round is complete and we call the coRoutine for the
    // next round automatically, but only allow this code to happen if its
    // actually the last enemy. Once the round numbers are completed then
    // shut it!
    private void CheckAndStartNewRound()
    {
        // With 10 rounds, indexes 0 to 8 advance, and finishing index 9 only sets
        // FinalRoundFinished. The snapshot is saved with the new index before the round starts, so
        // resuming begins at that round.
        if (currentRoundIndex < levelStuffFromXML.Rounds.Count - 1)
        {
            currentRoundIndex++;
            int isFinish = 0;
            if (!SuperSkill.isFirstTime)
            {
                isFinish = 1;
            }
            MemeUtil.saveWave(Global.Map, MoneyAvailable, Lives, currentRoundIndex,isFinish);
            StartCoroutine(NextRound());
        }
        else
        {
            FinalRoundFinished = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // If the player is out of lives, GameOver!

        switch (CurrentGameState)
        {
            // Losing is checked first, so running out of lives on the final round counts as a
            // loss. StopAllCoroutines halts any pending spawns before the pool is cleared.
            case GameState.Playing:

                if (Lives <= 0)
                {
                    StopAllCoroutines();
                    DestroyExistingEnemies();//Huy hết quái
                    CurrentGameState = GameState.Lost;
                    btnPlay.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Background", "ic_play");
                    setVictory(Lives);
                    Time.timeScale = 0;
                }

                //We finished all the rounds AND im left with at least one life, winner!
                else if (FinalRoundFinished
                    && ValriroUtil.isListDisable(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects))
                {

                    DestroyExistingEnemies();//Huy hết quái
                    CurrentGameState = GameState.Won;
                    btnPlay.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Background", "ic_play");
                    setVictory(Lives);
                    Time.timeScale = 0;
                }
                break;
        }
        // Escape opens settings and the confirm dialog in map mode, so Yes leads to
        // StartClick.clickLoadMap.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Global.showBanner();
            pnSetting.SetActive(true);
            pnConfirm.SetActive(true);
            stateConfirm = 1;
        }
    }

    /// <summary>
    /// Enemies are deactivated rather than destroyed, so they stay in the pool for reuse.
    /// </summary>
    void DestroyExistingEnemies()
    {
        foreach (GameObject go in ObjectPoolerManager.Instance.EnemyPooler.PooledObjects)
        {
            go.SetActive(false);
        }
    }
    #endregion Unity Callback Methods

    #region Helper Methods
    /// <summary>
    /// Takes negative amounts for spending; no lower bound is checked here.
    /// </summary>
    public void AlterMoneyAvailable(int money)
    {
        MoneyAvailable += money;
    }

    /// <summary>
    /// Refreshes the labels on every GUI event; the round shows as one-based, so index 0 of 10
    /// reads "1/10".
    /// </summary>
    void OnGUI()
    {
        money.text = MoneyAvailable.ToString();
        life.text = Lives + string.Empty;
        wave.text = string.Format("{0}/{1}", currentRoundIndex + 1, levelStuffFromXML.Rounds.Count);
    }

    /// <summary>
    /// Goes through Instance, so any copy of the component changes the active manager's house.
    /// Invoke runs on scaled time, so pausing delays restoring the normal sprite.
    /// </summary>
    public void resetTower()
    {
        Instance.House.GetComponent<SpriteRenderer>().sprite = Instance.tower2;
        Invoke("resetTower2", 2);
    }

    public void resetTower2()
    {

        Instance.House.GetComponent<SpriteRenderer>().sprite = Instance.tower;
    }

    /// <summary>
    /// 0 makes Yes restart the map and 1 makes it go to map selection; it is set by clickReset,
    /// clickMap and Escape.
    /// </summary>
    private int stateConfirm;

    public void clickReset()
    {
        AudioManager.PlaySound(clickSound);
        stateConfirm = 0;
        pnConfirm.SetActive(true);
    }

    public void clickMap()
    {
        AudioManager.PlaySound(clickSound);
        stateConfirm = 1;
        pnConfirm.SetActive(true);
    }

    /// <summary>
    /// The loading overlay is shown before the StartClick call.
    /// </summary>
    public void clickYes()
    {
        AudioManager.PlaySound(clickSound);
        imgLoading.SetActive(true);
        pnConfirm.SetActive(false);
        if (stateConfirm == 0)
        {
            StartClick.clickResetMap();
        }
        else if (stateConfirm == 1)
        {
            StartClick.clickLoadMap();
        }
    }

    public void clickNo()
    {
        AudioManager.PlaySound(clickSound);
        pnConfirm.SetActive(false);
    }

    /// <summary>
    /// Restarts at once with no confirmation, unlike clickReset.
    /// </summary>
    public void clickResetMap()
    {
        Global.hideBanner();
        AudioManager.PlaySound(clickSound);
        imgLoading.SetActive(true);
        StartClick.clickResetMap();
    }

    public void clickNext()
    {
        AudioManager.PlaySound(clickSound);
        imgLoading.SetActive(true);
        StartClick.clickLoadMap();
    }

    public void showPanel()
    {
        Global.showBanner();
        AudioManager.PlaySound(clickSound);
        pnSetting.SetActive(true);
    }

    public void clickHidePanel()
    {
        Global.hideBanner();
        AudioManager.PlaySound(clickSound);
        pnSetting.SetActive(false);
    }

    /// <summary>
    /// Toggles the same pref Start reads, flipping 0 to 1 and any other value to 0, and updates the
    /// icon to match.
    /// </summary>
    public void clickMusicSound()
    {
        AudioManager.PlaySound(clickSound);
        if (PlayerPrefs.GetInt("MusicSound") == 0)
        {
            PlayerPrefs.SetInt("MusicSound", 1);
            btnSound.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Background/StartBackground", "ic_sound_off");
        }
        else
        {
            PlayerPrefs.SetInt("MusicSound", 0);
            btnSound.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Background/StartBackground", "ic_sound");
        }
    }

    /// <summary>
    /// Setting "Rating" to 1 stops setVictory from showing the prompt again, then the rating page
    /// is opened.
    /// </summary>
    public void clickOkRate()
    {
        pnRating.SetActive(false);
        PlayerPrefs.SetInt("Rating", 1);
        Application.OpenURL("market://details?id=com.example.memedefense");
    }

    /// <summary>
    /// Leaves "Rating" at 0, so the prompt returns on the next qualifying win.
    /// </summary>
    public void clickLateRate()
    {
        pnRating.SetActive(false);
    }

    /// <summary>
    /// Same as accepting as far as the pref goes, but opens no page.
    /// </summary>
    public void clickNeverRate()
    {
        pnRating.SetActive(false);
        PlayerPrefs.SetInt("Rating", 1);
    }

    #endregion Helper Methods

    #region Autoproperties

    // Using the singleton pattern here
    [HideInInspector]
    public static GameManager Instance { get; private set; }

    /// <summary>
    /// Changed only through AlterMoneyAvailable, the snapshot in initWave and the level data in
    /// CreateLevelFromXML.
    /// </summary>
    [HideInInspector]
    public int MoneyAvailable { get; private set; }

    #endregion Autoproperties
}
