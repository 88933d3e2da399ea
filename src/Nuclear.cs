/*
 * Drives one nuclear tower with the same Inactive, Searching and Targeting state machine as the
 * gun, but it targets only enemies whose mEnemy.State is 1–6 and launches pooled projectiles
 * tagged Bomb. Shoot only starts the animation; stopAni creates the projectiles 0.6 s later
 * through createLevelSkill. Below level 11, a projectile is nudged out slowly, steered each frame
 * by LookAndShoot, then pushed at full force toward the target by moveSkill after 2 s. From level
 * 11 on, the tower itself turns and fires volleys from ArrowSpawnPosition.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Util;
using Assets.Scripts.Model;

public class Nuclear : MonoBehaviour
{
    public Transform ArrowSpawnPosition;
	public TowerModel mTower;
	private float LastShootTime;
	private GameObject targetedEnemy;
	private Animator mAnimator;
	private BunnyState State;
	private Vector2 curDir;
	public GameObject star2, star3;
	/// <summary>
	/// These hold the latest projectiles from createSkill and createSkill2. Each new one replaces
	/// the reference, so steering and the 2 s push act only on the newest.
	/// </summary>
	private GameObject mSkill, mSkill2;
    private bool isFinish = false;

    void Start()
    {
		if(mTower == null){
			initTower();
		}
		
		ArrowSpawnPosition = transform.FindChild("ArrowSpawnPosition");
    }
	
	private void initTower(){
        mAnimator = transform.GetComponentInChildren<Animator>();
        mTower = new TowerModel();
		mTower.Cost = Constants.NuclearCost;
		mTower.Level = 1;
		mTower.Range = Constants.MinDistanceForNuclear * Global.rangeSize;
		mTower.UpdateCost = 15;
		mTower.UpdateCost2 = 75;
		mTower.Damage = Constants.NuclearDamage;
		mTower.ArrowForce = (int)(Constants.NuclearForce * Global.rangeSize);
		mTower.ShootWaitTime = Constants.NuclearSpeed;
		mTower.Stype = "nuclear";
		
		State = BunnyState.Inactive;
		
		// Only a freshly built tower records its own position in the model.
		mTower.PosX = transform.position.x;
		mTower.PosY = transform.position.y;

        star2.SetActive(false);
        star3.SetActive(false);
	}
	
	public void setTower(TowerModel tower){
		
		mTower = tower;

        star2.SetActive(false);
        star3.SetActive(false);

        mAnimator = transform.GetComponentInChildren<Animator>();
		mAnimator.SetBool("IsShoot", false);
		mAnimator.SetInteger("Level", mTower.Level);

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
		if (GameManager.Instance.FinalRoundFinished && ValriroUtil.isListDisable (ObjectPoolerManager.Instance.EnemyPooler.PooledObjects)) {
			State = BunnyState.Inactive;
		}
		
		if(State == BunnyState.Searching){
            if (ValriroUtil.isListDisable(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects))
			{
				return;
			}
            // Only active enemies whose model State is between 1 and 6 are candidates. Others are
            // never targeted.
            IEnumerable<GameObject> distanceQueue = ValriroUtil.getListActive(ObjectPoolerManager.Instance.EnemyPooler.PooledObjects).Where(x => x != null && x.GetComponent<Enemy>().mEnemy.State >= 1 && x.GetComponent<Enemy>().mEnemy.State <= 6);

            // Aggregate needs at least one element, so an empty candidate set clears the target
            // instead.
            if (distanceQueue.Count() > 0)
            {
                targetedEnemy = distanceQueue.Aggregate((current, next) => Vector2.Distance(current.transform.position, this.transform.position) < Vector2.Distance(next.transform.position, this.transform.position) ? current : next);
            }
            else
            {
                targetedEnemy = null;
            }

            if (targetedEnemy != null && targetedEnemy.activeSelf && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range)
            {
				float xPos = targetedEnemy.transform.position.x;
				float yPos = targetedEnemy.transform.position.y;
				if(xPos >= -9*Global.zoomSize && xPos <= 9*Global.zoomSize && yPos >= -5*Global.zoomSize && yPos <= 5*Global.zoomSize){
					
                	State = BunnyState.Targeting;
				}
            }
            
		}else if(State == BunnyState.Targeting){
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
		// From level 11 the tower body turns toward the target. Below that, the tower stays put
		// and the in-flight projectiles are rotated toward the target instead.
		if(mTower.Level >= 11){
			var targetRotation = Quaternion.LookRotation(transform.position - targetedEnemy.transform.position, Vector3.forward);
			transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * 500f);
			transform.eulerAngles = new Vector3(0f, 0f, transform.eulerAngles.z);
		}else{
			if(mSkill != null){
				var targetRotation = Quaternion.LookRotation(mSkill.transform.position - targetedEnemy.transform.position, Vector3.forward);
				mSkill.transform.rotation = Quaternion.RotateTowards(mSkill.transform.rotation, targetRotation, Time.deltaTime * 500f);
				mSkill.transform.eulerAngles = new Vector3(0f, 0f, mSkill.transform.eulerAngles.z);
			}

			if(mSkill2 != null){
				var targetRotation = Quaternion.LookRotation(mSkill2.transform.position - targetedEnemy.transform.position, Vector3.forward);
				mSkill2.transform.rotation = Quaternion.RotateTowards(mSkill2.transform.rotation, targetRotation, Time.deltaTime * 500f);
				mSkill2.transform.eulerAngles = new Vector3(0f, 0f, mSkill2.transform.eulerAngles.z);
			}
		}

		//Calculate direction
		curDir = targetedEnemy.transform.position - transform.position;
		
		// There is no facing check here; only ShootWaitTime gates the shot.
		if(Time.time - LastShootTime > mTower.ShootWaitTime){

			Shoot();
			LastShootTime = Time.time;
		}
	}
	
    private void Shoot()
    {
		if (targetedEnemy != null && targetedEnemy.activeSelf && Vector3.Distance(transform.position, targetedEnemy.transform.position) < mTower.Range)
        {
			// Projectiles come only from stopAni, so a shot yields a volley only when this call
			// raises the flag.
			if(!mAnimator.GetBool("IsShoot")){
				mAnimator.SetBool("IsShoot", true);
				Invoke("stopAni", 0.6f);
			}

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

		// Levels 2–3: damage +50%. Levels 4–6: double damage and +1 range. Levels 7–9: +0.5 range
		// and damage +20%. Level 10: range set to exactly 10·rangeSize and damage ×4. Levels
		// 12–13: +0.5 range and damage +1/3. Levels 15–16: shoot wait −10% and damage +50%. Level
		// 17: double damage and +2 range. Levels 11 and 14 change nothing.
		if(mTower.Level == 2 || mTower.Level == 3){
			mTower.Damage += mTower.Damage/2;
		}else if(mTower.Level >= 4 && mTower.Level <= 6){
			mTower.Damage *= 2;
			mTower.Range += 1 * Global.rangeSize;
		}else if(mTower.Level >= 7 && mTower.Level <= 9){
			mTower.Range += 0.5f * Global.rangeSize;
			mTower.Damage += mTower.Damage/5;
		}else if (mTower.Level == 10){
			mTower.Range = 10 * Global.rangeSize;
			mTower.Damage *= 4;
		}else if(mTower.Level == 12 || mTower.Level == 13){
			mTower.Range += 0.5f * Global.rangeSize;
			mTower.Damage += mTower.Damage/3;
		}else if(mTower.Level >= 15 && mTower.Level <= 16){
			mTower.ShootWaitTime -= mTower.ShootWaitTime * 0.1f;
			mTower.Damage += mTower.Damage/2;
		}else if(mTower.Level == 17){
			mTower.Damage *= 2;
			mTower.Range += 2 * Global.rangeSize;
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

		// The price charged is the UpdateCost set by the previous upgrade. The switch then sets
		// the next price, and levels 10, 11 and 17 keep the old value.
		GameManager.Instance.AlterMoneyAvailable(-mTower.UpdateCost);

		switch(mTower.Level){
			case 2:	mTower.UpdateCost = 15;
				break;
			case 3:	mTower.UpdateCost = 75;
				break;
			case 4: mTower.UpdateCost = 90;
				break;
			case 5:	mTower.UpdateCost = 90;
				break;
			case 6: mTower.UpdateCost = 720;
				break;
			case 7: mTower.UpdateCost = 150;
				break;
			case 8: mTower.UpdateCost = 150;
				break;
			case 9:	mTower.UpdateCost = 2100;
				break;
			case 12: mTower.UpdateCost = 60;
				break;
			case 13: mTower.UpdateCost = 160;
				break;
			case 14: mTower.UpdateCost = 240;
				break;
			case 15: mTower.UpdateCost = 480;
				break;
			case 16: mTower.UpdateCost = 3200;
				break;
			default: break;
		}
	}
	
	public void Upgrade2(){

		mAnimator.SetBool("IsShoot", false);
		mTower.Cost += mTower.UpdateCost2;
		mTower.Level = 11;
		mAnimator.SetInteger("Level", mTower.Level);
		// This path jumps to level 11 and resets damage to 10 rather than scaling it. Range and
		// shoot wait are left as they were.
		mTower.Damage = 10;

        // Level was just set to 11, so both stars are cleared.
        if (mTower.Level == 11){
            star2.SetActive(false);
            star3.SetActive(false);
        }

		GameManager.Instance.AlterMoneyAvailable(-mTower.UpdateCost2);
		mTower.UpdateCost = 60;
	}

    private void createSkill()
    {
        mSkill = ObjectPoolerManager.Instance.ArrowPooler.GetPooledObject();
        mSkill.tag = "Bomb";
        mSkill.SetActive(true);
        mSkill.transform.rotation = transform.rotation;

        // The second setSkill argument picks the projectile kind: 2 for levels 1–3, 3 for 4–9, 4
        // at level 10, and 5 for every other level, including 11 and up.
        if (mTower.Level <= 3 && mTower.Level >= 1)
        {
            mSkill.GetComponent<ArrowSkill>().setSkill(mTower, 2);
            mSkill.GetComponent<ArrowSkill>().setTowerState(2);
        }
        else if (mTower.Level >= 4 && mTower.Level <= 6)
        {
            mSkill.GetComponent<ArrowSkill>().setSkill(mTower, 3);
            mSkill.GetComponent<ArrowSkill>().setTowerState(3);
        }
        else if (mTower.Level >= 7 && mTower.Level <= 9)
        {
            mSkill.GetComponent<ArrowSkill>().setSkill(mTower, 3);
            mSkill.GetComponent<ArrowSkill>().setTowerState(3);
        }
        else if (mTower.Level == 10)
        {
            mSkill.GetComponent<ArrowSkill>().setSkill(mTower, 4);
            mSkill.GetComponent<ArrowSkill>().setTowerState(4);
        }
        else 
        {
            mSkill.GetComponent<ArrowSkill>().setSkill(mTower, 5);
            mSkill.GetComponent<ArrowSkill>().setTowerState(5);
        }

		// Shots at level 11 and up leave the spawn point at full ArrowForce, scaled to 2, or to 3
		// at level 17. Lower levels start at the tower centre with a push of only curDir·3 and get
		// their real push from moveSkill 2 s later.
		if(mTower.Level >= 11){
			mSkill.transform.position = ArrowSpawnPosition.position;
			if(mTower.Level == 17){
				mSkill.transform.localScale = new Vector3(3, 3, 1);
			}else{
				mSkill.transform.localScale = new Vector3(2, 2, 1);
			}
			mSkill.GetComponent<Rigidbody2D>().AddForce(curDir * mTower.ArrowForce);
        }else{
			mSkill.transform.position = transform.position;
			mSkill.GetComponent<Rigidbody2D>().AddForce(curDir * 3);
			Invoke("moveSkill", 2);
			if(mTower.Level >= 4 && mTower.Level <= 9){
                AudioManager.Instance.PlayRocketStart();
            }else if(mTower.Level == 10){
                AudioManager.Instance.PlayNuclearStart();
            }
		}
    }

    private void createSkill2()
    {
        mSkill2 = ObjectPoolerManager.Instance.ArrowPooler.GetPooledObject();
        mSkill2.transform.position = transform.position;
        mSkill2.transform.rotation = transform.rotation;
        mSkill2.tag = "Bomb";
        mSkill2.SetActive(true);

        mSkill2.GetComponent<ArrowSkill>().setSkill(mTower, 3);
        mSkill2.GetComponent<ArrowSkill>().setTowerState(3);
        mSkill2.GetComponent<Rigidbody2D>().AddForce(curDir * 3);
        Invoke("moveSkill2", 2);
    }

    private void createLevelSkill()
    {
        createSkill();

        // Volley sizes: one projectile at levels 1–6 and 10, and two at 7–9 (the second after 0.3
        // s). Levels 11–13 fire six, 0.2 s apart. Levels 14–16 fire eleven and level 17 fires
        // twenty-one, 0.1 s apart.
        if (mTower.Level >= 7 && mTower.Level <= 9)
        {
            Invoke("createSkill2", 0.3f);
        }else if(mTower.Level >= 11){
			Invoke("createSkill", 0.2f);
			Invoke("createSkill", 0.4f);
			Invoke("createSkill", 0.6f);
			Invoke("createSkill", 0.8f);
			Invoke("createSkill", 1f);
			if(mTower.Level >= 14){
				Invoke("createSkill", 0.1f);
				Invoke("createSkill", 0.3f);
				Invoke("createSkill", 0.5f);
				Invoke("createSkill", 0.7f);
				Invoke("createSkill", 0.9f);
				if(mTower.Level == 17){
					Invoke("createSkill", 1.1f);
					Invoke("createSkill", 1.2f);
					Invoke("createSkill", 1.3f);
					Invoke("createSkill", 1.4f);
					Invoke("createSkill", 1.5f);
					Invoke("createSkill", 1.6f);
					Invoke("createSkill", 1.7f);
					Invoke("createSkill", 1.8f);
					Invoke("createSkill", 1.9f);
					Invoke("createSkill", 2f);
				}
			}
			AudioManager.Instance.PlayFlame();
		}
    }
	
	private void stopAni()
    {
		// Spawning happens here, when the shoot flag is lowered 0.6 s after Shoot, so the
		// projectiles follow the animation.
		createLevelSkill();
        mAnimator.SetBool("IsShoot", false);
    }
	
	private void moveSkill(){
		// Runs 2 s after a launch below level 11. It re-aims from the projectile's current
		// position to the target's, so the push again scales with the remaining distance. It is
		// skipped if the projectile was disabled or no target remains.
		if(mSkill != null && targetedEnemy != null && mSkill.activeSelf){
			curDir = targetedEnemy.transform.position - mSkill.transform.position;
			mSkill.GetComponent<Rigidbody2D>().AddForce(curDir * mTower.ArrowForce);
            if (mTower.Level >= 1 && mTower.Level <= 3)
            {
                AudioManager.Instance.PlayBomb();
            }
            else if (mTower.Level >= 4 && mTower.Level <= 9)
            {
                AudioManager.Instance.PlayRocket();
            }
            else if (mTower.Level == 10)
            {
                AudioManager.Instance.PlayNuclear();
            }
        }
	}
	
	private void moveSkill2(){
		// Gives the second rocket of levels 7–9 the same delayed full-force push toward the
		// target's current position.
		if(mSkill2 != null && targetedEnemy != null && mSkill2.activeSelf){
			curDir = targetedEnemy.transform.position - mSkill2.transform.position;
			mSkill2.GetComponent<Rigidbody2D>().AddForce(curDir * mTower.ArrowForce);
			AudioManager.Instance.PlayRocket();
		}
	}
}
