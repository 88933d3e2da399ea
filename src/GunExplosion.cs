using Assets.Scripts.Model;
using UnityEngine;

// The area a projectile leaves where it hits; Enemy reads its state and tower.
public class GunExplosion : MonoBehaviour {

	private int mState;
	private TowerModel mTower;

	void Start () {
		Invoke("remove", 0.3f);
	}

	public void setData (int state, TowerModel tower) {
		mState = state;
		mTower = tower;
	}

	public int getState () {
		return mState;
	}

	public int getDamage () {
		return mTower.Damage;
	}

	public TowerModel getTower () {
		return mTower;
	}

	private void remove () {
		Destroy(gameObject);
	}
}
