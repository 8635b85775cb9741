/*
 * Holds the game's shared static state: scene objects found by Init, layer masks, input bindings,
 * display and audio preferences, and the one or two active players. Init must run before
 * LoadFromSaveData, because LoadFromSaveData pushes saved graphics and volume values straight into
 * the camera, sound manager and music manager that Init locates. Player logic reads the bindings
 * through IsPlayerJumping, which turns touch, mouse, keyboard and controller state into a jump
 * flag and the control scheme that produced it. The windowed size and fullscreen flag are stored
 * in PlayerPrefs, while the other preferences come from SaveManager.
 */
using UnityEngine;
using System;

public class GameGlobal
{
	public static GameType gameType = GameType.Origin;
	
	public static Action OnBombExplode;
	
	public static GamePlayer.Epitaph playerEpitaph = null;

	/// <summary>
	/// Each layer has two forms built from the same name: an index naming one layer, and a mask
	/// with that layer's bit set. Both are computed once, when the class is first used.
	/// </summary>
	public static int layerPlayer = LayerMask.NameToLayer("Player");
	public static int layerPlayerMask = LayerMask.GetMask(new string[]{"Player"});
	public static int layerBuilding = LayerMask.NameToLayer("Building");
	public static int layerBuildingMask = LayerMask.GetMask(new string[]{"Building"});
	public static int layerObstacle = LayerMask.NameToLayer("Obstacle");
	public static int layerObstacleMask = LayerMask.GetMask(new string[]{"Obstacle"});
	
	public static int layerWindow = LayerMask.NameToLayer("Window");
	public static int layerWindowMask = LayerMask.GetMask(new string[]{"Window"});

	public static int layerRenderClassic = LayerMask.NameToLayer("RenderClassic");
	public static int layerRenderHd = LayerMask.NameToLayer("RenderHD");
	/// <summary>
	/// Both camera masks include RenderCommon, so objects on that layer draw in either graphics
	/// mode, while RenderClassic and RenderHD objects show only in their own mode; SetHDGraphics
	/// picks between the two masks.
	/// </summary>
	public static int cameraRenderMaskClassic = LayerMask.GetMask((new string[]{"RenderClassic", "RenderCommon"}));
	public static int cameraRenderMaskHd = LayerMask.GetMask((new string[]{"RenderHD", "RenderCommon"}));

	public static SoundManager soundManager
	{
		get;
		private set;
	}

	public static MusicManager musicManager
	{
		get;
		private set;
	}

	/// <summary>
	/// -1 marks the value as not yet read. The first get loads it from PlayerPrefs, defaulting to
	/// 1280, and later gets reuse the cached field.
	/// </summary>
	static int _windowedWidth = -1;
	public static int windowedWidth
	{
		get
		{
			if (-1 == _windowedWidth)
			{
				_windowedWidth = PlayerPrefs.GetInt("pref_windowedwidth", 1280);
			}
			return _windowedWidth;
		}
		set
		{
			// Only a real change writes to PlayerPrefs, so assigning the same size again does not
			// touch storage.
			bool changed = (_windowedWidth != value);
			_windowedWidth = value;
			if (changed)
			{
				PlayerPrefs.SetInt("pref_windowedwidth", _windowedWidth);
			}
		}
	}

	/// <summary>
	/// Cached the same way as the width, with 720 as the default height.
	/// </summary>
	static int _windowedHeight = -1;
	public static int windowedHeight
	{
		get
		{
			if (-1 == _windowedHeight)
			{
				_windowedHeight = PlayerPrefs.GetInt("pref_windowedheight", 720);
			}
			return _windowedHeight;
		}
		set
		{
			bool changed = (_windowedHeight != value);
			_windowedHeight = value;
			if (changed)
			{
				PlayerPrefs.SetInt("pref_windowedheight", _windowedHeight);
			}
		}
	}

	/// <summary>
	/// Holds one of the MUSIC_ indices below, which run from 0 to MUSIC_TRACK_COUNT - 1.
	/// LoadFromSaveData replaces it with the saved pref_music value.
	/// </summary>
	public static int currentMusic = MUSIC_RUN;

	public const int MUSIC_MACH_RUNNER = 0;
	public const int MUSIC_RUN = 1;
	public const int MUSIC_DARING_ESCAPE = 2;
	public const int MUSIC_MEGA_RANABALT = 3;

	public const int MUSIC_TRACK_COUNT = 4;

	/// <summary>
	/// Set by Init from the scene. SetHDGraphics and IsHDMode dereference it without checks.
	/// </summary>
	public static GameCamera camera;

	/// <summary>
	/// player2 is read only when playersCount is 2. With one player, GetPlayerInLead,
	/// GetPlayersDistance and IsAPlayerDead ignore it.
	/// </summary>
	public static GamePlayer player1;
	public static GamePlayer player2;
	public static GamePlayerProxy playerProxy;
	public static int playersCount = 1;

	// filled in by the GamePauseButton script so
	// that other scripts can avoid responding to
	// mouse/finger input over the button bounds
	public static Rect pauseButtonScreenRect = new Rect();

	/// <summary>
	/// Mouse bindings are mouse button indices. Any value below 0 turns the mouse off for that
	/// player, because IsPlayerJumping only checks buttons greater than -1.
	/// </summary>
	public static KeyCode player1KeyboardJump = KeyCode.Space;
	/// <summary>
	/// Alt jump keys and controller pause buttons are not read from save data. LoadFromSaveData may
	/// set them to KeyCode.None, and nothing in this class restores them.
	/// </summary>
	public static KeyCode player1KeyboardAltJump = KeyCode.LeftControl;
	public static int player1MouseJump = 0;
	public static KeyCode player1ControllerJump = KeyCode.Joystick1Button0;
    public static KeyCode player1ControllerPause = KeyCode.Joystick1Button7;

	public static KeyCode player2KeyboardJump = KeyCode.Return;
	public static KeyCode player2KeyboardAltJump = KeyCode.RightControl;
	public static int player2MouseJump = 1;
	public static KeyCode player2ControllerJump = KeyCode.Joystick2Button0;
    public static KeyCode player2ControllerPause = KeyCode.Joystick2Button7;

	/// <summary>
	/// Called with true for the left half of the screen and false for the right, and returns
	/// whether that half is touched. IsPlayerJumping calls it without a null check, so it must be
	/// assigned before jump polling starts.
	/// </summary>
	public static Func<bool, bool> onRequestTouchForScreenHalf;

	public static bool fullscreen;

	/// <summary>
	/// Receives vibration durations in seconds from vibrate. While it is null, vibrate does
	/// nothing.
	/// </summary>
	public static Action<float> onVibrate;
	public static bool vibration;

	/// <summary>
	/// Finds the camera, sound and music managers in the loaded scene and reads the fullscreen
	/// preference. A stored nonzero value, or no stored value at all, means fullscreen.
	/// </summary>
	public static void Init()
	{
		camera = GameObject.FindObjectOfType<GameCamera>();
		soundManager = GameObject.FindObjectOfType<SoundManager>();
		musicManager = GameObject.FindObjectOfType<MusicManager>();

		fullscreen = (0 != PlayerPrefs.GetInt("pref_fullscreen", 1));
	}

	/// <summary>
	/// Applies saved settings through the setters, so the camera and managers found by Init must
	/// already be set. Saved values replace the main jump bindings, and the defaults match the
	/// field initializers.
	/// </summary>
	public static void LoadFromSaveData()
	{
		SetHDGraphics( SaveManager.Get<bool>("pref_hd_graphics", false) );
		QualitySettings.antiAliasing = SaveManager.Get<int>("pref_anti_aliasing", 0);
		SetSoundVolume( SaveManager.Get<int>("sound_volume", 100) );
		SetMusicVolume( SaveManager.Get<int>("music_volume", 100) );
		vibration = SaveManager.Get<bool>("vibration", true);
		currentMusic = SaveManager.Get<int>("pref_music", GameGlobal.MUSIC_RUN);

		player1KeyboardJump = SaveManager.Get<KeyCode>("save_keyboard_p1", KeyCode.Space);
		player1MouseJump = SaveManager.Get<int>("save_mouse_p1", 0);
		player1ControllerJump = SaveManager.Get<KeyCode>("save_joypad_p1", KeyCode.Joystick1Button0);

		player2KeyboardJump = SaveManager.Get<KeyCode>("save_keyboard_p2", KeyCode.Return);
		player2MouseJump = SaveManager.Get<int>("save_mouse_p2", 1);
		player2ControllerJump = SaveManager.Get<KeyCode>("save_joypad_p2", KeyCode.Joystick2Button0);

		// An alt jump key that equals either player's main jump key is disabled, so one key never
		// drives two actions. For example, if player 2 saves LeftControl as jump,
		// player1KeyboardAltJump becomes KeyCode.None.
		if (player1KeyboardJump == player1KeyboardAltJump || player2KeyboardJump == player1KeyboardAltJump)
		{
			player1KeyboardAltJump = KeyCode.None;
		}

		if (player1KeyboardJump == player2KeyboardAltJump || player2KeyboardJump == player2KeyboardAltJump)
		{
			player2KeyboardAltJump = KeyCode.None;
		}

		// Controller pause buttons are cleared in the same way when they clash with either
		// player's jump button.
		if (player1ControllerPause == player1ControllerJump || player1ControllerPause == player2ControllerJump)
		{
			player1ControllerPause = KeyCode.None;
		}

		if (player2ControllerPause == player1ControllerJump || player2ControllerPause == player2ControllerJump)
		{
			player2ControllerPause = KeyCode.None;
		}
	}

	/// <summary>
	/// With two players, the one further along x leads. On an exact tie, player2 is returned.
	/// </summary>
	public static GamePlayer GetPlayerInLead()
	{
		if (GameGlobal.playersCount == 1)
		{
			return player1;
		}
		else
		{
			return (player1.GetPosition().x > player2.GetPosition().x ? player1 : player2);
		}
	}

	/// <summary>
	/// Sums both players' distances in two-player mode; with one player the result is player1's
	/// distance alone.
	/// </summary>
	public static int GetPlayersDistance()
	{
        int dist = player1.GetDistance();
        if (playersCount == 2)
        {
		    dist += player2.GetDistance();
        }
		return dist;
	}

	/// <summary>
	/// Polls the input sources for the given player in a fixed order and stops at the first one
	/// that reports a press: touch, then mouse, then keys and controller buttons. scheme reports
	/// the source that fired, with keyboard keys counted as Controller, and it stays Touch when
	/// nothing is pressed. schemeSet keeps a later source from overwriting an earlier one.
	/// </summary>
	public static bool IsPlayerJumping(GamePlayer player, out UICamera.ControlScheme scheme)
	{
		bool isJumping = false;
		bool schemeSet = false;
		scheme = UICamera.ControlScheme.Touch;

		if (playersCount == 1)
		{
			// player 1 checks screen input in both halves for touch
			if (onRequestTouchForScreenHalf(true) ||
				onRequestTouchForScreenHalf(false))
			{
				scheme = UICamera.ControlScheme.Touch;
				isJumping = true;
			}
			
			// In single-player mode the player argument is unused, and both players' mouse buttons
			// and keys make player1 jump. A click inside pauseButtonScreenRect never counts.
			if (!isJumping && player1MouseJump > -1)
			{
				isJumping = isJumping || (Input.GetMouseButton(GameGlobal.player1MouseJump) && !pauseButtonScreenRect.Contains(Input.mousePosition));
				if (isJumping && !schemeSet)
				{
					scheme = UICamera.ControlScheme.Mouse;
					schemeSet = true;
				}
			}
			
			if (!isJumping && player2MouseJump > -1)
			{
				isJumping = isJumping || (Input.GetMouseButton(GameGlobal.player2MouseJump) && !pauseButtonScreenRect.Contains(Input.mousePosition));
				if (isJumping && !schemeSet)
				{
					scheme = UICamera.ControlScheme.Mouse;
					schemeSet = true;
				}
			}
			
			if (!isJumping)
			{
				isJumping = isJumping || (Input.GetKey(GameGlobal.player1KeyboardJump)) ||
					(Input.GetKey(GameGlobal.player1KeyboardAltJump)) ||
					(Input.GetKey(GameGlobal.player1ControllerJump)) ||
					(Input.GetKey(GameGlobal.player2KeyboardJump)) ||
					(Input.GetKey(GameGlobal.player2KeyboardAltJump)) ||
					(Input.GetKey(GameGlobal.player2ControllerJump));
				if (isJumping && !schemeSet)
				{
					scheme = UICamera.ControlScheme.Controller;
					schemeSet = true;
				}

			}
		}
		else
		{
			// with two players each one checks for touch input in its own half
			if (player == GameGlobal.player1)
			{	// player 1 is in the left half
				// Cleared when player 1's mouse button is 0 and the touch lands on the right half,
				// so that press does not also register as player 1's click.
				bool allowLeftScreenClick = true;

				if (Input.touchSupported)
				{
					if (Input.touchCount > 0)
					{
						// Only the first touch is examined here. A touch over the pause button is
						// ignored, and the Began, Moved and Stationary phases all count as held.
						Touch touch = Input.touches[0];
						
						if (touch.phase == TouchPhase.Began ||
							touch.phase == TouchPhase.Moved ||
							touch.phase == TouchPhase.Stationary)
						{
							if (!pauseButtonScreenRect.Contains(touch.position))
							{
								// Pixels left of the centre belong to player 1. The centre column
								// itself goes to player 2, whose check uses x >= half.
								if (touch.position.x < (Screen.width * 0.5f))
								{
									isJumping = true;
									if (isJumping && !schemeSet)
									{
										scheme = UICamera.ControlScheme.Touch;
										schemeSet = true;
									}
								}
								else
								{
									if (GameGlobal.player1MouseJump == 0)
									{
										allowLeftScreenClick = false;
									}
								}
							}
						}
					}
				}

				if (!isJumping)
				{
					// The handler is a second touch source. When it reports a right-half touch and
					// player 1's mouse button is 0, player 1's click is blocked as well.
					if (onRequestTouchForScreenHalf(true))
					{
						scheme = UICamera.ControlScheme.Touch;
						isJumping = true;
					}
					else
					{
						if (GameGlobal.player1MouseJump == 0 && onRequestTouchForScreenHalf(false))
						{
							allowLeftScreenClick = false;
						}
					}
				}

				if (!isJumping && allowLeftScreenClick && player1MouseJump > -1)
				{
					isJumping = isJumping || (Input.GetMouseButton(GameGlobal.player1MouseJump) && !pauseButtonScreenRect.Contains(Input.mousePosition));
					if (isJumping && !schemeSet)
					{
						scheme = UICamera.ControlScheme.Mouse;
						schemeSet = true;
					}
				}

				if (!isJumping)
				{
					// Only player 1's own keys and controller button are tried here, unlike in
					// single-player mode.
					isJumping = isJumping || (Input.GetKey(GameGlobal.player1KeyboardJump)) ||
						(Input.GetKey(GameGlobal.player1KeyboardAltJump)) ||
						(Input.GetKey(GameGlobal.player1ControllerJump));
					if (isJumping && !schemeSet)
					{
						scheme = UICamera.ControlScheme.Controller;
						schemeSet = true;
					}
				}
			}
			else
			{	// player 2 is in the right half
				// Any player other than player1 takes this branch, which mirrors player 1's checks
				// with the screen halves swapped and player 2's bindings.
				bool allowRightScreenClick = true;

				if (Input.touchSupported)
				{
					if (Input.touchCount > 0)
					{
						Touch touch = Input.touches[0];
						
						if (touch.phase == TouchPhase.Began ||
							touch.phase == TouchPhase.Moved ||
							touch.phase == TouchPhase.Stationary)
						{
							if (!pauseButtonScreenRect.Contains(touch.position))
							{
								if (touch.position.x >= (Screen.width * 0.5f))
								{
									isJumping = true;
									if (isJumping && !schemeSet)
									{
										scheme = UICamera.ControlScheme.Touch;
										schemeSet = true;
									}
								}
								else
								{
									if (GameGlobal.player2MouseJump == 0)
									{
										allowRightScreenClick = false;
									}
								}
							}
						}
					}
				}

				if (!isJumping)
				{
					if (onRequestTouchForScreenHalf(false))
					{
						scheme = UICamera.ControlScheme.Touch;
						isJumping = true;
					}
					else
					{
						if (GameGlobal.player2MouseJump == 0 && onRequestTouchForScreenHalf(true))
						{
							allowRightScreenClick = false;
						}
					}
				}
	
				if (!isJumping && allowRightScreenClick && player2MouseJump > -1)
				{
					isJumping = isJumping || (Input.GetMouseButton(GameGlobal.player2MouseJump) && !pauseButtonScreenRect.Contains(Input.mousePosition));
					if (isJumping && !schemeSet)
					{
						scheme = UICamera.ControlScheme.Mouse;
						schemeSet = true;
					}
				}
	
				if (!isJumping)
				{
					isJumping = isJumping || (Input.GetKey(GameGlobal.player2KeyboardJump)) ||
						(Input.GetKey(GameGlobal.player2KeyboardAltJump)) ||
						(Input.GetKey(GameGlobal.player2ControllerJump));
					if (isJumping && !schemeSet)
					{
						scheme = UICamera.ControlScheme.Controller;
						schemeSet = true;
					}
				}
			}
		}
		
		return isJumping;
	}

	/// <summary>
	/// A player counts as dead once its component is disabled. In two-player mode, either player's
	/// death is enough.
	/// </summary>
	public static bool IsAPlayerDead()
	{
		if (playersCount == 1)
		{
			return !player1.enabled;
		}
		else
		{
			return (!player1.enabled || !player2.enabled);
		}
	}

	/// <summary>
	/// HD mode uses a perspective camera with the HD and common layers; classic mode uses an
	/// orthographic camera with the classic and common layers. IsHDMode reads the projection back
	/// instead of keeping its own flag.
	/// </summary>
	public static void SetHDGraphics(bool hdGraphics)
	{
		Camera cameraComponent = camera.camera;
		cameraComponent.isOrthoGraphic = !hdGraphics;
		cameraComponent.cullingMask = (hdGraphics ? cameraRenderMaskHd : cameraRenderMaskClassic);
	}

	public static bool IsHDMode()
	{
		return (!camera.camera.isOrthoGraphic);
	}

	/// <summary>
	/// Maps a 0 to 100 percentage onto 0 to 1 and clamps it, so 150 gives 1 and -5 gives 0. A
	/// result of 0 also turns sound off. SetMusicVolume does the same for music.
	/// </summary>
	public static void SetSoundVolume(int volume)
	{
		soundManager.SoundVolume = Mathf.Clamp01(volume / 100f);
		soundManager.SoundEnabled = (soundManager.SoundVolume > 0f);
	}

	public static void SetMusicVolume(int volume)
	{
		musicManager.MusicVolume = Mathf.Clamp01(volume / 100f);
		musicManager.MusicEnabled = (musicManager.MusicVolume > 0f);
	}

	public static void vibrate(float timeS)
	{
		if (null != onVibrate)
		{
			onVibrate(timeS);
		}
	}
}
