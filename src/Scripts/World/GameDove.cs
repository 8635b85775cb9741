/*
 * A pooled dove that sits idle until the lead player passes a random trigger point, then flies up
 * and away while cycling through its flight frames. Whether animIdle is active serves as the
 * state: OnUpdate checks the trigger while it is on, and advances the flight frames once FlyAway
 * has turned it off. Movement comes from GameEntity, and the dove returns to its pool when it is
 * culled off the left of the camera.
 */
using UnityEngine;

public class GameDove : GameEntity
{
    const float animFlyFrameIntervalS = 0.06666667f;

    public Vector3 size;

    public GameObject animIdle;

    public GameObject[] animFly;

    private int animFlyFrame;

    private float animFlyFrameTimeS;
    private PoolReferenceBehaviour poolReference;
    private float triggerPositionX;
    private Transform xform;

    public void Reset(Vector3 sequencePosition, Vector3 position)
    {
        base.Reset();

        animIdle.SetActive(true);

        for (int i = 0; i < animFly.Length; ++i)
        {
            animFly[i].SetActive(false);
        }

        position += sequencePosition;

        xform.localPosition = position;
        // Mirrors the dove at random. The mirroring also decides the sign of its horizontal escape
        // speed in FlyAway.
        xform.localScale = new Vector3((Random.value < 0.5f) ? 1 : -1, 1, 1);

        // The trigger lies between the sequence start and the halfway point to the dove. For a
        // sequence at x 1000 and a dove offset of 400, it falls between 1000 and 1200.
        triggerPositionX = sequencePosition.x + Random.Range(0f, (position.x - sequencePosition.x) / 2);
    }

    public void FlyAway()
    {
        animIdle.SetActive(false);

        animFlyFrame = 0;
        animFlyFrameTimeS = 0f;
        animFly[animFlyFrame].SetActive(true);

        velocity.y = Random.Range(50f, 100f);
        acceleration.y = Random.Range(50f, 350f);

        GamePlayer player = GameGlobal.GetPlayerInLead();

        // Horizontal speed is up to 300 below the lead player's speed. A dove whose x scale is
        // positive flies toward negative x.
        velocity.x = Random.Range(0f, (player.velocity.x - 300f));

        if (IsFacingLeft() && velocity.x > 0)
        {
            velocity.x = -velocity.x;
        }

        // Depth speed and acceleration are three times the vertical ones, with the speed starting
        // negative. Because velocity.z is now nonzero, GameEntity integrates depth.
        velocity.z = -(velocity.y * 3);
        acceleration.z = (acceleration.y * 3);
    }

    private void LateUpdate()
    {
        if (GameGlobal.camera.IsCulledLeft(xform.localPosition + size))
        {
            poolReference.ReturnToPool();
        }
    }

    private void Start()
    {
        poolReference = GetComponent<PoolReferenceBehaviour>();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (animIdle.activeSelf)
        {
            // sit and wait..
            GamePlayer player = GameGlobal.GetPlayerInLead();

            if (player.GetPosition().x >= triggerPositionX)
            {
                FlyAway();
            }
        }
        else
        {
            animFlyFrameTimeS += Time.deltaTime;

            // Frames advance every animFlyFrameIntervalS, about 15 per second, and wrap back to
            // the first. A long frame advances several.
            while (animFlyFrameTimeS > animFlyFrameIntervalS)
            {
                animFlyFrameTimeS -= animFlyFrameIntervalS;

                animFly[animFlyFrame].SetActive(false);
                animFlyFrame = (animFlyFrame + 1) % animFly.Length;
                animFly[animFlyFrame].SetActive(true);
            }
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        xform = transform;
    }

    private bool IsFacingLeft()
    {
        return (xform.localScale.x > 0);
    }
}
