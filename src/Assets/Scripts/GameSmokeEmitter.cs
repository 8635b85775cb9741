/*
 * Emits 15 smoke puffs from one world point, one every 0.6 seconds; each puff rises at 15 units
 * per second with a small random drift and spin. Awake builds the puffs once as inactive children
 * with their own parallax scrollers, and each Spawn reuses them. The emitter disables itself and
 * returns to its pool when puff 0, widened by three puff widths, is culled on the left, or when
 * its computed lifespan has passed.
 */
using System;
using UnityEngine;

public class GameSmokeEmitter : MonoBehaviour
{
    public GameModel smokePrefab;

    private const float spawnIntervalS = 0.6f; // seconds
    private const float spawnVelocityY = 15f;

    private int smokeSpawnIndex = 0;
    private float spawnTimerS = 0;
    private Smoke[] smokePuffs = new Smoke[15];
    private Vector3 spawnPointWorld = Vector3.zero;
    private float lifespanElapsedS = 0;
    private float lifespanLimitS = 0;
    private Transform xform;
    private PoolReferenceBehaviour poolReference;

    public void Spawn(Vector3 positionWorld)
    {
        // Lifespan is emission time plus the time a puff needs to rise from its start to 480 plus
        // its own height, e.g. 15 × 0.6 = 9, and with height 64 at y 100, (544 - 100) / 15 = 29.6,
        // giving 38.6 seconds.
        float duration = spawnIntervalS * smokePuffs.Length;
        float rise = (480f + smokePrefab.size.y - positionWorld.y) / spawnVelocityY;
        lifespanLimitS = duration + rise;
        lifespanElapsedS = 0f;
        spawnPointWorld = positionWorld;
        spawnTimerS = 0f;
        smokeSpawnIndex = 0;
        enabled = true;
    }

    private void Update()
    {
        lifespanElapsedS += Time.deltaTime;
        spawnTimerS += Time.deltaTime;

        // Loops so that a long frame spawns every puff it covered; after all 15 are out, the timer
        // still drains without spawning.
        while (spawnTimerS > spawnIntervalS)
        {
            spawnTimerS -= spawnIntervalS;

            if (smokeSpawnIndex < smokePuffs.Length)
            {
                Smoke smoke = smokePuffs[smokeSpawnIndex++];
                smoke.Spawn(spawnPointWorld);
            }
        }
    }

    private void LateUpdate()
    {
        // Both timers start at zero together, so this skips the checks until puff 0 from this
        // emission has had time to spawn.
        if (lifespanElapsedS < spawnIntervalS)
        {
            return;
        }

        // Puff 0 spawns first, so it is treated as the oldest; three extra puff widths keep the
        // emitter alive until it is well off screen.
        Vector3 oldestSmoke = smokePuffs[0].scroller.GetRenderMax();
        oldestSmoke.x += smokePrefab.size.x * 3;

        if (GameGlobal.camera.IsCulledLeft(oldestSmoke))
        {
            Deactivate();
        }

        if (lifespanElapsedS > lifespanLimitS)
        {
            Deactivate();
        }
    }

    private void Awake()
    {
        xform = transform;

        for (int i = 0; i < smokePuffs.Length; i++)
        {
            GameObject smokeObject = new GameObject();
            smokeObject.name = "smoke";
            smokeObject.transform.parent = xform;

            GameParallaxScroller scroller = smokeObject.AddComponent<GameParallaxScroller>();
            scroller.scrollFactor = new Vector2(0.1f, 0.05f);
            scroller.size = smokePrefab.size;

            Smoke smoke = smokeObject.AddComponent<Smoke>();
            smokePuffs[i] = smoke;

            GameObject modelObject = smokePrefab.InstantiateVariant();
            modelObject.transform.parent = smokeObject.transform;
            scroller.xform2D = modelObject.transform;
            // The model's first child serves as the scroller's 3D transform.
            scroller.xform3D = scroller.xform2D.GetChild(0);

            smokeObject.SetActive(false);
        }

        enabled = false;
    }

    private void Deactivate()
    {
        enabled = false;

        for (int i = 0; i < smokePuffs.Length; ++i)
        {
            smokePuffs[i].gameObject.SetActive(false);
        }

        // The pool reference is looked up lazily once; without one, the emitter is only disabled.
        if (null == poolReference)
        {
            poolReference = GetComponent<PoolReferenceBehaviour>();
        }

        if (null != poolReference)
        {
            poolReference.ReturnToPool();
        }
    }

    private class Smoke : GameEntity
    {
        public GameParallaxScroller scroller
        {
            get;
            private set;
        }

        public void Spawn(Vector3 position)
        {
            Reset();
            velocity.x = UnityEngine.Random.Range(-3f, 3f);
            velocity.y = spawnVelocityY;
            angularVelocity = UnityEngine.Random.Range(-30, 30);

            // If no 2D transform was assigned, the puff's own transform and its first child are
            // used instead.
            if (null == scroller.xform2D)
            {
                scroller.xform2D = transform;
                scroller.xform3D = scroller.xform2D.GetChild(0);
            }

            scroller.SetPosition(position);
            gameObject.SetActive(true);
        }

        protected override void OnAwake()
        {
            scroller = GetComponent<GameParallaxScroller>();
        }
    }
}
