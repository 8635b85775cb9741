/*
 * Builds rooftop sequences: a GameSequence whose structure is a tiled building with a random
 * roof-top layout, roof props, an optional fire escape, two side objects and pooled obstacles.
 * CreateResourcePools must run before any building is set, because OnSet and the nested Building
 * draw every piece from static pools that are filled once and shared by all instances and
 * subclasses. On set, the nested Building picks matching roof and wall variants and lays out a
 * flat, raised-block or sloped top. FillColumnCap and FillColumn then stack 16-unit rows of roof,
 * wall and window tiles per column. Obstacle count and chance depend on GameGlobal.gameType.
 */
using UnityEngine;

public class GameSequenceBuilding : GameSequence
{
	protected const float decSize = 20.0f;

	protected const float roofDepth = 64.0f;
	protected const float roofPosZ = 32.0f;

	public GameObject sideLeftPrefab;
	public GameObject sideRightPrefab;
	public GameObstacle obstaclePrefab;
	public GameDebrisEmitter debrisEmitterPrefab;

	public GameModel fireEscapePrefab;
	public GameModel roofAcPrefab;
	public GameModel roofPipeLongPrefab;
	public GameModel roofPipeShortPrefab;
	public GameModel roofSkylightPrefab;
	public GameModel roofDoorPrefab;
	public GameModel roofFencePrefab;
	public GameModel roofWaterTowerPrefab;
	public GameModel roofAntennasPrefab;

	public Transform[] roofTopBlockLeftPrefabs;
	public Transform[] roofTopBlockMiddlePrefabs;
	public Transform[] roofTopBlockRightPrefabs;
	public Transform[] roofTopSlopeLeftPrefabs;
	public Transform roofTopSlopeMiddlePrefab;
	public Transform[] roofTopSlopeRightPrefabs;
	public GameModel[] roofLeftPrefabs;
	public GameModel[] roofMiddlePrefabs;
	public GameModel[] roofRightPrefabs;
	public GameModel[] wallLeftPrefabs;
	public GameModel[] wallMiddlePrefabs;
	public GameModel[] wallRightPrefabs;
	public GameModel[] windowPrefabs;

	GameObject sideLeft;
	GameObject sideRight;
	
	/// <summary>
	/// Shared by every building instance, filled once by CreateResourcePools and handed out by
	/// GetObstaclePool; debrisEmitters is protected so GameSequenceCollapse can draw from it.
	/// </summary>
	static ComponentPool<GameObstacle> obstaclesBuilding;
	protected static ComponentPool<GameDebrisEmitter> debrisEmitters;

	public override GameSequence.Type type
	{
		get
		{
			return GameSequence.Type.Roof;
		}
	}
	
	public override void CreateResourcePools( GameResources resources )
	{
		base.CreateResourcePools( resources );
		
		// Pools are created only on the first call; later prefabs, including subclasses calling
		// through base, reuse them. Building's pools are created inside this guard, so they are
		// built once too.
		if ( null == obstaclesBuilding )
		{
			obstaclesBuilding = resources.CreatePool<GameObstacle>( obstaclePrefab, 20 );
			debrisEmitters = resources.CreatePool<GameDebrisEmitter>( debrisEmitterPrefab, 2 );

			Building.CreateResourcePools( this, resources );
		}
	}
	
	protected override void OnSet()
	{
		// Nothing is added for an invisible structure, so sideLeft and sideRight keep their
		// previous values.
		if ( structure.IsVisible() )
		{
			// The left side sits at the sequence's local origin and the right side at its far
			// edge, x = Size.x.
			sideLeft = AddSide( sideLeftPrefab, Vector3.zero );
			sideRight = AddSide( sideRightPrefab, new Vector3( Size.x, 0, 0 ) );
			
			ScatterObstacles();
		}
	}
	
	protected override void OnSetColliderBounds()
	{
		base.OnSetColliderBounds();
		
		Vector2 colliderSize = boxCollider.size;
		// Grows the collider by 480 and anchors it so it spans from local y = 0 downward; e.g.
		// size (320, 64) becomes (320, 544) with center (160, -272), covering y 0 to -544.
		colliderSize.y += 480;
		boxCollider.size = colliderSize;
		boxCollider.center = new Vector2( colliderSize.x / 2, -colliderSize.y / 2 );
	}
	
	protected virtual void ScatterObstacles()
	{
		ComponentPool<GameObstacle> obstacles = GetObstaclePool();
		// Obstacles mode makes 6 attempts and every other mode 3, each one passing independently
		// with GetObstacleProbability.
		int count = (GameGlobal.gameType == GameType.Obstacles) ? 6 : 3;

		for ( int i = 0; i < count; ++i )
		{			
			float probability = GetObstacleProbability();
			
			if ( Random.Range( 0.0f, 1.0f ) < probability )
			{
				// x falls between one eighth and five eighths of the width; with Size.x = 320 that
				// is Position.x + 40 up to Position.x + 200.
				float percent = Random.Range( 0.0f, 1.0f );						
				AddObstacle( obstacles, Position.x + Size.x / 8 + percent * ( Size.x / 2 ) );
			}	
		}
	}

	/// <summary>
	/// Base chance is 0.15, halved to 0.075 in Legs mode and replaced by 0.65 in Obstacles mode.
	/// This gives on average 3.9 obstacles from 6 attempts in Obstacles mode, against 0.45 from 3
	/// attempts at 0.15. GameSequenceCollapse overrides this to return 0.
	/// </summary>
	protected virtual float GetObstacleProbability()
	{
		float probability = 0.15f;

		if ( GameType.Legs == GameGlobal.gameType )
		{
			probability *= 0.5f;
		}
		else if ( GameType.Obstacles == GameGlobal.gameType )
		{
			probability = 0.65f;
		}

		return probability;
	}
	
	/// <summary>
	/// Instantiates a fresh copy of prefab, parents it to this sequence and only then sets
	/// localPosition, so positionLocal is an offset from the sequence, not a world position.
	/// </summary>
	protected GameObject AddSide( GameObject prefab, Vector3 positionLocal )
	{
		GameObject side = (GameObject)GameObject.Instantiate( prefab, Position, Quaternion.identity );
			
		Transform sideTransform = side.GetComponent<Transform>();
		sideTransform.parent = objTransform;
		sideTransform.localPosition = positionLocal;
		
		return side;
	}
	
	protected void AddObstacle( ComponentPool<GameObstacle> obstaclePool, float x )
	{
		// No obstacle is placed in Pure mode or once GameGlobal.IsAPlayerDead() is true, and the
		// pool is not touched in that case.
		if ( GameType.Pure == GameGlobal.gameType ||
		     GameGlobal.IsAPlayerDead() )
		{
			return;
		}
		
		// Obstacles are retrieved with a null parent, unlike structure props which pass parent,
		// and are positioned in the same coordinates as Position.
		ComponentPool<GameObstacle>.Reference reference = obstaclePool.Retrieve( null );
		GameObstacle obstacle = reference.component;
		
		obstacle.Reset();
		
		// Placed at the building's top y and depth 16, then shifted by the model prefab's origin.
		Vector3 position = new Vector3( x, Position.y, 16 );
		position += (Vector3)obstacle.modelPrefab.origin;
		
		obstacle.SetPosition( position );
	}
	
	/// <summary>
	/// Virtual so subclasses can draw obstacles from another pool; ScatterObstacles passes the
	/// result to AddObstacle.
	/// </summary>
	protected virtual ComponentPool<GameObstacle> GetObstaclePool()
	{
		return obstaclesBuilding;
	}
	
	protected override GameSequence.Structure CreateStructure()
	{
		return new Building();
	}

	protected override void DestroyStructure()
	{
		// sideLeft and sideRight are assigned together in OnSet, so a null sideLeft means neither
		// side exists. The sides are deactivated rather than destroyed.
		base.DestroyStructure();

		if ( null != sideLeft )
		{
			sideLeft.SetActive( false );
			sideRight.SetActive( false );
		}
	}

	/// <summary>
	/// Structure for one building. The static arrays hold one pool per prefab variant and are
	/// shared by all buildings. The instance fields hold the variants chosen for this building and
	/// the roof-top layout that FillColumn reads.
	/// </summary>
	protected class Building : GameSequence.Structure
	{

		static ComponentPool<Transform>[] roofLeftVariants;
		static ComponentPool<Transform>[] roofMiddleVariants;
		static ComponentPool<Transform>[] roofRightVariants;
		static ComponentPool<Transform>[] wallLeftVariants;
		static ComponentPool<Transform>[] wallMiddleVariants;
		static ComponentPool<Transform>[] wallRightVariants;
		static ComponentPool<Transform>[] windowVariants;

		static ComponentPool<GameModel> fireEscapes;
		static ComponentPool<GameModel> roofAcs;
		static ComponentPool<GameModel> roofPipesLong;
		static ComponentPool<GameModel> roofPipesShort;
		static ComponentPool<GameModel> roofSkylights;
		static ComponentPool<GameModel> roofDoors;
		static ComponentPool<GameModel> roofFences;
		static ComponentPool<GameModel> roofWaterTowers;
		static ComponentPool<GameModel> roofAntennas;

		static ComponentPool<Transform>[] roofBlocksLeft;
		static ComponentPool<Transform>[] roofBlocksMiddle;
		static ComponentPool<Transform>[] roofBlocksRight;
		static ComponentPool<Transform>[] roofSlopesLeft;
		static ComponentPool<Transform> roofSlopeMiddle;
		static ComponentPool<Transform>[] roofSlopesRight;

		/// <summary>
		/// Pools chosen for this building by OnSet and read by FillColumnCap and FillColumn.
		/// </summary>
		ComponentPool<Transform> roofsLeft;
		ComponentPool<Transform> roofsMiddle;
		ComponentPool<Transform> roofsRight;
		ComponentPool<Transform> wallsLeft;
		ComponentPool<Transform> wallsMiddle;
		ComponentPool<Transform> wallsRight;
		ComponentPool<Transform> windows;

		/// <summary>
		/// 0 means a flat roof; otherwise this is the raised top's height: 16, 32, 64 or 96 for a
		/// block, 32, 64 or 96 for slopes.
		/// </summary>
		int roofTopHeight;
		int roofTopLeftColumn;
		int roofTopMiddleColumn;
		int roofTopRightColumn;
		ComponentPool<Transform> roofTopMiddle;

		public static void CreateResourcePools( GameSequenceBuilding buildingPrefab, GameResources resources )
		{
			// The roofLeftVariants check guards every pool below, so each is created once, from
			// the first prefab passed in.
			if ( null == roofLeftVariants )
			{
				roofLeftVariants = CreatePools( resources, buildingPrefab.roofLeftPrefabs, 3 );
				roofMiddleVariants = CreatePools( resources, buildingPrefab.roofMiddlePrefabs, 42 );
				roofRightVariants = CreatePools( resources, buildingPrefab.roofRightPrefabs, 3 );
				wallLeftVariants = CreatePools( resources, buildingPrefab.wallLeftPrefabs, 25 );
				wallMiddleVariants = CreatePools( resources, buildingPrefab.wallMiddlePrefabs, 225 );
				wallRightVariants = CreatePools( resources, buildingPrefab.wallRightPrefabs, 25 );
				windowVariants = CreatePools( resources, buildingPrefab.windowPrefabs, 225 );

				fireEscapes = resources.CreatePool<GameModel>( buildingPrefab.fireEscapePrefab, 20 );
				roofAcs = resources.CreatePool<GameModel>( buildingPrefab.roofAcPrefab, 40 );
				roofPipesLong = resources.CreatePool<GameModel>( buildingPrefab.roofPipeLongPrefab, 10 );
				roofPipesShort = resources.CreatePool<GameModel>( buildingPrefab.roofPipeShortPrefab, 20 );
				roofSkylights = resources.CreatePool<GameModel>( buildingPrefab.roofSkylightPrefab, 10 );
				roofDoors = resources.CreatePool<GameModel>( buildingPrefab.roofDoorPrefab, 10 );
				roofFences = resources.CreatePool<GameModel>( buildingPrefab.roofFencePrefab, 30 );
				roofWaterTowers = resources.CreatePool<GameModel>( buildingPrefab.roofWaterTowerPrefab, 10 );
				// Only the antenna pool here passes an instantiate function,
				// GameModel.InstantiateCompound.
				roofAntennas = resources.CreatePool<GameModel>( buildingPrefab.roofAntennasPrefab, 20, GameModel.InstantiateCompound );

				roofBlocksLeft = CreatePools( resources, buildingPrefab.roofTopBlockLeftPrefabs, 3 );
				roofBlocksMiddle = CreatePools( resources, buildingPrefab.roofTopBlockMiddlePrefabs, 42 );
				roofBlocksRight = CreatePools( resources, buildingPrefab.roofTopBlockRightPrefabs, 3 );
				roofSlopesLeft = CreatePools( resources, buildingPrefab.roofTopSlopeLeftPrefabs, 3 );
				roofSlopeMiddle = resources.CreatePool<Transform>( buildingPrefab.roofTopSlopeMiddlePrefab, 42 );
				roofSlopesRight = CreatePools( resources, buildingPrefab.roofTopSlopeRightPrefabs, 3 );
			}
		}

		/// <summary>
		/// Makes one pool per prefab, all with the same initial capacity and indexed like the
		/// prefab array; an empty array yields an empty pool array.
		/// </summary>
		protected static ComponentPool<Transform>[] CreatePools( GameResources resources,
			Transform[] prefabs, int initialCapacity )
		{
			ComponentPool<Transform>[] pools = new ComponentPool<Transform>[prefabs.Length];

			for ( int i = 0; i < pools.Length; ++i )
			{
				pools[i] = resources.CreatePool<Transform>( prefabs[i], initialCapacity );
			}

			return pools;
		}

		/// <summary>
		/// Same as above for GameModel prefabs, which are pooled as Transforms and created through
		/// GameModel.Instantiate.
		/// </summary>
		protected static ComponentPool<Transform>[] CreatePools( GameResources resources,
			GameModel[] prefabs, int initialCapacity )
		{
			ComponentPool<Transform>[] pools = new ComponentPool<Transform>[prefabs.Length];
			
			for ( int i = 0; i < pools.Length; ++i )
			{
				pools[i] = resources.CreatePool<Transform>( prefabs[i], initialCapacity, GameModel.Instantiate );
			}
			
			return pools;
		}

		protected override void OnSet()
		{
			// Roof and wall variants each use one shared index for left, middle and right; the
			// window variant is picked on its own.
			GetRoofPools( out roofsLeft, out roofsMiddle, out roofsRight );
			GetWallPools( out wallsLeft, out wallsMiddle, out wallsRight );
			windows = windowVariants[ Random.Range( 0, windowVariants.Length ) ];

			if ( HasRoof() )
			{
				// v picks the layout: below 0.2 (20%) a flat roof with props at height 0, 0.2 to
				// 0.6 (40%) a raised block, and otherwise (40%) a sloped top.
				float v = Random.value;

				if ( v < 0.2f )
				{
					ScatterRoofProps( 0, width, 0 );
				}
				else if ( v < 0.6f )
				{
					int i = Random.Range( 0, 4 );
					// i = 0 gives height 16, and i = 1, 2, 3 give 32, 64, 96.
					roofTopHeight = ( 0 == i ) ? 16 : ( i * 16 * 2 );
					int column = Random.Range( 0, ( columnsCount - 2 ) / 4 );	// max 1/4 of total column count
					// Heights 16 and 32 share block prefab index 0; heights 64 and 96 use indices
					// 1 and 2.
					i = Mathf.Max( 0, i - 1 );
					// The inset is the 16-unit cap plus column 32-unit columns. For example,
					// column = 1 gives 48, and the right block then goes at width - 48 - 32, with
					// roofPosZ serving as the 32-unit column width in x.
					int roofTopPadding = column * 16 * 2 + 16;
					
					{
						// The 16-high block is lowered by 16, and the taller blocks start at y =
						// 0.
						Vector3 position = new Vector3( roofTopPadding, ( roofTopHeight == 16 ) ? -16 : 0, roofPosZ );
						AddProp( roofBlocksLeft[i].Retrieve( parent ), position );
						position.x = width - roofTopPadding - roofPosZ;
						AddProp( roofBlocksRight[i].Retrieve( parent ), position );
					}

					// Example: columnsCount = 12 and column = 1 give left 2, middle 3 and right 9,
					// so FillColumn tops columns 3 to 8 with roofTopMiddle.
					roofTopLeftColumn = 1 + column;
					roofTopMiddleColumn = roofTopLeftColumn + 1;
					roofTopRightColumn = columnsCount - 1 - column - 1;
					roofTopMiddle = roofBlocksMiddle[i];

					// Props go on top of the block, across the width between the two insets.
					ScatterRoofProps( roofTopPadding, width - roofTopPadding * 2, roofTopHeight );
				}
				else
				{
					// Narrow buildings (tilesWidth under 12) always get i = 1; others get 1 to 3.
					// Each slope covers i columns, so its width equals roofTopHeight = i * 32.
					int i = ( tilesWidth < 12 ) ? 1 : Random.Range( 1, 4 );
					roofTopHeight = i * 2 * 16;

					// Example: columnsCount = 12 and i = 2 give roofTopHeight 64, 6 middle columns
					// and roofTopWidth 192. FillColumn then fills columns 3 to 8, matching
					// columnCount.
					int columnCount = columnsCount - 2 - i * 2;
					int roofTopWidth = columnCount * 16 * 2;
					
					Vector3 position = new Vector3( 16, 0, roofPosZ );
					AddProp( roofSlopesLeft[i - 1].Retrieve( parent ), position );
					// The right slope starts one slope width, roofTopHeight, before the 16-unit
					// right cap.
					position.x = width - 16 - roofTopHeight;
					AddProp( roofSlopesRight[i - 1].Retrieve( parent ), position );
					
					roofTopLeftColumn = 1;
					roofTopMiddleColumn = roofTopLeftColumn + i;
					roofTopRightColumn = columnsCount - 1 - i;
					roofTopMiddle = roofSlopeMiddle;
					
					// Props start after the cap and the left slope and span the flat middle.
					ScatterRoofProps( 16 + roofTopHeight, roofTopWidth, roofTopHeight );
				}

				// Half of roofed buildings get a fire escape down the right edge: ceil(tilesHeight
				// / 2) pieces every 32 units from y = -16. For example, tilesHeight 5 gives 3
				// pieces at -16, -48 and -80.
				if ( Random.value < 0.5f )
				{
					int count = Mathf.CeilToInt( tilesHeight / 2.0f );
					Vector3 position = new Vector3( width, -16, 0 );

					for ( int i = 0; i < count; ++i )
					{
						AddProp( fireEscapes.Retrieve( parent ), position );
						position.y -= roofPosZ;
					}
				}
			}
		}

		/// <summary>
		/// Virtual so subclasses can skip the roof-top layout, roof props and fire escape; the tile
		/// pools are still picked before this check.
		/// </summary>
		protected virtual bool HasRoof()
		{
			return true;
		}
		
		/// <summary>
		/// Each prop type splits the span starting at x into count = usable width / step slots
		/// (integer division) and fills each slot with its own chance; a zero or negative count
		/// places nothing. One 50% roll picks either pipes and antennas or skylights, doors and
		/// water towers, while ACs and the fence roll separately. With width 352 this gives 8 AC
		/// slots, 2 long-pipe, 3 short-pipe, 8 antenna, 2 skylight, 1 door, 1 water tower and 9
		/// fence pieces.
		/// </summary>
		void ScatterRoofProps( int x, int width, int height )
		{
			// This integer local hides the outer float decSize; every prop is shifted 20 units
			// right of its slot.
			const int decSize = 20;
			
			// ACs
			{
				int step = 40;
				int count = width / step;
				int i = 0;
				
				Vector3 position = Vector3.zero;
				position.y = height;
				
				for ( i = 0; i < count; ++i )
				{
					if ( Random.value < 0.3f )
					{
						position.x = x + ( step * i ) + decSize;
						// ACs alternate between two depths by slot parity: 52 and 12 before
						// AddRoofProp adds roofPosZ, so 84 and 44.
						position.z = ( 0 == ( i % 2 ) ) ? ( roofPosZ + decSize ) : ( roofPosZ - decSize );
						AddRoofProp( roofAcs, position );
					}
				}
			}
			
			// pipes long
			if ( Random.value < 0.5f )
			{
				{
					int step = 120;
					int count = ( width - 100 ) / step;
					int i = 0;
					
					Vector3 position = Vector3.zero;
					position.y = height;
					
					for ( i = 0; i < count; ++i )
					{
						if ( Random.value < 0.35f )
						{
							position.x = x + ( step * i ) + decSize;
							position.z = 28;
							AddRoofProp( roofPipesLong, position );
						}
					}
				}

				// pipes short
				{
					int step = 80;
					int count = ( width - 40 ) / step;
					int i = 0;
					
					Vector3 position = Vector3.zero;
					position.y = height;
					
					for ( i = 0; i < count; ++i )
					{
						if ( Random.value < 0.35f )
						{
							position.x = x + ( step * i ) + 2 + decSize;
							position.z = 38;
							AddRoofProp( roofPipesShort, position );
						}
					}
				}

				// antennas
				if ( Random.value < 0.5f )
				{
					int step = 40;
					int count = ( width - 32 ) / step;
					int i = 0;
					
					Vector3 position = Vector3.zero;
					position.y = height;
					
					for ( i = 0; i < count; ++i )
					{
						if ( Random.value < 0.3f )
						{
							position.x = x + ( step * i ) + decSize;
							position.z = roofPosZ;
							AddRoofProp( roofAntennas, position );
						}
					}
				}
			}
			else
			{
				// skylights
				{
					int step = 140;
					int count = width / step;
					int i = 0;
					
					Vector3 position = Vector3.zero;
					position.y = height;
					
					for ( i = 0; i < count; ++i )
					{
						if ( Random.value < 0.5f )
						{
							position.x = x + ( step * i ) + decSize;
							position.z = 44;
							AddRoofProp( roofSkylights, position );
						}
					}
				}
				
				// doors
				{
					int step = 200;
					int count = width / step;
					int i = 0;
					
					Vector3 position = Vector3.zero;
					position.y = height;
					
					for ( i = 0; i < count; ++i )
					{
						if ( Random.value < 0.25f )
						{
							position.x = x + ( step * i ) + decSize;
							position.z = roofPosZ;
							AddRoofProp( roofDoors, position );
						}
					}
				}
				
				// water towers
				{
					int step = 200;
					int count = width / step;
					int i = 0;
					
					Vector3 position = Vector3.zero;
					position.y = height;
					
					for ( i = 0; i < count; ++i )
					{
						if ( Random.value < 0.5f )
						{
							position.x = x + ( step * i ) + decSize;
							position.z = roofPosZ;
							AddRoofProp( roofWaterTowers, position );
						}
					}
				}
			}
			
			// fences
			if ( Random.value < 0.4f )
			{
				int step = 32;
				// Fences fill every slot, starting one step in, with two fewer pieces than width /
				// step; widths under 64 give a negative count and no fence.
				int count = width / step - 2;
				
				Vector3 position = Vector3.zero;
				position.y = height;
				position.x = x + step;
				position.z = 0;
				
				for ( int i = 0; i < count; ++i )
				{
					AddRoofProp( roofFences, position );
					position.x += step;
				}
			}
		}
		
		/// <summary>
		/// Retrieves a model parented to the structure and raises y by the model's height, so the
		/// given y is where its base sits, since rows stack downward from y = 0. It also adds
		/// roofPosZ to z, making every depth passed in relative to that offset.
		/// </summary>
		void AddRoofProp( ComponentPool<GameModel> propPool, Vector3 position )
		{
			ComponentPool<GameModel>.Reference propReference = propPool.Retrieve( parent );
			GameModel model = propReference.component;
			
			position.y += model.size.y;
			position.z += roofPosZ;
			AddProp( propReference, position );
		}

		/// <summary>
		/// Caps are 16 wide and inner columns 32, the same 16 and 32 units used for insets in
		/// OnSet.
		/// </summary>
		protected override int GetColumnCapWidth()
		{
			return 16;
		}
		
		protected override int GetColumnWidth()
		{
			return 32;
		}
		
		protected override void FillColumnCap( GameSequence.Structure.Column column, Vector3 position,
			bool isStart )
		{
			// The start cap uses the left pools and the end cap uses the right pools.
			ComponentPool<Transform> walls = isStart ? wallsLeft : wallsRight;
			ComponentPool<Transform> roofs = isStart ? roofsLeft : roofsRight;

			FillColumnCap( column, position, isStart, walls, roofs );
		}
		
		protected override void FillColumn( GameSequence.Structure.Column column, Vector3 position )
		{
			FillColumn( column, position, wallsMiddle, windows, roofsMiddle );
		}
		
		protected virtual void FillColumnCap( GameSequence.Structure.Column column, Vector3 position,
			bool isStart, ComponentPool<Transform> wallPool, ComponentPool<Transform> roofPool )
		{
			ComponentPool<Transform> pool = null;
			
			// Stacks tilesHeight rows 16 apart going down from y = 0: the top row comes from
			// roofPool and every lower row from wallPool.
			for ( int j = 0; j < tilesHeight; ++j )
			{
				position.y = -j * 16;
				pool = ( 0 == j ) ? roofPool : wallPool;
				
				column.Add( pool, position );
			}
		}

		protected virtual void FillColumn( GameSequence.Structure.Column column, Vector3 position,
			ComponentPool<Transform> wallPool, ComponentPool<Transform> windowPool, ComponentPool<Transform> roofPool )
		{
			// Only raised or sloped tops add a piece above the roof, at depth roofPosZ, on middle
			// columns in [roofTopMiddleColumn, roofTopRightColumn); y equals roofTopHeight in both
			// arms.
			if ( roofTopHeight > 0 )
			{
				position.z = roofPosZ;

				if ( ( column.index >= roofTopMiddleColumn ) && ( column.index < roofTopRightColumn ) )
				{
					position.y = ( roofTopHeight == 16 ) ? 16 : roofTopHeight;
					column.Add( roofTopMiddle, position );
				}
			}

			position.z = 0;
			
			// Row 0 is roof, odd rows are wall, and even rows from 2 are windows; tilesHeight 5
			// gives roof, wall, window, wall, window.
			for ( int j = 0; j < tilesHeight; ++j )
			{
				position.y = -j * 16;
				
				ComponentPool<Transform> pool = roofPool;
				
				if ( j > 0 )
				{
					pool = ( 1 == j % 2 ) ? wallPool : windowPool;
				}
				
				column.Add( pool, position );
			}
		}

		protected virtual void GetRoofPools( out ComponentPool<Transform> left, out ComponentPool<Transform> middle,
			out ComponentPool<Transform> right )
		{
			// One index picks all three pieces so they match, so the three roof arrays must be
			// non-empty and the same length. Virtual so BuildingCollapse can pick from its own
			// arrays.
			int i = Random.Range( 0, roofLeftVariants.Length );

			left = roofLeftVariants[i];
			middle = roofMiddleVariants[i];
			right = roofRightVariants[i];
		}
		
		protected virtual void GetWallPools( out ComponentPool<Transform> left, out ComponentPool<Transform> middle,
			out ComponentPool<Transform> right )
		{
			// Same rule as GetRoofPools: one index for all three wall pieces, so the wall arrays
			// must be non-empty and the same length.
			int i = Random.Range( 0, wallLeftVariants.Length );

			left = wallLeftVariants[i];
			middle = wallMiddleVariants[i];
			right = wallRightVariants[i];
		}
	}
}
