/*
 * A bomb entity that moves through the states Pending, Dropping, Landed and Exploded, and only
 * moves forward until Reset sets it back to Pending. OnUpdate drops it once the leading player
 * gets close. FixedUpdate then detects the building hit, snaps the bomb onto the building and
 * builds a landed trigger area. When a player enters that area, the bomb explodes and raises its
 * events.
 */
using System;

using UnityEngine;

public class GameBomb : GameEntity {
	
	public System.Action onBombExplode;
	public Action<Vector3> onBombImpact;

	public GameModel modelPrefab;

	public BoxCollider2D boxCollider;

	public AudioClip dropSound;
	public AudioClip impactSound;
	public AudioClip explodeSound;

	private enum State {
		Pending,
		Dropping,
		Landed,
		Exploded,
	}

	private State state;

	private Bounds bombBoundsLanded;
	/// <summary>
	/// A reused two-slot result buffer; only the first hit is read.
	/// </summary>
	private Collider2D[] colliderOverlaps = new Collider2D[2];

	public override void Reset() {
		base.Reset();
		state = State.Pending;
	}

	private void FixedUpdate() {
		if (state == State.Dropping) {
			Bounds boundsCollider = boxCollider.bounds;
			if (Physics2D.OverlapAreaNonAlloc(boundsCollider.min, boundsCollider.max, colliderOverlaps, GameGlobal.layerBuildingMask) > 0) {
				velocity.y = 0;
				GameGlobal.soundManager.PlaySound(impactSound);

				Vector3 position = GetPosition();
				// Snaps the bomb onto the top of the first building it overlaps.
				position.y = colliderOverlaps[0].bounds.max.y;
				SetPosition(position);

				angularVelocity = UnityEngine.Random.Range(-60f, 60f);
				angularDrag = Mathf.Abs(angularVelocity);

				GameGlobal.camera.Shake(0.15f, 0.1f);
				GameGlobal.vibrate(0.4f);

				// Trigger area centred on the landing point: as wide as the model, and 60 tall, so
				// it reaches 30 above and 30 below.
				bombBoundsLanded = new Bounds(position, new Vector3(modelPrefab.size.x, 60, 0));

				if (onBombImpact != null) {
					onBombImpact(position);
				}

				state = State.Landed;
			}
		}

		if (state == State.Landed) {
			if (Physics2D.OverlapAreaNonAlloc(bombBoundsLanded.min, bombBoundsLanded.max, colliderOverlaps, GameGlobal.layerPlayerMask) > 0) {
				GameGlobal.soundManager.PlaySound(explodeSound);
				GameGlobal.vibrate(0.4f);

				if (onBombExplode != null) {
					onBombExplode();
				}
				if (GameGlobal.OnBombExplode != null) {
					GameGlobal.OnBombExplode();
				}

				// Leaving Landed ensures the explode events fire once.
				state = State.Exploded;
			}
		}
	}

	protected override void OnUpdate() {
		if (state == State.Pending) {
			GamePlayer player = GameGlobal.GetPlayerInLead();
			// For example, a bomb at x 1000 starts falling once the leading player passes x 520.
			if (objTransform.position.x - player.GetPosition().x < 480) {
				velocity.y = -1200;
				GameGlobal.soundManager.PlaySound(dropSound);

				state = State.Dropping;
			}
		}
		base.OnUpdate();
	}

	protected override void OnAwake() {
		GameObject variant = modelPrefab.InstantiateVariant();
		variant.transform.parent = objTransform;

		boxCollider.size = modelPrefab.size;
		boxCollider.center = new Vector2(modelPrefab.size.x / 2, -modelPrefab.size.y / 2) + modelPrefab.offset;
	}
}
