/*
 * Paces the sprite between x = -12 and 12 at two units per second, flipping it when it passes ±11;
 * the fPos.x check lets each flip happen once per trip.
 */
using UnityEngine;

public class MapMenuRunning : MonoBehaviour
{
	private Animator mAnimator;
	private Vector2 fPos;
	public int State = 4;

	void Start() {
		mAnimator = transform.GetComponent<Animator> ();

		mAnimator.SetInteger ("State", State);
		fPos = new Vector2 (-12f, -4.7f);
	}

	void Update() {
		if(transform.position.x > 11f && fPos.x == 12f) {
			fPos.x = -12f;
			transform.eulerAngles = new Vector3(0f, -180f, 0f);
		} else if(transform.position.x < -11f && fPos.x == -12f) {
			fPos.x = 12f;
			transform.eulerAngles = new Vector3(0f, 0f, 0f);
		}
		transform.position = Vector2.MoveTowards (transform.position, fPos, Time.deltaTime * 2f);
	}
}
