/*
 * Pools instances of one or more prefabs on an intrusive singly linked free list. Each Reference
 * is both the handle given to callers and the list node. Grow instantiates a randomly chosen
 * prefab, attaches a PoolReferenceBehaviour to it, and pushes it onto the list inactive under the
 * pool root. Retrieve pops the head, growing first if the list is empty, then reparents and
 * activates the object. ReturnToPool on the Reference or on the behaviour pushes it back.
 */
using System;

using UnityEngine;

public class ComponentPool<ComponentType> where ComponentType : Component {

	public class Reference : PoolNode, PoolReference {
		public readonly ComponentType component;
		public readonly ComponentPool<ComponentType> pool;

		public Reference(GameObject gameObject, ComponentType component, ComponentPool<ComponentType> pool) {
			this.gameObject = gameObject;
			this.transform = gameObject.transform;
			this.component = component;
			this.pool = pool;
		}

		Reference PoolNode.reference {
			get {
				return this;
			}
		}

		/// <summary>
		/// The free-list link; Retrieve clears it when the node leaves the list.
		/// </summary>
		PoolNode PoolNode.next {
			get;
			set;
		}

		public GameObject gameObject {
			get;
			private set;
		}

		public Transform transform {
			get;
			private set;
		}

		public void ReturnToPool() {
			pool.Return(this);
		}
	}

	public delegate ComponentType InstantiateFunc(Component prefab, out GameObject instance);

	private Component[] prefabs;

	private PoolNode poolHead;

	private Transform poolRoot;

	public ComponentPool(Component prefab, int initialCapacity, Transform root, InstantiateFunc instantiate = null) : this(new Component[] {prefab}, initialCapacity, root, instantiate) {
	}

	/// <summary>
	/// Field initialisers run before the constructor body, so this default stays in place unless a
	/// non-null delegate is passed.
	/// </summary>
	private InstantiateFunc instantiate = InstantiateDefault;

	public ComponentPool(Component[] prefabs, int initialCapacity, Transform root, InstantiateFunc instantiate = null) {
		// Copies the array so that later changes to the caller's array do not change which prefabs
		// Grow picks from.
		this.prefabs = prefabs.Clone() as Component[];
		this.poolRoot = root;
		if (instantiate != null) {
			this.instantiate = instantiate;
		}
		for (int index = 0; index < initialCapacity; index++) {
			Grow();
		}
	}

	private ComponentPool() {
	}

	public Reference Retrieve(Transform parent = null) {
		if (poolHead == null) {
			Grow();
		}
		PoolNode poolNode = poolHead;
		poolHead = poolNode.next;
		poolNode.next = null;
		Reference reference = poolNode.reference;
		// A null parent moves the object to the scene root; it is activated only after
		// reparenting.
		reference.transform.parent = parent;
		reference.gameObject.SetActive(true);
		return reference;
	}

	private void Return(Reference returned) {
		PoolNode node = returned;
		// A node that already links to another is treated as already pooled and ignored.
		if (node.next != null) {
			return;
		}
		if (this != returned.pool) {
			Debug.Log(string.Format("Trying to return {0} to the wrong pool", returned.gameObject.name));
			return;
		}
		returned.gameObject.SetActive(false);
		returned.transform.parent = poolRoot;
		node.next = poolHead;
		poolHead = node;
	}

	private void Grow() {
		// The int overload of Random.Range excludes its upper bound, so any index from 0 to
		// Length-1 can be picked.
		Component prefab = prefabs[UnityEngine.Random.Range(0, prefabs.Length)];
		GameObject instance;
		ComponentType componentInstance = instantiate(prefab, out instance);
		Reference reference = new Reference(instance, componentInstance, this);
		PoolReferenceBehaviour.Add(instance, reference);
		// Pushes the new instance onto the free list deactivated, the same way a returned object
		// is stored.
		Return(reference);
	}

	private static ComponentType InstantiateDefault(Component prefab, out GameObject instance) {
		instance = UnityEngine.Object.Instantiate(prefab.gameObject) as GameObject;
		return instance.GetComponent<ComponentType>();
	}

	private interface PoolNode {

		Reference reference {
			get;
		}

		PoolNode next {
			get;
			set;
		}
	}
}
