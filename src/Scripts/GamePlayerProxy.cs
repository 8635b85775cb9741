/*
 * Merges the player or players into one position, velocity, velocity cap and jump limit, and
 * GameSequence.CalcSizeAndPosition reads those values. With two moving players it also limits how
 * far one can pull ahead. Update trims the leader's speed, and LateUpdate then copies the trailing
 * player's velocity once the gap closes. The component starts disabled, and Reset fills the values
 * at once.
 */
using UnityEngine;

public class GamePlayerProxy : MonoBehaviour
{
	public Vector3 position { get; private set; }
	public Vector3 velocity { get; private set; }
	public Vector3 velocityMax { get; private set; }
	public float jumpTimeLimitS { get; private set; }

	/// <summary>
	/// Fills the properties straight away, because Awake leaves the component disabled.
	/// </summary>
	public void Reset()
	{
		Update();
	}

	private void Update()
	{
		// With one player, the proxy is just a copy of player1.
		if (GameGlobal.playersCount == 1)
		{
			Set(GameGlobal.player1);
		}
		else
		{
			// get information about which player is going faster
			// then update local variables
			isP1Slowed = false;
			isP2Slowed = false;
			GamePlayer player1 = GameGlobal.player1;
			GamePlayer player2 = GameGlobal.player2;
			// A player counts as idle when it is disabled, for example after Kill, or when it is
			// not moving horizontally.
			bool isP1Idle = (!player1.enabled || 0 == player1.velocity.x);
			bool isP2Idle = (!player2.enabled || 0 == player2.velocity.x);
			// simple case
			if (isP1Idle && isP2Idle)
			{
				Set(GameGlobal.GetPlayerInLead());
			}
			else if (isP1Idle)
			{
				Set(player2);
			}
			else if (isP2Idle)
			{
				Set(player1);
			}

			// A player is ahead of the other, but close enough to graduallly modify their speed
			else
			{
				float p1x = player1.GetPosition().x;
				float p2x = player2.GetPosition().x;
				// Acts only when the gap is over 48 units. The leader then loses 45 units per
				// second of speed on every frame, for example 0.9 per frame at a delta of 0.02.
				if ((p1x < p2x - zone) || (p2x < p1x - zone))
				{
					if (p1x > p2x + zone)
					{
						player1.velocity.x = (player1.velocity.x * 1f) - ((Time.deltaTime) * rate);
						isP1Slowed = true;
					}
					else if (p2x > p1x + zone)
					{
						player2.velocity.x = (player2.velocity.x * 1f) - ((Time.deltaTime) * rate);
						isP2Slowed = true;
					}
				}

				// The proxy takes its z from the leader, its x from the trailing player and its y
				// from the mean height, so generation is paced for the player behind.
				Vector3 pos = GameGlobal.GetPlayerInLead().GetPosition();
				pos.x = Mathf.Min(p1x, p2x);
				pos.y = (player1.GetPosition().y + player2.GetPosition().y) * 0.5f;
				position = pos;
				// Velocity, velocity cap and jump limit are the averages of the two players.
				velocity = (player1.velocity + player2.velocity) * 0.5f;
				velocityMax = (player1.velocityMax + player2.velocityMax) * 0.5f;
				jumpTimeLimitS = (player1.jumpTimeLimitS + player2.jumpTimeLimitS) * 0.5f;
			}
		}
	}

	/// <summary>
	/// After the slowed leader is back within 48 units of the other player, its full velocity
	/// vector is overwritten with the other player's, which matches their speeds.
	/// </summary>
	private void LateUpdate()
	{
		if (GameGlobal.playersCount == 1) return;

		GamePlayer player1 = GameGlobal.player1;
		GamePlayer player2 = GameGlobal.player2;
		if (isP1Slowed)
		{
			if (player1.GetPosition().x < player2.GetPosition().x + zone)
			{
				player1.velocity = player2.velocity;
			}
		}
		else if (isP2Slowed)
		{
			if (player2.GetPosition().x < player1.GetPosition().x + zone)
			{
				player2.velocity = player1.velocity;
			}
		}
	}

	private void Awake()
	{
		this.enabled = false;
	}

	private void Set(GamePlayer player)
	{
		position = player.GetPosition();
		velocity = player.velocity;
		velocityMax = player.velocityMax;
		jumpTimeLimitS = player.jumpTimeLimitS;
	}

	/// <summary>
	/// zone is the allowed lead in world units, and rate is the slowdown applied to the leader in
	/// units per second squared.
	/// </summary>
	private const float zone = 48;
	private const float rate = 45;
	private bool isP1Slowed;
	private bool isP2Slowed;
}
