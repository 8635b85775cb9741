/*
 * Runs the in-game HUD: it shows each player's distance, watches for pause input, and hands
 * control to the pause and game-over menus. Coming back from the pause menu, data 1 records the
 * score and leaves, and any other value resumes time. Coming back from game over, data 0 resets
 * the GameManager and data 1 leaves. OnEnable starts the GameManager and subscribes OnGameOver
 * only while the manager is disabled, and OnExit to MenuCity undoes that subscription. On entry,
 * and each frame the screen size changes, the pause button's screen rectangle is published to
 * GameGlobal.pauseButtonScreenRect.
 */
using UnityEngine;

public class MenuInGame : Menu
{
	/// <summary>
	/// Cached screen size. Starting at -1 means the first size check in RecalculatePauseScreenRect
	/// always sees a change.
	/// </summary>
	int lastScreenWidth = -1;
	int lastScreenHeight = -1;
	
	UICamera uiCamera;
	UIWidget pauseButtonWidget;
	
	public UILabel player1Score;
	public UILabel player2Score;
	
	public UIButton pauseButton;
	
	public GameManager gameManager;
	public Menu menuGamePause;
	public Menu menuGameOver;

	/// <summary>
	/// Also wired to the pause button click in OnEnter. Joystick1Button1 and Joystick1Button6
	/// return early when either is bound as a jump, so jumping with that button does not also
	/// pause.
	/// </summary>
	public override void OnBackPressed ()
	{
		// Avoid pausing when the pressed controller button is a player's jump button
		if(Input.GetKeyDown(KeyCode.Joystick1Button1))
		{
			if(GameGlobal.player1ControllerJump == KeyCode.Joystick1Button1 ||
			   GameGlobal.player2ControllerJump == KeyCode.Joystick1Button1)
				return;
		}
		if(Input.GetKeyDown(KeyCode.Joystick1Button6))
		{
			if(GameGlobal.player1ControllerJump == KeyCode.Joystick1Button6 ||
			   GameGlobal.player2ControllerJump == KeyCode.Joystick1Button6)
				return;
		}
		
		TransitionToPauseMenu();
	}
	
	protected override void OnStart ()
	{
		base.OnStart ();
		
		pauseButtonWidget = pauseButton.GetComponent<UIWidget>();
	}
	
	protected override void OnEnter(Menu source, int data)
	{
		if(source.IsType<MenuCity>())
		{
		}
		else if(source.IsType<MenuGamePause>())
		{
			// Data 1 is the pause menu's exit: the current distance is submitted before going
			// back. Any other value resumes play by undoing the time scale of 0 set in
			// TransitionToPauseMenu.
			if(data == 1) // Exit in menu
			{
				LeaderboardsManager.AddScore(GameGlobal.GetPlayersDistance(), GameGlobal.gameType, GameGlobal.playersCount);
				TransitionBack(true, false);
			}
			else
			{
				Time.timeScale = 1;
			}
		}
		else if(source.IsType<MenuGameOver>())
		{
			if(data == 0) // Reset in menu
			{
				gameManager.Reset();
			}
			else if(data == 1) // Exit in menu
			{
				TransitionBack(true, false);
			}
		}
		
		// Forced, so the rectangle is recomputed on every entry even when the screen size matches
		// the cached one.
		RecalculatePauseScreenRect(true);
		
		// Added on every entry and removed in OnExit, so the button only pauses while this menu is
		// the active one.
		EventDelegate.Add(pauseButton.onClick, OnBackPressed);
	}
	
	protected override void OnExit(Menu dest, int data)
	{
		EventDelegate.Remove(pauseButton.onClick, OnBackPressed);
		
		if(dest.IsType<MenuCity>())
		{
			gameManager.OnExit();
			// Pairs with the subscription in OnEnable, so a later game session does not also call
			// this menu on game over.
			gameManager.OnGameOver -= OnGameOver;

			gameObject.SetActive(false);
			
			// Just in case if user is OnBackPressed while game is paused
			Time.timeScale = 1;

			// Play menu music after exiting game
			GameGlobal.musicManager.PlayMenuTrack(GameGlobal.currentMusic);
		}
	}
	
	protected override void OnUpdate ()
	{
		RecalculatePauseScreenRect(false);

		// The player Label in only enabled once the game has started. So only set it when the game is running.
		if(gameManager.gameObject.activeSelf)
		{
			// Refreshed every frame; the second label is only written in two-player games.
			SetPlayerScore(player1Score, 1, gameManager.player1.GetDistance());
			if(GameGlobal.playersCount == 2)
			{
				SetPlayerScore(player2Score, 2, gameManager.player2.GetDistance());
			}
		}

		// Pause is opened by the Pause key or by either player's controller pause binding, and
		// those bindings can be KeyCode.None.
		if(Input.GetKeyDown(KeyCode.Pause) ||
		   Input.GetKeyDown(GameGlobal.player1ControllerPause) ||
		   Input.GetKeyDown(GameGlobal.player2ControllerPause) )
		{
			// The scheme is switched to controller before opening the pause menu.
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
			TransitionToPauseMenu();
		}
	}

	protected override bool HasButton(GameObject buttonObj)
	{
		// Reporting the pause button as not one of this menu's buttons excludes it from the base
		// class's button handling.
		if(buttonObj == pauseButton.gameObject)
		{
			return false;	
		}
		return base.HasButton (buttonObj);
	}

	void OnGameOver()
	{
		LeaderboardsManager.AddScore(GameGlobal.GetPlayersDistance(), GameGlobal.gameType, GameGlobal.playersCount);
		if(GameGlobal.player1 != null)
		{
			// The game-over menu opens under player 1's last control scheme, and only when
			// GameGlobal.player1 exists.
			UICamera.currentScheme = GameGlobal.player1.lastControlScheme;
		}
		TransitionForward(menuGameOver);
	}
	
	void OnEnable()
	{
		// Labels start at 0 on every enable, before the game manager reports any distance.
		SetPlayerScore(player1Score, 1, 0);
		if(GameGlobal.playersCount == 2)
		{
			SetPlayerScore(player2Score, 2, 0);
		}
		
		// Only execute once
		if(!gameManager.enabled)
		{
			GameGlobal.musicManager.PlayTrack(GameGlobal.currentMusic);
			gameManager.OnGameOver += OnGameOver;
			gameManager.OnEnter();
			Time.timeScale = 1;
		}
	}
	
	void TransitionToPauseMenu()
	{
		// A time scale of 0 freezes scaled time while paused. It is set back to 1 by OnEnter from
		// the pause menu or by OnExit to MenuCity.
		Time.timeScale = 0;
		TransitionForward(menuGamePause);
	}
	
	void RecalculatePauseScreenRect(bool force)
	{
		if(Screen.width != lastScreenWidth || Screen.height != lastScreenHeight || force)
		{
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
			
			if(uiCamera == null)
			{
				uiCamera = FindObjectOfType<UICamera>();
			}
			
			// NGUI world corners run bottom-left, top-left, top-right, bottom-right, so index 1 is
			// top-left and index 3 is bottom-right.
			Vector3[] corners = pauseButtonWidget.worldCorners;
			Vector3 worldTopLeft = uiCamera.camera.WorldToScreenPoint(corners[1]);
			Vector3 worldBottomRight = uiCamera.camera.WorldToScreenPoint(corners[3]);
			
			// Screen y grows upward, so the rect starts at the bottom-left. For example, top-left
			// (10, 200) and bottom-right (90, 150) give Rect(10, 150, 80, 50).
			GameGlobal.pauseButtonScreenRect.Set(worldTopLeft.x, worldBottomRight.y,
			                                     worldBottomRight.x - worldTopLeft.x, worldTopLeft.y - worldBottomRight.y);
		}
	}
	
	/// <summary>
	/// With one player the label reads "123m". With two players it reads "P1 123m" and "123m P2",
	/// placing each tag on the outer side.
	/// </summary>
	static void SetPlayerScore(UILabel playerScoreLabel, int playerNumber, int distance)
	{
		if(playerNumber == 1)
		{
			if(GameGlobal.playersCount == 1)
			{
				playerScoreLabel.text = distance + "m";
			}
			else
			{
				playerScoreLabel.text = "P1 " + distance + "m";
			}
		}
		else
		{
			playerScoreLabel.text = distance + "m P2";
		}
	}
}
