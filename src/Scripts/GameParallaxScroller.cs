/*
 * A parallax layer with a base transform for its logical position and separate 2D and 3D
 * transforms that are moved each frame. UpdatePosition shifts the 2D transform by the camera
 * position times (1 - factor) and projects that point through the camera to place the 3D
 * transform. SetScrollFactor picks the depth at which a perspective camera moves the layer at that
 * rate and scales the 3D model to keep its apparent size. When its right edge is culled on the
 * left, onCulled lets the owner recycle it.
 */
using System;
using UnityEngine;

public class GameParallaxScroller : MonoBehaviour {
	public Transform xform2D;
	public Transform xform3D;
	public Vector2 scrollFactor;
	public Vector3 size;

	public Action<GameParallaxScroller> onCulled;

	float positionZ;

	public Transform xform {
		get; private set;
	}

	public void SetPosition(Vector3 position) {
		position.z = positionZ;
		xform.position = position;
		SetScrollFactor(scrollFactor);

		UpdatePosition();
	}
	
	public void SetPosition2D(Vector3 position2D) {
		Vector3 position = GameGlobal.camera.position;
		
		Vector3 positionWorld = Vector3.zero;
		// Inverts UpdatePosition's x offset: with the camera at x = 100, a factor of 3 and a
		// wanted 2D x of 50, the base x is 250, and UpdatePosition maps it back to 250 - 300 + 100
		// = 50.
		positionWorld.x = position.x * scrollFactor.x - position.x + position2D.x;
		positionWorld.y = position2D.y;
		positionWorld.z = positionZ;
		
		SetPosition(positionWorld);
	}

	public void SetScrollFactor(Vector2 scrollFactor) {
		this.scrollFactor = scrollFactor;

		// Depth is the camera distance divided by the factor: with the camera at z = -10 and a
		// factor of 2, the layer ends up 5 in front of it, at z = -5.
		float positionScrollerZ = CalcDistanceFromScrollRate(
			-GameGlobal.camera.transform.position.z, scrollFactor.x);

		Vector3 position = xform.position;
		position.z = positionScrollerZ + GameGlobal.camera.transform.position.z;
		xform.position = position;
		
		positionZ = position.z;
		
		// Scales by the view height at that depth relative to the camera's own view height, and
		// keeps the sign of the x scale so mirrored models stay mirrored.
		float scaleFactor = GameGlobal.camera.CalcFovSizeVert(positionScrollerZ) /
			GameGlobal.camera.GetFovSizeVert();

		Vector3 localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
		localScale.x *= Mathf.Sign(xform3D.localScale.x);

		xform3D.localScale = localScale;
	}

	public static float CalcDistanceFromScrollRate(float objectDistanceFromCamera, float objectScrollRate) {
		return objectDistanceFromCamera / objectScrollRate;
	}
	
	public Vector3 Get2DMax() {
		return xform2D.position + size;
	}

	public Vector3 GetRenderMax() {
		// No projection for ortho.
		if(GameGlobal.camera.camera.isOrthoGraphic) {
			return Get2DMax();
		}

		// A mirrored model extends left from its pivot, so the pivot itself is taken as its right
		// edge.
		float localScaleX = xform3D.localScale.x;
		if(localScaleX < 0) {
			return xform3D.position;
		}

		return xform3D.position + size * localScaleX;
	}

	protected virtual void LateUpdate() {
		UpdatePosition();

		// Raised every frame while culled, so the handler has to move the scroller back ahead of
		// the camera.
		if(GameGlobal.camera.IsCulledLeft(GetRenderMax()) && null != onCulled) {
			onCulled(this);
		}
	}

	void Awake() {
		xform = transform;

		if(xform == xform2D) {
			Debug.Log("Base object and 2D object are the same, which will totally break scrolling.");
		}
		if(xform == xform3D) {
			Debug.Log("Base object and 3D object are the same, which will totally break scrolling.");
		}
	}

	void UpdatePosition() {
		Vector3 position = GameGlobal.camera.position;
		position.y = InvertCameraPosY(position.y);
		
		Vector3 position2D = xform.position;
		position2D.x += -position.x * scrollFactor.x + position.x;
		// A factor of 1 leaves the base position unchanged, while a factor of 0 makes the layer
		// move with the camera.
		position2D.y -= -position.y * scrollFactor.y + position.y;
		
		xform2D.position = position2D;
		xform3D.position = Project(position2D, position2D.z);
	}

	static float InvertCameraPosY(float positionCameraY) {
		return 480 - (GameGlobal.camera.GetFovSizeVert() / 2 + positionCameraY);
	}

	static Vector3 Project(Vector3 pos2DWorld, float pos3DWorldZ) {
		Vector3 cameraPos = GameGlobal.camera.position;
		// Scales the camera-to-point vector so it lands on the camera ray at the target depth:
		// with the camera at z = -10 and a target z of -5, the ratio is 0.5 and the result has z =
		// -5.
		float cameraToProjectionRatio = (pos3DWorldZ - cameraPos.z) / Mathf.Abs(cameraPos.z);
		
		pos2DWorld.z = 0;
		Vector3 cameraToPos2DDist = pos2DWorld - cameraPos;
		Vector3 cameraToPos3DDist = cameraToPos2DDist * cameraToProjectionRatio;
		
		return cameraToPos3DDist + cameraPos;
	}
}
