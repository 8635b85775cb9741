/*
 * Extends the building sequence with a falling bomb taken from a static pool of three. OnSet
 * places the bomb at height 560 over the sequence's horizontal center and subscribes to its impact
 * and explode events. OnBombImpact throws a small debris burst at the bomb's x and z, while
 * OnBombExplode tears the structure down, disables the collider and spawns debris high above
 * across the visible part of the sequence. DestroyStructure unsubscribes and returns the bomb,
 * clearing the reference so a second call does nothing. No obstacles are placed on this building.
 */
using System;
using UnityEngine;

public class GameSequenceBomb : GameSequenceBuilding {
    public GameBomb bombPrefab;
    public AudioClip bombLaunchSound;

    ComponentPool<GameBomb>.Reference bombRef;
    static ComponentPool<GameBomb> bombs;

    public override Type type { get { return Type.Bomb; }}

    public override void CreateResourcePools(GameResources resources) {
        base.CreateResourcePools(resources);

        // The bomb pool is shared by all bomb sequences, so only the first call creates it.
        if (bombs == null) {
            bombs = resources.CreatePool<GameBomb>(bombPrefab, 3);
        }
    }

    protected override void OnTriggerWarning() {
        GameGlobal.soundManager.PlaySound(bombLaunchSound);
    }

    protected override void OnSet() {
        base.OnSet();

        bombRef = bombs.Retrieve(null);
        // These handlers are removed in DestroyStructure before the bomb goes back to the pool, so
        // a reused bomb no longer calls this sequence.
        bombRef.component.onBombExplode += OnBombExplode;
        bombRef.component.onBombImpact += OnBombImpact;
        bombRef.component.Reset();
        bombRef.transform.localPosition = new Vector3(position.x + size.x / 2, 560, 18);
    }

    protected override float GetObstacleProbability() { return 0; }

    protected override void DestroyStructure() {
        base.DestroyStructure();

        if (bombRef != null) {
            bombRef.component.onBombExplode -= OnBombExplode;
            bombRef.component.onBombImpact -= OnBombImpact;
            bombRef.ReturnToPool();
            bombRef = null;
        }
    }

    void OnBombExplode() {
        // Runs first so the bomb is unsubscribed and returned to its pool while its explode event
        // is still being handled.
        DestroyStructure();

        boxCollider.enabled = false;

        var debrisEmitterRef = debrisEmitters.Retrieve(objTransform);
        var debrisEmitter = debrisEmitterRef.component;
        debrisEmitter.spawnVelocityMin.Set(0, -200, 0);
        debrisEmitter.spawnVelocityMax.Set(0, 100, 0); 
        debrisEmitter.spawnAngularVelocityMin = -720;
        debrisEmitter.spawnAngularVelocityMax = 720;
        debrisEmitter.spawnGravity = -800;

        var boundsSize = new Vector3(GameGlobal.camera.GetFovSizeHorz(), 0, 128);
        // The debris band is as wide as the camera's horizontal view, but never wider than the
        // sequence.
        boundsSize.x = Mathf.Min(boundsSize.x, size.x);
        // Spawn bounds are relative to the sequence: subtracting position turns the camera
        // position and the height 960 into local coordinates, and z sits at half of the 128 depth.
        var boundsPosition = GameGlobal.camera.position - position; boundsPosition.y = 960 - position.y; boundsPosition.z = boundsSize.z / 2;
        debrisEmitter.Spawn(boundsPosition, boundsSize, true);
    }

    void OnBombImpact(Vector3 bombPositionWorld) {
        var debrisEmitterRef = debrisEmitters.Retrieve(objTransform);
        var debrisEmitter = debrisEmitterRef.component;
        debrisEmitter.spawnVelocityMin.Set(-240, 20, -60);
        debrisEmitter.spawnVelocityMax.Set(240, 320, -240);
        debrisEmitter.spawnAngularVelocityMin = -180;
        debrisEmitter.spawnAngularVelocityMax = 180;
        debrisEmitter.spawnGravity = -800;
        var boundsSize = new Vector3(64, 0, 32);
        // Made local to the sequence; y ends up 0 because the bounds have no height.
        var boundsPosition = bombPositionWorld - position;
        boundsPosition.y = boundsSize.y / 2;
        debrisEmitter.Spawn(boundsPosition, boundsSize, true);
    }
}
