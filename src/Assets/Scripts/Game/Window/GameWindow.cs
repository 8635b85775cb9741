/*
 * A breakable window obstacle. Awake builds one hidden model per filled size slot under its own
 * transform, and Reset moves the window, shows the model for the given size and fits the box
 * collider to it. Each physics step the collider is tested against the player layer. On contact
 * the window plays a shatter sound, goes back to its pool and scatters 40 shards from a pool that
 * all windows share. CreateResourcePools must run before the first shatter.
 */
using UnityEngine;

public class GameWindow : MonoBehaviour
{
#region Public Variables
	public Transform xform { get; private set; }
	public AudioClip[] shatterSounds;
	public GameModel[] windowModelPrefabs;
	public GameWindowShard[] windowShardPrefabs;
#endregion

#region Private Variables
	/// <summary>
	/// Shared by every window: the first CreateResourcePools call creates it with 80 shards, and
	/// later calls reuse it.
	/// </summary>
	static ComponentPool<GameWindowShard> windowShards = null;
	BoxCollider2D boxCollider2d;
	/// <summary>
	/// Only the hit count from the overlap query is read, so two slots are enough.
	/// </summary>
	Collider2D[] colliderOverlaps = new Collider2D[2];
	GameModel[] windowModels;
	GameModel windowModel;
	PoolReferenceBehaviour poolReference;
#endregion
	
#region Public Methods
	public void CreateResourcePools(GameResources resources)
	{
		if (windowShards == null)
		{
			windowShards = resources.CreatePool<GameWindowShard>(windowShardPrefabs, 80);
		}
	}
	
	public void Reset(Vector3 position, int size)
	{
		xform.position = position;
	
		for (int i=3; i < windowModelPrefabs.Length; i++)
		{
			windowModel = windowModels[i];
			
			if (null != windowModel && i != size)
			{
				windowModel.gameObject.SetActive(false);
			}
		}
		
		// size indexes windowModels directly, so it must name a slot that Awake filled with a
		// model.
		windowModel = windowModels[size];
		windowModel.gameObject.SetActive(true);
		
		boxCollider2d.size = windowModel.size;
		// The offset makes the collider extend right and down from the window's origin; a 40x60
		// model gives center (20, -30).
		boxCollider2d.center = new Vector2(windowModel.size.x/2f, -windowModel.size.y/2f);
	}
#endregion
	
#region MonoBehaviour Methods
	void FixedUpdate()
	{
		Bounds bounds = boxCollider2d.bounds;
		
		if (Physics2D.OverlapAreaNonAlloc(bounds.min, bounds.max, colliderOverlaps, GameGlobal.layerPlayerMask) > 0)
		{
			GameGlobal.soundManager.PlaySound(shatterSounds.Random());
			
			ReturnToPool();
			
			GamePlayer player = GameGlobal.GetPlayerInLead();
            // Shard velocities are lerped between half the lead player's velocity plus a random
            // 0–39 upward, and three times that. For example, velocity (200,0) with a roll of 10
            // gives (100,10) to (300,30).
            Vector3 debrisOrigin = player.velocity/2f;
            debrisOrigin.y += Random.Range(0, 40);
            Vector3 debrisDestination = debrisOrigin*3;
            
            for (int i=0; i < 40; i++)
            {
            	ComponentPool<GameWindowShard>.Reference reference = windowShards.Retrieve();
            	
            	// bounds was read before ReturnToPool, so shards spawn along the window's right
            	// edge, inset 2 units top and bottom, at depth 1–30.
            	Vector3 shardSpawn = bounds.max;
                shardSpawn.y = Random.Range(bounds.min.y+2, bounds.max.y-2);
                shardSpawn.z = Random.Range(1, 31);
				
				Vector3 vel = Vector3.Lerp(debrisOrigin, debrisDestination, Random.value);
                
				reference.component.Spawn(shardSpawn, vel);
			}
		}
	}
	
	void Update()
	{
		Vector3 max = boxCollider2d.bounds.max;
		max.z = 32;
		
		if (GameGlobal.camera.IsCulledLeft(max))
		{
			ReturnToPool();
		}
	}
	
#endregion
	
#region Private Methods
	void Awake()
	{
		xform = transform;
		
		boxCollider2d = GetComponent<BoxCollider2D>();
		
		windowModels = new GameModel[windowModelPrefabs.Length];
		
		for (int i=3; i < windowModelPrefabs.Length; i++)
		{
			if (null != windowModelPrefabs[i])
			{
				GameModel model = Instantiate(windowModelPrefabs[i]) as GameModel;
				model.transform.parent = xform;
				model.gameObject.SetActive(false);
				
				windowModels[i] = model;
			}
		}
	}
	
	void Start()
	{
		poolReference = GetComponent<PoolReferenceBehaviour>();
	}
	
	void ReturnToPool()
	{
		windowModel.gameObject.SetActive(false);
	
		// Start normally fills poolReference; this lookup covers a return that happens before
		// Start has run.
		if (null == poolReference)
		{
			poolReference = GetComponent<PoolReferenceBehaviour>();
		}
		
		poolReference.ReturnToPool();
	}
#endregion
}
