/*
 * Crane sequence: a one-row structure of left cap, middle and right cap pieces at depth 16, plus
 * props that form a tower. Its height comes from the middle prefab. Static pools are created once
 * by CreateResourcePools, which does not call the base method. The nested Crane's OnSet places two
 * edge antennas, then picks one of two mirrored layouts 50/50 for the shaft column, counterweight,
 * hook, cabin and cabin antenna.
 */
using UnityEngine;

public class GameSequenceCrane : GameSequence
{
	public GameModel leftPrefab;
	public GameModel middlePrefab;
	public GameModel rightPrefab;
	public GameModel shaftPrefab;
	public GameModel hookPrefab;
	public GameModel counterweightPrefab;
	public GameModel cabinPrefab;
	public GameModel antennaPrefab;

	public override GameSequence.Type type
	{
		get
		{
			return GameSequence.Type.Crane;
		}
	}
	
	public override void CreateResourcePools( GameResources resources )
	{
		Crane.CreateResourcePools( this, resources );
	}

	protected override void OnSet()
	{
		// The sequence height is the middle piece's height, since each column holds a single
		// piece.
		size.y = middlePrefab.size.y;
	}

	protected override GameSequence.Structure CreateStructure()
	{
		return new Crane();
	}

	protected class Crane : GameSequence.Structure
	{
		static ComponentPool<Transform> lefts;
		static ComponentPool<Transform> middles;
		static ComponentPool<Transform> rights;
		static ComponentPool<Transform> shafts;
		static ComponentPool<Transform> hooks;
		static ComponentPool<Transform> counterweights;
		static ComponentPool<Transform> cabins;
		static ComponentPool<Transform> antennas;
		static Vector2 antennaSize;

		public static void CreateResourcePools( GameSequenceCrane prefab, GameResources resources )
		{
			if ( null != lefts )
			{
				return;
			}

			lefts = resources.CreatePool<Transform>( prefab.leftPrefab, 3, GameModel.Instantiate );
			middles = resources.CreatePool<Transform>( prefab.middlePrefab, 42, GameModel.Instantiate );
			rights = resources.CreatePool<Transform>( prefab.rightPrefab, 3, GameModel.Instantiate );
			shafts = resources.CreatePool<Transform>( prefab.shaftPrefab, 30, GameModel.Instantiate );
			hooks = resources.CreatePool<Transform>( prefab.hookPrefab, 3, GameModel.Instantiate );
			counterweights = resources.CreatePool<Transform>( prefab.counterweightPrefab, 3, GameModel.Instantiate );
			cabins = resources.CreatePool<Transform>( prefab.cabinPrefab, 3, GameModel.Instantiate );
			antennas = resources.CreatePool<Transform>( prefab.antennaPrefab, 3, GameModel.Instantiate );

			antennaSize = prefab.antennaPrefab.size;
		}

		protected override void OnSet()
		{
			Vector3 position = Vector3.zero;
			// Props are placed by their top edge, so y = antennaSize.y puts an antenna's base at y
			// = 0. The two edge antennas sit 1 unit in from each end.
			position.y = antennaSize.y;
			position.z = 16;

			position.x = 1;
			AddProp( antennas.Retrieve( parent ), position );
			position.x = width - antennaSize.x - 1;
			AddProp( antennas.Retrieve( parent ), position );

			// The mast offset is 35% of the width, truncated. pairsCount is ceil(tilesHeight / 2)
			// + 1, but the loops start at 1, so ceil(tilesHeight / 2) shafts are added every 32
			// units down; tilesHeight 5 gives shafts at -32, -64 and -96.
			int craneHalfWidth = (int)( width * 0.35f );
			int pairsCount = Mathf.CeilToInt( tilesHeight / 2.0f ) + 1;	// plus the first shaft

			if ( Random.value < 0.5f )
			{
				position.Set( craneHalfWidth, 0, 16 );

				for ( int i = 1; i < pairsCount; ++i )
				{
					position.y = -i * 32;
					AddProp( shafts.Retrieve( parent ), position );
				}

				// The 0.1 offsets give the counterweight and the cabin antenna their own depth,
				// 0.1 less than the shafts or cabin they overlap.
				position.Set( 0, 0, 16 - 0.1f );
				AddProp( counterweights.Retrieve( parent ), position );
				
				// The hook lies at least 64 right of the mast. Example: width 640 gives
				// craneHalfWidth 224 and x from 288 up to 575.
				position.x = craneHalfWidth + 64 + Random.Range( 0, width - craneHalfWidth - 128 );
				AddProp( hooks.Retrieve( parent ), position );

				position.Set( craneHalfWidth, 0, -8 );
				AddProp( cabins.Retrieve( parent ), position );

				position.Set( craneHalfWidth + 1, antennaSize.y, -8 + 0.1f );
				AddProp( antennas.Retrieve( parent ), position );
			}
			else
			{
				// Mirrored layout: the mast is craneHalfWidth + 32 from the right edge, the
				// counterweight 80 from the right, and the hook left of the mast. Example: width
				// 640 gives baseX 384 and hook x from 0 up to 287.
				int baseX = width - craneHalfWidth - 32;
				position.Set( baseX, 0, 16 );

				for ( int i = 1; i < pairsCount; ++i )
				{
					position.y = -i * 32;
					AddProp( shafts.Retrieve( parent ), position );
				}
				
				position.Set( width - 80, 0, 16 - 0.1f );
				AddProp( counterweights.Retrieve( parent ), position );
				
				position.x = Random.Range( 0, width - craneHalfWidth - 128 );
				AddProp( hooks.Retrieve( parent ), position );
				
				position.Set( baseX, 0, -8 );
				AddProp( cabins.Retrieve( parent ), position );
				
				position.Set( baseX + 1, antennaSize.y, -8 + 0.1f );
				AddProp( antennas.Retrieve( parent ), position );
			}
		}

		protected override int GetColumnCapWidth()
		{
			return 32;
		}
		
		protected override int GetColumnWidth()
		{
			return 32;
		}

		/// <summary>
		/// Caps and inner columns are all 32 wide and hold one piece each at depth 16.
		/// </summary>
		protected override void FillColumnCap( GameSequence.Structure.Column column, Vector3 position,
			bool isStart )
		{
			position.z = 16;
			column.Add( isStart ? lefts : rights, position );
		}
		
		protected override void FillColumn( GameSequence.Structure.Column column, Vector3 position )
		{
			position.z = 16;
			column.Add( middles, position );
		}
	}
}
