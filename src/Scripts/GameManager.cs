/*
 * Runs one play session: OnEnter activates the players, proxy, landmarks, jet and camera, Reset
 * rebuilds the level, and OnExit undoes all of this. The level is a chain of GameSequence
 * instances built one at a time, each linked after sequencesTail; when a sequence reports its
 * extent visible it spawns the next one, so the chain only grows at its end. Each spawn is a plain
 * roof unless its index matches sequenceEventIndex, in which case the pending event type is used
 * and the next event is scheduled, after which the game type may swap the choice. Update raycasts
 * under each player to detect sequence entry and unlocks distance achievements, and OnGameOver
 * fires once no player is still enabled.
 */
using System;
using UnityEngine;

public class GameManager : MonoBehaviour {
	public Action OnGameOver;

	public GameCamera gameCamera;

	public GamePlayer player1;
	public GamePlayer player2;
	public GamePlayerProxy playerProxy;

	public GameSequence sequenceRoofPrefab;
	public GameSequence sequenceHallwayPrefab;
	public GameSequence sequenceCollapsePrefab;
	public GameSequence sequenceBombPrefab;
	public GameSequence sequenceCranePrefab;
	public GameSequence sequenceBillboardPrefab;
	public GameSequence sequenceLegPrefab;
	public GameSequence sequenceIBeamPrefab;

	public GameSkyline skylineMid;
	public GameSkyline skylineFar;

	public GameParallaxScroller girder;
	public GameParallaxScroller bar;

	public GameJet jet;

	public GameWalker[] walkers;

	public AudioClip crumbleSound;

	/// <summary>
	/// The type and spawn index of the next scheduled event sequence; SpawnSequence uses it when
	/// sequenceSpawnIndex reaches sequenceEventIndex.
	/// </summary>
	GameSequence.Type sequenceEventType;
	int sequenceEventIndex;

	/// <summary>
	/// Count of sequences spawned since Reset, paired with the newest one, which the next spawn is
	/// placed after and linked from.
	/// </summary>
	int sequenceSpawnIndex;
	GameSequence sequencesTail;

	int layerBuildingMask;

	/// <summary>
	/// Cached once so SpawnSequence can pick any enum value at random, Roof included.
	/// </summary>
	static readonly Array sequenceTypes = Enum.GetValues(typeof(GameSequence.Type));

	public void OnEnter() {
		enabled = true;

		// Activate subscribes OnPlayerDeath, and OnExit's Deactivate removes it, so each OnEnter
		// must be matched by one OnExit or death is handled twice.
		GameGlobal.player1 = Activate(player1);
		if(GameGlobal.playersCount == 2) {
			GameGlobal.player2 = Activate(player2);
		}

		GameGlobal.playerProxy = playerProxy;
		playerProxy.enabled = true;

		GameLandmark[] landmarks = FindObjectsOfType<GameLandmark>();
		for(int i = 0; i < landmarks.Length; ++i) {
			GameLandmark landmark = landmarks[i];
			landmark.enabled = true;
			landmark.SetScrollFactor(landmark.scrollFactor);
		}

		jet.enabled = true;
		jet.Reset();

		gameCamera.gameObject.SetActive(true);

		Reset();
	}

	public void OnExit() {
		CleanUp();

		playerProxy.enabled = false;
		GameGlobal.playerProxy = null;
		
		Deactivate(GameGlobal.player1);
		if(GameGlobal.playersCount == 2) {
			Deactivate(GameGlobal.player2);
		}
		GameLandmark[] landmarks = FindObjectsOfType<GameLandmark>();
		for(int i = 0; i < landmarks.Length; ++i) {
			landmarks[i].enabled = false;
		}

		jet.enabled = false;

		gameCamera.gameObject.SetActive(false);

		enabled = false;
	}

	public void Reset() {
		player1.Reset();
		if(GameGlobal.playersCount == 2) {
			player2.Reset();
		}

		playerProxy.Reset();

		gameCamera.Reset();

		CleanUp();

		gameCamera.Shake(2.5f, 0.007f);
		GameGlobal.soundManager.PlaySound(crumbleSound);

		skylineMid.ResetSkyline();
		skylineFar.ResetSkyline();

		girder.scrollFactor.Set(3.0f, 1.0f);
		girder.SetPosition(new Vector3(3000.0f, 480.0f, -20.0f));

		bar.scrollFactor.Set(4.0f, 0.0f);
		bar.SetPosition(new Vector3(3000.0f, 480.0f, -30.0f));

		for(int i = 0; i < walkers.Length; ++i) {
			walkers[i].Reset();
		}

		// Index 0 never reads the tail, so clearing it here starts a new, unlinked chain.
		sequenceSpawnIndex = 0;
		sequencesTail = null;

		// Random.Range with ints excludes its max, so Windows always puts the first event at index
		// 2 as a Hallway, Collapse draws 2 or 3, and other modes draw 3 to 5; Legs schedules a Leg
		// and the rest a Collapse, which SpawnSequence may then replace per mode.
		if(GameGlobal.gameType == GameType.Windows) {
			sequenceEventIndex = UnityEngine.Random.Range(2, 3);
			sequenceEventType = GameSequence.Type.Hallway;
		} else {
			if(GameGlobal.gameType == GameType.Collapse) {
				sequenceEventIndex = UnityEngine.Random.Range(2, 4);
			} else {
				sequenceEventIndex = UnityEngine.Random.Range(3, 6);
			}

			if(GameGlobal.gameType == GameType.Legs) {
				sequenceEventType = GameSequence.Type.Leg;
			} else {
				sequenceEventType = GameSequence.Type.Collapse;
			}
		}

		// Index 0 is always the opening Hallway; outside Windows index 1 is spawned immediately
		// too, and later sequences come from OnSequenceExtentVisible.
		SpawnSequence();

		if(GameGlobal.gameType != GameType.Windows) {
			SpawnSequence();
		}
	}

	public void CreateResourcePools(GameResources resources) {
		sequenceRoofPrefab.CreateResourcePools(resources);
		sequenceHallwayPrefab.CreateResourcePools(resources);
		sequenceCollapsePrefab.CreateResourcePools(resources);
		sequenceBombPrefab.CreateResourcePools(resources);
		sequenceCranePrefab.CreateResourcePools(resources);
		sequenceBillboardPrefab.CreateResourcePools(resources);
		sequenceLegPrefab.CreateResourcePools(resources);
		sequenceIBeamPrefab.CreateResourcePools(resources);

		walkers[0].CreateResourcePools(resources);
	}

	void Awake() {
		// Restricts the CheckSequence raycast to objects on the Building layer.
		layerBuildingMask = LayerMask.GetMask(new string[] { "Building" });

		// Kept disabled so Update does not run until OnEnter.
		enabled = false;

		// Both foreground scrollers recycle themselves through OnForegroundScrollerCulled each
		// time they leave the view on the left.
		girder.onCulled += new Action<GameParallaxScroller>(OnForegroundScrollerCulled);
		bar.onCulled += new Action<GameParallaxScroller>(OnForegroundScrollerCulled);
	}
	
	void Update() {
		CheckSequence(player1);
		if(GameGlobal.playersCount == 2) {
			CheckSequence(player2);
		}
		// Origin has no goal; in other modes reaching the goal distance unlocks that mode's
		// achievement, then the all-challenges achievement once every entry in the 1P or 2P list
		// is unlocked.
		if(GameType.Origin != GameGlobal.gameType && GameGlobal.GetPlayersDistance() >= GameTypeUtil.GetGoal(GameGlobal.gameType)) {
			var is2Player = GameGlobal.playersCount == 2;
			Achievement achievement;
			if(AchievementUtil.TryGet(GameGlobal.gameType, is2Player, out achievement)) {
				AchievementManager.UnlockAchievement(achievement);
			}

			var achievementMissionAll = is2Player ? AchievementUtil.challengeAchievements2P : AchievementUtil.challengeAchievements1P;
			var hasCompletedAll = true;
			for(var i = 0; i < achievementMissionAll.Length; i++) {
				achievement = achievementMissionAll[i];
				if(!AchievementManager.IsAchievementUnlocked(achievement)) {
					hasCompletedAll = false;
					break;
				}
			}
			if(hasCompletedAll) {
				AchievementManager.UnlockAchievement(is2Player ? Achievement.CHALLENGE_ALL_2P : Achievement.CHALLENGE_ALL);
			}
		}
		// 21097 and 42195 are the half and full marathon lengths in metres, matching the
		// achievement names.
		if(GameGlobal.GetPlayersDistance() >= 21097) {
			AchievementManager.UnlockAchievement(GameGlobal.playersCount == 2 ? Achievement.RUN_HALFMARATHON_2P : Achievement.RUN_HALFMARATHON);
		}
		if(GameGlobal.GetPlayersDistance() >= 42195) {
			AchievementManager.UnlockAchievement(GameGlobal.playersCount == 2 ? Achievement.RUN_MARATHON_2P : Achievement.RUN_MARATHON);
		}
	}
	
	/// <summary>
	/// Casts down from y = 500 at the player's x for 960 units; a newly entered sequence is always
	/// reported to the player, but the sequence itself is told only when this player is in the
	/// lead, so a trailing second player does not trigger it again.
	/// </summary>
	void CheckSequence(GamePlayer player) {
		if(!player.enabled) {
			return;
		}
		
		// Check sequence entrance.
		Vector2 rayOrigin = new Vector2(player.GetPosition().x, 500);
		RaycastHit2D rayHit = Physics2D.Raycast(rayOrigin, Vector3.down, 480 * 2, layerBuildingMask);
		if(null != rayHit.collider) {
			
			GameObject hitObject = rayHit.collider.gameObject;
			GameSequence sequence = hitObject.GetComponent<GameSequence>();
			if(!player.IsInSequence(sequence)) {
				
				player.OnSequenceEnter(sequence);
				if(GameGlobal.GetPlayerInLead() == player) {
					sequence.OnPlayerEnter();
				}
			}
		}
	}

	void SpawnSequence() {
		GameSequence.Type sequenceType = GameSequence.Type.Roof;

		// Reaching the event index uses the pending type and schedules the next event 1 to 2
		// spawns later in Windows, 2 to 3 in Legs, and otherwise 3 to 7 with a random type.
		if(sequenceSpawnIndex == sequenceEventIndex) {
			sequenceType = sequenceEventType;

			if(GameGlobal.gameType == GameType.Windows) {
				sequenceEventIndex += UnityEngine.Random.Range(1, 3);
				sequenceEventType = GameSequence.Type.Hallway;
			} else if(GameGlobal.gameType == GameType.Legs) {
				sequenceEventIndex += UnityEngine.Random.Range(2, 4);
				sequenceEventType = GameSequence.Type.Leg;
			} else {
				sequenceEventIndex += UnityEngine.Random.Range(3, 8);
				sequenceEventType = (GameSequence.Type)sequenceTypes.GetValue(UnityEngine.Random.Range(0, sequenceTypes.Length));
			}
		}

		// Mode overrides: Bombs and Collapse turn about 90% of roofs into their type, Invisible
		// forces every sequence to Roof, and Pure swaps Hallway or Collapse for Billboard and Bomb
		// or Leg for Crane.
		if(GameGlobal.gameType == GameType.Bombs) {
			if(GameSequence.Type.Roof == sequenceType && UnityEngine.Random.value < 0.9f) {
				sequenceType = GameSequence.Type.Bomb;
			}
		} else if(GameGlobal.gameType == GameType.Collapse) {
			if(GameSequence.Type.Roof == sequenceType && UnityEngine.Random.value < 0.9f) {
				sequenceType = GameSequence.Type.Collapse;
			}
		} else if(GameGlobal.gameType == GameType.Invisible) {
			sequenceType = GameSequence.Type.Roof;
		} else if(GameGlobal.gameType == GameType.Pure) {
			// Keep platform rapid.
			if(sequenceType == GameSequence.Type.Hallway || sequenceType == GameSequence.Type.Collapse) {
				sequenceType = GameSequence.Type.Billboard;
			} else if(sequenceType == GameSequence.Type.Bomb || sequenceType == GameSequence.Type.Leg) {
				sequenceType = GameSequence.Type.Crane;
			}
		}
		
		Vector3 sequencePosition, sequenceSize;
		GameSequence sequenceTail = sequencesTail;
		// The opening sequence ignores the chosen type and is a 960-wide Hallway at a fixed spot;
		// its size y equals its position y, as in index 1.
		if(sequenceSpawnIndex == 0) {

			sequenceType = GameSequence.Type.Hallway;
			sequencePosition = new Vector3(-64, 400, 0);
			sequenceSize = new Vector3(480 * 2, sequencePosition.y, 0);

		} else if(sequenceSpawnIndex == 1) {

			// Placed a 160-unit gap past the tail's right edge: after the opening Hallway at x =
			// -64 with width 960, it starts at x = 1056.
			sequencePosition = new Vector3(sequenceTail.Position.x + sequenceTail.Size.x + 5 * 32, 224, 0);
			sequenceSize = new Vector3(21 * 32, sequencePosition.y, 0);

		} else {
			
			// Width and height come from the current proxy velocity, and the fit test below
			// rejects shapes the type cannot use: a Collapse whose width-to-height ratio exceeds
			// velocity.x * 0.015, a Bomb shorter than 1.5 s of travel, a Crane under 32 high or
			// 384 wide, or a Leg over 448 wide.
			GameSequence.CalcSizeAndPosition(sequenceSpawnIndex, sequenceType, sequenceTail,
				playerProxy, out sequencePosition, out sequenceSize);

			// If calculated size doesn't fit, spawn a regular platform.
			if((GameSequence.Type.Collapse == sequenceType && sequenceSize.x / sequenceSize.y > playerProxy.velocity.x * 0.015f) ||
				(GameSequence.Type.Bomb == sequenceType && sequenceSize.x < (playerProxy.velocity.x * 1.5f)) ||
				(GameSequence.Type.Crane == sequenceType && (sequenceSize.y < 32 || sequenceSize.x < 384)) ||
				(GameSequence.Type.Leg == sequenceType && sequenceSize.x > 448)) {

				sequenceType = GameSequence.Type.Roof;
				// The fallback also pushes the next scheduled event one spawn later.
				sequenceEventIndex++;
			}
		}

		GameSequence sequencePrefab = null;
		// Roof and any type without its own case use the roof prefab.
		switch(sequenceType) {
		case GameSequence.Type.Hallway:
			sequencePrefab = sequenceHallwayPrefab;
			break;
		case GameSequence.Type.Collapse:
			sequencePrefab = sequenceCollapsePrefab;
			break;
		case GameSequence.Type.Bomb:
			sequencePrefab = sequenceBombPrefab;
			break;
		case GameSequence.Type.Crane:
			sequencePrefab = sequenceCranePrefab;
			break;
		case GameSequence.Type.Billboard:
			sequencePrefab = sequenceBillboardPrefab;
			break;
		case GameSequence.Type.Leg:
			sequencePrefab = sequenceLegPrefab;
			break;
		case GameSequence.Type.IBeam:
			sequencePrefab = sequenceIBeamPrefab;
			break;
		default:
			sequencePrefab = sequenceRoofPrefab;
			break;
		}
		GameSequence sequence = Instantiate(sequencePrefab) as GameSequence;
		
		// Only the opening sequence has no tail to link from.
		if(sequenceSpawnIndex != 0) {
			sequenceTail.SetNext(sequence);
		}

		sequence.Set(sequencePosition, sequenceSize, sequenceSpawnIndex, playerProxy.velocity.x);
		// OnSequenceExtentVisible removes this handler, so each sequence triggers at most one
		// spawn.
		sequence.onExtentVisible += new Action<GameSequence>(OnSequenceExtentVisible);
		
		sequencesTail = sequence;

		sequenceSpawnIndex++;
	}

	/// <summary>
	/// With one player only player1 counts; OnGameOver is raised on every death that leaves no
	/// player enabled.
	/// </summary>
	void OnPlayerDeath() {
		bool isAnyAlive = player1.enabled;
		if(GameGlobal.playersCount == 2) {
			isAnyAlive = player1.enabled || player2.enabled;
		}
		if(!isAnyAlive && null != OnGameOver) {
			OnGameOver();
		}
	}

	void OnSequenceExtentVisible(GameSequence sequence) {
		sequence.onExtentVisible -= new Action<GameSequence>(OnSequenceExtentVisible);
		SpawnSequence();
	}

	void OnForegroundScrollerCulled(GameParallaxScroller scroller) {
		// A culled scroller gets a new random speed of 2 to 5 and jumps 10 to 20 view widths
		// ahead, so it reappears only after a while; SetPosition then recomputes its depth and
		// scale for that speed.
		scroller.scrollFactor.x = UnityEngine.Random.Range(2f, 5f);

		Vector3 scrollerPosition = scroller.xform.position;
		scrollerPosition.x += GameGlobal.camera.GetFovSizeHorz() * UnityEngine.Random.Range(10f, 20f);
		scroller.SetPosition(scrollerPosition);
	}

	/// <summary>
	/// Returns every pooled object, destroys every sequence in the scene and disables the walkers,
	/// so Reset can build a fresh chain with nothing left over from the last run.
	/// </summary>
	void CleanUp() {
		Array.ForEach(FindObjectsOfType<PoolReferenceBehaviour>(), delegate (PoolReferenceBehaviour reference) {
			reference.ReturnToPool();
		});

		Array.ForEach(FindObjectsOfType<GameSequence>(), delegate(GameSequence sequence) {
			sequence.Destroy();
		});
		
		skylineMid.CleanUp();
		skylineFar.CleanUp();

		for(int i = 0; i < walkers.Length; ++i) {
			walkers[i].enabled = false;
		}
	}

	/// <summary>
	/// Returns the same player so OnEnter can subscribe it and store it in GameGlobal in one
	/// expression.
	/// </summary>
	GamePlayer Activate(GamePlayer player) {
		player.OnPlayerDeath += new Action(OnPlayerDeath);
		player.gameObject.SetActive(true);
		return player;
	}

	void Deactivate(GamePlayer player) {
		player.OnPlayerDeath -= new Action(OnPlayerDeath);
		player.gameObject.SetActive(false);
	}
}
