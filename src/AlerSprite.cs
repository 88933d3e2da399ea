/*
 * Blinks the sprite while enabled: alpha starts at 1, drops 0.1 every 0.1 s, and returns to 1 at
 * about 0.3.
 */
using System.Collections;
using UnityEngine;

public class AlerSprite : MonoBehaviour {

	void OnEnable () {
		StartCoroutine (Alert ());
	}

	void OnDisable () {
		StopAllCoroutines ();
	}

	IEnumerator Alert () {
		Color color = GetComponent<SpriteRenderer> ().color;
		color.a = 1;
		GetComponent<SpriteRenderer> ().color = color;
		while (true) {
			yield return new WaitForSeconds (0.1f);
			color.a -= 0.1f;
			if(color.a <= 0.3f){
				color.a = 1;
			}
			GetComponent<SpriteRenderer> ().color = color;
		}
	}
}
