/*
 * A pooled glass shard that falls under a -500 vertical acceleration and resolves its own
 * collisions against the building and window layers. Spawn places it and gives it a velocity and a
 * random spin. Each physics step it re-centres its bounds, and on an overlap it snaps out of the
 * first hit collider, bounces and rerolls its spin. It returns to its pool once culled off the
 * left of the camera or below y -50.
 */
using UnityEngine;

public class GameWindowShard : GameEntity
{
#region Public Variables
	public Bounds bounds;
	public AudioClip[] impactSounds;
#endregion	
	
#region Private Variables
	Collider2D[] colliderOverlaps = new Collider2D[3];
	int collisionMask;
	PoolReferenceBehaviour poolReference;
#endregion
	
#region Public Methods
	public void Spawn(Vector3 position, Vector3 velocity)
	{
		SetPosition(position);
		
		// bounds stays centred on the position; its size comes from the serialized field.
		bounds.center = position;
		this.velocity = velocity;
		
		angularVelocity = Random.Range(-45,45);
		angle = Random.Range(-180,180);
	}
#endregion
	
#region MonoBehaviour Methods
	void FixedUpdate()
	{
		bounds.center = GetPosition();
		
		if (Physics2D.OverlapAreaNonAlloc(bounds.min, bounds.max, colliderOverlaps, collisionMask) > 0)
		{
			Bounds collision = colliderOverlaps[0].bounds;
			
			Vector3 p = GetPosition();
			
			if (collision.min.x > bounds.min.x)
			{
				// Side hit: the shard is moved to the collider's left and bounced back at 20–50%
				// of its speed.
				p.x = collision.min.x - bounds.size.x;
				
				velocity.x *= Random.Range(-0.2f, -0.5f);
				
				int mag = (int)(velocity.x*3);
                // Spin is negative and grows with impact speed. For mag 30, Random.Range(0,30)
                // yields 0–29, giving -3.75 to about -1.94.
                angularVelocity = (Random.Range(0,mag)-mag*2)*0.0625f;
			}
			else if (collision.center.y > bounds.min.y)
			{
				// The collider's centre is above the shard's bottom, so the shard is placed under
				// it and sent back at 90% speed.
				p.y = collision.min.y - bounds.size.y;
				
                velocity.y *= -0.9f;
				
                int mag = (int)(-velocity.y*3);
                angularVelocity = (Random.Range(0, mag)-mag*2)*0.0625f;
			}
			else if (collision.center.y < bounds.max.y)
			{
				// Otherwise the shard landed on top. The impact sound plays only when it was
				// falling faster than 120 units per second.
				p.y = collision.max.y + bounds.size.y/2f;
				
				if (impactSounds.Length > 0 && velocity.y < -120f)
				{
					GameGlobal.soundManager.PlaySound(impactSounds.Random());
				}
				
				velocity.x *= Random.Range(0.5f, 1.1f);
				velocity.y *= Random.Range(-0.2f, -0.5f);
				
				int mag = (int)(-velocity.y*3);
                angularVelocity = (Random.Range(0,mag)-mag*2)*0.0625f;
								
				if (velocity.x < 20f)
				{
					// Slow sliding scales the spin down proportionally; an x speed of 10 halves
					// it.
					angularVelocity *= velocity.x/20f;
				}
			}

			SetPosition(p);
			bounds.center = p;
		}
	}
	
	void LateUpdate()
	{
		if (GameGlobal.camera.IsCulledLeft(bounds) || bounds.max.y < -50)
		{
			poolReference.ReturnToPool();
		}
	}
#endregion
	
#region Private Methods
	protected override void OnAwake ()
	{
		angleHackRads = true;
		acceleration.y = -500;
	}
	
	void Start()
	{
		collisionMask = GameGlobal.layerBuildingMask | GameGlobal.layerWindowMask;
		
		poolReference = GetComponent<PoolReferenceBehaviour>();
	}
#endregion
}
