/*
 * Publishes the scene's enemy and arrow pools via a static Instance.
 */
using UnityEngine;

public class ObjectPoolerManager : MonoBehaviour {

	public static ObjectPoolerManager Instance;
	public ObjectPooler EnemyPooler;
	public ObjectPooler ArrowPooler;

	void Awake () {
		Instance = this;
	}
}
