/*
 * Builds the level-select screen. Start reads 24 level records from PlayerPrefs into mMapMenu and
 * unlocks the next chapter once the previous one is fully won. It then picks the page holding the
 * latest won level and fills that page's six level slots. curChap is the index of the first level
 * on the shown page (0, 6, 12 or 18); AddMap and the paging buttons share it, so it must be set
 * before AddMap runs. Choosing an open level stores its key in Global.Map, then either loads Tower
 * or shows the resume panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Util;
using Assets.Scripts.Model;
using UnityEngine.UI;

public class MapMenuManager : MonoBehaviour
{
	/// <summary>
	/// One entry per level in level order, so index i holds level i+1; openMap and AddMap index it
	/// directly.
	/// </summary>
	private List<MapMenuModel> mMapMenu;
	public GameObject pnResume;
	public Image imgLoading;
	public Text txtPrice;
	private Sprite spriteStar, spriteStarOff;

	private int curChap;

	public Button btnCancel;
	public Button btnOk;
	public Button btnClose;

	public GameObject clickSound;
	public GameObject bgSound;

	// Use this for initialization
	void Start ()
	{
		if (PlayerPrefs.GetInt ("BGSound") == 0) {
			bgSound.GetComponent<AudioSource>().volume = 1;
		} else {
			bgSound.GetComponent<AudioSource>().volume = 0;
		}
		imgLoading.gameObject.SetActive (false);
		pnResume.SetActive (false);
		txtPrice.text = PlayerPrefs.GetInt ("star") + "";

		spriteStar = ValriroUtil.getSpritePath ("Sprites/Background", "ic_star_on");	
		spriteStarOff = ValriroUtil.getSpritePath ("Sprites/Background", "ic_star_off");
		// openMap needs mMapMenu filled, and must run before AddMap so newly unlocked slots show
		// as open.
		mMapMenu = getMapMenu ();	
		openMap ();

		curChap = 0;
		getcurChap ();

		AddMap ();
		Global.showBanner ();
	}

	/// <summary>
	/// Scans backwards for the highest won level and maps it to the start of its page; a latest win
	/// at level 14 gives curChap 12 and the label "3/4". With no wins, res stays 1 and the first
	/// page is shown.
	/// </summary>
	private void getcurChap() {
		int res = 1;
		for (int i = mMapMenu.Count - 1; i >= 0; i--) {
			if (mMapMenu [i].IsWin == 1) {
				res = mMapMenu [i].Level;
				break;
			}
		}
		if (res >= 19 && res <= 21) {
			curChap = 18;
		} else if (res >= 13 && res <= 18) {
			curChap = 12;
		} else if (res >= 7 && res <= 12) {
			curChap = 6;
		}

		// Child 6 of Panel is the page label; curChap/6+1 turns 0, 6, 12, 18 into 1 to 4.
		transform.FindChild("Canvas").FindChild ("Panel").GetChild (6).GetComponent<Text> ().text = (curChap / 6) + 1 + "/4";
	}
	/// <summary>
	/// Each "levelN" entry is split into four integers: level, open flag, stars and win flag, as in
	/// "7_1_2_1". A missing or malformed entry makes the parsing throw, so the records must already
	/// be seeded, as SplashManager.InitDatabase does.
	/// </summary>
	private List<MapMenuModel> getMapMenu() {
		List<MapMenuModel> res = new List<MapMenuModel>();
		for (int i = 1; i <= 24; i++) {
			string[] splits = PlayerPrefs.GetString("level" + i).Split('_');
			MapMenuModel model = new MapMenuModel();
			model.Level = int.Parse(splits[0]);
			model.IsOpen = int.Parse(splits[1]);
			model.Star = int.Parse(splits[2]);
			model.IsWin = int.Parse(splits[3]);
			res.Add(model);
		}
		return res;
	}
	/// <summary>
	/// Unlocks at most one chapter per call: levels 7 to 12 once 1 to 6 are all won, otherwise
	/// levels 13 to 18 once 7 to 12 are all won.
	/// </summary>
	private void openMap() {
		if (mMapMenu [6].IsOpen == 0) {
			bool res = true;
			for (int i = 0; i < 6; i++) {
				if (mMapMenu [i].IsWin == 0) {
					res = false;
					break;
				}
			}
			if (res) {
				for(int i = 6; i < 12; i++){
					mMapMenu[i].IsOpen = 1;
					// Writes the record with zero stars and no win to PlayerPrefs so the unlock
					// persists.
					PlayerPrefs.SetString("level" + (i+1), (i+1) + "_1_0_0");
				}
			}
		} else if (mMapMenu [12].IsOpen == 0) {
			bool res = true;
			for (int i = 6; i < 12; i++) {
				if (mMapMenu [i].IsWin == 0) {
					res = false;
					break;
				}
			}
			if (res) {
				for(int i = 12; i < 18; i++){
					mMapMenu[i].IsOpen = 1;
					PlayerPrefs.SetString("level" + (i+1), (i+1) + "_1_0_0");
				}
			}
		}
	}
	/// <summary>
	/// Slot child 0 is the clickable level image, children 1 to 3 are stars and child 4 is the lock
	/// overlay.
	/// </summary>
	private void AddMap() {
		int count = curChap + 6;
		if (mMapMenu.Count >= count) {
			for (int i = curChap; i < count; i++) {
				Transform t = transform.FindChild ("Canvas").FindChild ("Panel").GetChild (i - curChap);
				if (mMapMenu [i].IsOpen == 0) {
					t.GetChild (0).GetComponent<Button> ().enabled = false;
					t.GetChild (4).gameObject.SetActive (true);
				} else if (mMapMenu [i].IsOpen == 1) {
					t.GetChild (0).GetComponent<Button>().enabled = true;

					// Cleared first because AddMap reruns on every page change and reuses the same
					// buttons.
					t.GetChild (0).GetComponent<Button> ().onClick.RemoveAllListeners();
					// A local copy so each lambda captures its own level key.
					string str = "level" + mMapMenu [i].Level;
					t.GetChild (0).GetComponent<Button> ().onClick.AddListener (
						() => {loadMap(str);}
					);
					t.GetChild (4).gameObject.SetActive (false);
				}
				if (mMapMenu [i].Level == 1) {
					t.GetChild (0).GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/LevelBG", "train");	
				} else if (mMapMenu [i].Level == 19) {
					t.GetChild (0).GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/LevelBG", "level10");		
				} else if (mMapMenu [i].Level == 20) {
					t.GetChild (0).GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/LevelBG", "level12");		
				} else if (mMapMenu [i].Level == 21) {
					t.GetChild (0).GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/LevelBG", "level18");		
				} else {
					t.GetChild (0).GetComponent<Image> ().sprite = ValriroUtil.getSpritePath ("Sprites/Background/LevelBG", "level" + mMapMenu [i].Level);		
				}

				t.GetChild (1).GetComponent<Image> ().sprite = spriteStarOff;
				t.GetChild (2).GetComponent<Image> ().sprite = spriteStarOff;
				t.GetChild (3).GetComponent<Image> ().sprite = spriteStarOff;
				// Stars light cumulatively; a Star value of 2 lights the first two and leaves the
				// third off.
				if (mMapMenu [i].Star >= 1) {               
					t.GetChild (1).GetComponent<Image> ().sprite = spriteStar;
					if (mMapMenu [i].Star >= 2) {                  
						t.GetChild (2).GetComponent<Image> ().sprite = spriteStar;
						if (mMapMenu [i].Star == 3) {
							t.GetChild (3).GetComponent<Image> ().sprite = spriteStar;
						}
					}
				}
			}
		} 

		if (curChap == 18) {
			transform.FindChild ("Canvas").FindChild ("Panel").GetChild (3).gameObject.SetActive(false);
			transform.FindChild ("Canvas").FindChild ("Panel").GetChild (4).gameObject.SetActive(false);
			transform.FindChild ("Canvas").FindChild ("Panel").GetChild (5).gameObject.SetActive(false);
		} else {
			transform.FindChild ("Canvas").FindChild ("Panel").GetChild (3).gameObject.SetActive(true);
			transform.FindChild ("Canvas").FindChild ("Panel").GetChild (4).gameObject.SetActive(true);
			transform.FindChild ("Canvas").FindChild ("Panel").GetChild (5).gameObject.SetActive(true);
		}
	}

	private void loadMap(string level) {
		AudioManager.PlaySound (clickSound);
		Global.Map = level;

		// A non-empty "wave" opens the resume panel; its Ok and Cancel buttons then load Tower
		// with the Global.Map set here.
		if (!PlayerPrefs.GetString("wave").Equals(string.Empty)) {
			pnResume.SetActive(true);
		} else {			
			imgLoading.gameObject.SetActive (true);
			Application.LoadLevel ("Tower");
		}
	}

	/// <summary>
	/// Pages back six levels, wrapping from the first page (0) to the last (18).
	/// </summary>
	public void clickPre() {
		AudioManager.PlaySound (clickSound);
		if (curChap > 0) {
			curChap -= 6;
		} else {
			curChap = 18;
		}
		transform.FindChild ("Canvas").FindChild ("Panel").GetChild (6).GetComponent<Text> ().text = (curChap / 6) + 1 + "/4";
		AddMap ();
	}

	public void clickNext() {
		AudioManager.PlaySound (clickSound);
		if (curChap < 18) {
			curChap += 6;
		} else {
			curChap = 0;
		}
		transform.FindChild ("Canvas").FindChild ("Panel").GetChild (6).GetComponent<Text> ().text = (curChap / 6) + 1 + "/4";
		AddMap ();
	}

	public void clickLoadStore() {
		AudioManager.PlaySound (clickSound);
		imgLoading.gameObject.SetActive (true);
		Application.LoadLevel ("Store");
	}

	public void clickLoadTower() {
		AudioManager.PlaySound (clickSound);
		imgLoading.gameObject.SetActive (true);
		Application.LoadLevel ("Tower");
	}

	public void clickLoadStart() {
		AudioManager.PlaySound (clickSound);
		imgLoading.gameObject.SetActive (true);
		Application.LoadLevel ("Start");
	}
	public void clickClose() {
		AudioManager.PlaySound (clickSound);
		pnResume.SetActive (false);
	}

	public void clickCancel() {
		AudioManager.PlaySound (clickSound);
		imgLoading.gameObject.SetActive (true);
		pnResume.SetActive (false);
		// Clears the stored "wave" before loading Tower; clickOk keeps it.
		PlayerPrefs.SetString("wave", string.Empty);
		Application.LoadLevel ("Tower");
	}

	public void clickOk() {
		AudioManager.PlaySound (clickSound);
		imgLoading.gameObject.SetActive (true);
		pnResume.SetActive (false);
		Application.LoadLevel ("Tower");
	}

	void Update() { 
		if (Input.GetKeyDown (KeyCode.Escape)) {
			clickLoadStart();
		}
	}
}
