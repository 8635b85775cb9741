// The objects Unity would load from the game's scene, with blank placeholder art: models are empty
// meshes of the sizes the code reads, sounds are silent clips with names. Prefabs sit under an
// inactive root (neither updated nor found, as assets are); the UI and the world are built under
// inactive roots and activated once, Main's object first. Buttons call their menu's public methods
// through EventDelegate, as NGUI's inspector wiring would.
using UnityEngine;

/// <summary>
/// The three static fields are set while BuildWorld runs and are read by the later build steps.
/// BuildWorld sets gameManager and socialManager, and BuildUI then hands them to the menus, so the
/// world has to be built before the UI.
/// </summary>
static class Scene
{
	/// <summary>
	/// Parent of every object made by Prefab, Tile and Model, and of the variant meshes. It must be
	/// set before any of those helpers is called.
	/// </summary>
	static Transform prefabs;
	static GameManager gameManager;
	static SocialManager socialManager;

	public static void Build()
	{
		// Created first, because every Prefab, Model and Tile call below uses it as the parent.
		prefabs = Inactive("Prefabs").transform;
		GameObject ui = Inactive("UI Root");
		GameObject world = Inactive("World");
		// The world is built before the UI, because BuildUI passes gameManager to the in-game
		// menus and socialManager to the splash menu.
		BuildWorld(world.transform);
		BuildUI(ui.transform);
		ui.SetActive(true);
		world.SetActive(true);
	}

	// The world

	static void BuildWorld(Transform world)
	{
		// One layer value, looked up once and given to every Sequence call, so all eight sequence
		// prefabs share the Building layer.
		int building = LayerMask.NameToLayer("Building");

		GameObject cameraObject = Node("GameCamera", world, 0, 240, -277.128f);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.isOrthoGraphic = true;
		camera.orthographicSize = 160;
		camera.cullingMask = GameGlobal.cameraRenderMaskClassic;
		GameCamera gameCamera = cameraObject.AddComponent<GameCamera>();
		// The flash is a child renderer of the camera with its own material. GameCamera gets the
		// renderer itself.
		gameCamera.flash = Node("Flash", cameraObject.transform).AddComponent<MeshRenderer>();
		gameCamera.flash.sharedMaterial = new Material("flash");
		// The same GamePlayerProxy component becomes the camera's target and, below, the manager's
		// playerProxy.
		gameCamera.target = Node("GamePlayerProxy", world).AddComponent<GamePlayerProxy>();

		GameManager manager = Node("GameManager", world).AddComponent<GameManager>();
		gameManager = manager;
		manager.gameCamera = gameCamera;
		manager.playerProxy = gameCamera.target;
		manager.player1 = Player("Player1", world);
		manager.player2 = Player("Player2", world);
		manager.crumbleSound = Clip("crumble");

		GameDove dove = Prefab<GameDove>("Dove");
		dove.size = new Vector3(8, 8, 0);
		dove.animIdle = Node("Idle", dove.transform);
		// The dove prefab has one idle child and two fly children, all empty nodes.
		dove.animFly = new GameObject[] { Node("Fly1", dove.transform), Node("Fly2", dove.transform) };

		GameObstacle obstacle = Prefab<GameObstacle>("Obstacle");
		obstacle.gameObject.layer = LayerMask.NameToLayer("Obstacle");
		obstacle.modelPrefab = Model("obstacle", 16, 8);
		// Model returns the GameModel, so the origin is set on it after creation: here 8 up on a
		// model 16 wide and 8 high.
		obstacle.modelPrefab.origin = new Vector2(0, 8);
		obstacle.boxCollider = obstacle.gameObject.AddComponent<BoxCollider2D>();
		obstacle.collisionSounds = new AudioClip[] { Clip("obstacle hit") };

		GameDebrisEmitter debris = Prefab<GameDebrisEmitter>("DebrisEmitter");
		debris.debrisPrefab = Model("debris", 4, 4);

		GameWindowShard shard = Prefab<GameWindowShard>("Shard");
		shard.bounds = new Bounds(Vector3.zero, new Vector3(4, 4, 0));
		shard.impactSounds = new AudioClip[] { Clip("shard impact") };
		GameWindow window = Prefab<GameWindow>("Window");
		window.gameObject.layer = LayerMask.NameToLayer("Window");
		window.gameObject.AddComponent<BoxCollider2D>();
		window.shatterSounds = new AudioClip[] { Clip("shatter") };
		window.windowShardPrefabs = new GameWindowShard[] { shard };
		// Eight slots, with only indices 3 to 7 filled and 0 to 2 left null. Each height is i *
		// 16, so index 5 is a model 16 wide and 80 high.
		window.windowModelPrefabs = new GameModel[8];
		for (int i = 3; i < 8; i++)
		{
			window.windowModelPrefabs[i] = Model("window" + i, 16, i * 16);
		}

		// The five sequences that pass through Building share one obstacle prefab and one debris
		// prefab plus the common roof and wall parts. Crane, billboard and I-beam get only their
		// own parts.
		GameSequenceBuilding roof = Sequence<GameSequenceBuilding>("SequenceRoof", dove, building);
		Building(roof, obstacle, debris);
		GameSequenceHallway hallway = Sequence<GameSequenceHallway>("SequenceHallway", dove, building);
		Building(hallway, obstacle, debris);
		// A second BoxCollider2D on the hallway, besides the one Sequence already added, is kept
		// as boxColliderTop.
		hallway.boxColliderTop = hallway.gameObject.AddComponent<BoxCollider2D>();
		hallway.sideLeftTopPrefab = Node("side left top", prefabs);
		hallway.sideRightTopPrefab = Node("side right top", prefabs);
		hallway.hallLeftPrefab = Model("hall left", 16, 32);
		hallway.hallMiddlePrefab = Model("hall middle", 32, 32);
		hallway.hallRightPrefab = Model("hall right", 16, 32);
		hallway.hallCeilingLeftPrefab = Tile("hall ceiling left");
		hallway.hallCeilingMiddlePrefab = Tile("hall ceiling middle");
		hallway.hallCeilingRightPrefab = Tile("hall ceiling right");
		// Compound, so the doors' variant carries its own GameModel of the same size with one
		// part.
		hallway.hallDoorsPrefab = Model("hall doors", 32, 48, true);
		hallway.hallWindowPrefab = window;
		GameSequenceCollapse collapse = Sequence<GameSequenceCollapse>("SequenceCollapse", dove, building);
		Building(collapse, obstacle, debris);
		collapse.crumbleSound = Clip("collapse crumble");
		GameSequenceBomb bombSequence = Sequence<GameSequenceBomb>("SequenceBomb", dove, building);
		Building(bombSequence, obstacle, debris);
		bombSequence.bombLaunchSound = Clip("bomb launch");
		bombSequence.bombPrefab = Prefab<GameBomb>("Bomb");
		bombSequence.bombPrefab.modelPrefab = Model("bomb", 32, 32);
		// The bomb is a prefab of its own under the prefabs root, with a collider and three clips.
		bombSequence.bombPrefab.boxCollider = bombSequence.bombPrefab.gameObject.AddComponent<BoxCollider2D>();
		bombSequence.bombPrefab.dropSound = Clip("bomb drop");
		bombSequence.bombPrefab.impactSound = Clip("bomb impact");
		bombSequence.bombPrefab.explodeSound = Clip("explosion");
		GameSequenceLeg leg = Sequence<GameSequenceLeg>("SequenceLeg", dove, building);
		Building(leg, obstacle, debris);
		leg.warningSound = Clip("leg warning");
		leg.legPrefab = Prefab<GameLeg>("Leg");
		leg.legPrefab.topPrefab = Model("leg top", 128, 480);
		leg.legPrefab.bottomPrefab = Model("leg bottom", 140, 64);
		leg.legPrefab.dropSound = Clip("leg drop");
		leg.legPrefab.impactSound = Clip("leg impact");

		GameSequenceCrane crane = Sequence<GameSequenceCrane>("SequenceCrane", dove, building);
		crane.leftPrefab = Model("crane left", 32, 32);
		crane.middlePrefab = Model("crane middle", 32, 32);
		crane.rightPrefab = Model("crane right", 32, 32);
		crane.shaftPrefab = Model("crane shaft", 32, 32);
		crane.hookPrefab = Model("crane hook", 16, 32);
		crane.counterweightPrefab = Model("crane counterweight", 64, 32);
		crane.cabinPrefab = Model("crane cabin", 32, 32);
		crane.antennaPrefab = Model("crane antenna", 8, 32);
		GameSequenceBillboard billboard = Sequence<GameSequenceBillboard>("SequenceBillboard", dove, building);
		billboard.signLeftTopPrefab = Tile("sign left top");
		billboard.signLeftMiddlePrefab = Tile("sign left middle");
		billboard.signLeftBottomPrefab = Tile("sign left bottom");
		billboard.signMiddleTopPrefab = Tile("sign middle top");
		billboard.signMiddleMiddlePrefab = Tile("sign middle middle");
		billboard.signMiddleBottomPrefab = Tile("sign middle bottom");
		billboard.signRightTopPrefab = Tile("sign right top");
		billboard.signRightMiddlePrefab = Tile("sign right middle");
		billboard.signRightBottomPrefab = Tile("sign right bottom");
		billboard.signDamage01Prefab = Tile("sign damage 1");
		billboard.signDamage02Prefab = Tile("sign damage 2");
		billboard.signDamage03Prefab = Tile("sign damage 3");
		billboard.catwalkLeftPrefab = Model("catwalk left", 32, 8);
		billboard.catwalkMiddlePrefab = Model("catwalk middle", 32, 8);
		billboard.catwalkRightPrefab = Model("catwalk right", 32, 8);
		billboard.postPrefab = Model("billboard post", 16, 480);
		GameSequenceIBeam beam = Sequence<GameSequenceIBeam>("SequenceIBeam", dove, building);
		beam.leftPrefab = Model("beam left", 32, 32);
		beam.midleftPrefab = Model("beam middle left", 32, 32);
		beam.midrightPrefab = Model("beam middle right", 32, 32);
		beam.rightPrefab = Model("beam right", 32, 32);

		manager.sequenceRoofPrefab = roof;
		manager.sequenceHallwayPrefab = hallway;
		manager.sequenceCollapsePrefab = collapse;
		manager.sequenceBombPrefab = bombSequence;
		manager.sequenceCranePrefab = crane;
		manager.sequenceBillboardPrefab = billboard;
		manager.sequenceLegPrefab = leg;
		manager.sequenceIBeamPrefab = beam;

		manager.skylineMid = Node("SkylineMid", world).AddComponent<GameSkyline>();
		// Skyline segments are parented to the prefabs root, while the girder and bar below are
		// parented to the world, so they are live objects in the scene.
		manager.skylineMid.segmentPrefab = Scroller<GameParallaxScroller>("skyline mid", prefabs, new Vector2(0.5f, 0.25f), new Vector3(640, 240, 0));
		manager.skylineFar = Node("SkylineFar", world).AddComponent<GameSkyline>();
		manager.skylineFar.segmentPrefab = Scroller<GameParallaxScroller>("skyline far", prefabs, new Vector2(0.25f, 0.125f), new Vector3(640, 320, 0));
		manager.girder = Scroller<GameParallaxScroller>("Girder", world, new Vector2(3, 1), new Vector3(64, 480, 0));
		manager.bar = Scroller<GameParallaxScroller>("Bar", world, new Vector2(4, 0), new Vector3(32, 480, 0));

		// GameJet is added to the object of a world scroller, so the jet is both a scroller and a
		// jet. Its flyby clip lasts 3 seconds.
		manager.jet = Scroller<GameParallaxScroller>("Jet", world, new Vector2(1, 1), new Vector3(128, 32, 0)).gameObject.AddComponent<GameJet>();
		manager.jet.flyby = Clip("jet flyby", 3);

		GameSmokeEmitter smoke = Prefab<GameSmokeEmitter>("SmokeEmitter");
		// With child set, the smoke variant gets one child mesh.
		smoke.smokePrefab = Model("smoke", 32, 32, false, true);
		manager.walkers = new GameWalker[2];
		for (int i = 0; i < manager.walkers.Length; i++)
		{
			// Each walker is a world scroller with an Animator, classic and HD frame sets, and the
			// one smoke emitter prefab they all share.
			GameWalker walker = Scroller<GameParallaxScroller>("Walker" + (i + 1), world, new Vector2(0.5f, 0.5f), new Vector3(190, 240, 0)).gameObject.AddComponent<GameWalker>();
			walker.animator = walker.gameObject.AddComponent<Animator>();
			walker.framesClassic = Frames("Classic", walker.transform);
			walker.framesHd = Frames("HD", walker.transform);
			walker.smokeEmitterPrefab = smoke;
			manager.walkers[i] = walker;
		}

		string[] landmarks = { "Mothership", "DarkTower", "Volcano", "Fortress", "DomeCity" };
		for (int i = 0; i < landmarks.Length; i++)
		{
			GameLandmark landmark = Scroller<GameLandmark>(landmarks[i], world, new Vector2(0.1f, 0.1f), new Vector3(256, 256, 0));
			// Landmarks sit 4000 apart at height 200: index 0 at x 4000, index 4 at x 20000.
			landmark.transform.position = new Vector3(4000 * (i + 1), 200, 0);
			// Uses the five Achievement values that follow in order from FIND_MOTHERSHIP, matched
			// to the order of the landmark names.
			landmark.achievement = Achievement.FIND_MOTHERSHIP + i;
			// The component is disabled while its object stays active.
			landmark.enabled = false;
		}

		Node("GameResources", world).AddComponent<GameResources>().gameManager = manager;

		SoundManager sounds = Node("SoundManager", world).AddComponent<SoundManager>();
		sounds.maxSimultaneousSounds = 6;
		// The audio source is a prefab with playOnAwake off, and the music source below is made
		// the same way.
		sounds.audioSource = AudioSourcePrefab("sound source");
		MusicManager music = Node("MusicManager", world).AddComponent<MusicManager>();
		music.musicAudioSource = AudioSourcePrefab("music source");
		string[] tracks = { "Mach Runner", "Run", "Daring Escape", "Mega Ranabalt" };
		music.music = new AudioClip[tracks.Length];
		music.menuMusic = new AudioClip[tracks.Length];
		// Each track gets a 180-second game clip and a "(menu)" clip at the same index, so
		// music[i] and menuMusic[i] form a pair.
		for (int i = 0; i < tracks.Length; i++)
		{
			music.music[i] = Clip(tracks[i], 180);
			music.menuMusic[i] = Clip(tracks[i] + " (menu)", 180);
		}

		socialManager = Node("SocialManager", world).AddComponent<SocialManager>();
		// Deactivated right after the component is added. The splash menu still receives the
		// reference through the socialManager field.
		socialManager.gameObject.SetActive(false);
	}

	// The UI: Main on the root, every menu under it

	static void BuildUI(Transform root)
	{
		// Main sits on the UI root itself, and every menu below is a child of that root.
		Main main = root.gameObject.AddComponent<Main>();
		GameObject cameraObject = Node("UICamera", root, 0, 0, -10);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.isOrthoGraphic = true;
		camera.orthographicSize = 360;
		cameraObject.AddComponent<UICamera>();
		main.cursor = new Texture2D(32, 32);
		main.gameFont = Prefab<UIFont>("GameFont");
		main.unicodeFont = Prefab<UIFont>("UnicodeFont");

		MenuSplash splash = Node("MenuSplash", root).AddComponent<MenuSplash>();
		MenuTitle title = Node("MenuTitle", root).AddComponent<MenuTitle>();
		MenuCity city = Node("MenuCity", root).AddComponent<MenuCity>();
		MenuInGame inGame = Node("MenuInGame", root).AddComponent<MenuInGame>();
		// Two objects carry the same MenuInGame type: the second one is for two players and has
		// two score labels.
		MenuInGame inGame2P = Node("MenuInGame2P", root).AddComponent<MenuInGame>();
		MenuGamePause pause = Node("MenuGamePause", root).AddComponent<MenuGamePause>();
		MenuGameOver gameOver = Node("MenuGameOver", root).AddComponent<MenuGameOver>();
		MenuAbout about = Node("MenuAbout", root).AddComponent<MenuAbout>();
		MenuAchievements achievements = Node("MenuAchievements", root).AddComponent<MenuAchievements>();
		MenuOptions options = Node("MenuOptions", root).AddComponent<MenuOptions>();
		MenuAudioOptions audio = Node("MenuAudioOptions", root).AddComponent<MenuAudioOptions>();
		MenuGraphicsOptions graphics = Node("MenuGraphicsOptions", root).AddComponent<MenuGraphicsOptions>();
		MenuInputOptions input = Node("MenuInputOptions", root).AddComponent<MenuInputOptions>();
		MenuLeaderboards leaderboards = Node("MenuLeaderboards", root).AddComponent<MenuLeaderboards>();
		main.menuSplash = splash;

		splash.menuTitle = title;
		splash.socialManager = socialManager;
		// Both ends of this tween are zero, so it does not move the headphones. It is kept as
		// headphonesFadeIn.
		splash.headphonesFadeIn = Tween(Sprite("Headphones", splash.transform).gameObject, 1, Vector3.zero, Vector3.zero);
		title.menuCity = city;

		city.map = Node("Map", city.transform);
		// The map slides in from 720 below in group 1 and back out to the same place in group 2.
		SlideInAndOut(city.map, new Vector3(0, -720, 0));
		city.gameTypeNameLabel = Label("GameTypeName", city.transform, string.Empty);
		city.gameTypeGoalLabel = Label("GameTypeGoal", city.transform, string.Empty);
		city.gameTypeGoalIcon = Sprite("GoalIcon", city.transform);
		city.gameTypeScoreLabel = Label("GameTypeScore", city.transform, string.Empty);
		UIButton play = Button("Play", city, "OnPlayPressed");
		UIButton exit = Button("Exit", city, "OnExitButton");
		city.button1Player = Button("1P", city, null);
		city.button2Player = Button("2P", city, null);
		// For each GameType the map gets a sprite with a MenuCityButton and a group-1 UIToggle,
		// then an indicator with four sprites. The map's first child is therefore the sprite of
		// the first GameType.
		foreach (GameType gameType in System.Enum.GetValues(typeof(GameType)))
		{
			GameObject mode = Sprite(gameType.ToString(), city.map.transform).gameObject;
			mode.AddComponent<MenuCityButton>().gameType = gameType;
			mode.AddComponent<UIToggle>().group = 1;
			MenuCityIndicator indicator = Node(gameType + "Indicator", city.map.transform).AddComponent<MenuCityIndicator>();
			indicator.gameType = gameType;
			indicator.off1pOff2p = Sprite("Off1pOff2p", indicator.transform);
			indicator.on1pOff2p = Sprite("On1pOff2p", indicator.transform);
			indicator.off1pOn2p = Sprite("Off1pOn2p", indicator.transform);
			indicator.on1pOn2p = Sprite("On1pOn2p", indicator.transform);
		}
		// The neighbours of the 1P and 2P buttons: Exit to the left, the first mode sprite above,
		// Play to the right.
		GameObject[] neighbours = { exit.gameObject, city.map.transform.GetChild(0).gameObject, play.gameObject };
		foreach (UIButton players in new UIButton[] { city.button1Player, city.button2Player })
		{
			UIKeyNavigation navigation = players.gameObject.AddComponent<UIKeyNavigation>();
			navigation.onLeft = neighbours[0];
			navigation.onUp = neighbours[1];
			navigation.onRight = neighbours[2];
		}
		foreach (GameObject neighbour in neighbours)
		{
			// The neighbours get a UIKeyNavigation with no targets set.
			neighbour.AddComponent<UIKeyNavigation>();
		}
		city.buttonDefault = play;
		Button("About", city, "OnAboutButton");
		// An empty prefix gives the names "Achievements", "Options" and "Leaderboards". The pause
		// and game-over menus add prefixes, so each name stays unique for lookup by name.
		SubMenuButtons(string.Empty, city);
		city.menuAbout = about;
		city.menuAchievements = achievements;
		city.menuOptions = options;
		city.menuLeaderboards = leaderboards;
		city.menuInGame = inGame;
		city.menuInGame2P = inGame2P;

		inGame.player1Score = Label("Score", inGame.transform, string.Empty);
		inGame2P.player1Score = Label("P1Score", inGame2P.transform, string.Empty);
		inGame2P.player2Score = Label("P2Score", inGame2P.transform, string.Empty);
		foreach (MenuInGame menu in new MenuInGame[] { inGame, inGame2P })
		{
			// Both in-game menus put a Pause button at (600, 320) that tweens down from y 400.
			// They also share the pause menu, the game-over menu and the game manager.
			menu.pauseButton = Button("Pause", menu, null, 600, 320);
			Tween(menu.pauseButton.gameObject, 1, new Vector3(600, 400, 0), new Vector3(600, 320, 0));
			menu.gameManager = gameManager;
			menu.menuGamePause = pause;
			menu.menuGameOver = gameOver;
		}

		pause.pausedGraphic = Sprite("Paused", pause.transform);
		SlideInAndOut(pause.pausedGraphic.gameObject, new Vector3(0, 720, 0));
		pause.buttonDefault = Button("Resume", pause, "OnResumeButton");
		Button("Quit", pause, "OnQuitButton");
		SubMenuButtons("Pause", pause);
		// The true argument includes inactive children, so each of the pause menu's five buttons
		// (Resume, Quit and the three sub-menu buttons) slides in from below and back out.
		foreach (UIButton button in pause.GetComponentsInChildren<UIButton>(true))
		{
			SlideInAndOut(button.gameObject, new Vector3(0, -720, 0));
		}
		pause.menuAchievements = achievements;
		pause.menuOptions = options;
		pause.menuLeaderboards = leaderboards;

		gameOver.epitaphBackground = Sprite("EpitaphBackground", gameOver.transform);
		SlideInAndOut(gameOver.epitaphBackground.gameObject, new Vector3(0, -720, 0));
		gameOver.epitaphLabel = Label("Epitaph", gameOver.epitaphBackground.transform, string.Empty);
		// The content is a plain UIWidget node that slides in from above. The GameOver sprite sits
		// inside it.
		gameOver.gameOverContent = Node("Content", gameOver.transform).AddComponent<UIWidget>();
		SlideInAndOut(gameOver.gameOverContent.gameObject, new Vector3(0, 720, 0));
		gameOver.gameOver = Sprite("GameOver", gameOver.gameOverContent.transform);
		gameOver.buttonDefault = Button("Retry", gameOver, "OnRetryButton");
		Button("GameOverQuit", gameOver, "OnQuitButton");
		SubMenuButtons("GameOver", gameOver);
		gameOver.menuAchievements = achievements;
		gameOver.menuOptions = options;
		gameOver.menuLeaderboards = leaderboards;

		BuildSubMenus(about, achievements, options, audio, graphics, input, leaderboards);
	}

	static void BuildSubMenus(MenuAbout about, MenuAchievements achievements, MenuOptions options, MenuAudioOptions audio,
		MenuGraphicsOptions graphics, MenuInputOptions input, MenuLeaderboards leaderboards)
	{
		about.background = Sprite("AboutBackground", about.transform).gameObject;
		about.about = Node("AboutText", about.transform).AddComponent<UIScrollView>();
		// The label names are the text keys, and the texts are left empty.
		foreach (string key in new string[] { "@about_title", "@about_credits", "@about_thanks", "@about_special_thanks" })
		{
			Label(key, about.about.transform, string.Empty);
		}
		Button("AboutBack", about, "OnBackPressed");

		MenuAchievement row = Prefab<MenuAchievement>("AchievementRow");
		// Each achievement row is a prefab with a widget 64 high, an icon and three labels, and it
		// is cloned into the table.
		row.gameObject.AddComponent<UIWidget>().height = 64;
		row.icon = Sprite("Icon", row.transform);
		row.achievementName = Label("Name", row.transform, string.Empty);
		row.description = Label("Description", row.transform, string.Empty);
		row.status = Label("Status", row.transform, string.Empty);
		achievements.achievementPrefab = row;
		achievements.table = Node("AchievementTable", achievements.transform).AddComponent<UITable>();
		Button("AchievementsBack", achievements, "OnBackPressed");

		options.background = Sprite("OptionsBackground", options.transform).gameObject;
		options.optionsPanel = Node("OptionsPanel", options.transform).AddComponent<UIPanel>();
		// The options panel only slides in from x -1280 in group 1; it has no tween back out.
		Tween(options.optionsPanel.gameObject, 1, new Vector3(-1280, 0, 0), Vector3.zero);
		// The three options buttons are parented to the panel, which is not a menu, so they take
		// no method.
		options.audioOptionsButton = Button("Audio", options.optionsPanel, null);
		options.graphicsOptionsButton = Button("Graphics", options.optionsPanel, null);
		options.inputOptionsButton = Button("Input", options.optionsPanel, null);
		options.hdLabel = Label("HDLabel", options.optionsPanel.transform, "@options_hd");
		options.hdToggle = Sprite("HD", options.optionsPanel.transform).gameObject.AddComponent<UIToggle>();
		options.vibrationLabel = Label("VibrationLabel", options.optionsPanel.transform, "@options_vibration");
		options.vibrationToggle = Sprite("OptionsVibration", options.optionsPanel.transform).gameObject.AddComponent<UIToggle>();
		options.backButton = Button("OptionsBack", options, "OnBackPressed");
		Tween(options.backButton.gameObject, 1, new Vector3(0, -720, 0), Vector3.zero);
		options.menuAudioOptions = audio;
		options.menuGraphicsOptions = graphics;
		options.menuInputOptions = input;

		audio.background = Sprite("AudioBackground", audio.transform).gameObject;
		audio.musicButton = Button("Music", audio, null);
		audio.musicLabel = Label("NowPlaying", audio.transform, string.Empty);
		audio.musicSlider = Node("MusicVolume", audio.transform).AddComponent<UISlider>();
		audio.soundSlider = Node("SoundVolume", audio.transform).AddComponent<UISlider>();
		audio.window1Sound = Clip("window1");
		audio.window2Sound = Clip("window2");
		Button("AudioBack", audio, "OnBackPressed");

		graphics.background = Sprite("GraphicsBackground", graphics.transform).gameObject;
		graphics.antiAliasingButton = Button("AntiAliasing", graphics, null);
		Label("AntiAliasingLevel", graphics.antiAliasingButton.transform, string.Empty);
		graphics.fullscreenLabel = Label("FullscreenLabel", graphics.transform, "@options_fullscreen");
		graphics.fullscreenToggle = Sprite("Fullscreen", graphics.transform).gameObject.AddComponent<UIToggle>();
		UIButton mode = Button("GraphicsMode", graphics, null);
		mode.gameObject.AddComponent<MenuButtonGraphicsMode>().label = Label("GraphicsModeLabel", mode.transform, string.Empty);
		Button("GraphicsBack", graphics, "OnBackPressed");

		input.background = Sprite("InputBackground", input.transform).gameObject;
		input.vibrationToggle = Sprite("Vibration", input.transform).gameObject.AddComponent<UIToggle>();
		input.p1Keyboard = Label("P1Keyboard", input.transform, string.Empty);
		input.p2Keyboard = Label("P2Keyboard", input.transform, string.Empty);
		input.p1Mouse = Label("P1Mouse", input.transform, string.Empty);
		input.p2Mouse = Label("P2Mouse", input.transform, string.Empty);
		input.p1Controller = Label("P1Controller", input.transform, string.Empty);
		input.p2Controller = Label("P2Controller", input.transform, string.Empty);
		input.player1SelectButton = Button("SelectPlayer1", input, null);
		input.player2SelectButton = Button("SelectPlayer2", input, null);
		input.resetButton = Button("Reset", input, null);
		input.selectPanel = Node("SelectPanel", input.transform).AddComponent<UIPanel>();
		input.selectLabel = Label("SelectLabel", input.selectPanel.transform, string.Empty);
		// The key-select panel starts inactive.
		input.selectPanel.gameObject.SetActive(false);
		Button("InputBack", input, "OnBackPressed");

		leaderboards.background = Sprite("LeaderboardsBackground", leaderboards.transform).gameObject;
		leaderboards.title = Label("Title", leaderboards.transform, string.Empty);
		// The score table is nested in a scroll view, whose node is a child of the leaderboards
		// menu.
		leaderboards.scrollViewTable = Node("ScoreTable", Node("ScoreScrollView", leaderboards.transform).AddComponent<UIScrollView>().transform).AddComponent<UITable>();
		MenuLeaderboardsScore score = Prefab<MenuLeaderboardsScore>("ScoreRow");
		score.gameObject.AddComponent<UIWidget>().height = 32;
		score.rank = Label("Rank", score.transform, string.Empty);
		score.userName = Label("UserName", score.transform, string.Empty);
		score.distance = Label("Distance", score.transform, string.Empty);
		leaderboards.scorePrefab = score;
		leaderboards.localToggle = Tab("Local", leaderboards);
		leaderboards.friendsToggle = Tab("Friends", leaderboards);
		leaderboards.globalToggle = Tab("Global", leaderboards);
		leaderboards.loading = Label("Loading", leaderboards.transform, "@score_loading");
		Button("LeaderboardsBack", leaderboards, "OnBackPressed");
	}

	// A leaderboard tab: a toggle of group 2 with two buttons, one of which tweens its active sprite
	static UIToggle Tab(string name, MenuLeaderboards menu)
	{
		UIToggle toggle = Sprite(name, menu.transform).gameObject.AddComponent<UIToggle>();
		// Group 2 makes the three tabs a set of their own, apart from the group-1 mode toggles on
		// the city map.
		toggle.group = 2;
		toggle.activeSprite = Sprite(name + "On", toggle.transform);
		toggle.gameObject.AddComponent<UIButton>();
		toggle.gameObject.AddComponent<UIButton>().tweenTarget = toggle.activeSprite.gameObject;
		return toggle;
	}

	// The buttons that open the achievements, options and leaderboards from a menu
	static void SubMenuButtons(string prefix, Menu menu)
	{
		Button(prefix + "Achievements", menu, "OnAchievementsButton");
		Button(prefix + "Options", menu, "OnOptionsButton");
		Button(prefix + "Leaderboards", menu, "OnLeaderboardsButton");
	}

	// A button whose click calls the menu's public method (none: the menu's code adds its own)
	static UIButton Button(string name, Component parent, string method, float x = 0, float y = 0)
	{
		// The parent's transform holds the sprite, and its local position is (x, y), which is (0,
		// 0) unless given.
		UISprite sprite = Sprite(name, parent.transform);
		sprite.transform.localPosition = new Vector3(x, y, 0);
		UIButton button = sprite.gameObject.AddComponent<UIButton>();
		if (method != null)
		{
			// With a method name, the parent is cast to MonoBehaviour and the call goes to that
			// method by name. With none, the parent may be any Component, such as the options
			// UIPanel.
			button.onClick.Add(new EventDelegate((MonoBehaviour)parent, method));
		}
		return button;
	}

	static UILabel Label(string name, Transform parent, string text)
	{
		UILabel label = Node(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static UISprite Sprite(string name, Transform parent)
	{
		UISprite sprite = Node(name, parent).AddComponent<UISprite>();
		// Every sprite is 60 by 60, whatever its role.
		sprite.width = 60;
		sprite.height = 60;
		return sprite;
	}

	// A menu part that slides in from away (group 1) and back out to it (group 2)
	static void SlideInAndOut(GameObject gameObject, Vector3 away)
	{
		Tween(gameObject, 1, away, Vector3.zero);
		Tween(gameObject, 2, Vector3.zero, away);
	}

	static UITweener Tween(GameObject gameObject, int group, Vector3 from, Vector3 to)
	{
		TweenPosition tween = gameObject.AddComponent<TweenPosition>();
		tween.tweenGroup = group;
		tween.from = from;
		tween.to = to;
		// Each tween lasts 0.25 s. It is created disabled, so it does not run when its object
		// becomes active, and it is returned for callers that keep it.
		tween.duration = 0.25f;
		tween.enabled = false;
		return tween;
	}

	static GamePlayer Player(string name, Transform world)
	{
		GameObject gameObject = Node(name, world);
		gameObject.layer = LayerMask.NameToLayer("Player");
		BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
		// With size 12 by 24 and center (6, -12), the box spans x from 0 to 12 and y from -24 to 0
		// around the player's origin.
		box.size = new Vector2(12, 24);
		box.center = new Vector2(6, -12);
		GamePlayer player = gameObject.AddComponent<GamePlayer>();
		player.animator = gameObject.AddComponent<Animator>();
		player.classicFrames = Frames("Classic", gameObject.transform);
		player.hdFramesMale = Frames("HDMale", gameObject.transform);
		player.hdFramesFemale = Frames("HDFemale", gameObject.transform);
		player.classicMaleBlack = new Material("classic male black");
		player.classicMaleWhite = new Material("classic male white");
		player.classicFemaleBlack = new Material("classic female black");
		player.classicFemaleWhite = new Material("classic female white");
		player.hdMaleBlack = new Material("hd male black");
		player.hdMaleWhite = new Material("hd male white");
		player.hdFemaleBlack = new Material("hd female black");
		player.hdFemaleWhite = new Material("hd female white");
		// Step clips last 0.1 s, which is 4410 samples. The clip names begin with the player's
		// name, so the two players' clips differ.
		player.stepSoundsNormal = new AudioClip[] { Clip(name + " step", 0.1f) };
		player.stepSoundsCrane = new AudioClip[] { Clip(name + " crane step", 0.1f) };
		player.jumpSounds = new AudioClip[] { Clip(name + " jump") };
		player.tumbleSound = Clip(name + " tumble");
		player.hitWallSound = Clip(name + " hit wall");
		// The player is left inactive, so activating the world does not activate it.
		gameObject.SetActive(false);
		return player;
	}

	static void Building(GameSequenceBuilding building, GameObstacle obstacle, GameDebrisEmitter debris)
	{
		// The side parts are bare nodes under the prefabs root, with no mesh and no model.
		building.sideLeftPrefab = Node("side left", prefabs);
		building.sideRightPrefab = Node("side right", prefabs);
		building.obstaclePrefab = obstacle;
		building.debrisEmitterPrefab = debris;
		building.fireEscapePrefab = Model("fire escape", 32, 32);
		building.roofAcPrefab = Model("roof ac", 32, 16);
		building.roofPipeLongPrefab = Model("roof pipe long", 96, 8);
		building.roofPipeShortPrefab = Model("roof pipe short", 48, 8);
		building.roofSkylightPrefab = Model("roof skylight", 64, 16);
		building.roofDoorPrefab = Model("roof door", 32, 32);
		building.roofFencePrefab = Model("roof fence", 32, 16);
		building.roofWaterTowerPrefab = Model("roof water tower", 48, 64);
		building.roofAntennasPrefab = Model("roof antennas", 16, 48, true);
		// Each of these arrays has three tiles, named with suffixes 1 to 3.
		building.roofTopBlockLeftPrefabs = Tiles("roof top block left", 3);
		building.roofTopBlockMiddlePrefabs = Tiles("roof top block middle", 3);
		building.roofTopBlockRightPrefabs = Tiles("roof top block right", 3);
		building.roofTopSlopeLeftPrefabs = Tiles("roof top slope left", 3);
		building.roofTopSlopeMiddlePrefab = Tile("roof top slope middle");
		building.roofTopSlopeRightPrefabs = Tiles("roof top slope right", 3);
		building.roofLeftPrefabs = new GameModel[] { Model("roof left", 16, 16) };
		building.roofMiddlePrefabs = new GameModel[] { Model("roof middle", 32, 16) };
		building.roofRightPrefabs = new GameModel[] { Model("roof right", 16, 16) };
		building.wallLeftPrefabs = new GameModel[] { Model("wall left", 16, 16) };
		building.wallMiddlePrefabs = new GameModel[] { Model("wall middle", 32, 16) };
		building.wallRightPrefabs = new GameModel[] { Model("wall right", 16, 16) };
		building.windowPrefabs = new GameModel[] { Model("wall window", 32, 16) };
	}

	static T Sequence<T>(string name, GameDove dove, int layer) where T : GameSequence
	{
		T sequence = Prefab<T>(name);
		sequence.gameObject.layer = layer;
		// Each sequence prefab gets its own BoxCollider2D as boxCollider, and all of them share
		// the one dove prefab.
		sequence.boxCollider = sequence.gameObject.AddComponent<BoxCollider2D>();
		sequence.dovePrefab = dove;
		return sequence;
	}

	static GameCharacterFrames Frames(string name, Transform parent)
	{
		GameObject gameObject = Node(name, parent);
		GameCharacterFrames frames = gameObject.AddComponent<GameCharacterFrames>();
		gameObject.AddComponent<MeshRenderer>();
		frames.output = gameObject.GetComponent<MeshFilter>();
		// One empty mesh as the only frame.
		frames.frames = new Mesh[] { new Mesh() };
		return frames;
	}

	static T Scroller<T>(string name, Transform parent, Vector2 scrollFactor, Vector3 size) where T : GameParallaxScroller
	{
		GameObject gameObject = Node(name, parent);
		T scroller = gameObject.AddComponent<T>();
		// Two child meshes, named with the suffixes "2D" and "3D", become the scroller's two
		// transforms.
		scroller.xform2D = Mesh(name + " 2D", gameObject.transform).transform;
		scroller.xform3D = Mesh(name + " 3D", gameObject.transform).transform;
		scroller.scrollFactor = scrollFactor;
		scroller.size = size;
		return scroller;
	}

	// A placeholder model: an empty mesh of the size the code reads; a compound one carries a GameModel
	// on its variant, and the variant can have a child
	static GameModel Model(string name, float width, float height, bool compound = false, bool child = false)
	{
		GameModel model = Prefab<GameModel>(name);
		model.size = new Vector2(width, height);
		// The variant is parented to the prefabs root rather than to the model, so it is a
		// separate object referenced through variants.
		GameObject variant = Mesh(name + " variant", prefabs);
		if (compound)
		{
			GameModel variantModel = variant.AddComponent<GameModel>();
			variantModel.size = model.size;
			// The compound variant gets a GameModel of the same size whose one variant is a part
			// mesh, also under the prefabs root.
			variantModel.variants = new GameObject[] { Mesh(name + " part", prefabs) };
		}
		if (child)
		{
			Mesh(name + " child", variant.transform);
		}
		model.variants = new GameObject[] { variant };
		return model;
	}

	static Transform Tile(string name)
	{
		return Mesh(name, prefabs).transform;
	}

	static Transform[] Tiles(string name, int count)
	{
		Transform[] tiles = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			// Numbered from 1, so "roof top block left" with count 3 gives "roof top block left 1"
			// to "roof top block left 3".
			tiles[i] = Tile(name + " " + (i + 1));
		}
		return tiles;
	}

	static GameObject Mesh(string name, Transform parent)
	{
		GameObject gameObject = Node(name, parent);
		gameObject.AddComponent<MeshFilter>();
		gameObject.AddComponent<MeshRenderer>();
		return gameObject;
	}

	static AudioSource AudioSourcePrefab(string name)
	{
		AudioSource source = Prefab<AudioSource>(name);
		source.playOnAwake = false;
		return source;
	}

	// A silent clip with a name
	static AudioClip Clip(string name, float seconds = 0.5f)
	{
		// Length in samples is seconds × 44100, cast to int, for a mono, non-streamed clip at
		// 44100 Hz: 0.5 s gives 22050 samples, and 180 s gives 7938000.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static T Prefab<T>(string name) where T : Component
	{
		// Uses the prefabs field, so it works only after Build has set that field.
		return Node(name, prefabs).AddComponent<T>();
	}

	static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.parent = parent;
		// The local position is set after parenting, so x, y and z are in the parent's space.
		gameObject.transform.localPosition = new Vector3(x, y, z);
		return gameObject;
	}

	static GameObject Inactive(string name)
	{
		GameObject gameObject = new GameObject(name);
		// The roots have no parent and start inactive, so nothing under them wakes until Build
		// activates them.
		gameObject.SetActive(false);
		return gameObject;
	}
}
