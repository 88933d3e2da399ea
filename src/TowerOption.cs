/*
 * Shows one clickable option icon near a tower, for selling or for one of two upgrades, with its
 * cost drawn by OnGUI. setData must run before Start, because Start puts spriteIcon on the
 * renderer and invisible reads mTower and mState. getSprite builds a sprite name from the tower
 * type and current level. invisible either dims the option or gives it a trigger collider.
 */
using UnityEngine;
using Assets.Scripts.Model;
using Assets.Scripts.Util;

public class TowerOption : MonoBehaviour {
	private Camera mainCamera;
	private TowerModel mTower;
	private string mState;
	private Sprite spriteIcon;

	private string mCost; //to show cost of tower_option

	//show text cost
	private GUIStyle TextStyle;
	private Vector2 TextSize; 
	private Vector3 location;

    void Start () {
		mainCamera = Camera.main;
		this.GetComponent<SpriteRenderer>().sprite = spriteIcon;

		invisible();

		TextStyle = new GUIStyle();
		TextStyle.alignment = TextAnchor.UpperLeft;
		TextStyle.normal.textColor = Color.black;
		TextStyle.fontSize = 20;

		// The label's screen position comes from the child "TextPos". OnGUI recomputes it each
		// frame so the label follows camera moves.
		location = mainCamera.WorldToScreenPoint(transform.FindChild("TextPos").position);
	}

	void OnGUI() {
		location = mainCamera.WorldToScreenPoint(transform.FindChild("TextPos").position);
		// GUI space has y at the top, so the screen y is flipped with Screen.height minus y.
		GUI.Label(new Rect(location.x, Screen.height - location.y, 75 * TextSize.x, 30 * TextSize.y), mCost, TextStyle);
	}

	public void setData(TowerModel tower, string state) {
		mTower = tower;
		mState = state;

		if (mState.Equals("toSell")) {
			// The sell price is two thirds of the total Cost, using the integer result. A Cost of
			// 90 shows 60.
			mCost = (mTower.Cost*2/3) + string.Empty;
			spriteIcon = ValriroUtil.getSpritePath("Sprites/Tower", "icon_sell");
		}
		else if (mState.Equals("toUpdate1")) {
			mCost = mTower.UpdateCost + string.Empty;
			spriteIcon = getSprite(1);
		}
		else if (mState.Equals("toUpdate2")) {
			mCost = mTower.UpdateCost2 + string.Empty;
			spriteIcon = getSprite(2);
		}
	}

	private Sprite getSprite(int type) {
		string spriteName = mTower.Stype;
		// The icon names the level reached after upgrading. A sky tower at level 3 with type 1
		// gives "sky_4_1_1", and with type 2 gives "sky_4_2_1". The "frozen" type swaps in the
		// name "Frozen" and uses shorter suffixes.
		switch (mTower.Stype) {
			case "frozen":
				spriteName = "Frozen";
				if (mTower.Level >= 1 && mTower.Level <= 2) {
					spriteName += "_1";
				}
				else if (mTower.Level >= 3 && mTower.Level <= 5) {
					if (type == 1) {
						spriteName += "_4_1";
					}
					else {
						spriteName += "_4_2";
					}
				}
				else if (mTower.Level >= 6 && mTower.Level <= 8) {
					spriteName += "_7_1";
				}
				else if (mTower.Level == 9) {
					spriteName += "_10_1";
				}
				else if (mTower.Level >= 11 && mTower.Level <= 12) {
					spriteName += "_4_2";
				}
				else if (mTower.Level >= 13 && mTower.Level <= 15) {
					spriteName += "_7_2";
				}
				else if (mTower.Level == 16) {
					spriteName += "_10_2";
				}
				break;
			case "sky":
				if (mTower.Level >= 1 && mTower.Level <= 2) {
					spriteName += "_1_1";
				}
				else if (mTower.Level >= 3 && mTower.Level <= 5) {
					if (type == 1) {
						spriteName += "_4_1_1";
					}
					else {
						spriteName += "_4_2_1";
					}
				}
				else if (mTower.Level >= 6 && mTower.Level <= 8) {
					spriteName += "_7_1";
				}
				else if (mTower.Level == 9) {
					spriteName += "_10_1";
				}
				else if (mTower.Level >= 11 && mTower.Level <= 12) {
					spriteName += "_4_2_1";
				}
				else if (mTower.Level >= 13 && mTower.Level <= 15) {
					spriteName += "_7_2_1";
				}
				else if (mTower.Level == 16) {
					spriteName += "_10_2_1";
				}
				break;
			default:
				if (mTower.Level >= 1 && mTower.Level <= 2) {
					spriteName += "_1_1";
				}
				else if (mTower.Level >= 3 && mTower.Level <= 5) {
					if (type == 1) {
						spriteName += "_4_1_1";
					}
					else {
						spriteName += "_4_2_1";
					}
				}
				else if (mTower.Level >= 6 && mTower.Level <= 8) {
					spriteName += "_7_1_1";
				}
				else if (mTower.Level == 9) {
					spriteName += "_10_1_1";
				}
				else if (mTower.Level >= 11 && mTower.Level <= 12) {
					spriteName += "_4_2_1";
				}
				else if (mTower.Level >= 13 && mTower.Level <= 15) {
					spriteName += "_7_2_1";
				}
				else if (mTower.Level == 16) {
					spriteName += "_10_2_1";
				}
				break;
		}
		return ValriroUtil.getSpritePath("Sprites/Tower", spriteName);
	}

	private void invisible() {
		string skillKey = mTower.Stype;
		// Reads the unlock value stored under the tower type plus "1". The second-branch key, type
		// plus "2", is used from level 11 on, or for the branch choice at level 3.
		int visibleLock = PlayerPrefs.GetInt(skillKey + "1");
		
		if (mTower.Level >= 11 || (mState.Equals("toUpdate2") && mTower.Level == 3)) {
			visibleLock = PlayerPrefs.GetInt(skillKey + "2");
		}

		// When the saved value is at or below the current level, the option is dimmed with 0.3 and
		// gets no collider. Sell options and the train map always take the else branch.
		if (visibleLock <= mTower.Level && !mState.Equals("toSell") && !Global.Map.Equals("train")) {
			ValriroUtil.visibleSprite(transform, 0.3f);
			ValriroUtil.visibleSprite(transform.FindChild("IconTowerOption"), 0.3f);
		}
		else {
			gameObject.AddComponent<BoxCollider2D>();
			gameObject.GetComponent<BoxCollider2D>().isTrigger = true;
			// The label size follows the icon's scale. It is only set here, so for dimmed options
			// it stays zero.
			TextSize = transform.FindChild("IconTowerOption").localScale;
		}
	}
}
