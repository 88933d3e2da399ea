/*
 * Runs one "sky" shooting tower: it sets up or receives a TowerModel, and each frame it moves from
 * Searching to Targeting to shooting through the BunnyState field. Update picks the nearest flying
 * enemy from the shared enemy pool, LookAndShoot turns toward it and fires on a cooldown, and
 * createLevelSkill spawns pooled arrows whose count, launch pattern and sound depend on the tower
 * level. Upgrade and Upgrade2 change level, stats, star icons and price, and charge the
 * GameManager. The level path runs 1 to 10 through Upgrade, or jumps from 3 to 11 through Upgrade2
 * and then runs to 17 through Upgrade.
 */
using Assets.Scripts.Model;
using Assets.Scripts.Util;
using System.Linq;
using UnityEngine;

public class Sky : MonoBehaviour {

	public Transform ArrowSpawnPosition;
	public TowerModel mTower;
	/// <summary>
	/// Time.time of the last shot, which LookAndShoot compares with ShootWaitTime to enforce the
	/// cooldown.
	/// </summary>
	private float LastShootTime;
	private GameObject targetedEnemy;

	private Animator mAnimator;
	private BunnyState State;

	/// <summary>
	/// Last aim vector, not normalized. createSkill uses it as the launch force outside levels 7 to
	/// 10, so a farther target gives a stronger push.
	/// </summary>
	private Vector2 curDir; //for level 7-9

	/// <summary>
	/// star2 and star3 are shown by level: none at 1, 4, 7, 11 and 14; only star2 at 2, 5, 8, 12
	/// and 15; both at the other levels.
	/// </summary>
	public GameObject star2;
	public GameObject star3;

	// Use this for initialization
	private void Start() {
		// initTower runs only when setTower has not supplied a model before Start. That path
		// leaves State Inactive, so the tower does nothing until Activate is called.
		if (mTower == null) {
			initTower();
		}
		// The child named "ArrowSpawnPosition" replaces whatever the public field held.
		ArrowSpawnPosition = transform.FindChild("ArrowSpawnPosition");
	}

	private void initTower() {
		mAnimator = transform.GetComponentInChildren<Animator>();

		mTower = new TowerModel();

		mTower.Cost = Constants.SkyCost;
		mTower.Level = 1;
		// Range is stored already scaled by Global.rangeSize, and Upgrade adds scaled steps to it.
		mTower.Range = Constants.MinDistanceForSky * Global.rangeSize;
		mTower.UpdateCost = 30;
		mTower.UpdateCost2 = 90;
		mTower.Damage = Constants.SkyDamage;
		mTower.ArrowForce = Constants.SkyForce;
		mTower.ShootWaitTime = Constants.SkySpeed;
		mTower.Stype = "sky";

		State = BunnyState.Inactive;

		mTower.PosX = transform.position.x;
		mTower.PosY = transform.position.y;
		mTower.FrozenTime = 2f;
		mTower.FrozenSpeed = 0.3f;

		star2.SetActive(false);
		star3.SetActive(false);
	}

	public void setTower(TowerModel tower) {
		mTower = tower;
		star2.SetActive(false);
		star3.SetActive(false);
		mAnimator = transform.GetComponentInChildren<Animator>();
		mAnimator.SetBool("IsShoot", false);
		mAnimator.SetInteger("Level", mTower.Level);
		// Same star table as in Upgrade. Both stars are hidden first, so a restored tower never
		// keeps a stale star3.
		if (mTower.Level == 1 || mTower.Level == 4 || mTower.Level == 7 || mTower.Level == 11 || mTower.Level == 14) {
			star2.SetActive(false);
			star3.SetActive(false);
		}
		else {
			star2.SetActive(true);
			if (mTower.Level == 3 || mTower.Level == 6 || mTower.Level == 9 || mTower.Level == 10 || mTower.Level == 13 || mTower.Level == 16 || mTower.Level == 17) {
				star3.SetActive(true);
			}
		}
		Activate();
	}

	private void Update() {
		// Once the final round is over and no pooled enemy is active, the tower goes Inactive, and
		// Update then skips both branches for good.
		if (GameManager.Instance.FinalRoundFinished && ValriroUtil.isListDisable(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects))
			State = BunnyState.Inactive;

		if (State == BunnyState.Searching) {
			if (ValriroUtil.isListDisable(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects))
				return;

			// Keeps only enemies whose state lies between Flying and FlyingFrozen in the enum's
			// order, so this tower only considers enemies in that range.
			var enemies = ValriroUtil.getListActive(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects)
				.Where(x => x != null && x.GetComponent<Enemy>().mEnemy.State >= EnemyState.Flying && x.GetComponent<Enemy>().mEnemy.State <= EnemyState.FlyingFrozen);
			if (enemies.Count() > 0) {
				// Folds the list down to the enemy nearest the tower. On equal distances the later
				// element wins.
				targetedEnemy = enemies.Aggregate((current, next) => Vector2.Distance(current.transform.position, transform.position) < Vector2.Distance(next.transform.position, transform.position) ? current : next);
			}
			else {
				targetedEnemy = null;
			}

			// A target is locked only if it is in range and its position lies within x ±9·zoomSize
			// and y ±5·zoomSize. With zoomSize 1, an enemy at x = 9.5 stays unlocked.
			if (targetedEnemy != null && targetedEnemy.activeSelf && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range) {
				float x = targetedEnemy.transform.position.x;
				float y = targetedEnemy.transform.position.y;
				if (x >= -9 * Global.zoomSize && x <= 9 * Global.zoomSize && y >= -5 * Global.zoomSize && y <= 5 * Global.zoomSize)
					State = BunnyState.Targeting;
			}
		}
		else if (State == BunnyState.Targeting) {
			// Falls back to Searching when the target is gone, out of range or marked dead, and
			// resets the shoot animation.
			if (targetedEnemy != null && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range
				&& !targetedEnemy.GetComponent<Enemy>().mIsDie) {
				LookAndShoot();
			}
			else {
				if (mAnimator.GetBool("IsShoot")) {
					mAnimator.SetBool("IsShoot", false);
				}

				State = BunnyState.Searching;
			}
		}
	}

	private void LookAndShoot() {
		// Builds a rotation facing away from the enemy with world Z as the up hint. The next two
		// lines turn toward it at 500 degrees per second and then keep only the Z angle, so the
		// sprite stays flat in 2D.
		Quaternion targetRotation = Quaternion.LookRotation(transform.position - targetedEnemy.transform.position, Vector3.forward);
		transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * 500f);
		transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z);

		var dir = targetedEnemy.transform.position - transform.position;
		float angle = Vector2.Angle(transform.up, dir);
		// Fires only when transform.up is within 45° of the enemy and the cooldown has passed.
		// With ShootWaitTime 1, shots come at least one second apart.
		if (angle <= 45 && Time.time - LastShootTime > mTower.ShootWaitTime) {
			curDir = dir;
			Shoot();
			LastShootTime = Time.time;
		}
	}

	private void Shoot() {
		// Checks range and activity again, because the target can change between the angle test
		// and the shot.
		if (targetedEnemy != null && targetedEnemy.activeSelf && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range) {
			// The guard stops a second stopAni from being queued while the 0.25 s shoot animation
			// is still on.
			if (!mAnimator.GetBool("IsShoot")) {
				mAnimator.SetBool("IsShoot", true);
				Invoke("stopAni", 0.25f);
			}
			createLevelSkill();
		}
		else {
			if (mAnimator.GetBool("IsShoot")) {
				mAnimator.SetBool("IsShoot", false);
			}

			State = BunnyState.Searching;
		}
	}

	public void Activate() {
		State = BunnyState.Searching;
	}

	public void Upgrade() {
		mAnimator.SetBool("IsShoot", false);
		// Cost adds the price paid so far. The charge below uses the old UpdateCost, so it must
		// come before the switch sets the next price.
		mTower.Cost += mTower.UpdateCost;

		mTower.Level++;
		mAnimator.SetInteger("Level", mTower.Level);
		//config: 1,2,3
		if (mTower.Level == 2 || mTower.Level == 3) {
			// Damage grows by a quarter at these levels. For example, 100 becomes 125 at level 2.
			mTower.Damage += mTower.Damage / 4;
		}
		//config 4,5,6
		else if (mTower.Level >= 4 && mTower.Level <= 6) {
			mTower.Range += 0.5f * Global.rangeSize;
			mTower.Damage += mTower.Damage / 4;
			mTower.FrozenTime += 1;
		}
		//config 7,8,9,10
		else if (mTower.Level >= 7 && mTower.Level <= 9) {
			mTower.Range += 1 * Global.rangeSize;
			mTower.Damage += mTower.Damage / 3;
			mTower.FrozenSpeed = 0.5f;
			mTower.FrozenTime += 2;
		}
		else if (mTower.Level == 10) {
			mTower.Range += 3 * Global.rangeSize;
			mTower.Damage += mTower.Damage;
			mTower.FrozenSpeed = 0.7f;
			// The level 10 step doubles FrozenTime and Damage and adds three range steps.
			mTower.FrozenTime *= 2;
		}
		else if (mTower.Level == 12 || mTower.Level == 13) {
			mTower.Range += 0.5f * Global.rangeSize;
			mTower.Damage += mTower.Damage / 4;
		}
		//config 14,15,16
		else if (mTower.Level >= 14 && mTower.Level <= 16) {
			mTower.Range += 1 * Global.rangeSize;
			mTower.Damage += mTower.Damage / 3;
		}
		else if (mTower.Level == 17) {
			mTower.Range += 3 * Global.rangeSize;
			mTower.Damage += mTower.Damage;
		}

		if (mTower.Level == 1 || mTower.Level == 4 || mTower.Level == 7 || mTower.Level == 11 || mTower.Level == 14) {
			star2.SetActive(false);
			star3.SetActive(false);
		}
		else {
			star2.SetActive(true);
			if (mTower.Level == 3 || mTower.Level == 6 || mTower.Level == 9 || mTower.Level == 10 || mTower.Level == 13 || mTower.Level == 16 || mTower.Level == 17) {
				star3.SetActive(true);
			}
		}
		// Takes the price of this upgrade. The switch then sets the price of the next one. Levels
		// with no case keep the current UpdateCost.
		GameManager.Instance.AlterMoneyAvailable(-mTower.UpdateCost);
		switch (mTower.Level) {
			case 2:
				mTower.UpdateCost = 30;
				break;
			case 3:
				mTower.UpdateCost = 225;
				break;
			case 4:
				mTower.UpdateCost = 90;
				break;
			case 5:
				mTower.UpdateCost = 90;
				break;
			case 6:
				mTower.UpdateCost = 120;
				break;
			case 7:
				mTower.UpdateCost = 150;
				break;
			case 8:
				mTower.UpdateCost = 150;
				break;
			case 9:
				mTower.UpdateCost = 2200;
				break;
			case 12:
				mTower.UpdateCost = 60;
				break;
			case 13:
				mTower.UpdateCost = 160;
				break;
			case 14:
				mTower.UpdateCost = 80;
				break;
			case 15:
				mTower.UpdateCost = 80;
				break;
			case 16:
				mTower.UpdateCost = 2000;
				break;
		}
	}

	public void Upgrade2() {
		mAnimator.SetBool("IsShoot", false);
		mTower.Cost += mTower.UpdateCost2;
		// Jumps straight to level 11, the start of the second branch. It gets a half range step
		// and a quarter more damage, and both stars are hidden. The price for 11 to 12 becomes 80.
		mTower.Level = 11;
		mAnimator.SetInteger("Level", mTower.Level);
		mTower.Range += 0.5f * Global.rangeSize;
		mTower.Damage += mTower.Damage / 4;
		star2.SetActive(false);
		star3.SetActive(false);
		GameManager.Instance.AlterMoneyAvailable(-mTower.UpdateCost2);
		mTower.UpdateCost = 80;
	}

	private void createSkill(Vector3 pos) {
		// Reuses a pooled arrow, places it and tags it "Sky". The level band picks the pair of
		// numbers passed to ArrowSkill.
		var skill = ObjectPoolerManager.Instance.ArrowPooler.GetPooledObject();
		skill.transform.position = pos;
		skill.tag = "Sky";
		skill.SetActive(true);

		if (mTower.Level <= 3 && mTower.Level >= 1) {
			skill.GetComponent<ArrowSkill>().setSkill(mTower, 13);
			skill.GetComponent<ArrowSkill>().setTowerState(14);
		}
		else if (mTower.Level >= 4 && mTower.Level <= 6) {
			skill.GetComponent<ArrowSkill>().setSkill(mTower, 14);
			skill.GetComponent<ArrowSkill>().setTowerState(14);
		}
		else if (mTower.Level >= 7 && mTower.Level <= 9) {
			skill.GetComponent<ArrowSkill>().setSkill(mTower, 15);
			skill.GetComponent<ArrowSkill>().setTowerState(15);
		}
		else if (mTower.Level == 10) {
			skill.GetComponent<ArrowSkill>().setSkill(mTower, 16);
			skill.GetComponent<ArrowSkill>().setTowerState(15);
		}
		else if (mTower.Level > 10 && mTower.Level < 14) {
			skill.GetComponent<ArrowSkill>().setSkill(mTower, 17);
			skill.GetComponent<ArrowSkill>().setTowerState(13);
		}
		else if (mTower.Level > 13 && mTower.Level < 17) {
			skill.GetComponent<ArrowSkill>().setSkill(mTower, 18);
			skill.GetComponent<ArrowSkill>().setTowerState(13);
		}
		else if (mTower.Level == 17) {
			skill.GetComponent<ArrowSkill>().setSkill(mTower, 19);
			skill.GetComponent<ArrowSkill>().setTowerState(13);
		}

		// Levels 7 to 10 drop arrows straight down with a fixed force of (0, -6.5)·ArrowForce from
		// above the target. Other levels launch along the tower's rotation, pushed by curDir.
		if (mTower.Level >= 7 && mTower.Level <= 10) {
			Vector2 v = new Vector2(0f, -6.5f);
			skill.transform.eulerAngles = new Vector3(0, 0, 0);
			skill.GetComponent<Rigidbody2D>().AddForce(v * mTower.ArrowForce);
		}
		else {
			skill.transform.rotation = transform.rotation;
			skill.GetComponent<Rigidbody2D>().AddForce(curDir * mTower.ArrowForce);
		}
	}

	private void createLevelSkill() {
		Vector3 pos = new Vector3(0, 0, 0);
		// Five arrows sit at target x −2 to +2, with the centre lowest at y 6.5 and the outer ones
		// at 7.5. Level 10 adds eight more out to ±6, for 13 in all.
		if (mTower.Level >= 7 && mTower.Level <= 10) { //multi arrow
			createSkill(new Vector3(targetedEnemy.transform.position.x - 2f, 7.5f, 0));
			createSkill(new Vector3(targetedEnemy.transform.position.x - 1f, 7, 0));
			createSkill(new Vector3(targetedEnemy.transform.position.x, 6.5f, 0));
			createSkill(new Vector3(targetedEnemy.transform.position.x + 1f, 7, 0));
			createSkill(new Vector3(targetedEnemy.transform.position.x + 2f, 7.5f, 0));
			if (mTower.Level == 10) {
				createSkill(new Vector3(targetedEnemy.transform.position.x - 3f, 8f, 0));
				createSkill(new Vector3(targetedEnemy.transform.position.x + 3f, 8f, 0));
				createSkill(new Vector3(targetedEnemy.transform.position.x - 4f, 8.5f, 0));
				createSkill(new Vector3(targetedEnemy.transform.position.x + 4f, 8.5f, 0));
				createSkill(new Vector3(targetedEnemy.transform.position.x - 5f, 9, 0));
				createSkill(new Vector3(targetedEnemy.transform.position.x + 5f, 9, 0));
				createSkill(new Vector3(targetedEnemy.transform.position.x - 6f, 9.5f, 0));
				createSkill(new Vector3(targetedEnemy.transform.position.x + 6f, 9.5f, 0));
			}
		}
		else if (mTower.Level >= 4 && mTower.Level <= 6) { //multi arrow but becarefull not cross each other
			// Three arrows come from the spawn point at x offsets 0, −0.3 and +0.6.
			createSkill(ArrowSpawnPosition.position);
			pos = new Vector3(ArrowSpawnPosition.position.x - 0.3f, ArrowSpawnPosition.position.y, 0);
			createSkill(pos);
			pos.x = ArrowSpawnPosition.position.x + 0.6f;
			createSkill(pos);
		}
		else { // one arrow
			createSkill(ArrowSpawnPosition.position);
		}
		//Sounds
		if (mTower.Level <= 10) {
			AudioManager.Instance.PlayArrowFrozen();
		}
		else if (mTower.Level <= 16) {
			AudioManager.Instance.PlayArrowFlame();
		}
		else if (mTower.Level == 17) {
			AudioManager.Instance.PlayEagle();
		}
	}

	/// <summary>
	/// Invoked 0.25 s after a shot starts, to end the shoot animation.
	/// </summary>
	private void stopAni() {
		mAnimator.SetBool("IsShoot", false);
	}
}
