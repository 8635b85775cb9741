/*
 * Builds a hallway sequence: a building with an open hall of hallwayHeightTiles tiles at the
 * bottom and a wall section above it that reaches a total height of 480. CreateResourcePools fills
 * static pools that every hallway shares, and only the first call creates them. OnSet sizes the
 * upper section, adds the two top side pieces, the top collider and two windows, and writes the
 * upper offset and tile count into the BuildingHallway kept from CreateStructure. The structure's
 * FillColumn and FillColumnCap read those two fields when they lay each column, and only this
 * class's OnSet assigns them.
 */
using System;
using UnityEngine;

public class GameSequenceHallway : GameSequenceBuilding
{
    public BoxCollider2D boxColliderTop;

    public GameObject sideLeftTopPrefab;
    public GameObject sideRightTopPrefab;

    public GameModel hallLeftPrefab;
    public GameModel hallMiddlePrefab;
    public GameModel hallRightPrefab;

    public Transform hallCeilingLeftPrefab;
    public Transform hallCeilingMiddlePrefab;
    public Transform hallCeilingRightPrefab;

    public GameModel hallDoorsPrefab;
    public GameWindow hallWindowPrefab;

    /// <summary>
    /// Static, so one pool serves every hallway instance; it is created only while it is still
    /// null.
    /// </summary>
    private static ComponentPool<GameObstacle> obstaclesHallway;
    private static ComponentPool<GameWindow> hallWindows;

    private BuildingHallway buildingHallway;
    /// <summary>
    /// Size of the region above the hall; x stays the sequence width, and OnSet replaces y with the
    /// remaining height.
    /// </summary>
    private Vector3 sizeUpper = Vector3.zero;

    public override GameSequence.Type type
    {
        get 
        {
            return GameSequence.Type.Hallway;
        }
    }

    public override void CreateResourcePools(GameResources resources)
    {
        base.CreateResourcePools(resources);

        // Only the first call creates the static pools, including the structure's pools; later
        // calls skip all three creations.
        if (obstaclesHallway == null)
        {
            obstaclesHallway = resources.CreatePool<GameObstacle>(obstaclePrefab, 10);
            hallWindows = resources.CreatePool<GameWindow>(hallWindowPrefab, 6);
            BuildingHallway.CreateResourcePools(this, resources);
        }

        // Sits outside the guard, so the window prefab's own pools are requested on every call.
        hallWindowPrefab.CreateResourcePools(resources);
    }

    protected override void OnSet()
    {
        base.OnSet();

        sizeUpper = Size;
        // Upper height is what remains of 480 after the hall and the base height, e.g.
        // hallwayHeightTiles 4, tileSize 32, Size.y 160 gives 480 - 128 - 160 = 192.
        sizeUpper.y = 480f - hallwayHeightTiles * tileSize - sizeUpper.y;

        AddSide(sideLeftTopPrefab, new Vector3(0f, hallwayHeightTiles * tileSize, 0f));
        // The right top side sits at x = width, the far edge, at the same height as the left one.
        AddSide(sideRightTopPrefab, new Vector3(sizeUpper.x, hallwayHeightTiles * tileSize, 0f));

        buildingHallway.upperOffsetYTiles = hallwayHeightTiles;
        // Rounded to whole tiles, e.g. 192 / 32 = 6; a height that is not a multiple of tileSize
        // is rounded to the nearest tile.
        buildingHallway.upperSizeYTiles = Mathf.RoundToInt(sizeUpper.y / tileSize);

        // The collider is the upper height plus 480. Its center is raised by half its height plus
        // the hall height, so its bottom edge lies on the hall top: 672 tall gives center y 336 +
        // 128 = 464 and bottom 128.
        boxColliderTop.size = new Vector2(sizeUpper.x, sizeUpper.y + 480f);
        boxColliderTop.center = new Vector2(boxColliderTop.size.x / 2f, boxColliderTop.size.y / 2f + hallwayHeightTiles * tileSize);

        // First window starts 1 unit inside the left edge, on top of the hall.
        Vector3 windowPosition = new Vector3(Position.x + 1, Position.y + hallwayHeightTiles * tileSize, 0);
        ComponentPool<GameWindow>.Reference window = hallWindows.Retrieve();
        window.component.Reset(windowPosition, hallwayHeightTiles);
        // Second window is right-aligned: its left edge is the right edge minus the width of
        // windowModelPrefabs[4] minus 1. This needs at least five window model prefabs.
        windowPosition.x = Position.x + Size.x - window.component.windowModelPrefabs[4].size.x - 1;
        window = hallWindows.Retrieve();
        window.component.Reset(windowPosition, hallwayHeightTiles);
    }

    protected override bool HasDoves()
    {
        return false;
    }

    protected override void ScatterObstacles()
    {
        // On the first sequence, Legs games get no obstacles and other modes get two at fixed
        // offsets 512 and 768; later sequences use the base random scatter.
        if (sequenceNumber == 0)
        {
            if (GameGlobal.gameType != GameType.Legs)
            {
                AddObstacle(GetObstaclePool(), 512f);
                AddObstacle(GetObstaclePool(), 768f);
            }
        }
        else
        {
            base.ScatterObstacles();
        }
    }

    protected override float GetObstacleProbability()
    {
        // Windows mode gets 0.35, every other mode 0.65.
        return GameGlobal.gameType == GameType.Windows ? 0.35f : 0.65f;
    }

    protected override ComponentPool<GameObstacle> GetObstaclePool()
    {
        return obstaclesHallway;
    }

    protected override Structure CreateStructure()
    {
        // Kept as its concrete type so OnSet can set the upper offset and size fields.
        buildingHallway = new BuildingHallway();
        return buildingHallway;
    }

	/// <summary>
	/// Building without a roof that is always visible; it adds hall floor and ceiling pieces to
	/// every column and stacks upperSizeYTiles tiles above the ceiling.
	/// </summary>
	private class BuildingHallway : GameSequenceBuilding.Building
    {
        public int upperOffsetYTiles;
        public int upperSizeYTiles;

        private static ComponentPool<Transform>[] floorLeftVariants;
        private static ComponentPool<Transform>[] floorMiddleVariants;
        private static ComponentPool<Transform>[] floorRightVariants;

        private static ComponentPool<Transform> hallLeft;
        private static ComponentPool<Transform> hallMiddle;
        private static ComponentPool<Transform> hallRight;

        private static ComponentPool<Transform> hallCeilingLeft;
        private static ComponentPool<Transform> hallCeilingMiddle;
        private static ComponentPool<Transform> hallCeilingRight;

        private static ComponentPool<GameModel> hallDoors;

        public static void CreateResourcePools(GameSequenceHallway hallwayPrefab, GameResources resources)
        {
            if (floorLeftVariants == null)
            {
                // Floor variants reuse the roof prefab lists; GetRoofPools relies on the same
                // index meaning the same variant in all three arrays.
                floorLeftVariants = Building.CreatePools(resources, hallwayPrefab.roofLeftPrefabs, 3);
                floorMiddleVariants = Building.CreatePools(resources, hallwayPrefab.roofMiddlePrefabs, 42);
                floorRightVariants = Building.CreatePools(resources, hallwayPrefab.roofRightPrefabs, 3);

                hallLeft = resources.CreatePool<Transform>(hallwayPrefab.hallLeftPrefab, 3, GameModel.Instantiate);
                hallMiddle = resources.CreatePool<Transform>(hallwayPrefab.hallMiddlePrefab, 42, GameModel.Instantiate);
                hallRight = resources.CreatePool<Transform>(hallwayPrefab.hallRightPrefab, 3, GameModel.Instantiate);

                hallCeilingLeft = resources.CreatePool<Transform>(hallwayPrefab.hallCeilingLeftPrefab, 3);
                hallCeilingMiddle = resources.CreatePool<Transform>(hallwayPrefab.hallCeilingMiddlePrefab, 42);
                hallCeilingRight = resources.CreatePool<Transform>(hallwayPrefab.hallCeilingRightPrefab, 3);

                hallDoors = resources.CreatePool<GameModel>(hallwayPrefab.hallDoorsPrefab, 10, GameModel.InstantiateCompound);
            }
        }

        protected override void OnSet()
        {
            base.OnSet();
            
            // Door slots fit one per 4 tiles after 3 tiles of margin, e.g. width 640, tileSize 32:
            // (20 - 3) / 4 = 4.25, truncated to 4, so i runs 1 to 3.
            int maximum = (int)((width / tileSize - 3f) / 4f);

            for (int i = 1; i < maximum; i++)
            {
                // Each slot is skipped when the random value exceeds 0.65, so a door appears about
                // 65% of the time.
                if (UnityEngine.Random.value > 0.65f)
                {
                    continue;
                }

                ComponentPool<GameModel>.Reference door = hallDoors.Retrieve(parent);
                // Slots are 64 units apart, offset by -16: i = 1, 2, 3 gives x 48, 112, 176; y is
                // the door's own height and z is 31.
                Vector3 doorPosition = new Vector3(i * 16 * 4 - 16, door.component.size.y, 31);
                this.AddProp(door, doorPosition);
            }
        }

        protected override bool HasRoof()
        {
            return false;
        }

        public override bool IsVisible()
        {
            return true;
        }

        protected override void GetRoofPools(out ComponentPool<Transform> left, out ComponentPool<Transform> middle, out ComponentPool<Transform> right)
        {
            // One random index selects the matching left, middle and right variant; all three
            // arrays must be at least as long as floorLeftVariants.
            int index = UnityEngine.Random.Range(0, floorLeftVariants.Length);
            left = floorLeftVariants[index];
            middle = floorMiddleVariants[index];
            right = floorRightVariants[index];
        }

        protected override void FillColumnCap(Structure.Column column, Vector3 position, bool isStart, ComponentPool<Transform> wallPool, ComponentPool<Transform> roofPool)
        {
            base.FillColumnCap(column, position, isStart, wallPool, roofPool);
            // Hall cap pieces sit at y 32 and depth 32; the ceiling cap sits at the top of the
            // hall.
            column.Add(isStart ? hallLeft : hallRight, new Vector3(position.x, 32f, 32f));
            column.Add(isStart ? hallCeilingLeft : hallCeilingRight, new Vector3(position.x, upperOffsetYTiles * tileSize));

            for (int i = 0; i < upperSizeYTiles; ++i)
            {
                // Upper tiles start one tile above the ceiling row, e.g. offset 4, size 6,
                // tileSize 32 gives y 160 through 320.
                position.y = (i + upperOffsetYTiles + 1) * tileSize;
                column.Add(wallPool, position);
            }
        }

        protected override void FillColumn(Structure.Column column, Vector3 position, ComponentPool<Transform> wallPool, ComponentPool<Transform> windowPool, ComponentPool<Transform> roofPool)
        {
            base.FillColumn(column, position, wallPool, windowPool, roofPool);
            column.Add(hallMiddle, new Vector3(position.x, 32f, 32f));
            column.Add(hallCeilingMiddle, new Vector3(position.x, upperOffsetYTiles * tileSize));

            for (int i = 0; i < upperSizeYTiles; ++i)
            {
                position.y = (i + upperOffsetYTiles + 1) * tileSize;
                // Alternates wall and window rows upward, starting with a wall at i = 0.
                column.Add((i % 2 == 0) ? wallPool : windowPool, position);
            }
        }
    }
}
