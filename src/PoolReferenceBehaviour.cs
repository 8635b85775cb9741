/*
 * Added to pooled objects by Add, so scene code can send the object back to its pool through
 * ReturnToPool.
 */
using UnityEngine;

public class PoolReferenceBehaviour : MonoBehaviour {

	private PoolReference reference;

	public static void Add(GameObject gameObject, PoolReference reference) {
		PoolReferenceBehaviour behaviour = gameObject.AddComponent<PoolReferenceBehaviour>();
		behaviour.reference = reference;
	}

	public void ReturnToPool() {
		reference.ReturnToPool();
	}
}
