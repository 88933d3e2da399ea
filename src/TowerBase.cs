/*
 * Holds one public boolean flag, isHasTower, for other scripts.
 */
using UnityEngine;

public class TowerBase : MonoBehaviour {

	public bool isHasTower;

}
