/*
 * A pooled obstacle that builds a random model variant as its child in OnAwake and gives it a
 * 2-unit-thick collider across the model's width, lying just below its origin. A player hit plays
 * a random sound, moves it to layer 0 so it stops colliding, and launches it forward and up with
 * gravity and spin; OnUpdate treats layer 0 as the hit state and flickers its renderers every 1/30
 * s. It returns to its pool once culled on the left or below y = -50, and Reset restores the
 * obstacle layer and visibility.
 */
using UnityEngine;

public class GameObstacle : GameEntity {
	const float flickerIntervalS = 1.0f / 30;

	public GameModel modelPrefab;
	public BoxCollider2D boxCollider;

	public AudioClip[] collisionSounds;

	PoolReferenceBehaviour poolReference;

	float flickerTimerS;
	MeshRenderer[] renderers;

	public void OnPlayerCollision(float playerSpeed) {
		GameGlobal.soundManager.PlaySound(Utils.Random(collisionSounds));

		gameObject.layer = 0;
		velocity.x = playerSpeed + UnityEngine.Random.Range(-50f, 50f);
		velocity.y = 120;
		velocity.z = -60;
		acceleration.y = -320;
		angularVelocity = UnityEngine.Random.Range(-360f, 360f);
	}

	public override void Reset() {
		base.Reset();
		gameObject.layer = GameGlobal.layerObstacle;
		SetVisible(true);
	}

	protected override void OnUpdate() {
		base.OnUpdate();

		if(0 == gameObject.layer) {
			flickerTimerS -= Time.deltaTime;
			if(flickerTimerS < 0) {
				SetVisible(!renderers[0].enabled);
				flickerTimerS = flickerIntervalS;
			}
		}

		if(GameGlobal.camera.IsCulledLeft(boxCollider.bounds) ||
			boxCollider.bounds.max.y < -50) {
			
			poolReference.ReturnToPool();
		}
	}

	protected override void OnAwake() {
		GameObject model = modelPrefab.InstantiateVariant();
		model.transform.parent = transform;

		boxCollider.size = new Vector2(modelPrefab.size.x, 2);
		boxCollider.center = new Vector2(modelPrefab.size.x / 2, -1);

		// Includes inactive children, and SetVisible toggles them all using the state of the first
		// renderer.
		renderers = GetComponentsInChildren<MeshRenderer>(true);
	}

	void SetVisible(bool visible) {
		for(int i = 0; i < renderers.Length; ++i) {
			renderers[i].enabled = visible;
		}
	}

	void Start() {
		poolReference = GetComponent<PoolReferenceBehaviour>();
	}
}
