/*
 * Background character that runs a timer-driven cycle. It walks for 2 to 6 seconds and then fires;
 * firing lasts until the last animation frame and is followed by 1 to 3 seconds of idle; idle then
 * leads to walking or firing with equal chance. Each fire spawns a smoke emitter from a static
 * pool ahead of the character. When its parallax scroller culls it, OnCulled moves it ahead of the
 * camera with a random facing and a new walk timer. LateUpdate copies the truncated animationFrame
 * into both mesh outputs, and Reset must be called to enable the character at x -500.
 */
using System;
using UnityEngine;

public class GameWalker : GameEntity
{
    public float animationFrame = 0;
    public Animator animator;

    public GameCharacterFrames framesClassic;
    public GameCharacterFrames framesHd;

    public GameSmokeEmitter smokeEmitterPrefab;
    private static ComponentPool<GameSmokeEmitter> smokeEmitterPool;

    private GameParallaxScroller scroller;
    private float walkTimer = 0;
    private float idleTimer = 0;
    private bool isFiring = false;

    public void CreateResourcePools(GameResources resources)
    {
        if (null == smokeEmitterPool)
        {
            smokeEmitterPool = resources.CreatePool<GameSmokeEmitter>(smokeEmitterPrefab, 6);
        }
    }

    public override void Reset()
    {
        base.Reset();

        enabled = true;

        Vector3 startingPosition = new Vector3(-500f, 0f, 0f);
        scroller.SetPosition2D(startingPosition);
    }

    private void LateUpdate()
    {
        // Truncated toward zero and used as an index into both frame sets, so both need at least
        // as many frames as animationFrame can reach.
        int frame = (int)animationFrame;
        framesClassic.output.sharedMesh = framesClassic.frames[frame];
        framesHd.output.sharedMesh = framesHd.frames[frame];
    }

    protected override void OnUpdate()
    {
        if (walkTimer > 0)
        {
            walkTimer -= Time.deltaTime;

            if (walkTimer <= 0)
            {
                Fire();
            }
        }
        else if (isFiring)
        {
            // Firing ends only when the frame index equals the last index of the HD frames.
            if (framesHd.frames.Length - 1 == (int)animationFrame)
            {
                isFiring = false;
                idleTimer = UnityEngine.Random.Range(1f, 3f);

                animator.Play("Idle");
            }
        }
        else if (idleTimer > 0)
        {
            idleTimer -= Time.deltaTime;

            if (idleTimer <= 0)
            {
                if (UnityEngine.Random.value < 0.5f)
                {
                    walkTimer = UnityEngine.Random.Range(2f, 6f);

                    animator.Play("Walk");

                    // Walk direction follows the sign of the 2D scale set in OnCulled.
                    velocity.x = IsFacingLeft() ? -40f : 40f;
                }
                else
                {
                    Fire();
                }
            }
        }

        base.OnUpdate();
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        enabled = false;

        scroller = GetComponent<GameParallaxScroller>();
        scroller.onCulled += OnCulled;
    }

    private void Fire()
    {
        animator.Play("Fire");

        isFiring = true;
        velocity.x = 0;

        Vector3 smokePosition = scroller.xform.position;
        // Smoke starts 95 units ahead in the facing direction and one scroller height below the
        // character's position.
        smokePosition.x += IsFacingLeft() ? -95 : 95;
        smokePosition.y -= scroller.size.y;

        ComponentPool<GameSmokeEmitter>.Reference smoke = smokeEmitterPool.Retrieve();
        smoke.component.Spawn(smokePosition);
    }

    private bool IsFacingLeft()
    {
        return scroller.xform2D.localScale.x < 0;
    }

    private void OnCulled(GameParallaxScroller scroller)
    {
        // Only the walk timer is set here; the walk animation starts when it expires and Fire
        // runs.
        walkTimer = UnityEngine.Random.Range(0f, 2f);

        Vector3 scale = Vector3.one;
        scale.x = UnityEngine.Random.value < 0.5f ? 1 : -1;
        scroller.xform2D.localScale = scale;
        scroller.xform3D.localScale = scale;

        float offsetX = GameGlobal.camera.GetFovSizeHorz();

        Vector3 newPosition = scroller.xform2D.position;
        // Int overload, so y is one of 435 through 439.
        newPosition.y = UnityEngine.Random.Range(435, 440);
        // Moves ahead by one view width plus two sprite widths plus up to another view width, e.g.
        // a view of 640 and a width of 50 give 740 to 1380 past the current x.
        newPosition.x += offsetX + scroller.size.x * 2 + UnityEngine.Random.Range(0, offsetX);

        scroller.SetPosition2D(newPosition);
    }
}
