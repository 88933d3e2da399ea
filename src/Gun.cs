/*
 * Drives one gun tower. A per-frame state machine finds the nearest active enemy in the enemy
 * pool, turns toward it and fires pooled arrows. Two upgrade paths change the shared TowerModel
 * stats, the star markers and the next upgrade price. State goes from Inactive to Searching
 * through Activate, then to Targeting, and back to Searching when the target leaves range or dies.
 * curDir carries the aim from LookAndShoot into every createSkill call, including the delayed
 * ones.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Util;
using Assets.Scripts.Model;

public class Gun : MonoBehaviour
{
    public Transform ArrowSpawnPosition;
	public TowerModel mTower;
	private float LastShootTime;
	private GameObject targetedEnemy;
	private Animator mAnimator;
	private BunnyState State;
	/// <summary>
	/// Holds the aim offset from the tower to the target. It is set only when a shot is allowed and
	/// is read by each arrow created afterwards, including delayed ones.
	/// </summary>
	private Vector2 curDir;
	public GameObject star2, star3;
	
	void Start()
    {
		// A tower given its model through setTower before Start already has mTower, so defaults
		// are built only for a fresh tower.
		if(mTower == null){
			initTower();
		}
		
		ArrowSpawnPosition = transform.FindChild("ArrowSpawnPosition");
    }
	
	private void initTower(){
        mAnimator = transform.GetComponentInChildren<Animator>();
        mTower = new TowerModel();
		mTower.Cost = Constants.GunCost;
		mTower.Level = 1;
		mTower.Range = Constants.MinDistanceForGun * Global.rangeSize;
		mTower.UpdateCost = 15;
		mTower.Damage = Constants.GunDamage;
		mTower.ArrowForce = (int)(Constants.GunForce * Global.rangeSize);
		mTower.ShootWaitTime = Constants.GunSpeed;
		mTower.Stype = "gun";
		mTower.UpdateCost2 = 60;
		
		// A fresh tower stays Inactive until Activate is called. Update runs neither branch in
		// this state.
		State = BunnyState.Inactive;
        star2.SetActive(false);
        star3.SetActive(false);
	}
	
	public void setTower(TowerModel tower){
		
		mTower = tower;

        star2.SetActive(false);
        star3.SetActive(false);

        // The animator is fetched here too, because initTower is skipped when setTower runs before
        // Start.
        mAnimator = transform.GetComponentInChildren<Animator>();
		mAnimator.SetBool("IsShoot", false);
		mAnimator.SetInteger("Level", mTower.Level);

        // Star markers by level: none at 1, 4, 7, 11 and 14; star2 alone at 2, 5, 8, 12 and 15;
        // both at the other levels. For example, level 9 shows star2 and star3.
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
		// After the final round, once isListDisable holds for the enemy pool, the tower goes
		// Inactive and stops searching and shooting.
		if (GameManager.Instance.FinalRoundFinished && ValriroUtil.isListDisable (ObjectPoolerManager.Instance.EnemyPooler.PooledObjects)) {
			State = BunnyState.Inactive;
		}
		if(State == BunnyState.Searching){
			if(ValriroUtil.isListDisable(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects)){
				return;
			}
			List<GameObject> actorEnemies = ObjectPoolerManager.Instance.EnemyPooler.PooledObjects;
			actorEnemies = ValriroUtil.getListActive(actorEnemies);


            // Keeps the closer of each pair, so the result is the nearest active enemy. When two
            // are at equal distance, the later one wins.
            targetedEnemy = actorEnemies.Aggregate((current, next) => Vector2.Distance(current.transform.position, this.transform.position) < Vector2.Distance(next.transform.position, this.transform.position) ? current : next);
            


            if (targetedEnemy!=null && targetedEnemy.activeSelf && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range)
            {
				float xPos = targetedEnemy.transform.position.x;
				float yPos = targetedEnemy.transform.position.y;
				// Besides being in range, the enemy must lie inside the box x within ±9·zoomSize
				// and y within ±5·zoomSize before it is targeted.
				if(xPos >= -9*Global.zoomSize && xPos <= 9*Global.zoomSize && yPos >= -5*Global.zoomSize && yPos <= 5*Global.zoomSize){
					
                	State = BunnyState.Targeting;
				}
            }
            
		}else if(State == BunnyState.Targeting){
			// Targeting lasts while the enemy is in range and not marked mIsDie. Otherwise the
			// shoot flag is cleared and a new nearest enemy is sought on the next frame.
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
		// The look rotation uses Vector3.forward as up, so only the z angle matters. The turn is
		// capped at 500 degrees per second, and the x and y angles are then zeroed.
		var targetRotation = Quaternion.LookRotation(transform.position - targetedEnemy.transform.position, Vector3.forward);
		transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * 500f);
		transform.eulerAngles = new Vector3(0f, 0f, transform.eulerAngles.z);

		//Calculate direction
		Vector2 curDir2 = targetedEnemy.transform.position - transform.position;

		//Check angle
		float curAngle = Vector2.Angle(transform.up, curDir2);
		
		// Fires only when the tower's up axis is within 45 degrees of the target and more than
		// ShootWaitTime seconds have passed since the last shot.
		if(curAngle <= 45 && Time.time - LastShootTime > mTower.ShootWaitTime){
			
			this.curDir = curDir2;
			Shoot();
			LastShootTime = Time.time;
		}
	}
	
    private void Shoot()
    {
		if (targetedEnemy != null && targetedEnemy.activeSelf && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range)
        {
			// The flag is raised only when it is off, and stopAni lowers it 0.25 s later.
			if(!mAnimator.GetBool("IsShoot")){
				mAnimator.SetBool("IsShoot", true);
				Invoke("stopAni", 0.25f);
			}

            createLevelSkill();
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
		mTower.Cost += mTower.UpdateCost;
		mTower.Level++;
		mAnimator.SetInteger("Level", mTower.Level);
		
		// Each level gives one boost. Levels 2–3: damage +50% (10 becomes 15). Levels 4–6: +1
		// range. Levels 7–9: shoot wait −15%. Level 10: double damage and +3 range. Levels 12–13:
		// damage +50%. Levels 14–16: double damage and +1 range. Level 17: double damage and +3
		// range. Level 11 gets nothing here.
		if(mTower.Level == 2 || mTower.Level == 3){
			mTower.Damage += mTower.Damage/2;
		}else if(mTower.Level >= 4 && mTower.Level <= 6){
			mTower.Range += 1 * Global.rangeSize;
		}else if(mTower.Level >= 7 && mTower.Level <= 9){
			mTower.ShootWaitTime -= mTower.ShootWaitTime * 0.15f;
		}else if (mTower.Level == 10){
			mTower.Damage *= 2;
			mTower.Range += 3 * Global.rangeSize;
		}else if(mTower.Level == 12 || mTower.Level == 13){
			mTower.Damage += mTower.Damage/2;
		}else if(mTower.Level >= 14 && mTower.Level <= 16){
			mTower.Damage += mTower.Damage;
			mTower.Range += 1 * Global.rangeSize;
		}else if(mTower.Level == 17){
			mTower.Damage *= 2;
			mTower.Range += 3 * Global.rangeSize;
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

		// The price charged is the UpdateCost set by the previous upgrade. The switch below then
		// sets the price of the next one, and levels 10, 11 and 17 keep the previous value.
		GameManager.Instance.AlterMoneyAvailable(-mTower.UpdateCost);

		switch(mTower.Level){
			case 2:	mTower.UpdateCost = 15;
				break;
			case 3:	mTower.UpdateCost = 30;
				break;
			case 4: mTower.UpdateCost = 40;
				break;
			case 5:	mTower.UpdateCost = 40;
				break;
			case 6: mTower.UpdateCost = 120;
				break;
			case 7: mTower.UpdateCost = 60;
				break;
			case 8: mTower.UpdateCost = 60;
				break;
			case 9:	mTower.UpdateCost = 800;
				break;
			case 12: mTower.UpdateCost = 90;
				break;
			case 13: mTower.UpdateCost = 120;
				break;
			case 14: mTower.UpdateCost = 150;
				break;
			case 15: mTower.UpdateCost = 180;
				break;
			case 16: mTower.UpdateCost = 1040;
				break;
			default: break;
		}
	}
	
	public void Upgrade2(){

		mAnimator.SetBool("IsShoot", false);
		mTower.Cost += mTower.UpdateCost2;
		// This path jumps straight to level 11 whatever the current level. It triples damage, adds
		// 2 range and fixes the shoot wait at 3 seconds.
		mTower.Level = 11;
		mAnimator.SetInteger("Level", mTower.Level);
		mTower.Range += 2 * Global.rangeSize;
		mTower.Damage *= 3;
		mTower.ShootWaitTime = 3f;

        star2.SetActive(false);
        star3.SetActive(false);

		GameManager.Instance.AlterMoneyAvailable(-mTower.UpdateCost2);
		mTower.UpdateCost = 60;
	}

    private void createSkill()
    {
        var curArr = ObjectPoolerManager.Instance.ArrowPooler.GetPooledObject();
        curArr.transform.position = ArrowSpawnPosition.position;
        curArr.transform.rotation = transform.rotation;
        curArr.tag = "Arrow";
        // Arrow size grows with level: 1 up to level 10, 1.5 for 11–13, 2 for 14–16 and 3 at 17.
        if (mTower.Level <= 10)
        {
            curArr.transform.localScale = new Vector3(1f, 1f, 1);
        }
        else if (mTower.Level > 10 && mTower.Level < 14)
        {
            curArr.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        }
        else if (mTower.Level > 13 && mTower.Level < 17)
        {
            curArr.transform.localScale = new Vector3(2f, 2f, 1);
        }
        else if (mTower.Level == 17)
        {
            curArr.transform.localScale = new Vector3(3f, 3f, 1);
        }
        
        curArr.SetActive(true);
        curArr.GetComponent<ArrowSkill>().setSkill(mTower, 1);
        curArr.GetComponent<ArrowSkill>().setTowerState(1);
        // curDir is the raw offset and is not normalized, so the push grows with the target's
        // distance at aim time.
        curArr.GetComponent<Rigidbody2D>().AddForce(curDir * mTower.ArrowForce);
        if (mTower.Level <= 10)
        {
            AudioManager.Instance.PlayArrowSound();
        }
        else
        {
            AudioManager.Instance.PlayCanon();
        }
    }

    private void createLevelSkill()
    {
        createSkill();

        // Extra delayed arrows: one at levels 4–6, two at 7–9, four at 10 (from 0.1 to 0.4 s) and
        // none from 11 on. Each reads curDir when it fires.
        if (mTower.Level > 3 && mTower.Level < 11)
        {
            Invoke("createSkill", 0.1f);
        }

        if (mTower.Level > 6 && mTower.Level < 11)
        {
            Invoke("createSkill", 0.2f);
        }

        if (mTower.Level == 10)
        {
            Invoke("createSkill", 0.3f);
            Invoke("createSkill", 0.4f);
        }
    }
    
	private void stopAni()
    {
        mAnimator.SetBool("IsShoot", false);
    }
}
