/*
 * Implementers expose their transform and supply a ReturnToPool method.
 */
using UnityEngine;

public interface PoolReference {

	Transform transform {
		get;
	}

	void ReturnToPool();
}
