/*
 * Drives one reusable enemy object. OnEnable resets it from its EnemyModel and picks a waypoint
 * list. Update walks it along that list and costs a life at the end. Trigger hits from projectiles
 * and explosions lower its health, slow it or start poison ticks, and the health bar child is
 * scaled to the remaining fraction. A kill pays SellCost and plays the death animation; a second
 * later RemoveAndDestroy deactivates the object, resets mEnemy and raises EnemyKilled. OnEnable
 * reads Health, Speed, State and Waypoints from mEnemy, so these must be set before the object is
 * activated.
 */
using Assets.Scripts.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour {

	public EnemyModel mEnemy;

	private Transform newHealth;
	private Transform newHealthEmpty;
	private Transform stune;
	private Transform toxic;
	private GameObject txtScorePlus;
	private GameObject deathSound;
	private GameObject DeathSoundSky;

	/// <summary>
	/// Set on a kill or on reaching the end; it stops movement, further hits and a second payout.
	/// </summary>
	public bool mIsDie;
    private int nextWaypointIndex;
	/// <summary>
	/// Health at activation, used as the denominator for the bar scale.
	/// </summary>
	private int FullHealth;

	private Animator mAnimator;
	
	private List<Transform> mWaypoints;

	/// <summary>
	/// Unslowed speed. mEnemy.Speed equals it only while no slow is active, which keeps slows from
	/// stacking.
	/// </summary>
	private float curSpeed;
	/// <summary>
	/// Time of the latest frozen hit; the slow ends FrozenTime seconds later.
	/// </summary>
	private float LastStune;
    
    private TowerModel mTowerFrozen;
    private TowerModel mTowerToxic;
    private float LastToxic;

	void Awake () {
		mEnemy = new EnemyModel();
		
		newHealth = transform.Find("HeathLive");
		newHealthEmpty = transform.Find("HeathEmpty");
		stune = transform.FindChild ("Stune");
        toxic = transform.FindChild("Toxic");

        deathSound = GameObject.Find("DeathSound");
        DeathSoundSky = GameObject.Find("DeathSoundSky");
        txtScorePlus = GameObject.Find ("txtScorePlus");
		mAnimator = GetComponentInChildren<Animator> ();
	}

	void OnEnable () {
		newHealth.localScale = new Vector3 (1f, 1f, -0.1f);
		newHealthEmpty.localScale = new Vector3 (1f, 1f, -0.1f);
        LastToxic = 0;
        LastStune = 0;
		nextWaypointIndex = 0;
		mIsDie = false;
		FullHealth = mEnemy.Health;
		mAnimator.SetInteger ("State", mEnemy.State);
		// Waypoints 3 selects Skypoints, 1 selects Waypoints and 2 selects Waypoints2; any other
		// value leaves mWaypoints as it was.
		if(mEnemy.Waypoints == 3){
			mWaypoints = GameManager.Instance.Skypoints;
		}
		else if(mEnemy.Waypoints == 1){
			mWaypoints = GameManager.Instance.Waypoints;
		}
		else if(mEnemy.Waypoints == 2){
			mWaypoints = GameManager.Instance.Waypoints2;
		}
		curSpeed = mEnemy.Speed;
		stune.localScale = Vector3.zero;
        toxic.localScale = Vector3.zero;
		Invoke ("updattePolygon", 0.5f);

		playSound ();
	}

	void updattePolygon () {

		Vector2 myCollider = gameObject.GetComponent<SpriteRenderer>().bounds.size;
		// The box takes the full sprite width and a third of its height, raised by half that
		// height; e.g. a 1.2 x 1.5 sprite gets a 1.2 x 0.5 box centred 0.25 up.
		myCollider.y = myCollider.y/3f;
		GetComponent<BoxCollider2D> ().size = myCollider;

		myCollider = new Vector2(0,myCollider.y/2f);
		GetComponent<BoxCollider2D> ().center = myCollider;

		Vector3 myCollider2 = transform.renderer.bounds.size;
		float x = 0;
		// Yaw 0 puts the bar half its width left of centre; the 180-degree yaw set in Update puts
		// it to the right.
		if (transform.eulerAngles.y == 0) {
			x = transform.position.x - newHealthEmpty.renderer.bounds.size.x/2f;
		} else {
			x = transform.position.x + newHealthEmpty.renderer.bounds.size.x/2f;
		}
		myCollider2 = new Vector3(x,transform.position.y-0.1f,-0.1f);
		newHealth.position = myCollider2;
		newHealthEmpty.position = myCollider2;

	}

	void playSound(){
		switch (mEnemy.State) {
		case 1:
			AudioManager.Instance.PlayRunning ();
			break;
		case 2:
			AudioManager.Instance.PlayHorse ();
			break;
		case 3:
			AudioManager.Instance.PlayBicycle ();
			break;
		case 4:
			AudioManager.Instance.PlayMotorbike ();
			break;
		case 5:
			AudioManager.Instance.PlayTank ();
			break;
		case 6:
			AudioManager.Instance.PlayLonely ();
			break;
		case 7:
			AudioManager.Instance.PlayHelicopter ();
			break;
		case 8:
			AudioManager.Instance.PlayAirPlane ();
			break;
		case 9:
			AudioManager.Instance.PlayHelicopter2 ();
			break;
		}
	}
		
	// Update is called once per frame
	void Update () {
		// Check the distance between the enemy and the next waypoint.
		if (Vector2.Distance(transform.position, mWaypoints[nextWaypointIndex].position) < 0.01f) {
			
			// Check if the enemy hit the last waypoint.
			if (nextWaypointIndex == mWaypoints.Count - 1 ) {
				// mIsDie is set here so the movement below is skipped and RemoveEnemy can never
				// pay SellCost.
				GameManager.Instance.Lives--;
				GameManager.Instance.resetTower ();
				AudioManager.Instance.PlayWarning();
				mIsDie = true;
				RemoveAndDestroy();
			} 
			
			else {
				nextWaypointIndex++;
				// The yaw from LookAt is overwritten with 0 or 180, so the sprite only flips; e.g.
				// a next waypoint at a smaller x gives 180.
				transform.LookAt(mWaypoints[nextWaypointIndex].position,-Vector3.forward);
				if ( (transform.position - mWaypoints[nextWaypointIndex].position).x > 0) {
					transform.eulerAngles = new Vector3 (0, 180,0);
				}
				else {
					transform.eulerAngles = new Vector3 (0, 0,0);
				}
			}
		}
		
		// MoveTowards never overshoots, so the enemy lands on each waypoint and the 0.01 check
		// above fires.
		if(!mIsDie){
            // Move the enemy towards the next waypoint.
            transform.position = Vector2.MoveTowards(transform.position, mWaypoints[nextWaypointIndex].position,
                Time.deltaTime * mEnemy.Speed);

            //time return speed
		if(mTowerFrozen != null && ! stune.Equals(Vector3.zero) && Time.time - LastStune > mTowerFrozen.FrozenTime) {
				// Each new frozen hit resets LastStune, which extends the slow.
				stune.localScale = Vector3.zero;
				mEnemy.Speed = curSpeed;
			}
            //time return toxic
            if (mTowerToxic != null && !toxic.Equals(Vector3.zero) && Time.time - LastToxic > mTowerToxic.FrozenTime)
            {
                // Hiding the indicator also ends the enemyIsToxic loop.
                toxic.localScale = Vector3.zero;
            }
		}
	}

	void OnTriggerEnter2D( Collider2D col) {
		if (!mIsDie) {
			GameObject target = col.gameObject;
			// Arrow and FinishSkill hit every state, Bomb and Frozen only states up to 6, and Sky
			// only states 7 and above.
			if (target.tag == "Arrow" || target.tag == "FinishSkill" || (target.tag == "Bomb" && mEnemy.State <= 6) || (target.tag == "Frozen" && mEnemy.State <= 6) || (target.tag == "Sky" && mEnemy.State >= EnemyState.Flying)) {
				int damage = target.GetComponent<ArrowSkill> ().getTower ().Damage;
				target.GetComponent<ArrowSkill> ().setExplosion (transform.position);

				// FinishSkill, and Sky from towers of level 11 or higher, stay active after the
				// hit; every other projectile is disabled.
				if ((target.tag == "Sky" && target.GetComponent<ArrowSkill> ().getTower ().Level >= 11)
					|| target.tag == "FinishSkill") {
				} else {
					target.GetComponent<ArrowSkill> ().Disable ();
				}
				// Bomb hits subtract no health in this branch.
				if(target.tag != "Bomb") {
					mEnemy.Health -= damage;
				}

				if (mEnemy.Health > 0) {
					// E.g. 30 of 120 health scales the bar to 0.25.
					float scaleX = (float)mEnemy.Health / FullHealth;
					newHealth.transform.localScale = new Vector3 (scaleX, 1f, -0.1f);
				} else {
					RemoveEnemy ();
				}
			} else if (target.tag == "Explosion") {
				// For states up to 6, explosion states 2–5 deal damage, 6–9 slow and 10–12 poison;
				// for states 7 and above only 14 and 15 slow.
				int n = target.GetComponent<GunExplosion> ().getState();
				if (mEnemy.State <= 6) {
					if (n == 2 || n == 3 || n == 4 || n == 5) {
						int damage = target.GetComponent<GunExplosion> ().getDamage();
						mEnemy.Health -= damage;
						if (mEnemy.Health > 0) {
							float scaleX = (float)mEnemy.Health / FullHealth;
							newHealth.localScale = new Vector3 (scaleX, 1f, -0.1f);
						} else {
							RemoveEnemy ();
						}
					} else if (n >= 6 && n <= 9) {
						mTowerFrozen = target.GetComponent<GunExplosion> ().getTower();
						LastStune = Time.time;
						stune.localScale = new Vector3 (1f, 1f, 1f);
						// The slow applies only when unslowed; e.g. speed 2 with FrozenSpeed 0.4
						// drops to 1.2, and further hits only refresh the timer.
						if (curSpeed == mEnemy.Speed) {
							mEnemy.Speed -= mEnemy.Speed * mTowerFrozen.FrozenSpeed;
						} 
					} else if (n >= 10 && n <= 12) {
                        mTowerToxic = target.GetComponent<GunExplosion>().getTower();
                        LastToxic = Time.time;
                        // Only the first toxic hit starts the ticks. Later hits refresh LastToxic
                        // and mTowerToxic, but the running loop keeps the first tower's
                        // FrozenDamage.
                        if (toxic.localScale.Equals(Vector3.zero))
                        {
                            toxic.localScale = new Vector3(1f, 1f, 1f);
                            StartCoroutine(enemyIsToxic(mTowerToxic));
                        }
                    }
				} else if (mEnemy.State >= EnemyState.Flying) {
					if (n == 14 || n == 15) {
						mTowerFrozen = target.GetComponent<GunExplosion> ().getTower();
						LastStune = Time.time;
						stune.localScale = new Vector3 (1f, 1f, 1f);
						if (curSpeed == mEnemy.Speed) {
							if(n == 14){
								mEnemy.Speed -= mEnemy.Speed * mTowerFrozen.FrozenSpeed;
							}
							else if(n ==15){
								mEnemy.Speed -= mEnemy.Speed * mTowerFrozen.FrozenSpeed;
							}
						} 
					} 
				}
			}
		}
	}
	
    /// <summary>
    /// Subtracts FrozenDamage every 0.5 s while the indicator shows. Once health is 0 or below, the
    /// same tick calls RemoveEnemy. The loop stops when the indicator is hidden or the object is
    /// deactivated.
    /// </summary>
    IEnumerator enemyIsToxic (TowerModel tower){
		while (toxic.localScale != Vector3.zero) {
			if (mEnemy.Health > 0) {
				mEnemy.Health -= tower.FrozenDamage;
                float scaleX = (float)mEnemy.Health / FullHealth;
                newHealth.transform.localScale = new Vector3 (scaleX, 1f, -0.1f);
            }
            if (mEnemy.Health <= 0) {
				RemoveEnemy ();
			}
			yield return new WaitForSeconds (0.5f);
		}
	}

	private void RemoveEnemy () {
		// The guard pays out once, even if a hit and a poison tick both find health at or below 0.
		if (mEnemy.Health <= 0 && !mIsDie) {
			GameManager.Instance.AlterMoneyAvailable (mEnemy.SellCost);
			txtScorePlus.GetComponent<Text> ().text = "+"+mEnemy.SellCost;
			newHealth.localScale = new Vector3 (0f, 1f, -0.1f);
			newHealthEmpty.localScale = new Vector3 (0f, 1f, -0.1f);
			mIsDie = true;
			mAnimator.SetBool ("IsDie", mIsDie);
			mAnimator.SetInteger ("State", 0);
			// The object stays visible for 1 s with IsDie set before it is deactivated.
			Invoke ("RemoveAndDestroy", 1f);

            // Death sounds play only while MusicSound is 0; states 7–9 use the sky sound.
            if (PlayerPrefs.GetInt("MusicSound") == 0)
            {
                if (mEnemy.State >= EnemyState.Flying && mEnemy.State <= EnemyState.FlyingFrozen)
                {
                    AudioManager.PlaySound(DeathSoundSky);
                }
                else
                {
                    AudioManager.PlaySound(deathSound);
                }
            }
        }
	}
	
	private void RemoveAndDestroy()
	{
        // A fresh model keeps the old health and slowed speed from carrying into the next
        // activation.
        mEnemy = new EnemyModel();
		txtScorePlus.GetComponent<Text> ().text = string.Empty;
		gameObject.SetActive (false);
		if (EnemyKilled != null) {
			EnemyKilled (this, EventArgs.Empty);
		}
	}

	public event EventHandler EnemyKilled;

}
