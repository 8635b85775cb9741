/*
 * Base building segment of the endless level. The static CalcSizeAndPosition picks the gap, height
 * change and width of the next segment from the previous one and the player proxy's speed and jump
 * limit. Set applies these values: it builds the Structure, sizes the collider, sets the cull
 * point and may spawn doves from a shared pool. Each OnUpdate asks listeners for the next segment
 * once the right edge is no longer culled right. It destroys the segment when that edge is culled
 * left, and otherwise lets the Structure fill and free columns as they enter and leave the view.
 */
using UnityEngine;

public abstract class GameSequence : GameEntity
{
	#region Constants
	public const float tileSize = 16f;
	private const float sizeMaxY = 480;
	#endregion

	#region Public Properties
	public System.Action<GameSequence> onExtentVisible;

	// doves
	private const int dovesCountMaxBase = 11;
	private const int dovesCountMaxScale = 4;
	/// <summary>
	/// 11 × (1 + 4) = 55 is the size of the doves array and the largest count Set can produce.
	/// </summary>
	private const int dovesCountMax = dovesCountMaxBase * (1 + dovesCountMaxScale);
	public GameDove dovePrefab;
	/// <summary>
	/// Static, so every sequence type shares the one dove pool. The first CreateResourcePools call
	/// that has a prefab creates it.
	/// </summary>
	private static ComponentPool<GameDove> dovePool;

	public BoxCollider2D boxCollider;
	#endregion

	#region Non Public Properties
	public int sequenceNumber { get; private set; }
	protected int dovesCount { get; private set; }
	protected GameSequence.Structure structure { get; private set; }
	#endregion

	#region Private Properties
	private GameSequence next;
	/// <summary>
	/// Right edge of the segment, at z 128 to match the column bounds given to the camera cull
	/// tests.
	/// </summary>
	private Vector3 cullPoint = Vector3.zero;
	#endregion

	#region Protected Properties
	protected ComponentPool<GameDove>.Reference[] doves = new ComponentPool<GameDove>.Reference[dovesCountMax];
	protected Vector3 position = new Vector3();
	protected Vector3 size = new Vector3();
	protected int hallwayHeightTiles;
	#endregion

	#region Public Methods
	/// <summary>
	/// Calculates the size and position of the next sequence.
	/// This returned size may not be appropriate for the
	/// requested sequence type. e.g. there could be a hallway
	/// that is too small for a crane.
	/// </summary>
	public static void CalcSizeAndPosition(int index, GameSequence.Type type, GameSequence prev, GamePlayerProxy playerProxy, out Vector3 position, out Vector3 size)
	{
		position = Vector3.zero;
		size = Vector3.zero;

		// A single random fraction drives both the gap length and the reduction of the upward-step
		// limit.
		float x = UnityEngine.Random.Range(0, 1f);

		// Example: speed 400 gives max(4, 400 × 0.75 / 20 × 0.75) = 11.25 tiles and a minimum of
		// max(4, 4.5) = 4.5. With x at 0.5, the gap is (int)7.875 = 7 tiles.
		float lengthMax = Mathf.Max(4f, playerProxy.velocity.x * 0.75f / 20f * 0.75f);
		float lengthMin = Mathf.Max(4f, lengthMax * 0.4f);
		int tilesExtent = (int)(lengthMin + x * (lengthMax - lengthMin));	// skip x tiles

		// lets assume sequence has 32 tiles for now
		int tilesWidthTotal = 32;	// avg evenly distributed
		// Width starts from 32 tiles minus the gap. With a 7-tile gap that gives 25, so the width
		// falls between 25 and 74 tiles.
		int tilesWidthExtent = tilesWidthTotal - tilesExtent;
		// adjust for total tiles
		if (tilesWidthExtent < 15)
		{
			// Below 80% of top speed the base width is at least 15 tiles. At any speed it is at
			// least 6.
			if (playerProxy.velocity.x < playerProxy.velocityMax.x * 0.8f)
			{
				tilesWidthExtent = 15;
			}
		}
		if (tilesWidthExtent < 6)
		{
			tilesWidthExtent = 6;
		}

		// Random.Range with ints excludes its maximum, so tiles run from extent to 3 × extent - 1
		// before any adjustment.
		int tilesWidthRange = tilesWidthExtent * 2;

		// calculate tiles will be used in the next sequence
		int tiles = tilesWidthExtent + UnityEngine.Random.Range(0, tilesWidthRange);

		// adjust for legs race
		if (GameGlobal.gameType == GameType.Legs && type == GameSequence.Type.Leg && tiles > 28)
		{
			tiles = UnityEngine.Random.Range(20, 28);
		}

		// ensure tiles are an even number
		if ((tiles % 2) > 0)
		{
			// Odd counts are rounded up by one, so width is always a whole number of tile pairs.
			++tiles;
		}

		// calculate how much the y position should change;
		float maxJumpForSeconds = playerProxy.jumpTimeLimitS * 6 / 0.35f;	// in tiles
		// Room above the previous top, in tiles, minus 2 and minus the hallway height. For
		// example, a roof at y 320 gives 160 / 16 - 2 - 0 = 8, which the jump cap cuts to 6.
		float playerJumpHeightMax = (sizeMaxY - prev.position.y) / tileSize - 2 - CalcHallwayHeight(type, playerProxy.velocity.x, index);
		playerJumpHeightMax = Mathf.Min(playerJumpHeightMax, maxJumpForSeconds);
		if (playerJumpHeightMax > 0)
		{
			// A higher x, and so a longer gap, reduces how far up the next segment may step. For
			// example, ceil(6 × 0.5) = 3.
			playerJumpHeightMax = Mathf.Ceil(playerJumpHeightMax * (1 - x));
		}
		float playerJumpHeight = Mathf.Min(10.0f, prev.position.y / tileSize - 4);
		// Positive values lower the next top and negative values raise it. With a drop range of 10
		// and a rise limit of 3, the result truncates to between -3 and 6 tiles.
		int tilesHeightDelta = (int)(UnityEngine.Random.value * playerJumpHeight - playerJumpHeightMax);
		if (type == GameSequence.Type.Hallway && tilesExtent < 10)
		{
			tilesHeightDelta /= 2;
		}
		// A zero change becomes a one-tile rise, so consecutive tops always differ.
		if (tilesHeightDelta == 0)
		{
			tilesHeightDelta = -1;
		}

		// calculate next pos
		position.x = prev.position.x + prev.size.x + tilesExtent * GameSequence.tileSize;
		position.y = prev.position.y - tilesHeightDelta * GameSequence.tileSize;

		size.x = tiles * GameSequence.tileSize;
		// Height equals the top y, so the segment reaches from its top down to y 0.
		size.y = position.y;

		// adjust size for bombs race
		if (GameGlobal.gameType == GameType.Bombs)
		{
			// adjust following sequence to be wide
			tiles = Mathf.Min((int)(playerProxy.velocity.x * 1.5f) + 1, tilesWidthRange);

			// remember tiles are multiple of 2
			if ((tiles % 2) > 0)
			{
				++tiles;
			}

			size.x = Mathf.Max(size.x, tiles * GameSequence.tileSize);
		}

		// adjust collapse race
		else if (GameGlobal.gameType == GameType.Collapse && type == GameSequence.Type.Collapse)
		{
			// In collapse mode a segment whose width-to-height ratio exceeds 0.015 × speed is
			// narrowed toward that ratio. The narrower width is used only if it is not below the
			// base width.
			float speedDistRatio = playerProxy.velocity.x * 0.015f;
			if (size.x / size.y > speedDistRatio)
			{
				tiles = (int)(speedDistRatio * size.y / GameSequence.tileSize);
				if ((tiles % 2) > 0)
				{
					++tiles;
				}

				if (tiles >= tilesWidthExtent)
				{
					size.x = tiles * GameSequence.tileSize;
				}
			}
		}
	}

	public Vector3 Position
	{
		get { return position; }
	}

	public Vector3 Size
	{
		get { return size; }
	}

	public abstract GameSequence.Type type { get; }

	public virtual void CreateResourcePools(GameResources resources)
	{
		// Creates the shared pool only once, with room for 100 doves. Later calls, and types that
		// have no prefab, leave it alone.
		if (dovePool == null && null != dovePrefab)
		{
			dovePool = resources.CreatePool<GameDove>(dovePrefab, 100, null);
		}
	}

	public void Set(Vector3 pos, Vector3 size, int index, float playerSpeedX)
	{
		// Set runs in this order: reset, store position and size, hallway height, OnSet colors,
		// structure, transform, collider, cull point, doves, enable, and then OnSetPost.
		Reset();

		this.sequenceNumber = index;

		position = pos;
		this.size = size;

		// calculate hallway height
		hallwayHeightTiles = CalcHallwayHeight(type, playerSpeedX, index);

		// this call sets appropriate colors
		OnSet();

		// reset other stuffs
		int height = Mathf.RoundToInt(position.y / GameSequence.tileSize);

		// Structure x positions are world coordinates taken from position. Width is in world units
		// and height in tiles.
		structure.Set(objTransform, position, (int)this.size.x, height);

		// update extent
		objTransform.localPosition = position;
		OnSetColliderBounds();

		// OnUpdate compares this point with the camera to request the next segment and to remove
		// this one.
		cullPoint.Set(position.x + this.size.x, 0, 128);

		// add doves
		if (HasDoves())
		{
			// Invisible mode raises the minimum scale, so the (int) step gives at least 11 × 3 =
			// 33 doves instead of 11.
			float dovesScaleMin = (GameGlobal.gameType == GameType.Invisible) ? 0.65f : 0f;
			float dovesScale = UnityEngine.Random.Range(dovesScaleMin, 1);
			// Scale 0.7 gives 11 × (int)3.8 = 33 doves. Only a scale of exactly 1 reaches 55.
			dovesCount = dovesCountMaxBase * (int)(1 + dovesScale * dovesCountMaxScale);

			var bounds = GetDovesBounds();
			Vector3 boundsMin = bounds.min;
			Vector3 boundsMax = bounds.max;
			for (int i = 0; i < dovesCount; ++i)
			{
				// create dove instance
				var dove = dovePool.Retrieve();
				doves[i] = dove;
				var doveComponent = dove.component;

				Vector3 initialPosition = position;
				initialPosition.x = UnityEngine.Random.Range(boundsMin.x, boundsMax.x);
				// Each dove starts on the bottom or the top face of the bounds. In the base bounds
				// both faces are at y 0, so only an override with height spreads them out.
				initialPosition.y = (UnityEngine.Random.value < 0.5) ? boundsMin.y : boundsMax.y;
				initialPosition.y += doveComponent.size.y;
				initialPosition.z = UnityEngine.Random.Range(boundsMin.z, boundsMax.z);

				doveComponent.Reset(position, initialPosition);
			}
		}

		enabled = true;

		OnSetPost();
	}

	public void SetNext(GameSequence sequence)
	{
		next = sequence;
	}

	/// <summary>
	/// Gives the following segment an early warning when the player enters this one.
	/// </summary>
	public virtual void OnPlayerEnter()
	{
		if (null != next)
		{
			next.OnTriggerWarning();
		}
	}

	public virtual void OnPlayerHitSide()
	{
	}

	/// <summary>
	/// Order of teardown: the structure's pooled tiles and props go back first, then subclass
	/// cleanup runs, and then the GameObject is destroyed.
	/// </summary>
	public void Destroy()
	{
		DestroyStructure();

		OnCleanUp();

		Destroy(gameObject);
	}
	#endregion

	#region Protected Methods
	protected virtual void DestroyStructure()
	{
		structure.Destroy();
	}

	protected virtual void OnSet()
	{
	}

	protected virtual void OnSetPost()
	{
	}

	protected virtual void OnSetColliderBounds()
	{
		// The collider is 10 units wider than the segment. Its center offset makes it hang right
		// and down from the local origin, which sits at the top-left corner.
		boxCollider.size = new Vector2(size.x + 10, size.y);
		boxCollider.center = new Vector2(boxCollider.size.x / 2, -boxCollider.size.y / 2);
	}

	protected virtual void OnCleanUp()
	{
	}

	protected virtual void OnTriggerWarning()
	{
	}

	protected virtual bool HasDoves()
	{
		// In Invisible mode the chance is 2, so Random.value is always below it and every segment
		// gets doves. Otherwise the chance is 35%.
		var chance = (GameGlobal.gameType == GameType.Invisible) ? 2 : 0.35f;

		return UnityEngine.Random.value < chance;
	}

	protected virtual Bounds GetDovesBounds()
	{
		// Bounds takes a size, so the area is inset by 10 units on each side horizontally, has
		// zero height and is centered at z 16.
		var center = new Vector3(size.x / 2, 0, GameSequence.tileSize);
		var sideSize = new Vector3(size.x - 20, 0, GameSequence.tileSize);
		return new Bounds(center, sideSize);
	}

	protected override void OnAwake()
	{
		enabled = false;

		// Structure must be created after the GameObject's awake is called.
		// Otherwise, the Derived class's entry referred in the Structure wouldn't
		// be initialized.
		structure = CreateStructure();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// request next sequence
		if (!GameGlobal.camera.IsCulledRight(cullPoint))
		{
			// Fires on every update while the right edge is not culled right, so listeners receive
			// it repeatedly.
			if (null != onExtentVisible)
				onExtentVisible.Invoke(this);
		}

		// remove this sequence if it's just passed off camera
		if (GameGlobal.camera.IsCulledLeft(cullPoint))
		{
			// Once the right edge is culled left, the whole segment has left the view.
			Destroy();
		}
		else
		{
			// update components
			structure.Update();
		}
	}

	protected abstract Structure CreateStructure();

	protected static int CalcHallwayHeight(Type type, float playerSpeed, int sequenceIndex)
	{
		// Only hallways have a height. It rises with speed: above 640 gives 7, above 480 gives 6,
		// above 320 gives 5, and otherwise the first segment gets 3 and later ones get 4.
		if (type != Type.Hallway) return 0;

		if (playerSpeed > 640)
		{
			return 7;
		}
		else if (playerSpeed > 480)
		{
			return 6;
		}
		else if (playerSpeed > 320)
		{
			return 5;
		}
		else if (sequenceIndex > 0)
		{
			return 4;
		}
		else
		{
			return 3;
		}
	}
	#endregion

	#region Public Classes
	public enum Type
	{
		Roof,
		Hallway,
		Collapse,
		Bomb,
		Crane,
		Billboard,
		Leg,
		IBeam
	}

	/// <summary>
	/// Lays out a segment as columns and fills only the columns in view. Subclasses supply the
	/// widths and the fill methods, and the base keeps track of the visible range and returns
	/// pooled tiles and props.
	/// </summary>
	protected abstract class Structure
	{
		protected Transform parent;
		protected int columnsCount { get; private set; }
		protected int width;
		protected int tilesWidth { get; private set; }
		protected int tilesHeight;
		private int columnsVisibleStart;
		private int columnsVisibleEnd;
		private int propsCount;

		protected abstract int GetColumnCapWidth();
		protected abstract int GetColumnWidth();

		protected abstract void FillColumnCap(Column column, Vector3 position, bool isStart);
		protected abstract void FillColumn(Column column, Vector3 position);

		/// <summary>
		/// All 80 columns are allocated once here and reused for every Set.
		/// </summary>
		public Structure()
		{
			// dynamically create all the columns
			for (int i = 0; i < columns.Length; ++i)
			{
				Column column = new Column(i);
				columns[i] = column;
			}
		}

		public void Set(Transform parent, Vector2 position, int width, int tilesHeight)
		{
			// In Invisible mode the count is zero, so Update and Destroy do nothing.
			if (!IsVisible())
			{
				columnsCount = 0;
				return;
			}

			this.parent = parent;

			// Columns are counted as the width without the two caps, divided by the column width,
			// plus 2. For example, width 512 with cap 16 and column 32 gives 480 / 32 + 2 = 17,
			// and the count must not exceed 80.
			float x = position.x;

			// create columns. First and last are chamfered to look round
			columnsCount = ((width - GetColumnCapWidth() * 2) / GetColumnWidth()) + 2;
			for (int i = 0; i < columnsCount; ++i)
			{
				Column column = columns[i];
				int columnWidth = (i == 0) ? GetColumnCapWidth() : GetColumnWidth();

				// min and max are world x values that are used only for the camera cull tests.
				column.min.x = x;
				column.max.x = column.min.x + columnWidth;
				x += columnWidth;

				column.parent = parent;
			}

			this.width = width;
			this.tilesWidth = (int)(width / tileSize);
			this.tilesHeight = tilesHeight;
			columnsVisibleStart = 0;

			OnSet();
		}

		public void Update()
		{
			GameCamera gameCam = GameGlobal.camera;

			// Moves the start index past columns that have left the view on the left and returns
			// their tiles.
			while (columnsVisibleStart < columnsCount)
			{
				Column cv = columns[columnsVisibleStart];
				if (gameCam.IsCulledLeft(cv.max))
				{
					cv.Destroy();
				}
				else
				{
					break;
				}

				++columnsVisibleStart;
			}

			// Keeps the end index from lagging behind the start, so the culled columns are not
			// filled.
			if (columnsVisibleEnd < columnsVisibleStart)
			{
				columnsVisibleEnd = columnsVisibleStart;
			}

			Vector3 position = Vector3.zero;
			// Fills columns from the end index until the next one is culled right. The index only
			// grows, so each column is filled at most once per Set.
			while (columnsVisibleEnd < columnsCount)
			{
				Column cv = columns[columnsVisibleEnd];
				if (gameCam.IsCulledRight(cv.min))
				{
					break;
				}

				if (columnsVisibleEnd > 0)
				{
					// Local x of a column. For example, with cap 16 and column 32, index 3 sits at
					// (3 - 1) × 32 + 16 = 80, and index 0 stays at 0.
					position.x = (columnsVisibleEnd - 1) * GetColumnWidth() + GetColumnCapWidth();
				}

				bool isStart = (0 == columnsVisibleEnd);
				bool isEnd = ((columnsCount - 1) == columnsVisibleEnd);
				// The first and last columns both use the cap fill. isStart tells the two apart.
				if (isStart || isEnd)
				{
					FillColumnCap(cv, position, isStart);
				}
				else
				{
					FillColumn(cv, position);
				}

				++columnsVisibleEnd;
			}
		}

		public void Destroy()
		{
			// Only columns from the visible start onward are freed here, because Update has
			// already freed the ones before it.
			for (int i = columnsVisibleStart; i < columnsCount; ++i)
			{
				columns[i].Destroy();
			}
			columnsCount = 0;

			for (int i = 0; i < propsCount; ++i)
			{
				props[i].ReturnToPool();
			}
			propsCount = 0;
		}

		protected virtual void OnSet()
		{
		}

		public virtual bool IsVisible()
		{
			return (GameType.Invisible != GameGlobal.gameType);
		}

		protected void AddProp(PoolReference prop, Vector3 position)
		{
			// Once 116 props are held, any further prop goes straight back to its pool.
			if (propsCount < props.Length)
			{
				prop.transform.localPosition = position;
				props[propsCount] = prop;
				propsCount += 1;
			}
			else
			{
				prop.ReturnToPool();
			}
		}

		/// <summary>
		/// One slice of the structure that holds up to 30 pooled tiles and returns them in Destroy.
		/// </summary>
		protected class Column
		{
			public Transform parent;
			private int tilesCount;
			public readonly int index;
			public PoolReference[] tiles = new PoolReference[10 * 3];	// groups * extents;
			public Vector3 min = new Vector3(0, 0, 128);
			public Vector3 max = new Vector3(0, 0, 128);

			public Column(int index)
			{
				this.index = index;
			}

			public void Destroy()
			{
				for (int i = 0; i < tilesCount; ++i)
				{
					tiles[i].ReturnToPool();
				}
			}

			public void Add(ComponentPool<Transform> pool, Vector3 position)
			{
				// A full column logs the x of the tile it drops and adds nothing.
				if (tiles.Length == tilesCount)
				{
					UnityEngine.Debug.Log("Tried to add tile: " + position.x);
					return;
				}

				// The tile is retrieved under the structure's parent transform, so position is
				// local to the segment.
				PoolReference tile = pool.Retrieve(parent);
				tile.transform.localPosition = position;

				tiles[tilesCount] = tile;
				tilesCount += 1;
			}
		}

		/// <summary>
		/// Fixed capacities: 80 columns and 116 props per structure.
		/// </summary>
		private Column[] columns = new Column[8 * 10];
		private PoolReference[] props = new PoolReference[116];
	}
	#endregion
}
