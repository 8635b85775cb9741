/*
 * Builds a billboard obstacle sequence out of pooled 32-unit tiles: a catwalk row along the
 * bottom, a randomly tall grid of sign tiles above it, a post at its center and up to three
 * randomly placed damage props. CreateStructure makes the nested Billboard and keeps it in a
 * field, and the outer OnSet then picks its row count, so CreateStructure must run before OnSet.
 * The outer OnSet also narrows the sequence to at most twice the sign's height. The Billboard
 * supplies its end columns through FillColumnCap and the rest through FillColumn. All tile pools
 * are static and shared by every instance, and Billboard.CreateResourcePools creates them once.
 */
using UnityEngine;

public class GameSequenceBillboard : GameSequence {
    /// <summary>
    /// Edge length of every sign and catwalk tile; it sets column widths, row spacing and the sign
    /// height.
    /// </summary>
    private const int signTileSize = 32;

    public Transform signLeftTopPrefab;
    public Transform signLeftMiddlePrefab;
    public Transform signLeftBottomPrefab;

    public Transform signMiddleTopPrefab;
    public Transform signMiddleMiddlePrefab;
    public Transform signMiddleBottomPrefab;

    public Transform signRightTopPrefab;
    public Transform signRightMiddlePrefab;
    public Transform signRightBottomPrefab;

    public Transform signDamage01Prefab;
    public Transform signDamage02Prefab;
    public Transform signDamage03Prefab;

    // these prefabs are instantiated typed (to GameModel)
    public GameModel catwalkLeftPrefab;
    public GameModel catwalkMiddlePrefab;
    public GameModel catwalkRightPrefab;
    public GameModel postPrefab;

    /// <summary>
    /// Set by CreateStructure; OnSet and GetDovesBounds read it, so both depend on CreateStructure
    /// having run first.
    /// </summary>
    private Billboard billboard;

    public override Type type { get { return Type.Billboard; }}

    public override void CreateResourcePools(GameResources resources) {
        base.CreateResourcePools(resources);

        Billboard.CreateResourcePools(this, resources);
    }

    protected override void OnSet() {
        // Integer Random.Range excludes the upper bound, so the sign has 3 to 7 rows, which is 96
        // to 224 units tall.
        billboard.signRowsCount = Random.Range(3, 8);
        var billboardHeight = billboard.signRowsCount * signTileSize;

        // limit the billboard's width
        var maxWidth = billboardHeight * 2;
        // Example: 3 rows give height 96 and maxWidth 192; a 300-wide sequence is moved right by
        // min(108, 64) = 64 and cut to 192, trimming 64 from the left and 44 from the right.
        if (size.x > maxWidth) {
            position.x += Mathf.Min(size.x - maxWidth, 64);
            size.x = maxWidth;
        }
        // update sequence height
        size.y = signTileSize;
    }

    protected override Structure CreateStructure() {
        billboard = new Billboard();
        return billboard;
    }

    /// <summary>
    /// Keeps the base bounds' horizontal extent but fits the height to the sign rows, resting on y
    /// = 0, in a slab 14 deep centered at z 24.
    /// </summary>
    protected override Bounds GetDovesBounds() {
        var bounds = base.GetDovesBounds();
        var size = bounds.size; size.y = billboard.signHeight; size.z = 14;
        var center = bounds.center; center.y = size.y / 2; center.z = 24;
        return new Bounds(center, size);
    }

    protected class Billboard : Structure {
        // leave field public since it's set outside the instance
        public int signRowsCount;

        static ComponentPool<Transform> signLeftTopPool = null;
        static ComponentPool<Transform> signLeftMiddlePool, signLeftBottomPool;
        static ComponentPool<Transform> signMiddleTopPool, signMiddleMiddlePool, signMiddleBottomPool;
        static ComponentPool<Transform> signRightTopPool, signRightMiddlePool, signRightBottomPool;
        static ComponentPool<Transform> signDamage01Pool, signDamage02Pool, signDamage03Pool;
        static ComponentPool<Transform> catwalkLeftPool, catwalkMiddlePool, catwalkRightPool;
        static ComponentPool<Transform> postPool;

        /// <summary>
        /// Counts only the sign rows; the catwalk tile stacked below them is not included.
        /// </summary>
        public int signHeight { get { return signRowsCount * signTileSize; } }

        public static void CreateResourcePools(GameSequenceBillboard prefab, GameResources resources) {
            // The pools are static, so only the first call creates them; postPool is assigned
            // last, so once it is set the whole set exists.
            if (postPool != null) {
                return;
            }

            signLeftTopPool = resources.CreatePool<Transform>(prefab.signLeftTopPrefab, 2);
            signLeftMiddlePool = resources.CreatePool<Transform>(prefab.signLeftMiddlePrefab, 6);
            signLeftBottomPool = resources.CreatePool<Transform>(prefab.signLeftBottomPrefab, 2);

            signMiddleTopPool = resources.CreatePool<Transform>(prefab.signMiddleTopPrefab, 20);
            signMiddleMiddlePool = resources.CreatePool<Transform>(prefab.signMiddleMiddlePrefab, 100);
            signMiddleBottomPool = resources.CreatePool<Transform>(prefab.signMiddleBottomPrefab, 20);

            signRightTopPool = resources.CreatePool<Transform>(prefab.signRightTopPrefab, 2);
            signRightMiddlePool = resources.CreatePool<Transform>(prefab.signRightMiddlePrefab, 6);
            signRightBottomPool = resources.CreatePool<Transform>(prefab.signRightBottomPrefab, 2);

            signDamage01Pool = resources.CreatePool<Transform>(prefab.signDamage01Prefab, 2);
            signDamage02Pool = resources.CreatePool<Transform>(prefab.signDamage02Prefab, 2);
            signDamage03Pool = resources.CreatePool<Transform>(prefab.signDamage03Prefab, 2);

            // The catwalk and post prefabs are GameModel components, so these pools pass
            // GameModel.Instantiate to create their copies.
            catwalkLeftPool = resources.CreatePool<Transform>(prefab.catwalkLeftPrefab, 2, GameModel.Instantiate);
            catwalkMiddlePool = resources.CreatePool<Transform>(prefab.catwalkMiddlePrefab, 20, GameModel.Instantiate);
            catwalkRightPool = resources.CreatePool<Transform>(prefab.catwalkRightPrefab, 2, GameModel.Instantiate);

            postPool = resources.CreatePool<Transform>(prefab.postPrefab, 2, GameModel.Instantiate);
        }

        protected override void OnSet() {
            // place post on sequence center
            AddProp(postPool.Retrieve(parent), new Vector3(width / 2f, 0, 0));
            // use a random orientation for the billboard's content
            var isGraffitiFront = Random.value < 0.5f;
            var spacing = 4; // distance from the billboard's edges
            var graffitiSize = 60; // room kept free for a graffiti
            var thirdWidth = (width - spacing * 2) / 3; // width of each graffiti area

            // compute min/max spawn point
            var minSpawnArea = new Vector2(spacing, graffitiSize + spacing);
            // Example: width 200 gives thirdWidth (200 - 8) / 3 = 64, so the left area spans x 4
            // to 8, and after the shifts below the middle area spans 68 to 72 and the right 132 to
            // 136, with y from 64 to signHeight - 4.
            var maxSpawnArea = new Vector2(spacing + thirdWidth - graffitiSize, signHeight - spacing);

            // left graffiti
            if (Random.value < 0.65f) {
                // The orientation flag swaps damage 03 and damage 01 between the left and right
                // areas; the middle area always uses damage 02.
                AddDamage(minSpawnArea, maxSpawnArea, isGraffitiFront ? signDamage03Pool : signDamage01Pool);
            }
            // shifts spawn areas one third to the right
            minSpawnArea.x += thirdWidth;
            maxSpawnArea.x += thirdWidth;
            // middle graffiti has a lower probability of spawning
            if (Random.value < 0.35f) {
                AddDamage(minSpawnArea, maxSpawnArea, signDamage02Pool);
            }
            // shifts spawn areas one third to the right
            minSpawnArea.x += thirdWidth;
            maxSpawnArea.x += thirdWidth;
            // rightmost graffiti
            if (Random.value < 0.65f) {
                AddDamage(minSpawnArea, maxSpawnArea, isGraffitiFront ? signDamage01Pool : signDamage03Pool);
            }
        }

        /// <summary>
        /// End caps and inner columns are both exactly one tile wide.
        /// </summary>
        protected override int GetColumnCapWidth() { return signTileSize; }
        protected override int GetColumnWidth() { return signTileSize; }

        /// <summary>
        /// Stacks upward from the given position: a catwalk end, then signRowsCount sign tiles (one
        /// bottom, signRowsCount - 2 middle, one top), each 32 units above the last; isStart picks
        /// the left pieces, otherwise the right ones. With 3 rows the column holds the catwalk, a
        /// bottom tile, one middle tile and a top tile.
        /// </summary>
        protected override void FillColumnCap(Column column, Vector3 position, bool isStart) {
            column.Add(isStart ? catwalkLeftPool : catwalkRightPool, position);
            position.y += signTileSize;

            column.Add(isStart ? signLeftBottomPool : signRightBottomPool, position);
            for (var i = 1; i < signRowsCount - 1; ++i) {
                position.y += signTileSize;
                column.Add(isStart ? signLeftMiddlePool : signRightMiddlePool, position);
            }
            position.y += signTileSize;
            column.Add(isStart ? signLeftTopPool : signRightTopPool, position);
        }

        /// <summary>
        /// Same stacking as FillColumnCap, but with the middle catwalk piece and the middle sign
        /// pieces.
        /// </summary>
        protected override void FillColumn(Column column, Vector3 position) {
            column.Add(catwalkMiddlePool, position);
            position.y += signTileSize;

            column.Add(signMiddleBottomPool, position);
            for (var i = 1; i < signRowsCount - 1; ++i) {
                position.y += signTileSize;
                column.Add(signMiddleMiddlePool, position);
            }
            position.y += signTileSize;
            column.Add(signMiddleTopPool, position);
        }

        void AddDamage(Vector2 min, Vector2 max, ComponentPool<Transform> damagePool) {
            var randomPosition = Vector3.zero;
            // Integer Random.Range excludes max, so each coordinate falls from min up to max - 1.
            randomPosition.x = Random.Range((int)min.x, (int)max.x);
            randomPosition.y = Random.Range((int)min.y, (int)max.y);
            AddProp(damagePool.Retrieve(parent), randomPosition);
        }
    }
}
