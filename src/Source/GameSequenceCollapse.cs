/*
 * Building sequence that falls when OnPlayerEnter or OnPlayerHitSide is called. It reuses
 * GameSequenceBuilding's pools and roof layout, swaps in its own roof and wall variants through
 * BuildingCollapse and places no obstacles. On collapse it starts a downward motion, shakes the
 * camera, plays crumbleSound, emits debris and makes its doves fly away.
 */
using UnityEngine;

public class GameSequenceCollapse : GameSequenceBuilding
{
	public AudioClip crumbleSound;

	public override GameSequence.Type type
	{
		get
		{
			return GameSequence.Type.Collapse;
		}
	}
	
	public override void CreateResourcePools( GameResources resources )
	{
		// Base runs first and creates the shared building pools if none exist yet; the collapse
		// pools have their own create-once guard.
		base.CreateResourcePools( resources );
		BuildingCollapse.CreateResourcePools( this, resources );
	}

	protected override void OnSetPost()
	{
		// Lowers the top by t, rounded down to whole tiles, then grows size.y. Example: size (320,
		// 160), tileSize 16 and position.y 0 give t = min(160, 144) = 144, so position.y becomes
		// -144 and size.y becomes 304.
		float t = Mathf.Min( size.x / 2, size.y - tileSize );
		position.y -= (int)( t / tileSize ) * tileSize;
		size.y -= position.y;
	}

	protected override float GetObstacleProbability()
	{
		return 0.0f;
	}

	public override void OnPlayerEnter()
	{
		Collapse();
	}

	public override void OnPlayerHitSide()
	{
		Collapse();
	}

	protected override GameSequence.Structure CreateStructure()
	{
		return new BuildingCollapse();
	}

	void Collapse()
	{
		// Already falling faster than 10 units downward means the collapse has started, so later
		// calls change nothing.
		if ( velocity.y < -10 )
		{
			return;
		}

		GameGlobal.camera.Shake( 3, 0.01f );
		GameGlobal.soundManager.PlaySound( crumbleSound );

		velocity.y = -60;
		velocityMax.y = -300;
		acceleration.y = -40;

		// The emitter is parented to this sequence, so spawnPosition is local: a strip as wide as
		// the building and 40 high along its top edge, centred at (size.x / 2, -20) and at z -1.
		ComponentPool<GameDebrisEmitter>.Reference reference = debrisEmitters.Retrieve( objTransform );
		GameDebrisEmitter debrisEmitter = reference.component;

		debrisEmitter.spawnIntervalS = 0.02f;
		debrisEmitter.spawnVelocityMin.Set( -200, 60, -30 );
		debrisEmitter.spawnVelocityMax.Set( 200, 180, -80 );
		debrisEmitter.spawnAngularVelocityMin = -720;
		debrisEmitter.spawnAngularVelocityMax = 720;
		debrisEmitter.spawnGravity = -400;

		Vector3 spawnSize = new Vector3( size.x, 40, 0 );
		Vector3 spawnPosition = new Vector3( spawnSize.x / 2, -spawnSize.y / 2, -1 );

		debrisEmitter.Spawn( spawnPosition, spawnSize, false );

		for ( int i = 0; i < dovesCount; ++i )
		{
			doves[i].component.FlyAway();
		}
	}

	class BuildingCollapse : GameSequenceBuilding.Building
	{
		/// <summary>
		/// These hide Building's arrays of the same names. There is no window array here, so
		/// windows still come from Building's.
		/// </summary>
		static ComponentPool<Transform>[] roofLeftVariants;
		static ComponentPool<Transform>[] roofMiddleVariants;
		static ComponentPool<Transform>[] roofRightVariants;
		static ComponentPool<Transform>[] wallLeftVariants;
		static ComponentPool<Transform>[] wallMiddleVariants;
		static ComponentPool<Transform>[] wallRightVariants;
		
		public static void CreateResourcePools( GameSequenceCollapse prefab, GameResources resources )
		{
			if ( null == roofLeftVariants )
			{
				roofLeftVariants = CreatePools( resources, prefab.roofLeftPrefabs, 3 );
				roofMiddleVariants = CreatePools( resources, prefab.roofMiddlePrefabs, 42 );
				roofRightVariants = CreatePools( resources, prefab.roofRightPrefabs, 3 );
				wallLeftVariants = CreatePools( resources, prefab.wallLeftPrefabs, 25 );
				wallMiddleVariants = CreatePools( resources, prefab.wallMiddlePrefabs, 225 );
				wallRightVariants = CreatePools( resources, prefab.wallRightPrefabs, 25 );
			}
		}

		protected override void GetRoofPools( out ComponentPool<Transform> left, out ComponentPool<Transform> middle,
			out ComponentPool<Transform> right )
		{
			int i = Random.Range( 0, roofLeftVariants.Length );

			left = roofLeftVariants[i];
			middle = roofMiddleVariants[i];
			right = roofRightVariants[i];
		}
		
		protected override void GetWallPools( out ComponentPool<Transform> left, out ComponentPool<Transform> middle,
			out ComponentPool<Transform> right )
		{
			int i = Random.Range( 0, wallLeftVariants.Length );

			left = wallLeftVariants[i];
			middle = wallMiddleVariants[i];
			right = wallRightVariants[i];
		}
	}
}
