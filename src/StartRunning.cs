/*
 * Animates the title screen. The runner paces between x = -12 and 12 like MapMenuRunning, while
 * mGun is thrown with a random force. Once above y = 6, it is reset, hidden and thrown again two
 * seconds later.
 */
using UnityEngine;

public class StartRunning : MonoBehaviour
{
	private Animator mAnimator;
	private Vector2 fPos;
	public GameObject mGun;
	private Vector3 curPos;
	public GameObject fAudio;

	void Start() {
		mAnimator = transform.GetComponent<Animator> ();
		mAnimator.SetInteger ("State", 3);
		fPos = new Vector2 (-12f, -4.7f);

		curPos = mGun.transform.position; 
		createSkill ();
	}

	void Update() {		
		transform.position = Vector2.MoveTowards (transform.position, fPos, Time.deltaTime * 2f);
		if(transform.position.x > 11f && fPos.x == 12f) {
			fPos.x = -12f;
			transform.eulerAngles = new Vector3(0f, -180f, 0f);
		} else if(transform.position.x < -11f && fPos.x == -12f) {
			fPos.x = 12f;
			transform.eulerAngles = new Vector3(0f, 0f, 0f);
		}
		// Resetting the position in the same frame stops this check from firing again, so only one
		// createSkill is scheduled per throw.
		if (mGun.transform.position.y > 6) {
			mGun.transform.position = curPos;
			mGun.transform.eulerAngles = new Vector3(0, 0, 90f);
			mGun.SetActive(false);
			Invoke ("createSkill", 2f);
		}
	}

	void createSkill() {
		float x = Random.Range (0.5f, 3f);
		float speed = Random.Range (100f, 400f);
		mGun.SetActive (true);		
		mGun.GetComponent<Rigidbody2D>().AddForce(new Vector2(-10f, x) * speed);
		if (PlayerPrefs.GetInt ("MusicSound") == 0) {
			AudioManager.PlaySound (fAudio);
		}
	}
}
