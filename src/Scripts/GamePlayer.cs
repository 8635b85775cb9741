/*
 * Runs one player character as a physics entity that keeps moving right across the buildings.
 * Reset restores the start position, motion values, materials and sounds, and subscribes to the
 * bomb event. Each FixedUpdate clears and then sets isOnFloor by testing overlaps against the
 * building and obstacle layers. OnUpdate reads that flag to decide jumps, steps and animations,
 * then applies the base physics. Kill is reached by falling below the level, by the bomb event or
 * from outside. It records an Epitaph for GameGlobal, unsubscribes and moves the player out of
 * view.
 */
using UnityEngine;

public class GamePlayer : GameEntity
{
	#region Constants
	/// <summary>
	/// Save key under which the lifetime count of obstacle hits persists between runs.
	/// </summary>
	private const string obstacleCollideKey = "obstacleCollideCount";
	#endregion

	#region Public Properties
	/// <summary>
	/// Invoked at the end of Kill, after the epitaph has been published to GameGlobal.
	/// </summary>
	public System.Action OnPlayerDeath;
	/// <summary>
	/// Truncated to an int in LateUpdate and used as an index into both frames arrays, so it must
	/// stay below the length of each.
	/// </summary>
	public float animationFrame;
	public Animator animator;
	public GameCharacterFrames classicFrames;
	public Material classicMaleBlack;
	public Material classicMaleWhite;
	public Material classicFemaleBlack;
	public Material classicFemaleWhite;
	public GameCharacterFrames hdFramesMale;
	public GameCharacterFrames hdFramesFemale;
	private GameCharacterFrames hdFrames;
	public Material hdMaleBlack;
	public Material hdMaleWhite;
	public Material hdFemaleBlack;
	public Material hdFemaleWhite;
	public AudioClip[] stepSoundsNormal;
	public AudioClip[] stepSoundsCrane;
	public AudioClip[] jumpSounds;
	public AudioClip tumbleSound;
	public AudioClip hitWallSound;
	#endregion

	#region Private Properties
	[System.NonSerialized]
	[HideInInspector]
	public UICamera.ControlScheme lastControlScheme = UICamera.ControlScheme.Touch;
	/// <summary>
	/// Points at either stepSoundsNormal or stepSoundsCrane, as chosen by the sequence type in
	/// OnSequenceEnter.
	/// </summary>
	private AudioClip[] stepSounds;
	private float stepSoundTimeIntervalS;
	private float stepSoundTimeElapsedS;
	[System.NonSerialized]
	[HideInInspector]
	public float jumpTimeLimitS;
	/// <summary>
	/// Greater than 0 while a jump is rising and -1 otherwise. OnUpdate sets it to Time.deltaTime
	/// at take-off so that the rising branch runs in the same frame.
	/// </summary>
	private float jumpTimeElapsedS;
	/// <summary>
	/// Time spent falling at exactly velocityMax.y. Landing after more than 0.16 s of this triggers
	/// a stumble.
	/// </summary>
	private float terminalVelocityTimeElapsedS;
	/// <summary>
	/// How long the jump input has been held. Only a press that is still within its first 0.1 s can
	/// start a jump.
	/// </summary>
	private float jumpPressedTimeElapsedS;
	/// <summary>
	/// Set by Stumble and cleared by OnStumbleEnd or by leaving the floor. While it is set, run
	/// animations and step sounds are suppressed.
	/// </summary>
	private bool isStumbling;
	private bool isOnFloor;
	private GameSequence sequence;
	private GameSequence.Type sequenceLandedType;
	private BoxCollider2D boxCollider;
	private int obstacleCollideCount;
	/// <summary>
	/// A single instance that is reused for the player's lifetime. Kill hands the same reference to
	/// GameGlobal, so later changes to it show through GameGlobal.playerEpitaph.
	/// </summary>
	private Epitaph epitaph = new Epitaph();
	/// <summary>
	/// Starts at -1, so landing on sequence 0 counts as a step of 1 and does not unlock the
	/// building-jump achievement.
	/// </summary>
	private int sequenceLandedNumber = -1;
	/// <summary>
	/// Shared buffer for both overlap queries in FixedUpdate. It holds at most 5 hits per query.
	/// </summary>
	private Collider2D[] colliderOverlaps = new Collider2D[5];
	#endregion

	#region Public Classes
	/// <summary>
	/// Cause of death plus the sequence type and distance at that moment. It is filled in by Kill.
	/// </summary>
	public class Epitaph
	{
		public enum Type { Bomb, Hit, FellBefore, FellAfter }

		public Type type;
		public GameSequence.Type sequenceType;
		public int distance;
	}
	#endregion

	#region MonoBehaviour
	public override void Reset()
	{
		enabled = true;
		// Paired with the unsubscribe in Kill. Each Reset adds the handler once more.
		GameGlobal.OnBombExplode += OnBombExplode;

		base.Reset();

		// init pos
		objTransform.localPosition = (this == GameGlobal.player1) ? player1PosReset : player2PosReset;

		// init states
		isOnFloor = false;
		isStumbling = false;

		// init velocity
		drag.Set(640, 0, 0);
		// y is gravity in units per second squared. x is overwritten every OnUpdate by the speed
		// bands.
		acceleration.Set(1f, -1200f, 0);
		velocity.Set(125, 0, 0);
		// velocityMax.y is the negative terminal fall speed. A jump sets velocity.y to its
		// negation, so the rise speed is 360.
		velocityMax.Set(1000, -360, 0);
		jumpTimeElapsedS = 0;
		jumpTimeLimitS = 0;
		terminalVelocityTimeElapsedS = 0;
		jumpPressedTimeElapsedS = 0;

		// init sound
		stepSounds = stepSoundsNormal;
		stepSoundTimeElapsedS = 0;

		// With one player, sex and skin material are both random. With two, only sex is random,
		// and player1 always gets the black materials while player2 gets the white ones.
		if (GameGlobal.playersCount == 1)
		{
			SetMaterials(UnityEngine.Random.value < 0.5f, UnityEngine.Random.value < 0.5f);
		}
		else
		{
			SetMaterials(UnityEngine.Random.value < 0.5f, (this == GameGlobal.player1));
		}

		sequenceLandedType = GameSequence.Type.Hallway;
		sequenceLandedNumber = -1;
		// Reloads the persisted obstacle-hit count so the 50-hit achievement accumulates across
		// runs.
		obstacleCollideCount = SaveManager.Get(obstacleCollideKey, 0);

		// init states
		animator.Play("run1");
	}

	/// <summary>
	/// Activates only the HD frame object for the chosen sex and stores it in hdFrames, which
	/// LateUpdate then drives. The classic frames object stays active and only its material
	/// changes.
	/// </summary>
	private void SetMaterials(bool male, bool black)
	{
		hdFramesMale.gameObject.SetActive(male);
		hdFramesFemale.gameObject.SetActive(!male);

		if (male)
		{
			hdFrames = hdFramesMale;
			hdFrames.renderer.sharedMaterial = (black) ? hdMaleBlack : hdMaleWhite;
			classicFrames.renderer.sharedMaterial = (black) ? classicMaleBlack : classicMaleWhite;
		}
		else
		{
			hdFrames = hdFramesFemale;
			hdFrames.renderer.sharedMaterial = (black) ? hdFemaleBlack : hdFemaleWhite;
			classicFrames.renderer.sharedMaterial = (black) ? classicFemaleBlack : classicFemaleWhite;
		}
	}

	/// <summary>
	/// Requires sequence to be set, either by OnSequenceEnter or by a wall hit in FixedUpdate,
	/// because sequence.type is read here.
	/// </summary>
	public void Kill(Epitaph.Type reason)
	{
		enabled = false;

		epitaph.type = reason;
		epitaph.sequenceType = sequence.type;
		epitaph.distance = GetDistance();
		GameGlobal.playerEpitaph = epitaph;

		GameGlobal.OnBombExplode -= OnBombExplode;

		// move far away from focus for a while
		Vector3 position = GetPosition();
		// Disabling the component stops updates, and moving to y -1000 takes the body out of the
		// camera and out of overlap tests.
		position.y = -1000;
		SetPosition(position);

		if (null != OnPlayerDeath)
			OnPlayerDeath.Invoke();
	}

	/// <summary>
	/// Resets the death cause to FellBefore. A later landing changes it to FellAfter and a wall hit
	/// changes it to Hit, so a fall reports the last of these.
	/// </summary>
	public void OnSequenceEnter(GameSequence sequence)
	{
		if(sequence.type == GameSequence.Type.Crane ||
		   sequence.type == GameSequence.Type.IBeam ||
		   sequence.type == GameSequence.Type.Leg){
			stepSounds = stepSoundsCrane;
		} else {
			stepSounds = stepSoundsNormal;
		}
		epitaph.type = Epitaph.Type.FellBefore;
		this.sequence = sequence;
	}

	public bool IsInSequence(GameSequence sequence)
	{
		return (this.sequence == sequence);
	}

	/// <summary>
	/// World x divided by 10 and truncated. For example, x 1234.5 gives 123.
	/// </summary>
	public int GetDistance()
	{
		return (int)(GetPosition().x / 10);
	}
	#endregion

	#region Private Methods
	private void FixedUpdate()
	{
		// Cleared every physics step and set again only by a floor contact below, so OnUpdate sees
		// the result of the latest step.
		isOnFloor = false;

		Bounds bounds = boxCollider.bounds;
		if (Physics2D.OverlapAreaNonAlloc(bounds.min, bounds.max, colliderOverlaps, GameGlobal.layerBuildingMask) > 0)
		{
			// Only the first building overlap is resolved in each step.
			Collider2D collider = colliderOverlaps[0];
			Bounds colliderBounds = collider.bounds;

			Vector3 pos = objTransform.localPosition;

			// collide with hallway side
			if (colliderBounds.min.x > bounds.min.x)
			{
				// The building's left edge lies right of the player's left edge, so the player has
				// run into its side. The wall sound plays only while still moving right.
				if (velocity.x > 0)
				{
					GameGlobal.soundManager.PlaySound(hitWallSound);
				}
				acceleration.x = 0; // stay where we are
				velocity.x = 0;
				// Zero horizontal max and a faster fall cap of -1000 leave the player dropping
				// straight down along the wall.
				velocityMax.Set(0, -1000, 0);
				// Puts the player one collider width left of the building's left edge.
				pos.x = colliderBounds.min.x - bounds.size.x;
				sequence = collider.GetComponent<GameSequence>();
				sequence.OnPlayerHitSide();

				// for epitaph reason
				epitaph.type = Epitaph.Type.Hit;
			}

			// collide with ceiling
			else if (colliderBounds.min.y + 4 > bounds.min.y)
			{
				// The building's bottom is above, or less than 4 units below, the player's bottom,
				// so this is a hallway ceiling. Upward motion stops at the ceiling line.
				velocity.y = 0;
				pos.y = colliderBounds.min.y;
			}

			// collide with floor
			else if (colliderBounds.min.y < bounds.max.y)
			{
				isOnFloor = true;
				epitaph.type = Epitaph.Type.FellAfter;

				// adjust pos
				pos.y = colliderBounds.max.y + bounds.size.y;

				// adjust activeSeq, velocity
				GameSequence newSeq = collider.GetComponent<GameSequence>();
                // The player follows a sinking building downward but never keeps upward speed from
                // it.
                velocity.y = Mathf.Min(0, newSeq.velocity.y);

				// A hard landing after more than 0.16 s at terminal fall speed causes a stumble.
				if (terminalVelocityTimeElapsedS > 0.16f)
				{
					Stumble();
				}

				// achievements
				if (newSeq.type == GameSequence.Type.Hallway && newSeq.sequenceNumber > 0)
				{
					AchievementManager.UnlockAchievement(Achievement.ENTERHALLWAY);
				}

				// Skipping at least one sequence number counts as jumping a building. For example,
				// landing on 3 and then 5 gives 2.
				if (newSeq.sequenceNumber - sequenceLandedNumber > 1)
				{
					AchievementManager.UnlockAchievement(Achievement.JUMPBUILDING);
				}

				// Unlocks when the player lands on another type after the last landing was on a
				// Leg.
				if(newSeq.type != sequenceLandedType && sequenceLandedType == GameSequence.Type.Leg){
					AchievementManager.UnlockAchievement(Achievement.WALKER);
				}

				sequenceLandedNumber = newSeq.sequenceNumber;
				sequenceLandedType = newSeq.type;
			}

			objTransform.localPosition = pos;
		}

		// collide with obstacles
		{
			// Uses the bounds taken before the building adjustment above, so the obstacle test
			// ignores this step's position change.
			int obstacleOverlapsCount = Physics2D.OverlapAreaNonAlloc(bounds.min, bounds.max, colliderOverlaps, GameGlobal.layerObstacleMask);
			if (obstacleOverlapsCount > 0)
			{
				for (int i = 0; i < obstacleOverlapsCount; i++)
				{
					Collider2D collider = colliderOverlaps[i];
					// Skips null entries left in the shared buffer.
					if (null == collider) continue;

					GameObstacle obstacle = collider.GetComponent<GameObstacle>();
					obstacle.OnPlayerCollision(velocity.x);

					// achievements
					obstacleCollideCount++;
					if (obstacleCollideCount >= 50)
					{
						AchievementManager.UnlockAchievement(Achievement.OBSTACLES);
					}
					SaveManager.Set(obstacleCollideKey, obstacleCollideCount);
				}

				// However many obstacles overlap, there is one stumble and one 30% speed cut. For
				// example, 400 becomes 280.
				Stumble();
				velocity.x *= 0.7f;
			}
		}
	}

	protected override void OnUpdate()
	{
		// Fast mode, or a dead partner while still moving right, gives a flat 60 acceleration.
		// Otherwise acceleration drops in bands as speed rises, and a negative speed is clamped to
		// 0.
		if (GameType.Fast == GameGlobal.gameType || (GameGlobal.IsAPlayerDead() && velocity.x > 0))
		{
			acceleration.x = 60.0f;
		}
		else if (velocity.x < 0)
		{
			velocity.x = 0;
		}
		else if (velocity.x < 100)
		{
			acceleration.x = 60;
		}
		else if (velocity.x < 250)
		{
			acceleration.x = 36;
		}
		else if (velocity.x < 400)
		{
			acceleration.x = 24;
		}
		else if (velocity.x < 600)
		{
			acceleration.x = 12;
		}
		else
		{
			acceleration.x = 4;
		}

		// try to jump (the longer they hold, the higher it jumps)
		UICamera.ControlScheme controlScheme;
		// Fills controlScheme with the input that is held. It is saved only while jumping, so
		// lastControlScheme keeps the last scheme used to jump.
		bool isJumping = GameGlobal.IsPlayerJumping(this, out controlScheme);
		if (isJumping)
		{
			jumpPressedTimeElapsedS += Time.deltaTime;
			lastControlScheme = controlScheme;
		}
		else
		{
			jumpPressedTimeElapsedS = 0;
		}

		// The hold limit grows with speed and is capped at 0.35 s. For example, velocity.x 500
		// with velocityMax.x 1000 gives 500 / 2500 = 0.2 s.
		jumpTimeLimitS = velocity.x / (velocityMax.x * 2.5f);
		if (jumpTimeLimitS > 0.35f)
		{
			jumpTimeLimitS = 0.35f;
		}
		// Take-off needs the floor contact from FixedUpdate and a press that is still fresh.
		// Holding from before landing does not jump again once 0.1 s has passed.
		if (isOnFloor && 0 < jumpPressedTimeElapsedS && jumpPressedTimeElapsedS <= 0.1f)	// only when they press quickly
		{
			GameGlobal.soundManager.PlaySound(jumpSounds.Random());

			jumpTimeElapsedS = Time.deltaTime;

			// no longer on floor
			isOnFloor = false;
		}
		else if (0 < jumpTimeElapsedS && isJumping)
		{
			jumpTimeElapsedS += Time.deltaTime;
			if (jumpTimeElapsedS > jumpTimeLimitS)
			{
				// Releasing the input or passing the hold limit sets the marker to -1, which ends
				// the rise. After that, gravity in base.OnUpdate takes over.
				jumpTimeElapsedS = -1f;
			}

			// no longer on floor
			isOnFloor = false;
		}
		else
		{
			jumpTimeElapsedS = -1f;
		}

		if (0 < jumpTimeElapsedS)
		{
			// Rises at the negated fall cap. For the first 0.08 s the rise is scaled to 0.65,
			// which is 234 with the reset values.
			velocity.y = -velocityMax.y;
			if (jumpTimeElapsedS < 0.08f)
			{
				velocity.y *= 0.65f;
			}
		}

		// animation & effects
		if (isOnFloor)
		{
			if (!isStumbling)
			{
				// update step sounds interval
				stepSoundTimeIntervalS = Mathf.Max(0.15f, (1 - velocity.x / velocityMax.x) * 0.35f);
				stepSoundTimeElapsedS += Time.deltaTime;
				if (stepSoundTimeElapsedS > stepSoundTimeIntervalS)
				{
					GameGlobal.soundManager.PlaySound(stepSounds.Random());
					stepSoundTimeElapsedS = 0;
				}

				// update animation
				if (velocity.x < 150)
				{
					// keepTime passes the current normalized time on, so switching run speeds
					// keeps the stride phase.
					PlayAnim("run1", true);
				}
				else if (velocity.x < 300)
				{
					PlayAnim("run2", true);
				}
				else if (velocity.x < 550)
				{
					PlayAnim("run3", true);
				}
				else
				{
					PlayAnim("run4", true);
				}
			}
		}
		else
		{
			// Leaving the floor ends any stumble, so the next landing shows run animations again.
			isStumbling = false;

			// Positive y is upward here, so the jump pose is used only while rising faster than
			// 140.
			if (velocity.y > 140)
			{
				PlayAnim("jump", false);
			}
			else
			{
				PlayAnim("fall", false);
			}
		}

		// update physics based variables
		base.OnUpdate();

		// Runs after base.OnUpdate so the comparison sees the clamped velocity. Only an exact
		// match with the cap counts as terminal speed.
		if (velocity.y == velocityMax.y)
		{
			terminalVelocityTimeElapsedS += Time.deltaTime;
		}
		else
		{
			terminalVelocityTimeElapsedS = 0;
		}

		// kill player if they fall all the way down
		if (GetPosition().y < -16)
		{
			// Below y -16 the player has fallen out of the level. Death is reported with the
			// latest epitaph type.
			Kill(epitaph.type);
		}
	}

	private void LateUpdate()
	{
		// Copies the animated frame index into the meshes of both the classic and the active HD
		// frame sets each frame.
		int frame = (int)animationFrame;
		classicFrames.output.sharedMesh = classicFrames.frames[frame];
		hdFrames.output.sharedMesh = hdFrames.frames[frame];
	}

	private void PlayAnim(string name, bool keepTime)
	{
		var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		// Layer -1 lets the Animator pick the state by name. NegativeInfinity is Animator.Play's
		// default time, so a state that is already playing is not restarted.
		animator.Play(name, -1, keepTime ? stateInfo.normalizedTime : float.NegativeInfinity);
	}

	private void OnBombExplode()
	{
		Kill(Epitaph.Type.Bomb);
	}

	/// <summary>
	/// Chooses one of four stumble animations from speed, checked from fastest to slowest. For
	/// example, 320 gives stumble3.
	/// </summary>
	private void Stumble()
	{
		GameGlobal.soundManager.PlaySound(tumbleSound);

		isStumbling = true;
		// update animation
		if (velocity.x > 500)
		{
			PlayAnim("stumble4", false);
		}
		else if (velocity.x > 300)
		{
			PlayAnim("stumble3", false);
		}
		else if (velocity.x > 150)
		{
			PlayAnim("stumble2", false);
		}
		else
		{
			PlayAnim("stumble1", false);
		}
	}

	/// <summary>
	/// Public so the end of a stumble animation can clear the flag. Until that happens, run
	/// animations stay suppressed.
	/// </summary>
	public void OnStumbleEnd()
	{
		isStumbling = false;
	}

	#endregion

	#region MonoBehaviour Replacement
	protected override void OnAwake()
	{
		base.OnAwake();
		// FixedUpdate reads the cached collider's bounds on every step.
		boxCollider = GetComponent<BoxCollider2D>();
	}
	#endregion

	#region Private
	/// <summary>
	/// Starting points for the two players. Player2 starts 24 units ahead of player1.
	/// </summary>
	private static readonly Vector3 player1PosReset = new Vector3(0, 418, 16);
	private static readonly Vector3 player2PosReset = new Vector3(24, 418, 16);
	#endregion
}
