/*
 * Emits pooled debris particles over a box-shaped area and returns itself to its pool once that
 * area has scrolled off the left of the camera. Awake builds 40 inactive Debris children and
 * disables the emitter; Spawn places the emitter, sets the area and turns it on. Debris is
 * released all at once on an explosion, or one particle per spawnIntervalS from Update. In both
 * cases each particle is used at most once per Spawn, and each Debris runs its own motion through
 * GameEntity, with gravity as its vertical acceleration.
 */
using UnityEngine;

public class GameDebrisEmitter : MonoBehaviour
{
    public GameModel debrisPrefab;

    /// <summary>
    /// Half the size passed to Spawn. Particles start at a random offset within plus or minus these
    /// extents on each axis.
    /// </summary>
    private Vector3 spawnExtents = Vector3.zero;
    public Vector3 spawnVelocityMin = Vector3.zero;
    public Vector3 spawnVelocityMax = Vector3.zero;
    /// <summary>
    /// Next unused slot in debris. Once it reaches the array length, no further particles spawn
    /// until the next Spawn resets it.
    /// </summary>
    private int debrisSpawnIndex;
    public float spawnGravity;
    public float spawnAngularVelocityMin;
    public float spawnAngularVelocityMax;

    public float spawnIntervalS = 0.6f;
    private float spawnTimerS;

    private Transform xform;
    private Debris[] debris = new Debris[40];
    private PoolReferenceBehaviour poolReference;

    /// <summary>
    /// With explode set, all 40 particles launch at once. That leaves the index at the end of the
    /// array, so Update adds no more.
    /// </summary>
    public void Spawn(Vector3 position, Vector3 size, bool explode)
    {
        xform.localPosition = position;

        spawnExtents = size * 0.5f;

        spawnTimerS = 0;
        debrisSpawnIndex = 0;

        if (explode)
        {
            for (int i = 0; i < debris.Length; ++i)
            {
                SpawnParticle();
            }
        }

        enabled = true;
    }

    void Update()
    {
        spawnTimerS += Time.deltaTime;

        // A loop rather than an if, so a long frame still spawns one particle for every interval
        // it covered. With the 0.6 default, a 1.3 second frame spawns two particles and carries
        // 0.1 forward.
        while (spawnTimerS > spawnIntervalS)
        {
            spawnTimerS -= spawnIntervalS;

            SpawnParticle();
        }
    }

    void LateUpdate()
    {
        Vector3 position = xform.position;

        // Tests a point three debris widths past the area's right edge, so the emitter stays live
        // until the area and that margin are off screen.
        position.x += spawnExtents.x + (debrisPrefab.size.x * 3);

        if (GameGlobal.camera.IsCulledLeft(position))
        {
            Deactivate();
        }
    }

    private void Awake()
    {
        xform = transform;

        for (int i = 0; i < debris.Length; ++i)
        {
            // Each Debris is parented to the emitter, so the local positions set in SpawnParticle
            // are relative to the emitter.
            GameObject debrisObject = debrisPrefab.InstantiateVariant();
            debrisObject.transform.parent = xform;
            Debris particle = debrisObject.AddComponent<Debris>();
            debris[i] = particle;
            debrisObject.SetActive(false);
        }

        // Disabled until Spawn, so Update and LateUpdate do not run for an unused emitter.
        enabled = false;
    }

    private void SpawnParticle()
    {
        if (debrisSpawnIndex < debris.Length)
        {
            Vector3 position = Vector3.zero;
            position.x += Random.Range(-spawnExtents.x, spawnExtents.x);
            position.y += Random.Range(-spawnExtents.y, spawnExtents.y);
            position.z += Random.Range(-spawnExtents.z, spawnExtents.z);

            Vector3 velocity = new Vector3(
                Random.Range(spawnVelocityMin.x, spawnVelocityMax.x),
                Random.Range(spawnVelocityMin.y, spawnVelocityMax.y),
                Random.Range(spawnVelocityMin.z, spawnVelocityMax.z)
                );

            float angularVelocity = Random.Range(spawnAngularVelocityMin, spawnAngularVelocityMax);

            Debris particle = debris[debrisSpawnIndex++];
            particle.Spawn(position, velocity, spawnGravity, angularVelocity);
        }
    }

    private void Deactivate()
    {
        enabled = false;

        for (int i = 0; i < debris.Length; ++i)
        {
            debris[i].gameObject.SetActive(false);
        }

        if (null == poolReference)
        {
            poolReference = GetComponent<PoolReferenceBehaviour>();
        }

        // The pool link is looked up on first use, and the return is skipped when the object has
        // no link.
        if (null != poolReference)
        {
            poolReference.ReturnToPool();
        }
    }

    class Debris : GameEntity
    {
        public Transform xform { get; private set; }

        protected override void OnAwake()
        {
            xform = GetComponent<Transform>();
        }

        public void Spawn(Vector3 position, Vector3 velocity, float gravity, float angularVelocity)
        {
            // Reset clears velocity and rotation left over from an earlier use before the new
            // launch values are applied.
            Reset();

            this.velocity = velocity;
            this.angularVelocity = angularVelocity;
            acceleration.y = gravity;
            xform.localPosition = position;

            gameObject.SetActive(true);
        }
    }
}
