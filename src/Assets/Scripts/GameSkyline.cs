/*
 * Keeps an endless parallax backdrop by laying segments from a pool of three end to end.
 * LateUpdate appends segments at the tail until the tail's right edge is culled on the right. Each
 * segment's onCulled callback moves it to the tail, so segments recycle. ResetSkyline must run
 * before the component is enabled, because LateUpdate reads tail, which Awake and CleanUp leave
 * null.
 */
using UnityEngine;

public class GameSkyline : MonoBehaviour
{
    public GameParallaxScroller segmentPrefab;

    private Transform xform;
    private ComponentPool<GameParallaxScroller> segmentPool;
    private GameParallaxScroller tail;

    public void ResetSkyline()
    {
        CleanUp();

        enabled = true;
        SpawnSegment();
    }

    public void CleanUp()
    {
        enabled = false;

        PoolReferenceBehaviour[] references = GetComponentsInChildren<PoolReferenceBehaviour>();
        for (int i = 0; i < references.Length; ++i)
        {
            references[i].ReturnToPool();
        }

        tail = null;
    }

    private void LateUpdate()
    {
        // Fills until the tail reaches beyond the right edge, so several segments may spawn in one
        // frame.
        while (!GameGlobal.camera.IsCulledRight(tail.GetRenderMax()))
        {
            SpawnSegment();
        }
    }

    private void Awake()
    {
        enabled = false;
        xform = transform;

        // Pooled segments stay under this inactive container until retrieved.
        GameObject poolContainer = new GameObject();
        poolContainer.transform.parent = xform;
        poolContainer.name = "pool";
        poolContainer.SetActive(false);

        segmentPool = new ComponentPool<GameParallaxScroller>(segmentPrefab, 3, poolContainer.transform);
    }

    private void OnSegmentCulled(GameParallaxScroller segment)
    {
        MoveToTail(segment);
    }

    private void SpawnSegment()
    {
        ComponentPool<GameParallaxScroller>.Reference segment = segmentPool.Retrieve(xform);
        GameParallaxScroller script = segment.component;
        segment.component.onCulled = OnSegmentCulled;

        MoveToTail(script);
    }

    private void MoveToTail(GameParallaxScroller segment)
    {
        Vector3 position = Vector3.zero;

        // The first segment starts at the skyline origin; each later one starts at the tail's x
        // plus its width, e.g. tail at 0 with width 1024 puts the next at 1024.
        if (null == tail)
        {
            position = xform.position;
        }
        else
        {
            position = tail.xform.position;
            position.x += tail.size.x;
        }

        segment.SetPosition(position);
        tail = segment;
    }
}
