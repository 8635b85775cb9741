/*
 * Builds a 32-unit-tall I-beam sequence from a left cap, middle pieces alternating between two
 * models, and a right cap, with no doves. Once the leading player comes within 480 units
 * horizontally, each update sets the beam's vertical velocity to 90. IBeam keeps its pools and
 * piece widths in static fields that CreateResourcePools replaces on every call, and it reads them
 * when it lays each column.
 */
using System;
using UnityEngine;

public class GameSequenceIBeam : GameSequence
{
    public GameModel leftPrefab;
    public GameModel midleftPrefab;
    public GameModel midrightPrefab;
    public GameModel rightPrefab;

    public override GameSequence.Type type
    {
        get 
        {
            return GameSequence.Type.IBeam;
        }
    }

    public override void CreateResourcePools(GameResources resources)
    {
        IBeam.CreateResourcePools(this, resources);
    }

    protected override void OnSet()
    {
        // Height is fixed at 32. A position above 64 drops by 64 and one above 32 drops by 32, so
        // 80 and 48 both become 16, while 32 or less stays unchanged.
        size.y = 32f;

        if (position.y > 64f)
        {
            position.y -= 64f;
        }
        else if (position.y > 32f)
        {
            position.y -= 32f;
        }
    }

    protected override bool HasDoves()
    {
        return false;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Also true when the beam is behind the player, since the difference is then negative.
        if (objTransform.position.x - GameGlobal.GetPlayerInLead().GetPosition().x < 480f)
        {
            velocity.y = 90f;
        }
    }

    protected override Structure CreateStructure()
    {
        return new IBeam();
    }

    private class IBeam : Structure
    {
        private static ComponentPool<Transform> lefts = null;
        private static ComponentPool<Transform> midlefts = null;
        private static ComponentPool<Transform> midrights = null;
        private static ComponentPool<Transform> rights = null;

        /// <summary>
        /// Piece widths come from the prefab sizes truncated to int, and GetColumnCapWidth and
        /// GetColumnWidth report them.
        /// </summary>
        private static int capWidth = 0;
        private static int midWidth = 0;

        /// <summary>
        /// Counts the middle columns filled so far, so they alternate midleft, midright, midleft
        /// and so on.
        /// </summary>
        private int midIndex = 0;

        public static void CreateResourcePools(GameSequenceIBeam prefab, GameResources resources)
        {
            lefts = resources.CreatePool<Transform>(prefab.leftPrefab, 3, GameModel.Instantiate);
            midlefts = resources.CreatePool<Transform>(prefab.midleftPrefab, 42, GameModel.Instantiate);
            midrights = resources.CreatePool<Transform>(prefab.midrightPrefab, 42, GameModel.Instantiate);
            rights = resources.CreatePool<Transform>(prefab.rightPrefab, 3, GameModel.Instantiate);

            capWidth = (int)prefab.leftPrefab.size.x;
            midWidth = (int)prefab.midleftPrefab.size.x;
        }

        protected override int GetColumnCapWidth()
        {
            return capWidth;
        }

        protected override int GetColumnWidth()
        {
            return midWidth;
        }

        protected override void FillColumnCap(Column column, Vector3 position, bool isStart)
        {
            // Every piece is placed at depth 8.
            position.z = 8f;
			column.Add(isStart ? lefts : rights, position);
        }

        protected override void FillColumn(Column column, Vector3 position)
        {
            position.z = 8f;
            column.Add((midIndex % 2 == 0) ? midlefts : midrights, position);
            midIndex++;
        }
    }
}
