using Assets.Scripts.Model;
using Assets.Scripts.Util;
using UnityEngine;

// A pooled projectile: it carries its tower and the state its hit leaves behind.
public class ArrowSkill : MonoBehaviour {

	public GameObject ExplosionPrefab;
	private TowerModel mTower;
	private int mState;
	private float startTime;

	void OnEnable () {
		startTime = Time.time;
	}

	void Update () {
		// A projectile that hits nothing goes back to the pool once off the map or after 5 s.
		Vector3 pos = transform.position;
		if (Mathf.Abs(pos.x) > 13 * Global.zoomSize || Mathf.Abs(pos.y) > 11 * Global.zoomSize || Time.time - startTime > 5f) {
			Disable();
		}
	}

	public void setSkill (TowerModel tower, int skill) {
		mTower = tower;
		GetComponent<Animator>().SetInteger("Skill", skill);
	}

	public void setTowerState (int state) {
		mState = state;
	}

	public TowerModel getTower () {
		return mTower;
	}

	public void setExplosion (Vector3 position) {
		GameObject explosion = Instantiate(ExplosionPrefab, position, Quaternion.identity) as GameObject;
		explosion.GetComponent<GunExplosion>().setData(mState, mTower);
	}

	public void Disable () {
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		gameObject.SetActive(false);
	}
}
