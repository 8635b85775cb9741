/*
 * Moves its transform each frame from per-axis velocity, acceleration and drag, plus an angle
 * about the z axis, using a half-step update. Subclasses override OnAwake and OnUpdate, and call
 * the base OnUpdate to get this motion. Velocity is limited only when a limit other than 10000 is
 * set.
 */
using UnityEngine;

/// <summary>
/// implements a 3D physics model
/// </summary>
public class GameEntity : MonoBehaviour
{
	[System.NonSerialized]
	[HideInInspector]
	public Vector3 velocity = Vector3.zero;
	[System.NonSerialized]
	[HideInInspector]
	public Vector3 velocityMax = new Vector3(10000f, 10000f, 10000f);
    protected Vector3 acceleration = Vector3.zero;
    protected Vector3 drag = Vector3.zero;

    protected float angle;
    protected bool angleHackRads = false;
    protected float angularVelocity;
    protected float angularAcceleration;
    protected float angularDrag;
    protected float angularMax = 10000f;

	protected Transform objTransform;

	public void SetPosition(Vector3 position)
	{
		objTransform.localPosition = position;
	}

	public Vector3 GetPosition()
	{
		return objTransform.localPosition;
	}

	/// <summary>
	/// Clears motion, but leaves drag, angular acceleration, angular drag and the angular limit as
	/// they were.
	/// </summary>
	public virtual void Reset()
	{
		velocity = Vector3.zero;
		velocityMax.Set(10000f, 10000f, 10000f);
		acceleration = Vector3.zero;
		angularVelocity = 0f;
		angle = 0f;
	}

	protected virtual void OnUpdate()
	{
		Vector3 position = objTransform.localPosition;
		
		// integrate angular components
		float velocityStep = CalcVelocity(angularVelocity, angularAcceleration, angularDrag, angularMax, Time.deltaTime);
		// Half of the velocity change is applied before moving and half after, so the move uses
		// the average of the old and new velocity. From rest, with acceleration 100 and a 0.1 s
		// frame, velocity reaches 10 and the position moves 0.5.
		velocityStep = (velocityStep - angularVelocity) / 2f;
		angularVelocity += velocityStep;
		// The angle wraps modulo 360 and keeps its sign.
		angle = (angle + angularVelocity * Time.deltaTime) % 360f;
		angularVelocity += velocityStep;
		
		// horizontal
		velocityStep = CalcVelocity(velocity.x, acceleration.x, drag.x, velocityMax.x, Time.deltaTime);
		velocityStep = (velocityStep - velocity.x) / 2f;
		velocity.x += velocityStep;
		position.x += velocity.x * Time.deltaTime;
		velocity.x += velocityStep;
		// vertical
		velocityStep = CalcVelocity(velocity.y, acceleration.y, drag.y, Mathf.Abs(velocityMax.y), Time.deltaTime);
		velocityStep = (velocityStep - velocity.y) / 2f;
		velocity.y += velocityStep;
		position.y += velocity.y * Time.deltaTime;
		velocity.y += velocityStep;

		// Depth only moves once velocity.z is nonzero, so acceleration.z alone never starts depth
		// motion.
		if (velocity.z != 0f)
		{
			// depth
			velocityStep = CalcVelocity(velocity.z, acceleration.z, drag.z, velocityMax.z, Time.deltaTime);
			velocityStep = (velocityStep - velocity.z) / 2f;
			velocity.z += velocityStep;
			position.z += velocity.z * Time.deltaTime;
			velocity.z += velocityStep;
		}

		objTransform.localPosition = position;
		// With angleHackRads set, the angle is treated as radians and converted to degrees.
		float deg = angleHackRads ? 57.29578f * angle : angle;
		objTransform.localRotation = Quaternion.AngleAxis(deg, Vector3.forward);
	}

	protected virtual void OnAwake() {}

	void Awake()
	{
		objTransform = base.transform;
		OnAwake();
	}

	void Update()
	{
		OnUpdate();
	}

	static float CalcVelocity(float v, float a, float drag, float max, float time)
	{
		// Acceleration takes priority over drag. Drag applies only when acceleration is zero, and
		// it brings velocity toward zero without crossing it.
		if (a != 0f)
		{
			v += a * time;
		}
		else if (drag != 0f)
		{
			float dragf = drag * time;
			
			if (v - dragf > 0f)
			{
				v -= dragf;
			}
			else if (v + dragf < 0f)
			{
				v += dragf;
			}
			else
			{
				v = 0f;
			}
		}
		
		// 10000 means no limit: the clamp is skipped, so under the default a speed above 10000
		// stays unclamped.
		if (v != 0f && max != 10000f)
		{
			if (v > max)
			{
				v = max;
			}
			else if (v < -max)
			{
				v = -max;
			}
		}
		return v;
	}
}
