/*
 * Spawns the sell and upgrade option objects around a tower, scaled to its range, and removes them
 * again when destroyed. setTower must be called before Start, because Start reads mTower.
 */
using UnityEngine;
using Assets.Scripts.Model;
using System;

public class TowerOptions : MonoBehaviour {
	private TowerModel mTower;

	private GameObject mCell;
	public GameObject TowerOptionPrefab;
	private GameObject mUpdate;
	private GameObject mUpdate2;

    void Start () {
		// Scale is Range divided by 1.6. A range of 3.2 gives a scale of 2.
		transform.localScale = new Vector3(mTower.Range / 1.6f, mTower.Range / 1.6f, 0);
		initTowerOption();
	}

	private void initTowerOption() {
		// The tag is set on the prefab before each Instantiate, so every clone carries its own
		// option tag.
		TowerOptionPrefab.transform.tag = "toSell";
		mCell = Instantiate(TowerOptionPrefab, new Vector3(transform.position.x, transform.position.y - 1f, -1), Quaternion.identity) as GameObject;
		mCell.GetComponent<TowerOption>().setData(mTower, "toSell");
        // At level 3 there are two upgrade choices, placed left and right above the tower. Levels
        // 10 and 17 get only the sell option.
        if (mTower.Level == 3) {
            TowerOptionPrefab.transform.tag = "toUpdate1";
            mUpdate = Instantiate(TowerOptionPrefab, new Vector3(transform.position.x - 2f, transform.position.y + 2f, -1), Quaternion.identity) as GameObject;
            mUpdate.GetComponent<TowerOption>().setData(mTower, "toUpdate1");
            TowerOptionPrefab.transform.tag = "toUpdate2";
            mUpdate2 = Instantiate(TowerOptionPrefab, new Vector3(transform.position.x + 2f, transform.position.y + 2f, -1), Quaternion.identity) as GameObject;
            mUpdate2.GetComponent<TowerOption>().setData(mTower, "toUpdate2");
        }
        else if (mTower.Level != 10 && mTower.Level != 17) {
            TowerOptionPrefab.transform.tag = "toUpdate1";
            mUpdate = Instantiate(TowerOptionPrefab, new Vector3(transform.position.x, transform.position.y + 2f, -1), Quaternion.identity) as GameObject;
            mUpdate.GetComponent<TowerOption>().setData(mTower, "toUpdate1");
        }
	}

	private void OnDestroy() {
		Destroy(mCell);
		Destroy(mUpdate);
		if (mUpdate2 != null) {
			Destroy(mUpdate2);
		}
	}

	public void setTower(TowerModel tower) {
		mTower = tower;
	}
}
