/*
 * Exercises ComponentPool, GameEntity motion and GameSequence.CalcSizeAndPosition, stepping the
 * engine with EngineHost.RunFrame where time matters. Body and Placed subclasses expose protected
 * state, so tests can set acceleration, drag, position and size directly. NextSizes sets
 * GameGlobal's game type, player count and player 1. Dispose puts the game type back to Origin and
 * quits the engine after each test.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The world's building blocks as the engine runs them: pools, entity motion, sequence sizes
public class WorldTests : IDisposable
{
	public void Dispose()
	{
		GameGlobal.gameType = GameType.Origin;
		EngineHost.Quit();
	}

	[Fact]
	public void PoolGrowsOnDemandAndReusesReturnedObjects()
	{
		// The prefab sits under an inactive object, so it is never live itself.
		GameObject assets = new GameObject("assets");
		assets.SetActive(false);
		Transform prefab = new GameObject("tile").transform;
		prefab.parent = assets.transform;
		GameObject root = new GameObject("pool");
		root.SetActive(false);
		// Although 1 is passed, two Retrieve calls still give distinct objects, so the pool grows
		// when asked for more. Idle objects are kept under the inactive pool root.
		ComponentPool<Transform> pool = new ComponentPool<Transform>(prefab, 1, root.transform);
		Transform parent = new GameObject("parent").transform;

		ComponentPool<Transform>.Reference first = pool.Retrieve(parent);
		ComponentPool<Transform>.Reference second = pool.Retrieve(parent);
		Assert.NotSame(first.gameObject, second.gameObject);
		Assert.True(first.gameObject.activeInHierarchy);
		Assert.Same(parent, second.transform.parent);

		// Returning an object deactivates it and parents it back under the pool root. The next
		// Retrieve without a parent hands back that same object.
		first.ReturnToPool();
		Assert.False(first.gameObject.activeInHierarchy);
		Assert.Same(root.transform, first.transform.parent);
		Assert.Same(first.gameObject, pool.Retrieve().gameObject);

		// A reference handed to another pool is refused and stays where it is
		ComponentPool<Transform> other = new ComponentPool<Transform>(prefab, 0, root.transform);
		// Return is non-public, so reflection hands the other pool an object that belongs to the
		// first. The other pool leaves the object active and does not give it out.
		typeof(ComponentPool<Transform>).GetMethod("Return", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(other, new object[] { second });
		Assert.True(second.gameObject.activeInHierarchy);
		Assert.NotSame(second.gameObject, other.Retrieve().gameObject);
	}

	/// <summary>
	/// Lets a test set GameEntity's protected acceleration and drag.
	/// </summary>
	class Body : GameEntity
	{
		public void Push(Vector3 accelerationValue, Vector3 dragValue)
		{
			acceleration = accelerationValue;
			drag = dragValue;
		}
	}

	[Fact]
	public void EntitiesMoveUnderAccelerationDragAndASpeedCap()
	{
		// 60 frames add up to one second here. Velocity goes from 100 to 100 + 60 × 1 = 160, and x
		// reaches 100 × 1 + ½ × 60 × 1² = 130.
		Body body = new GameObject("body").AddComponent<Body>();
		body.velocity = new Vector3(100, 0, 0);
		body.Push(new Vector3(60, 0, 0), Vector3.zero);
		for (int i = 0; i < 60; i++)
		{
			EngineHost.RunFrame();
		}
		Assert.Equal(160, body.velocity.x, 2);
		Assert.Equal(130, body.GetPosition().x, 1);

		// Drag slows it to a stop, never backwards
		body.Push(Vector3.zero, new Vector3(640, 0, 0));
		for (int i = 0; i < 60; i++)
		{
			EngineHost.RunFrame();
		}
		Assert.Equal(0, body.velocity.x);

		// Without a cap, -1200 applied for one second would reach -1200. A y limit of 200 holds
		// the downward speed at -200.
		body.velocityMax = new Vector3(1000, 200, 0);
		body.Push(new Vector3(0, -1200, 0), Vector3.zero);
		for (int i = 0; i < 60; i++)
		{
			EngineHost.RunFrame();
		}
		Assert.Equal(-200, body.velocity.y, 2);
	}

	/// <summary>
	/// A minimal Roof sequence with no structure, placed by hand as the previous sequence.
	/// </summary>
	class Placed : GameSequence
	{
		public override GameSequence.Type type { get { return GameSequence.Type.Roof; } }

		protected override Structure CreateStructure()
		{
			return null;
		}

		public void Place(Vector3 positionValue, Vector3 sizeValue)
		{
			position = positionValue;
			size = sizeValue;
		}
	}

	/// <summary>
	/// Sets up one player at the given speed and a reset proxy, with a 512-wide previous roof at
	/// the given height. It then asks for the next sequence 300 times against that same previous
	/// one. Every result must start at least four tiles past the previous roof's end and be an even
	/// number of tiles wide. Widths are returned and heights go to the out array.
	/// </summary>
	static float[] NextSizes(GameType gameType, GameSequence.Type type, float height, float speed, out float[] heights)
	{
		GameGlobal.gameType = gameType;
		GameGlobal.playersCount = 1;
		GamePlayer player = new GameObject("player").AddComponent<GamePlayer>();
		player.velocity = new Vector3(speed, 0, 0);
		player.velocityMax = new Vector3(1000, -360, 0);
		player.jumpTimeLimitS = 0.35f;
		GameGlobal.player1 = player;
		GamePlayerProxy proxy = new GameObject("proxy").AddComponent<GamePlayerProxy>();
		proxy.Reset();
		Placed previous = new GameObject("previous").AddComponent<Placed>();
		previous.Place(new Vector3(0, height, 0), new Vector3(512, height, 0));

		float[] widths = new float[300];
		heights = new float[widths.Length];
		for (int i = 0; i < widths.Length; i++)
		{
			Vector3 position, size;
			GameSequence.CalcSizeAndPosition(5, type, previous, proxy, out position, out size);
			Assert.True(position.x >= previous.Position.x + previous.Size.x + 4 * GameSequence.tileSize);
			Assert.Equal(0, (size.x / GameSequence.tileSize) % 2);
			widths[i] = size.x;
			heights[i] = size.y;
		}
		return widths;
	}

	[Fact]
	public void NextSequenceSizeFollowsTheModesRules()
	{
		float[] heights;
		float[] origin = NextSizes(GameType.Origin, GameSequence.Type.Roof, 160, 400, out heights);
		// Origin's 300 widths go both below 42 tiles and above 28 tiles. So the Bombs and Legs
		// limits below come from those modes' rules, not from a range Origin never leaves.
		Assert.Contains(origin, width => width < 42 * 16);
		Assert.Contains(origin, width => width > 28 * 16);

		// Bombs widen the next building to at least twice its minimum tiles (21 at this speed)
		Assert.DoesNotContain(NextSizes(GameType.Bombs, GameSequence.Type.Roof, 160, 400, out heights), width => width < 42 * 16);

		// Legs cap a leg building's width at 28 tiles
		Assert.DoesNotContain(NextSizes(GameType.Legs, GameSequence.Type.Leg, 160, 400, out heights), width => width > 28 * 16);

		// A collapsing building is no wider than the speed allows for its height (0.015 per unit of speed)
		float[] collapse = NextSizes(GameType.Collapse, GameSequence.Type.Collapse, 160, 400, out heights);
		for (int i = 0; i < collapse.Length; i++)
		{
			// At speed 400 the limit is 6 units of width per unit of height, plus two tiles. For a
			// height of 160 that is 960 plus two tiles.
			Assert.True(collapse[i] <= 400 * 0.015f * heights[i] + 2 * GameSequence.tileSize, collapse[i] + " for " + heights[i]);
		}
	}
}
