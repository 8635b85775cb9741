/*
 * A camera that follows a target horizontally. Update eases toward a point ahead of and below the
 * target, adds the eased horizontal movement to fovEdgeLeft, and lets ClampPosition derive x from
 * that edge and bound y. The same pass applies shake and fades the full-screen flash that a bomb
 * explosion turns on. It also recomputes the frustum planes used by the culling queries. Reset
 * relies on objTransform, which Awake sets, so Awake must run first.
 */
using UnityEngine;


public class GameCamera : MonoBehaviour {
	
	public GamePlayerProxy target;

	public MeshRenderer flash;

	private Vector3 positionPrevious = Vector3.zero;
	private Transform objTransform;

	private float shakeDuration;
	private float shakeIntensity;

	private Plane[] frustum;

	private Material flashMaterial;
	
	/// <summary>
	/// Running x of the view's left edge; ClampPosition takes x only from this value, so after
	/// Reset the camera sits at half the view width.
	/// </summary>
	private float fovEdgeLeft;

	public void Reset() {
		shakeDuration = 0;
		shakeIntensity = 0;
		flash.enabled = false;

		// Sized 10% larger than the view so the flash covers it fully.
		flash.transform.localScale = new Vector3(GetFovSizeHorz() * 1.1f, GetFovSizeVert() * 1.1f, 1);

		fovEdgeLeft = 0;

		Vector3 position = this.position;
		position.x = target.position.x + GetFovSizeHorz() * 0.5f;
		// Places the camera 18% of the view height plus 20 below the target, so a target at y 200
		// gives 122.4 before clamping.
		position.y = target.position.y - GetFovSizeVert() * 0.18f - 20;

		position = ClampPosition(position);

		objTransform.localPosition = position;
		positionPrevious = position;

		// Computed here so the culling queries work before the first Update.
		frustum = GeometryUtility.CalculateFrustumPlanes(camera);
	}

	public void Shake(float duration, float intensity) {
		shakeDuration = Mathf.Max(shakeDuration, duration);
		// Keeps the larger of the current and new values, with intensity scaled by 320, so the
		// bomb's Shake(0.15, 0.1) gives an amplitude of 32.
		shakeIntensity = Mathf.Max(shakeIntensity, intensity * 320);
	}

	public bool IsCulledLeft(Bounds bounds) {
		// Plane 0 from CalculateFrustumPlanes is the left plane; when even the max corner lies
		// outside it, the whole box is left of the view.
		return frustum[0].GetSide(bounds.max) == false;
	}

	public bool IsCulledLeft(Vector3 point) {
		return frustum[0].GetSide(point) == false;
	}

	public bool IsCulledRight(Vector3 point) {
		return frustum[1].GetSide(point) == false;
	}

	public Vector3 position {
		get {
			return objTransform.position;
		}
	}

	public float GetFovSizeVert() {
		// The view height is fixed at 320 units and the width follows the aspect ratio, so 16:9
		// gives about 568.9.
		return 320;
	}

	public float GetFovSizeHorz() {
		return camera.aspect * GetFovSizeVert();
	}

	public float CalcFovSizeVert(float distance) {
		// Perspective view height at a distance, 2·d·tan(fov/2); a 60° field of view at distance
		// 100 gives about 115.5.
		return distance * Mathf.Tan((Mathf.PI / 180) * camera.fieldOfView / 2) * 2;
	}

	private void Awake() {
		objTransform = transform;
		positionPrevious = objTransform.localPosition;

		flash.enabled = false;
		flashMaterial = new Material(flash.sharedMaterial);
		flash.sharedMaterial = flashMaterial;
		flashMaterial.color = Color.white;

		GameGlobal.OnBombExplode += OnBombExplode;
	}

	private void Update() {
		Vector3 position = positionPrevious;
		position.x = target.position.x + GetFovSizeHorz() * 0.5f;
		position.y = target.position.y - GetFovSizeVert() * 0.18f - 20;

		const float smoothing = 15;
		position = positionPrevious + (position - positionPrevious) * smoothing * Time.deltaTime;

		// Accumulated before clamping because ClampPosition overwrites x from fovEdgeLeft.
		fovEdgeLeft += position.x - positionPrevious.x;

		position = ClampPosition(position);
		positionPrevious = position;

		shakeDuration = Mathf.Max(0, shakeDuration - Time.deltaTime);
		if (shakeDuration > 0) {
			// No offset is applied while the game is paused.
			if (Time.timeScale > 0) {
				// Uniform vertical offset in the range [-shakeIntensity, shakeIntensity].
				position.y += Random.value * shakeIntensity * 2 - shakeIntensity;
				position = ClampPosition(position);
			}
		}
		else {
			shakeIntensity = 0;
		}

		objTransform.localPosition = position;

		frustum = GeometryUtility.CalculateFrustumPlanes(camera);

		if (flash.enabled) {
			Vector4 flashColor = flashMaterial.color;
			// Alpha falls by deltaTime/4 per frame, so a full flash fades in four seconds; the
			// renderer stays enabled until Reset.
			flashColor.w = Mathf.MoveTowards(flashColor.w, 0, Time.deltaTime / 4);
			flashMaterial.color = flashColor;
		}
	}

	private void OnBombExplode() {
		flash.enabled = true;
		flashMaterial.color = Color.white;
	}

	private Vector3 ClampPosition(Vector3 position) {
		position.x = fovEdgeLeft + GetFovSizeHorz() / 2;
		// Keeps the orthographic half-height inside a band from 0 to 480, so a size of 160 limits
		// y to the range 160 to 320.
		position.y = Mathf.Clamp(position.y, camera.orthographicSize, 480 - camera.orthographicSize);
		return position;
	}
}
