/*
 * Drives Menu subclasses on an NGUI hierarchy frame by frame through EngineHost and checks when
 * each part of a transition happens. Each test builds an inactive "ui" root holding a UICamera.
 * AddMenu hangs menus under that root, each with two disabled TweenPosition children, one in tween
 * group 1 and one in group 2. TestMenu writes its OnEnter and OnExit calls into the shared log, so
 * a test can see their order against the frames run. The camera's useMouse and useKeyboard flags
 * show when input is switched off. xUnit builds a new instance for each test, and Dispose quits
 * the engine after it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Menus on NGUI: transitions, and the options and achievements screens' own rules
public class MenuTests : IDisposable
{
	/// <summary>
	/// Exposes Menu's protected transitions to the tests and logs each exit and entry with both
	/// menus' names. Its log field must be set before a transition fires, and AddTestMenu does
	/// that.
	/// </summary>
	class TestMenu : Menu
	{
		public List<string> log;

		public void Forward(Menu dest)
		{
			TransitionForward(dest);
		}

		public void Back()
		{
			TransitionBack(0);
		}

		protected override void OnEnter(Menu source, int data)
		{
			log.Add(name + " enter from " + source.name);
		}

		protected override void OnExit(Menu dest, int data)
		{
			log.Add(name + " exit to " + dest.name);
		}
	}

	readonly GameObject root;
	readonly UICamera uiCamera;
	/// <summary>
	/// One list is shared by every TestMenu of a test, so the exit of one menu and the entry of
	/// another land in the order they were called.
	/// </summary>
	readonly List<string> log = new List<string>();

	public MenuTests()
	{
		root = new GameObject("ui");
		// The root stays inactive while menus are added, so no menu under it is live until a test
		// activates the root.
		root.SetActive(false);
		uiCamera = new GameObject("camera").AddComponent<UICamera>();
		uiCamera.transform.parent = root.transform;
	}

	public void Dispose()
	{
		EngineHost.Quit();
	}

	/// <summary>
	/// Builds an inactive menu object with one tween in each of groups 1 and 2, both lasting
	/// tweenSeconds and both disabled. T is added last, once both tweens are already its children.
	/// </summary>
	T AddMenu<T>(string name, float tweenSeconds) where T : Menu
	{
		GameObject menuObject = new GameObject(name);
		menuObject.transform.parent = root.transform;
		menuObject.SetActive(false);
		for (int group = 1; group <= 2; group++)
		{
			TweenPosition tween = new GameObject("tween").AddComponent<TweenPosition>();
			tween.transform.parent = menuObject.transform;
			tween.tweenGroup = group;
			tween.duration = tweenSeconds;
			tween.enabled = false;
		}
		return menuObject.AddComponent<T>();
	}

	TestMenu AddTestMenu(string name)
	{
		// TestMenu tweens last 0.25 s, and the frame counts in the transition test are measured
		// against this.
		TestMenu menu = AddMenu<TestMenu>(name, 0.25f);
		menu.log = log;
		return menu;
	}

	/// <summary>
	/// Steps the engine one frame per iteration, so every delay in these tests is counted in
	/// frames.
	/// </summary>
	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.RunFrame();
		}
	}

	// Opens the menu from a first one, forward as the game does
	void Enter(Menu menu)
	{
		TestMenu first = AddTestMenu("first");
		first.gameObject.SetActive(true);
		root.SetActive(true);
		// One frame lets the first menu come up before it is asked to move forward.
		Run(1);
		first.Forward(menu);
		// Allows 40 frames. The transition test shows that a forward move has completed by 35
		// frames (12 + 8 + 15).
		Run(40);
	}

	[Fact]
	public void TransitionsRunOutThenInAfterTheTweensWithInputOff()
	{
		TestMenu first = AddTestMenu("first");
		TestMenu second = AddTestMenu("second");
		TestMenu third = AddTestMenu("third");
		first.gameObject.SetActive(true);
		root.SetActive(true);
		// One frame lets the first menu come up before the first transition.
		Run(1);

		first.Forward(second);
		// After 12 frames nothing is logged yet. By frame 20 the exit is logged, and by frame 35
		// the entry is logged. So OnExit waits for the outgoing tweens and OnEnter for the
		// incoming ones, and mouse input stays off until the entry.
		Run(12);
		Assert.Empty(log);
		Assert.False(uiCamera.useMouse);
		Run(8);
		Assert.Equal(new[] { "first exit to second" }, log);
		Assert.False(uiCamera.useMouse);
		Run(15);
		Assert.Equal(new[] { "first exit to second", "second enter from first" }, log);
		Assert.True(uiCamera.useMouse);

		second.Forward(third);
		// Allows 30 frames for the move to third to finish, then clears the log so only the back
		// transition is checked.
		Run(30);
		log.Clear();
		third.Back();
		// Going back follows the same order: nothing after 12 frames, then third's exit and
		// second's entry by frame 37. Keyboard input stays off meanwhile, and the menu left behind
		// ends up inactive.
		Run(12);
		Assert.Empty(log);
		Assert.False(uiCamera.useKeyboard);
		Run(25);
		Assert.Equal(new[] { "third exit to second", "second enter from third" }, log);
		Assert.False(third.gameObject.activeSelf);
		Assert.True(uiCamera.useKeyboard);
	}

	[Fact]
	public void InputOptionsAssignAKeyClearTheOtherPlayersAndEscapeCancels()
	{
		// MenuInputOptions needs every widget assigned before it is entered. Its select panel is
		// parented under the menu, while the other widgets stand alone.
		MenuInputOptions input = AddMenu<MenuInputOptions>("input", 0.1f);
		Transform menu = input.transform;
		input.vibrationToggle = new GameObject("vibration").AddComponent<UIToggle>();
		input.p1Keyboard = new GameObject("p1 keyboard").AddComponent<UILabel>();
		input.p2Keyboard = new GameObject("p2 keyboard").AddComponent<UILabel>();
		input.p1Mouse = new GameObject("p1 mouse").AddComponent<UILabel>();
		input.p2Mouse = new GameObject("p2 mouse").AddComponent<UILabel>();
		input.p1Controller = new GameObject("p1 controller").AddComponent<UILabel>();
		input.p2Controller = new GameObject("p2 controller").AddComponent<UILabel>();
		input.player1SelectButton = new GameObject("select 1").AddComponent<UIButton>();
		input.player2SelectButton = new GameObject("select 2").AddComponent<UIButton>();
		input.resetButton = new GameObject("reset").AddComponent<UIButton>();
		input.selectPanel = new GameObject("panel").AddComponent<UIPanel>();
		input.selectPanel.transform.parent = menu;
		input.selectLabel = new GameObject("select label").AddComponent<UILabel>();
		// Player 1 jumps with Space and player 2 with Return, so giving Return to player 1
		// collides with player 2's key.
		GameGlobal.player1KeyboardJump = KeyCode.Space;
		GameGlobal.player2KeyboardJump = KeyCode.Return;
		Enter(input);

		// Choosing player 1 shows the select panel and turns mouse input off while the menu waits
		// for a key.
		input.OnSelectPlayer1();
		Assert.True(input.selectPanel.gameObject.activeSelf);
		Assert.False(uiCamera.useMouse);
		// Return is held for two frames. It becomes player 1's jump and player 2's key is cleared
		// to None, and both labels show the key names. Once the key is taken, the panel closes and
		// the mouse comes back.
		EngineHost.SetKey(KeyCode.Return, true);
		Run(2);
		EngineHost.SetKey(KeyCode.Return, false);
		Assert.Equal(KeyCode.Return, GameGlobal.player1KeyboardJump);
		Assert.Equal(KeyCode.None, GameGlobal.player2KeyboardJump);
		Assert.Equal("Return", input.p1Keyboard.text);
		Assert.Equal("None", input.p2Keyboard.text);
		// The default passed here is Space, so getting None back proves the cleared key was
		// written under save_keyboard_p2.
		Assert.Equal(KeyCode.None, SaveManager.Get("save_keyboard_p2", KeyCode.Space));
		Assert.False(input.selectPanel.gameObject.activeSelf);
		Assert.True(uiCamera.useMouse);

		input.OnSelectPlayer2();
		// Pressing Escape while a key is being picked for player 2 cancels the pick: the key stays
		// None and the panel closes. The options menu itself stays active.
		EngineHost.SetKey(KeyCode.Escape, true);
		Run(2);
		EngineHost.SetKey(KeyCode.Escape, false);
		Run(1);
		Assert.Equal(KeyCode.None, GameGlobal.player2KeyboardJump);
		Assert.False(input.selectPanel.gameObject.activeSelf);
		Assert.True(input.gameObject.activeSelf);
	}

	[Fact]
	public void AchievementRowHidesALockedSecretAndShowsItOnceUnlocked()
	{
		// The row is built on its own, with no menu around it.
		MenuAchievement row = new GameObject("row").AddComponent<MenuAchievement>();
		row.icon = new GameObject("icon").AddComponent<UISprite>();
		row.achievementName = new GameObject("name").AddComponent<UILabel>();
		row.description = new GameObject("description").AddComponent<UILabel>();
		row.status = new GameObject("status").AddComponent<UILabel>();
		row.achievement = Achievement.RUN_MARATHON;

		// While the achievement is locked, the row shows the secret-name string and the locked
		// status.
		row.RefreshAchievementData();
		Assert.Equal(LocalizationManager.GetString("@achievement_secret_name"), row.achievementName.text);
		Assert.Equal(LocalizationManager.GetString("@achievement_locked"), row.status.text);

		// Unlocking it and completing the unlock with success true makes the row show the real
		// localized name in white. The status becomes the unlocked string with the unlock time
		// formatted as "M/d/yy h:mm tt".
		AchievementManager.UnlockAchievement(Achievement.RUN_MARATHON);
		AchievementManager.AchievementUnlockComplete(Achievement.RUN_MARATHON, true, new DateTime(2022, 3, 4, 5, 6, 0), false);
		row.RefreshAchievementData();
		Assert.Equal(Achievement.RUN_MARATHON.GetLocalizedName(), row.achievementName.text);
		Assert.Equal(string.Format(LocalizationManager.GetString("@achievement_unlocked"), new DateTime(2022, 3, 4, 5, 6, 0).ToString("M/d/yy h:mm tt")), row.status.text);
		Assert.Equal(Color.white, row.achievementName.color);
	}
}
