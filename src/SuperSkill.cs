/*
 * Fires a two-volley arrow barrage that sweeps leftward across the map, paid for with stars saved
 * in PlayerPrefs. The static isFirstTime flag makes the first use of each run free. The barrage is
 * sized by mState, which is 1 on the train map and levels 1 to 6 and 2 on other maps.
 * createLevelSkill builds the tower model, spawns the first volley, and schedules createLevel2 for
 * the second volley.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Model;
using Assets.Scripts.Util;

public class SuperSkill : MonoBehaviour {
	public TowerModel mTower;
	public Text txtStar;
	public Image imgFinishPrice;
	/// <summary>
	/// Static, so it is shared by every SuperSkill and lasts across scene instances. While it is
	/// true the price image is hidden.
	/// </summary>
	public static bool isFirstTime;
	private int mState;

	private void Start() {
		if (isFirstTime) {
			imgFinishPrice.gameObject.SetActive(false);
		}
		else {
			imgFinishPrice.gameObject.SetActive(true);
		}
		txtStar.text = PlayerPrefs.GetInt("star") + string.Empty;
	}

	private void initTower() {
		if (Global.Map.Equals("train") || Global.Map.Equals("level1") || Global.Map.Equals("level2") || Global.Map.Equals("level3") || Global.Map.Equals("level4") || Global.Map.Equals("level5") || Global.Map.Equals("level6")) {
			mState = 1;
		}
		else {
			mState = 2;
		}

		mTower = new TowerModel();

		mTower.Cost = Constants.GunCost;
		mTower.Level = 1;
		mTower.Range = Constants.MinDistanceForSky;
		mTower.UpdateCost = Constants.GunUpdate;
		mTower.Damage = 500000;
		// mState scales both the push and the spawn positions. For example, on map level7 the
		// force factor is 120 and the first arrow spawns at x 16.
		mTower.ArrowForce = 60.0f * mState;
		mTower.ShootWaitTime = 2.5f;
		mTower.Stype = "FinishSkill";
	}

	private void createSkill(Vector3 pos) {
		var skill = ObjectPoolerManager.Instance.ArrowPooler.GetPooledObject();
		skill.GetComponent<BoxCollider2D>().size = new Vector2(3.0f, 0.5f);
		skill.transform.position = pos;
		skill.tag = mTower.Stype;
		skill.SetActive(true);
		skill.GetComponent<ArrowSkill>().setSkill(mTower, 20);
		skill.GetComponent<ArrowSkill>().setTowerState(13);
		// Each arrow is rotated 90° and pushed left by −10·ArrowForce.
		Vector2 v = new Vector2(-10f, 0f);
		skill.transform.eulerAngles = new Vector3(0, 0, 90);        
		skill.GetComponent<Rigidbody2D>().AddForce(v * mTower.ArrowForce);
	}

	public void createLevelSkill() {
		// Fires free the first time. After that it needs at least 20 saved stars, and below that
		// only the error sound plays.
		if (isFirstTime || (!isFirstTime && PlayerPrefs.GetInt("star") >= 20)) {
			initTower();
			createSkill(new Vector3(8f * mState, 0, 0));
			createSkill(new Vector3(9f * mState, -2f * mState, 0));
			createSkill(new Vector3(9f * mState, 2f * mState, 0));
			createSkill(new Vector3(10f * mState, -4f * mState, 0));
			createSkill(new Vector3(10f * mState, 4f * mState, 0));
			createSkill(new Vector3(11f * mState, -6f * mState, 0));
			createSkill(new Vector3(11f * mState, 6f * mState, 0));
			// The second volley fills the gaps between the first volley's seven arrows, 0.5·mState
			// seconds later.
			Invoke("createLevel2", 0.5f * mState);
			AudioManager.Instance.PlayArrowSound();
		}
		if (isFirstTime) {
			isFirstTime = false;
			imgFinishPrice.gameObject.SetActive(true);
		}
		else {
			if (PlayerPrefs.GetInt("star") >= 20) {
				// The lowered count is shown in both cases, but it is not written to PlayerPrefs
				// on the train map.
				int star = PlayerPrefs.GetInt("star") - 10;
				txtStar.text = star + string.Empty;
				if (!Global.Map.Equals("train")) {
					PlayerPrefs.SetInt("star", star);
				}
			}
			else {
				AudioManager.Instance.PlayBuildError();
			}
		}
	}

	private void createLevel2() {
		createSkill(new Vector3(8.5f * mState, -1f * mState, 0));
		createSkill(new Vector3(8.5f * mState, 1f * mState, 0));
		createSkill(new Vector3(9.5f * mState, -3f * mState, 0));
		createSkill(new Vector3(9.5f * mState, 3f * mState, 0));
		createSkill(new Vector3(10.5f * mState, -5f * mState, 0));
		createSkill(new Vector3(10.5f * mState, 5f * mState, 0));
	}
}
