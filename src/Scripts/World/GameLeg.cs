/*
 * A leg that hangs above the course, drops when the lead player gets within 480 units, and lands
 * at a given height as an obstacle. It moves through the states Pending, Dropping and Landed, with
 * GameEntity motion doing the fall. On landing it snaps to the target height, shakes the camera,
 * calls OnLanded, plays a sound and vibrates. A separate top piece shifts each frame with the
 * horizontal gap to the player proxy.
 */
using System;
using UnityEngine;

public class GameLeg : GameEntity
{
    enum State
    {
        Pending,
        Dropping,
        Landed
    }

    public Action OnLanded;

    public GameModel topPrefab;
    public GameModel bottomPrefab;

    public AudioClip dropSound;
    public AudioClip impactSound;

    private State state;
    private float destHeight;
    private GameObject top;
    private Transform topTransform;
    private GameObject bottom;
    private Transform bottomTransform;

    public void Reset(float x, float destHeight)
    {
        base.Reset();

        state = State.Pending;

        // Spawn the leg pieces so that they're centered on the incoming 
        // player's position, so that the player will trip over the leg
        // when it has completed its drop.
        Vector3 position = GetPosition();
        // The leg's origin is placed at height 960 and depth 12, and the top piece sits at depth
        // 128 relative to it.
        position.Set((x - (bottomPrefab.size.x * 0.5f)), 960, 12);
        SetPosition(position);

        position.Set(0, 0, 128);
        topTransform.localPosition = position;

        // The stored target is 2 below the requested height.
        this.destHeight = destHeight - 2;
    }

    protected override void OnUpdate()
    {
        // The drop starts before the base update, so the leg already falls on the frame the player
        // comes within range.
        if (state == State.Pending)
        {
            GamePlayer player = GameGlobal.GetPlayerInLead();

            if ((objTransform.position.x - player.GetPosition().x) < 480f)
            {
                velocity.y = -1600;
                GameGlobal.soundManager.PlaySound(dropSound);
                state = State.Dropping;
            }
        }

        base.OnUpdate();

        Vector3 position = GetPosition();

        // Landing snaps any overshoot back to destHeight. Switching to Landed keeps these effects
        // from firing again until Reset.
        if ((state == State.Dropping) && (position.y <= destHeight))
        {
            velocity.y = 0;
            position.y = destHeight;
            SetPosition(position);

            GameGlobal.camera.Shake(0.2f, 0.25f);

            if (null != OnLanded)
            {
                OnLanded();
            }

            GameGlobal.soundManager.PlaySound(impactSound);
            GameGlobal.vibrate(0.4f);
            state = State.Landed;
        }

        Vector3 playerPos = GameGlobal.playerProxy.position;
        Vector3 topPos = topTransform.localPosition;

        // The top piece drifts sideways by a sixteenth of the gap to the player proxy, but only
        // while the leg is below 544. It always sits lower by an eighth of the gap: at a gap of
        // 800 it is at y 380, and below 544 its x is 50.
        if (position.y < 544)
        {
            topPos.x = (position.x - playerPos.x) / 16;
        }

        topPos.y = 480 - ((position.x - playerPos.x) / 8);
        topTransform.localPosition = topPos;
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        top = topPrefab.InstantiateVariant();
        topTransform = top.transform;
        topTransform.parent = objTransform;

        bottom = bottomPrefab.InstantiateVariant();
        bottomTransform = bottom.transform;
        bottomTransform.parent = objTransform;
        bottomTransform.localPosition = new Vector3(0f, 0f, 0f);
    }
}
