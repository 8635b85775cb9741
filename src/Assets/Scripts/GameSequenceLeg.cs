/*
 * Building sequence paired with a GameLeg from a static pool of three. OnSet centers the leg
 * horizontally on the building and subscribes to the leg's OnLanded event; that handler destroys
 * the structure and fires a debris burst. OnCleanUp must run to unsubscribe and return the leg,
 * because the pooled leg would otherwise keep calling back into this sequence. This sequence gets
 * no obstacles and no doves, and its collider is replaced by a 140 by 480 box below the building.
 */
using System;
using UnityEngine;

public class GameSequenceLeg : GameSequenceBuilding
{
    public GameLeg legPrefab;
    public AudioClip warningSound;

    private static ComponentPool<GameLeg> legs;
    private ComponentPool<GameLeg>.Reference legRef;

    public override GameSequence.Type type
    {
        get 
        {
            return GameSequence.Type.Leg;
        }
    }

    public override void CreateResourcePools(GameResources resources)
    {
        base.CreateResourcePools(resources);

        if (legs == null)
        {
            legs = resources.CreatePool<GameLeg>(legPrefab, 3);
        }
    }

    protected override void OnTriggerWarning()
    {
        GameGlobal.soundManager.PlaySound(warningSound);
    }
    
    protected override void OnSet()
    {
        base.OnSet();
        legRef = legs.Retrieve();
        legRef.component.Reset(position.x + size.x / 2f, position.y);
        // Paired with the unsubscribe in OnCleanUp; a reused leg would otherwise call several
        // sequences.
        legRef.component.OnLanded += OnBuildingDestroyed;
    }

    protected override bool HasDoves()
    {
        return false;
    }

    protected override void OnSetColliderBounds()
    {
        Vector3 offscreen = new Vector3(140f, 480f, 0f);
        boxCollider.size = offscreen;
        // Centered at half the width and -240, the box spans from y 0 down to -480 and is 140 wide
        // around the building's middle.
        boxCollider.center = new Vector3(size.x / 2, -offscreen.y / 2);
    }

    protected override float GetObstacleProbability()
    {
        return 0;
    }

    protected override void OnCleanUp()
    {
        base.OnCleanUp();
        legRef.component.OnLanded -= OnBuildingDestroyed;
        legRef.ReturnToPool();
        legRef = null;
    }

    private void OnBuildingDestroyed()
    {
        DestroyStructure();

        // Particle Effect
        ComponentPool<GameDebrisEmitter>.Reference emitter = debrisEmitters.Retrieve(objTransform);
        GameDebrisEmitter debrisEmitter = emitter.component;
        debrisEmitter.spawnVelocityMin.Set(-240f, 20f, -60f);
        debrisEmitter.spawnVelocityMax.Set(240f, 320f, -240f);
        debrisEmitter.spawnAngularVelocityMin = -720f;
        debrisEmitter.spawnAngularVelocityMax = 720f;
        debrisEmitter.spawnGravity = -800f;
        // Debris volume is 100 narrower than the building and 128 deep, positioned by its half
        // sizes, e.g. size.x 400 gives width 300 at x 150.
        Vector3 sizeDebris = new Vector3(size.x - 100, size.y, 128f);
        Vector3 debrisPosition = new Vector3(sizeDebris.x / 2, -sizeDebris.y / 2, sizeDebris.z / 2);
        debrisEmitter.Spawn(debrisPosition, sizeDebris, true);
    }
}
