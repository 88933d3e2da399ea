/*
 * A tower that slows and poisons enemies, run by a small state machine in Update. While Searching,
 * it picks the nearest active ground enemy from the shared enemy pool and starts Targeting only if
 * that enemy is in range and inside the screen box. While Targeting, it turns toward the enemy and
 * fires at most once per ShootWaitTime, and only when facing within 45°. Each shot reuses an arrow
 * from the shared pool and stamps it with this tower's TowerModel and a skill number derived from
 * Level; ArrowSkill passes both on to any explosion it spawns. The tower either receives a saved
 * model through setTower or builds a level-1 default in Start. A default tower stays Inactive
 * until Activate is called. Upgrade and Upgrade2 change the model in place and charge GameManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Util;
using Assets.Scripts.Model;

public class Frozen : MonoBehaviour
{
	public Transform ArrowSpawnPosition;
	/// <summary>
	/// The same object is handed to every arrow, and GunExplosion reads Damage from it at hit time,
	/// so an upgrade also changes shots already fired.
	/// </summary>
	public TowerModel mTower;
	/// <summary>
	/// Starts at 0, so the first shot may fire once Time.time exceeds ShootWaitTime.
	/// </summary>
	private float LastShootTime;
	private GameObject targetedEnemy;
	private Animator mAnimator;
	/// <summary>
	/// Inactive does nothing in Update. Searching looks for a target. Targeting keeps shooting
	/// until the target leaves range or dies.
	/// </summary>
	private BunnyState State;
	/// <summary>
	/// This is the raw vector to the enemy, not a unit vector, so createSkill's force grows with
	/// distance: an enemy 2 units away gets twice the push of one 1 unit away.
	/// </summary>
	private Vector2 curDir;
	public GameObject star2, star3;

	void Start()
	{
		// A model set through setTower before Start is kept; only a tower placed without one gets
		// the level-1 defaults.
		if(mTower == null){
			initTower();
		}

		// This replaces any inspector value. Transform.FindChild gives null when no child has that
		// exact name, and createSkill would then fail on the first shot.
		ArrowSpawnPosition = transform.FindChild("ArrowSpawnPosition");
	}

	private void initTower(){
		mAnimator = transform.GetComponentInChildren<Animator>();
		mTower = new TowerModel();
		mTower.Cost = Constants.FrozenCost;
		mTower.Level = 1;
		// Range and force scale with Global.rangeSize; the force is truncated to a whole number
		// before it is stored.
		mTower.Range = Constants.MinDistanceForFrozen * Global.rangeSize;
		// UpdateCost is the price of the next Upgrade, and UpdateCost2 the price of Upgrade2.
		mTower.UpdateCost = 20;
		mTower.UpdateCost2 = 80;
		mTower.Damage = Constants.FrozenDamage;
		mTower.ArrowForce = (int)(Constants.FrozenForce * Global.rangeSize);
		mTower.ShootWaitTime = Constants.FrozenSpeed;
		mTower.Stype = "frozen";
		mTower.FrozenSpeed = 0.3f;
		mTower.FrozenTime = 2f;

		// Both star images start hidden because level 1 shows neither.
		State = BunnyState.Inactive;
		star2.SetActive(false);
		star3.SetActive(false);
	}

	/// <summary>
	/// Restores a saved tower: sets the Animator's level, rebuilds the star images from Level, and
	/// starts searching at once.
	/// </summary>
	public void setTower(TowerModel tower){

		mTower = tower;

		star2.SetActive(false);
		star3.SetActive(false);

		mAnimator = transform.GetComponentInChildren<Animator>();
		mAnimator.SetBool("IsShoot", false);
		mAnimator.SetInteger("Level", mTower.Level);

		// Stars count the steps within a tier. Levels 1, 4, 7, 11 and 14 open a tier and show
		// neither image. Every other level shows star2, and the last step of a tier (3, 6, 9, 10,
		// 13, 16, 17) also shows star3. For example, level 5 shows star2 only.
		if (mTower.Level == 1 || mTower.Level ==4 || mTower.Level == 7 || mTower.Level == 11 || mTower.Level == 14){
			star2.SetActive(false);
			star3.SetActive(false);
		}else{
			star2.SetActive(true);

			if (mTower.Level == 3 || mTower.Level == 6 || mTower.Level == 9 || mTower.Level == 10 || mTower.Level == 13 || mTower.Level == 16 || mTower.Level == 17){
				star3.SetActive(true);
			}
		}

		Activate();
	}

	void Update()
	{
		// After the final round, once the enemy pool counts as disabled, the tower drops to
		// Inactive, and nothing in this file restarts it.
		if (GameManager.Instance.FinalRoundFinished && ValriroUtil.isListDisable (ObjectPoolerManager.Instance.EnemyPooler.PooledObjects)) {
			State = BunnyState.Inactive;
		}
		if(State == BunnyState.Searching){
			if(ValriroUtil.isListDisable(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects)){
				return;
			}
			// Only ground enemies (states 1 to 6) are slowed or poisoned.
			IEnumerable<GameObject> distanceQueue = ValriroUtil.getListActive(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects).Where(x => x != null && x.GetComponent<Enemy>().mEnemy.State >= 1 && x.GetComponent<Enemy>().mEnemy.State <= 6);

			if (distanceQueue.Count() > 0)
			{
				// Aggregate keeps the nearer enemy of each pair; on equal distances the later one
				// wins, because the comparison is strict.
				targetedEnemy = distanceQueue.Aggregate((current, next) => Vector2.Distance(current.transform.position, this.transform.position) < Vector2.Distance(next.transform.position, this.transform.position) ? current : next);
			}
			else
			{
				targetedEnemy = null;
			}

			// Only the single nearest ground enemy is tested. If it is out of range or outside the
			// ±9 by ±5 box (scaled by zoomSize), no other enemy is tried, and the search repeats
			// next frame.
			if (targetedEnemy!=null && targetedEnemy.activeSelf && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range)
			{
				float xPos = targetedEnemy.transform.position.x;
				float yPos = targetedEnemy.transform.position.y;
				if(xPos >= -9*Global.zoomSize && xPos <= 9*Global.zoomSize && yPos >= -5*Global.zoomSize && yPos <= 5*Global.zoomSize){

					State = BunnyState.Targeting;
				}
			}

		}else if(State == BunnyState.Targeting){
			// The tower stays on the same enemy while it remains in range and alive, even if a
			// nearer one arrives.
			if(targetedEnemy != null && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range && !targetedEnemy.GetComponent<Enemy>().mIsDie){
				LookAndShoot();
			}else{
				if(mAnimator.GetBool("IsShoot")){
					mAnimator.SetBool("IsShoot", false);
				}
				State = BunnyState.Searching;
			}
		}

	}

	private void LookAndShoot()
	{
		// RotateTowards turns at most 500 degrees per second. The x and y angles are then zeroed,
		// so the tower only spins in the screen plane.
		var targetRotation = Quaternion.LookRotation(transform.position - targetedEnemy.transform.position, Vector3.forward);
		transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * 500f);
		transform.eulerAngles = new Vector3(0f, 0f, transform.eulerAngles.z);

		//Calculate direction
		Vector2 curDir2 = targetedEnemy.transform.position - transform.position;

		//Check angle
		float curAngle = Vector2.Angle(transform.up, curDir2);

		// With a ShootWaitTime of 1 and a last shot at 10.0 s, the next shot can fire after 11.0
		// s, once transform.up points within 45° of the enemy.
		if(curAngle <= 45 && Time.time - LastShootTime > mTower.ShootWaitTime){

			this.curDir = curDir2;
			Shoot();
			LastShootTime = Time.time;
		}
	}

	private void Shoot()
	{
		// This repeats the range test and adds activeSelf, because a pooled enemy that was
		// deactivated keeps its position. Such a target sends the tower back to Searching instead
		// of being shot.
		if (targetedEnemy != null && targetedEnemy.activeSelf && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range)
		{
			if(!mAnimator.GetBool("IsShoot")){
				mAnimator.SetBool("IsShoot", true);
				// The shooting animation is switched off 0.25 s later. A shot that finds IsShoot
				// already set schedules no second reset.
				Invoke("stopAni", 0.25f);
			}

			createSkill();
		}else{
			if(mAnimator.GetBool("IsShoot")){
				mAnimator.SetBool("IsShoot", false);
			}
			State = BunnyState.Searching;
		}
	}

	public void Activate(){
		State = BunnyState.Searching;
	}

	public void Upgrade(){

		mAnimator.SetBool("IsShoot", false);
		// Cost grows by each price paid, so it holds the total spent on the tower.
		mTower.Cost += mTower.UpdateCost;
		mTower.Level++;
		mAnimator.SetInteger("Level", mTower.Level);
		// Every upgrade widens the range by 0.5 × rangeSize, whichever stats the level changes.
		mTower.Range += 0.5f * Global.rangeSize;

		// Levels 2-10 change the slow (FrozenSpeed) and its time; 12-17 the hit damage, and 14-17
		// also the poison per tick (FrozenDamage) and the poison time (FrozenTime).
		if(mTower.Level == 2 || mTower.Level == 3){
			mTower.FrozenTime += 2;
		}else if(mTower.Level >= 4 && mTower.Level <= 6){
			mTower.FrozenSpeed += 0.1f;
		}else if(mTower.Level >= 7 && mTower.Level <= 9){
			mTower.FrozenSpeed += 0.03f;
			mTower.FrozenTime += 2;
		}else if (mTower.Level == 10){
			mTower.FrozenSpeed = 0.8f;
			mTower.FrozenTime *= 2;
		}else if(mTower.Level == 12 || mTower.Level == 13){
			// Integer division truncates. From Upgrade2's 25, Damage goes 31 at 12, 38 at 13, 57
			// at 14, 85 at 15, 127 at 16, and 254 at 17.
			mTower.Damage += mTower.Damage/4;
		}else if(mTower.Level >= 14 && mTower.Level <= 16){
			mTower.Damage += mTower.Damage/2;
			// FrozenDamage is set to 7 on reaching level 14, then becomes 10 at 15, 15 at 16, and
			// 30 at 17.
			mTower.FrozenDamage = mTower.Level == 14 ? 7 : mTower.FrozenDamage + mTower.FrozenDamage/2;
			mTower.FrozenTime += 2;
		}else if(mTower.Level == 17){
			mTower.Damage *= 2;
			mTower.FrozenDamage *= 2;
			mTower.FrozenTime *= 2;
		}

		if (mTower.Level == 1 || mTower.Level ==4 || mTower.Level == 7 || mTower.Level == 11 || mTower.Level == 14){
			star2.SetActive(false);
			star3.SetActive(false);
		}else{
			star2.SetActive(true);

			if (mTower.Level == 3 || mTower.Level == 6 || mTower.Level == 9 || mTower.Level == 10 || mTower.Level == 13 || mTower.Level == 16 || mTower.Level == 17){
				star3.SetActive(true);
			}
		}

		// The price is charged before the switch below replaces it; swapping the two steps would
		// charge the next level's price instead.
		GameManager.Instance.AlterMoneyAvailable(-mTower.UpdateCost);

		// Sets the price of the following upgrade. Levels 10, 11 and 17 keep the previous price,
		// and level 11's price comes from Upgrade2.
		switch(mTower.Level){
			case 2:	mTower.UpdateCost = 20;
				break;
			case 3:	mTower.UpdateCost = 60;
				break;
			case 4: mTower.UpdateCost = 60;
				break;
			case 5:	mTower.UpdateCost = 60;
				break;
			case 6: mTower.UpdateCost = 240;
				break;
			case 7: mTower.UpdateCost = 100;
				break;
			case 8: mTower.UpdateCost = 100;
				break;
			case 9:	mTower.UpdateCost = 1200;
				break;
			case 12: mTower.UpdateCost = 90;
				break;
			case 13: mTower.UpdateCost = 160;
				break;
			case 14: mTower.UpdateCost = 160;
				break;
			case 15: mTower.UpdateCost = 200;
				break;
			case 16: mTower.UpdateCost = 1500;
				break;
			default: break;
		}
	}

	/// <summary>
	/// Jumps from any level to 11 with fixed Damage 25, FrozenDamage 5 and FrozenTime 6.
	/// FrozenSpeed is left as it was, and the range still grows by one step. UpdateCost2 is
	/// charged, and nothing in this file changes that price.
	/// </summary>
	public void Upgrade2(){

		mAnimator.SetBool("IsShoot", false);
		mTower.Cost += mTower.UpdateCost2;
		mTower.Level = 11;
		mAnimator.SetInteger("Level", mTower.Level);
		mTower.Range += 0.5f * Global.rangeSize;
		mTower.Damage = 25;
		mTower.FrozenDamage = 5;
		mTower.FrozenTime = 6;

		star2.SetActive(false);
		star3.SetActive(false);

		GameManager.Instance.AlterMoneyAvailable(-mTower.UpdateCost2);
		mTower.UpdateCost = 60;
	}

	private void createSkill()
	{
		// Skill look and explosion state: 6-9 slow (Frozen), 10-12 poison (Toxic).
		int skill = 12;
		// For example, level 5 gives skill 7, level 11 gives 10, and level 17 falls through to 12.
		if (mTower.Level <= 3) skill = 6;
		else if (mTower.Level <= 6) skill = 7;
		else if (mTower.Level <= 9) skill = 8;
		else if (mTower.Level == 10) skill = 9;
		else if (mTower.Level <= 13) skill = 10;
		else if (mTower.Level <= 16) skill = 11;

		var curArr = ObjectPoolerManager.Instance.ArrowPooler.GetPooledObject();
		curArr.transform.position = ArrowSpawnPosition.position;
		curArr.transform.rotation = transform.rotation;
		curArr.transform.localScale = new Vector3(1f, 1f, 1);
		// The arrow pool is shared, so the tag, scale and skill are written again on every reuse.
		curArr.tag = "Frozen";
		// The arrow is activated before setup, so ArrowSkill.OnEnable restarts its 5-second
		// lifetime and the Animator is running when Skill is set.
		curArr.SetActive(true);
		curArr.GetComponent<ArrowSkill>().setSkill(mTower, skill);
		// The same number serves as the explosion state that the arrow hands on when it hits.
		curArr.GetComponent<ArrowSkill>().setTowerState(skill);
		// The force is applied once. ArrowSkill.Disable zeroes the velocity when an arrow returns
		// to the pool, so each reuse starts at rest.
		curArr.GetComponent<Rigidbody2D>().AddForce(curDir * mTower.ArrowForce);
		AudioManager.Instance.PlayArrowFrozen();
	}

	private void stopAni()
	{
		mAnimator.SetBool("IsShoot", false);
	}
}
