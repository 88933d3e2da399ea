/*
 * Runs a tower-upgrade screen with four tower kinds and seven upgrade slots, each slot drawn as a
 * map button with three stars. Progress lives in PlayerPrefs: a star balance under "star" and, for
 * each kind, two counters such as "gun1" for slots 1–4 and "gun2" for slots 5–7. A kind button
 * sets stateTower and swaps the slot sprites through showTower. It then redraws the stars with
 * clearLevel followed by showLevel for both counters, and opens slot 1 through clickDetail.
 * clickDetail records levelTower and showDetail writes the level, description and cost texts;
 * clickUpgrade reads that cost back, spends stars, raises a counter and redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util;

public class TowerManager : MonoBehaviour
{
    /// <summary>
    /// Tower-kind buttons found under PanelTowers in Start; the selected one is drawn at full alpha
    /// and the others at 0.3.
    /// </summary>
    private Transform btnGun;
    private Transform btnFrozen;
    private Transform btnNuclear;
    private Transform btnSky;

    /// <summary>
    /// Slot buttons, one per MapN child of Panel; showLevel brightens and enables them as the
    /// counters grow, and clearLevel dims and disables them.
    /// </summary>
    private Transform btnMap1;
    private Transform btnMap2;
    private Transform btnMap3;
    private Transform btnMap4;
    private Transform btnMap5;
    private Transform btnMap6;
    private Transform btnMap7;

    public GameObject imgLoading;
    public GameObject clickSound;
    public GameObject error;
    public GameObject bgSound;

    /// <summary>
    /// txtUpgrade holds the star cost of the next upgrade as plain digits; clickUpgrade parses it
    /// back with int.Parse, so it must stay numeric.
    /// </summary>
    public Text txtStar;
    public Text txtLevel;
    public Text txtDetail;
    public Text txtUpgrade;

    /// <summary>
    /// clickDetail shows or hides imgLand and imgSky by tower kind; btnUpgrade is hidden once the
    /// selected slot is at its cap.
    /// </summary>
    public Image imgLand;
    public Image imgSky;
    public Image btnUpgrade;

    /// <summary>
    /// Loaded in Start; both must be set before clearLevel or showLevel run.
    /// </summary>
    private Sprite starOn;
    private Sprite starOff;

    /// <summary>
    /// stateTower is the selected kind (0 gun, 1 frozen, 2 nuclear, 3 sky); levelTower is the
    /// selected slot, 1–7.
    /// </summary>
    private int stateTower;
    private int levelTower;

    void Start()
    {
        // A saved BGSound of 0, which is also what GetInt returns for a missing key, plays music
        // at full volume; any other value mutes it.
        if (PlayerPrefs.GetInt("BGSound") == 0)
        {
            bgSound.GetComponent<AudioSource>().volume = 1f;
        }
        else
        {
            bgSound.GetComponent<AudioSource>().volume = 0f;
        }

        imgLoading.SetActive(false);

        // 5 matches no kind, so the clickGun call at the end of Start passes its guard and draws
        // the gun tab.
        stateTower = 5;

        btnGun = transform.FindChild("PanelTowers").FindChild("btnGun");
        btnFrozen = transform.FindChild("PanelTowers").FindChild("btnFrozen");
        btnNuclear = transform.FindChild("PanelTowers").FindChild("btnNuclear");
        btnSky = transform.FindChild("PanelTowers").FindChild("btnSky");

        btnMap1 = transform.FindChild("Panel").FindChild("Map1").FindChild("btnMap");
        btnMap2 = transform.FindChild("Panel").FindChild("Map2").FindChild("btnMap");
        btnMap3 = transform.FindChild("Panel").FindChild("Map3").FindChild("btnMap");
        btnMap4 = transform.FindChild("Panel").FindChild("Map4").FindChild("btnMap");
        btnMap5 = transform.FindChild("Panel").FindChild("Map5").FindChild("btnMap");
        btnMap6 = transform.FindChild("Panel").FindChild("Map6").FindChild("btnMap");
        btnMap7 = transform.FindChild("Panel").FindChild("Map7").FindChild("btnMap");

        btnGun.GetComponent<Button>().onClick.AddListener(() => clickGun());
        btnFrozen.GetComponent<Button>().onClick.AddListener(() => clickFrozen());
        btnNuclear.GetComponent<Button>().onClick.AddListener(() => clickNuclear());
        btnSky.GetComponent<Button>().onClick.AddListener(() => clickSky());

        btnMap1.GetComponent<Button>().onClick.AddListener(() => clickDetail(1));
        btnMap2.GetComponent<Button>().onClick.AddListener(() => clickDetail(2));
        btnMap3.GetComponent<Button>().onClick.AddListener(() => clickDetail(3));
        btnMap4.GetComponent<Button>().onClick.AddListener(() => clickDetail(4));
        btnMap5.GetComponent<Button>().onClick.AddListener(() => clickDetail(5));
        btnMap6.GetComponent<Button>().onClick.AddListener(() => clickDetail(6));
        btnMap7.GetComponent<Button>().onClick.AddListener(() => clickDetail(7));

        btnUpgrade.GetComponent<Button>().onClick.AddListener(() => clickUpgrade());

        // Loaded before the clickGun call below, because that call paints stars with these
        // sprites.
        starOn = ValriroUtil.getSpritePath("Sprites/Background/MapMenuBG", "ic_star_on");
        starOff = ValriroUtil.getSpritePath("Sprites/Background/MapMenuBG", "ic_star_off");

        txtStar.text = PlayerPrefs.GetInt("star") + "";
        clickGun();

        Global.showBanner();
    }

    private void visibleButton(Transform img, float a)
    {
        // Color is a struct, so the code copies it, changes the alpha and assigns the copy back;
        // changing the copy alone would leave the Image as it was.
        var c = img.GetComponent<Image>().color;
        c.a = a;
        img.GetComponent<Image>().color = c;
    }

    private void clickGun()
    {
        // Does nothing if gun is already selected, so a repeat tap neither redraws nor plays the
        // click sound from clickDetail.
        if (stateTower != 0)
        {
            visibleButton(btnGun, 1f);
            visibleButton(btnFrozen, 0.3f);
            visibleButton(btnNuclear, 0.3f);
            visibleButton(btnSky, 0.3f);
            stateTower = 0;
            showTower();

            // Stars are reset first because showLevel only turns stars on; the two calls then add
            // the slot 1–4 and slot 5–7 progress.
            clearLevel();
            showLevel(PlayerPrefs.GetInt("gun1"));
            showLevel(PlayerPrefs.GetInt("gun2"));
            clickDetail(1);
        }
    }

    /// <summary>
    /// Same steps as clickGun, for the frozen kind and its frozen1 and frozen2 counters.
    /// </summary>
    private void clickFrozen()
    {
        if (stateTower != 1)
        {
            visibleButton(btnGun, 0.3f);
            visibleButton(btnFrozen, 1f);
            visibleButton(btnNuclear, 0.3f);
            visibleButton(btnSky, 0.3f);
            stateTower = 1;
            showTower();

            clearLevel();
            showLevel(PlayerPrefs.GetInt("frozen1"));
            showLevel(PlayerPrefs.GetInt("frozen2"));
            clickDetail(1);
        }
    }

    /// <summary>
    /// Same steps as clickGun, for the nuclear kind and its nuclear1 and nuclear2 counters.
    /// </summary>
    private void clickNuclear()
    {
        if (stateTower != 2)
        {
            visibleButton(btnGun, 0.3f);
            visibleButton(btnFrozen, 0.3f);
            visibleButton(btnNuclear, 1f);
            visibleButton(btnSky, 0.3f);
            stateTower = 2;
            showTower();

            clearLevel();
            showLevel(PlayerPrefs.GetInt("nuclear1"));
            showLevel(PlayerPrefs.GetInt("nuclear2"));
            clickDetail(1);
        }
    }

    /// <summary>
    /// Same steps as clickGun, for the sky kind and its sky1 and sky2 counters.
    /// </summary>
    private void clickSky()
    {
        if (stateTower != 3)
        {
            visibleButton(btnGun, 0.3f);
            visibleButton(btnFrozen, 0.3f);
            visibleButton(btnNuclear, 0.3f);
            visibleButton(btnSky, 1f);
            stateTower = 3;
            showTower();

            clearLevel();
            showLevel(PlayerPrefs.GetInt("sky1"));
            showLevel(PlayerPrefs.GetInt("sky2"));
            clickDetail(1);
        }
    }

    /// <summary>
    /// Puts the selected kind's seven tower sprites on the slot buttons; a stateTower outside 0–3
    /// leaves them unchanged.
    /// </summary>
    private void showTower()
    {
        switch (stateTower)
        {
            case 0:
                btnMap1.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "gun_1_1");
                btnMap2.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "gun_4_1_1");
                btnMap3.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "gun_7_1_1");
                btnMap4.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "gun_10_1_1");
                btnMap5.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "gun_4_2_1");
                btnMap6.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "gun_7_2_1");
                btnMap7.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "gun_10_2_1");
                break;
            case 1:
                btnMap1.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "Frozen_1");
                btnMap2.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "Frozen_4_1");
                btnMap3.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "Frozen_7_1");
                btnMap4.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "Frozen_10_1");
                btnMap5.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "Frozen_4_2");
                btnMap6.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "Frozen_7_2");
                btnMap7.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "Frozen_10_2");
                break;
            case 2:
                btnMap1.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "nuclear_1_1");
                btnMap2.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "nuclear_4_1_2");
                btnMap3.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "nuclear_7_1_2");
                btnMap4.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "nuclear_10_1_2");
                btnMap5.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "nuclear_4_2_1");
                btnMap6.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "nuclear_7_2_1");
                btnMap7.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "nuclear_10_2_1");
                break;
            case 3:
                btnMap1.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "sky_1_1");
                btnMap2.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "sky_4_1_1");
                btnMap3.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "sky_7_1");
                btnMap4.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "sky_10_1");
                btnMap5.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "sky_4_2_1");
                btnMap6.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "sky_7_2_1");
                btnMap7.GetComponent<Image>().sprite = ValriroUtil.getSpritePath("Sprites/Tower", "sky_10_2_1");
                break;
        }
    }

    /// <summary>
    /// Lights one star per unit of a counter by walking a flat index i, where slot = i / 3 + 1 and
    /// star = (i + 1) % 3, with 0 read as 3. For example, i = 0 is Map1 Star1, i = 2 is Map1 Star3
    /// and i = 3 is Map2 Star1. Reaching a slot's first star enables its button. A value of 0 draws
    /// nothing, and the method never turns a star off, so callers run clearLevel first.
    /// </summary>
    private void showLevel(int level)
    {
        int start = 0;
        // Slot 4 has a single upgrade step, so at counter 10 the loop lights only its Star1 (i =
        // 9) and its other two stars are lit here; the second counter's top value, 17, fills
        // Map7's last two stars the same way.
        if (level == 10)
        {
            transform.FindChild("Panel").FindChild("Map4").FindChild("Star2").GetComponent<Image>().sprite = starOn;
            transform.FindChild("Panel").FindChild("Map4").FindChild("Star3").GetComponent<Image>().sprite = starOn;
        }
        else if (level == 17)
        {
            transform.FindChild("Panel").FindChild("Map7").FindChild("Star2").GetComponent<Image>().sprite = starOn;
            transform.FindChild("Panel").FindChild("Map7").FindChild("Star3").GetComponent<Image>().sprite = starOn;
        }

        // Values of 11 and above come from the second counter, which starts at 11 for slot 5's
        // first upgrade. Shifting by 2 and starting at i = 12 lands on Map5: counter 11 runs i =
        // 12 only, which gives Map5 Star1, and counter 13 runs i = 12 to 14, which fills Map5.
        // This branch also lights Map1's stars 2 and 3 and enables its button.
        if (level >= 11)
        {
            start = 12;
            level = level + 2;

            transform.FindChild("Panel").FindChild("Map1").FindChild("Star2").GetComponent<Image>().sprite = starOn;
            transform.FindChild("Panel").FindChild("Map1").FindChild("Star3").GetComponent<Image>().sprite = starOn;
            visibleButton(btnMap1, 1f);
            btnMap1.GetComponent<Button>().enabled = true;
        }

        for (int i = start; i < level; i++)
        {
            int num = i / 3 + 1;
            int index = (i + 1) % 3;
            if (index == 0)
            {
                index = 3;
            }

            transform.FindChild("Panel").FindChild("Map" + num).FindChild("Star" + index).GetComponent<Image>().sprite = starOn;
            if (index % 3 == 1)
            {
                Transform b = transform.FindChild("Panel").FindChild("Map" + num).FindChild("btnMap");
                visibleButton(b, 1f);
                b.GetComponent<Button>().enabled = true;
            }

            // After a slot's third star, when i + 1 is divisible by 3, the next slot's button is
            // enabled. Completing Map1 (i = 2) also enables Map5, so slots 2 and 5 open together.
            if ((i + 1) % 3 == 0 && i != 9 && i != 16)
            {
                Transform b = transform.FindChild("Panel").FindChild("Map" + (num + 1)).FindChild("btnMap");
                visibleButton(b, 1f);
                b.GetComponent<Button>().enabled = true;
                if (num == 1)
                {
                    b = transform.FindChild("Panel").FindChild("Map" + 5).FindChild("btnMap");
                    visibleButton(b, 1f);
                    b.GetComponent<Button>().enabled = true;
                }
            }
        }
    }

    private void clearLevel()
    {
        // 21 steps cover 7 slots of 3 stars each, using the same index mapping as showLevel; each
        // slot's button is dimmed and disabled once, at its Star1 step.
        for (int i = 0; i < 21; i++)
        {
            int num = i / 3 + 1;
            int index = (i + 1) % 3;
            if (index == 0)
            {
                index = 3;
            }
            transform.FindChild("Panel").FindChild("Map" + num).FindChild("Star" + index).GetComponent<Image>().sprite = starOff;
            if (index % 3 == 1)
            {
                Transform b = transform.FindChild("Panel").FindChild("Map" + num).FindChild("btnMap");
                visibleButton(b, 0.3f);
                b.GetComponent<Button>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Records the slot so clickUpgrade knows which counter to raise, and picks the first counter
    /// for slots 1–4 or the second for slots 5–7. Gun shows both images, frozen and nuclear show
    /// only imgLand, and sky shows only imgSky.
    /// </summary>
    private void clickDetail(int _levelTower)
    {
        AudioManager.PlaySound(clickSound);
        levelTower = _levelTower;

        // Stays 1 if stateTower is outside 0–3, and in that case showDetail is not called.
        int level = 1;
        switch (stateTower)
        {
            case 0:
                imgLand.gameObject.SetActive(true);
                imgSky.gameObject.SetActive(true);
                if (levelTower <= 4)
                {
                    level = PlayerPrefs.GetInt("gun1");
                }
                else
                {
                    level = PlayerPrefs.GetInt("gun2");
                }

                showDetail(levelTower, level, Constants.Gun_Level, Constants.Gun_Detail, Constants.Gun_Star);
                break;
            case 1:
                imgLand.gameObject.SetActive(true);
                imgSky.gameObject.SetActive(false);
                if (levelTower <= 4)
                {
                    level = PlayerPrefs.GetInt("frozen1");
                }
                else
                {
                    level = PlayerPrefs.GetInt("frozen2");
                }

                showDetail(levelTower, level, Constants.Frozen_Level, Constants.Frozen_Detail, Constants.Frozen_Star);
                break;
            case 2:
                imgLand.gameObject.SetActive(true);
                imgSky.gameObject.SetActive(false);
                if (levelTower <= 4)
                {
                    level = PlayerPrefs.GetInt("nuclear1");
                }
                else
                {
                    level = PlayerPrefs.GetInt("nuclear2");
                }

                showDetail(levelTower, level, Constants.Nuclear_Level, Constants.Nuclear_Detail, Constants.Nuclear_Star);
                break;
            case 3:
                imgLand.gameObject.SetActive(false);
                imgSky.gameObject.SetActive(true);
                if (levelTower <= 4)
                {
                    level = PlayerPrefs.GetInt("sky1");
                }
                else
                {
                    level = PlayerPrefs.GetInt("sky2");
                }

                showDetail(levelTower, level, Constants.Sky_Level, Constants.Sky_Detail, Constants.Sky_Star);
                break;
        }
    }

    /// <summary>
    /// Uses the counter as an index into the three parallel Constants arrays, after capping it at
    /// the chosen slot's last step and hiding btnUpgrade once that cap is reached. Example: slot 2
    /// with gun1 = 4 keeps index 4 and the button; with gun1 = 7 the index becomes 5 and the button
    /// hides. Each array needs at least 17 entries, because slot 7 can use index 16.
    /// </summary>
    private void showDetail(int levelTower, int level,
        string[] levelArr, string[] detailArr, int[] starArr)
    {
        // Only an upper bound is applied, so a slot opened while the counter is still low shows
        // that lower index.
        switch (levelTower)
        {
            case 1:
                if (level >= 3)
                {
                    level = 2;
                    btnUpgrade.gameObject.SetActive(false);
                }
                else
                {
                    btnUpgrade.gameObject.SetActive(true);
                }
                break;
            case 2:
                if (level >= 6)
                {
                    level = 5;
                    btnUpgrade.gameObject.SetActive(false);
                }
                else
                {
                    btnUpgrade.gameObject.SetActive(true);
                }
                break;
            case 3:
                if (level >= 9)
                {
                    level = 8;
                    btnUpgrade.gameObject.SetActive(false);
                }
                else
                {
                    btnUpgrade.gameObject.SetActive(true);
                }
                break;
            case 4:
                if (level >= 10)
                {
                    level = 9;
                    btnUpgrade.gameObject.SetActive(false);
                }
                else
                {
                    btnUpgrade.gameObject.SetActive(true);
                }
                break;
            case 5:
                // An untouched second counter reads 0; index 10 is used instead, the entry just
                // after the first counter's shown range of 0–9.
                if (level == 0)
                {
                    level = 10;
                }

                if (level >= 13)
                {
                    level = 12;
                    btnUpgrade.gameObject.SetActive(false);
                }
                else
                {
                    btnUpgrade.gameObject.SetActive(true);
                }
                break;
            case 6:
                if (level >= 16)
                {
                    level = 15;
                    btnUpgrade.gameObject.SetActive(false);
                }
                else
                {
                    btnUpgrade.gameObject.SetActive(true);
                }
                break;
            case 7:
                if (level >= 17)
                {
                    level = 16;
                    btnUpgrade.gameObject.SetActive(false);
                }
                else
                {
                    btnUpgrade.gameObject.SetActive(true);
                }
                break;
        }

        // One index selects the level label, the description and the star cost, and clickUpgrade
        // later parses the cost from txtUpgrade.
        txtLevel.text = levelArr[level];
        txtDetail.text = detailArr[level];
        txtUpgrade.text = starArr[level] + "";
    }

    private void clickUpgrade()
    {
        // The cost is the text showDetail last wrote for the selected kind and slot.
        int numStar = int.Parse(txtUpgrade.text);

        // Too few stars plays the error sound and changes nothing; a balance exactly equal to the
        // cost is enough and leaves 0.
        if (PlayerPrefs.GetInt("star") >= numStar)
        {
            AudioManager.PlaySound(clickSound);
            numStar = PlayerPrefs.GetInt("star") - numStar;
            PlayerPrefs.SetInt("star", numStar);
            txtStar.text = numStar + "";

            // Prefix for the counter keys; for example, "gun" gives "gun1" and "gun2".
            string state = "";
            switch (stateTower)
            {
                case 0:
                    state = "gun";
                    break;
                case 1:
                    state = "frozen";
                    break;
                case 2:
                    state = "nuclear";
                    break;
                case 3:
                    state = "sky";
                    break;
            }

            // Slots 1–4 raise the first counter and slots 5–7 the second. Because showDetail hides
            // the button at each slot's cap, upgrades through the button stop the first counter at
            // 10 and the second at 17.
            switch (levelTower)
            {
                case 1:
                    PlayerPrefs.SetInt(state + "1", PlayerPrefs.GetInt(state + "1") + 1);
                    break;
                case 2:
                    PlayerPrefs.SetInt(state + "1", PlayerPrefs.GetInt(state + "1") + 1);
                    break;
                case 3:
                    PlayerPrefs.SetInt(state + "1", PlayerPrefs.GetInt(state + "1") + 1);
                    break;
                case 4:
                    PlayerPrefs.SetInt(state + "1", PlayerPrefs.GetInt(state + "1") + 1);
                    break;
                case 5:
                    // The second counter jumps from 0 straight to 11, because showLevel reads
                    // values of 11 and up as second-counter progress and lights Map5 Star1 for 11.
                    if (PlayerPrefs.GetInt(state + "2") == 0)
                    {
                        PlayerPrefs.SetInt(state + "2", 11);
                    }
                    else
                    {
                        PlayerPrefs.SetInt(state + "2", PlayerPrefs.GetInt(state + "2") + 1);
                    }
                    break;
                case 6:
                    PlayerPrefs.SetInt(state + "2", PlayerPrefs.GetInt(state + "2") + 1);
                    break;
                case 7:
                    PlayerPrefs.SetInt(state + "2", PlayerPrefs.GetInt(state + "2") + 1);
                    showLevel(PlayerPrefs.GetInt(state + "2"));
                    clickDetail(7);
                    break;
            }

            // Full redraw in the same order the kind buttons use; clickDetail then re-reads the
            // counter to refresh the cost text and the button's visibility.
            clearLevel();
            showLevel(PlayerPrefs.GetInt(state + "1"));
            showLevel(PlayerPrefs.GetInt(state + "2"));
            clickDetail(levelTower);
        }
        else
        {
            AudioManager.PlaySound(error);
        }
    }

    /// <summary>
    /// Each scene switch shows the loading overlay first; Application.LoadLevel loads the scene by
    /// name.
    /// </summary>
    public void clickMap()
    {
        AudioManager.PlaySound(clickSound);
        imgLoading.SetActive(true);
        Application.LoadLevel("Map");
    }

    public void clickLoadMap()
    {
        AudioManager.PlaySound(clickSound);
        imgLoading.SetActive(true);
        Application.LoadLevel("MapMenu");
    }

    public void clickLoadStore()
    {
        AudioManager.PlaySound(clickSound);
        imgLoading.SetActive(true);
        Application.LoadLevel("Store");
    }

    void Update()
    {
        // Escape, which Unity also reports for the Android back key, returns to MapMenu the same
        // way clickLoadMap does.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AudioManager.PlaySound(clickSound);
            imgLoading.SetActive(true);
            Application.LoadLevel("MapMenu");
        }
    }
}
