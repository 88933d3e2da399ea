/*
 * Scales its object to distant/1.6 on x and y; setDistance must precede Start.
 */
using UnityEngine;
using Assets.Scripts.Util;

public class Range : MonoBehaviour
{
	private float distant = 1f;
	
	void Start()
    {
		transform.localScale = new Vector3(distant/1.6f, distant/1.6f, 0);
    }
	
	public void setDistance(float curDis){
		distant = curDis;
	}
}
