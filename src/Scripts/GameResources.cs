/*
 * Keeps one GameResources in the scene and has GameManager build every resource pool from its
 * Awake. Each pool gets its own inactive child GameObject under this component's transform. Pool
 * roots can only be made after Awake has cached objTransform on the surviving instance.
 */
using System.Diagnostics;
using UnityEngine;

public sealed class GameResources : MonoBehaviour
{
	public GameManager gameManager;

	private Transform objTransform;

	void Awake()
	{
		// When another GameResources already exists, only this component is removed. Its
		// GameObject stays.
		if (1 < FindObjectsOfType(typeof(GameResources)).Length)
		{
			DestroyImmediate(this);
		}
		else
		{
			objTransform = transform;

			Stopwatch sw = new Stopwatch();
			sw.Start();

			// Pools are built from here, so their creation is timed and logged in milliseconds.
			gameManager.CreateResourcePools(this);

			sw.Stop();
			UnityEngine.Debug.Log("Creating pools took (ms) : " + sw.ElapsedMilliseconds);
		}
	}

	public ComponentPool<ComponentType> CreatePool<ComponentType>(
		Component prefab, int initialCapacity, ComponentPool<ComponentType>.InstantiateFunc instantiate = null)
		where ComponentType : Component
	{
		// A new root is made for every call, so two pools for the same prefab get separate roots
		// with the same name.
		Transform poolRoot = CreatePoolRoot(prefab);
		return new ComponentPool<ComponentType>(prefab, initialCapacity, poolRoot, instantiate);
	}

	public ComponentPool<ComponentType> CreatePool<ComponentType>(
		Component[] prefabs, int initialCapacity, ComponentPool<ComponentType>.InstantiateFunc instantiate = null)
		where ComponentType : Component
	{
		// The root is named after the first prefab, so the array must not be empty.
		Transform poolRoot = CreatePoolRoot(prefabs[0]);
		return new ComponentPool<ComponentType>(prefabs, initialCapacity, poolRoot, instantiate);
	}

	#region Private Methods

	Transform CreatePoolRoot(Component prefab)
	{
		var go = new GameObject();
		go.name = prefab.name + " pool";
		// The root is inactive, so anything parented under it is inactive in the hierarchy until
		// it is moved out.
		go.SetActive(false);

		var goTransform = go.transform;
		goTransform.parent = objTransform;

		return goTransform;
	}

	#endregion
}
