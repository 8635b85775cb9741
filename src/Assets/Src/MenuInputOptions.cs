/*
 * Rebinds each player's jump on keyboard, mouse and joypad, and also handles the vibration toggle
 * and a reset to defaults. Pressing a player's select button enters assignment mode, which turns
 * off all UI input and shows selectPanel. OnGUI captures a keyboard key, and OnUpdate then commits
 * the first of these: an Escape or Backspace cancel, the captured key, mouse buttons 0–2, or the
 * first pressed entry of the joypad table. A commit writes GameGlobal and SaveManager, clears the
 * same binding from the other player, and refreshes labels. Any commit or cancel ends assignment
 * mode and restores input. Back is ignored while assigning.
 */
using UnityEngine;

public class MenuInputOptions : Menu
{
	/// <summary>
	/// SaveManager keys for each player's jump binding. Mouse bindings are stored as button
	/// indexes, the others as KeyCodes.
	/// </summary>
	public const string SAVE_KEYBOARD_PLAYER1 = "save_keyboard_p1";
	public const string SAVE_KEYBOARD_PLAYER2 = "save_keyboard_p2";

	public const string SAVE_MOUSE_PLAYER1 = "save_mouse_p1";
	public const string SAVE_MOUSE_PLAYER2 = "save_mouse_p2";

	public const string SAVE_JOYPAD_PLAYER1 = "save_joypad_p1";
	public const string SAVE_JOYPAD_PLAYER2 = "save_joypad_p2";

	public GameObject background;

	public UIToggle vibrationToggle;

	public UILabel p1Keyboard;
	public UILabel p2Keyboard;

	public UILabel p1Mouse;
	public UILabel p2Mouse;

	public UILabel p1Controller;
	public UILabel p2Controller;

	public UIButton player1SelectButton;
	public UIButton player2SelectButton;
	public UIButton resetButton;

	public UIPanel selectPanel;
	public UILabel selectLabel;

	/// <summary>
	/// Four joysticks times 20 buttons gives 80 table entries, indexed as joystick * 20 + button.
	/// </summary>
	const int JOYPAD_COUNT = 4;
	const int JOYPAD_BUTTON_COUNT = 20;
	KeyCode[] joypadKeyCodes;
	/// <summary>
	/// At most one flag is set at a time, because OnSelectPlayer1 and OnSelectPlayer2 return early
	/// while either is set.
	/// </summary>
	bool assigningPlayer1Key;
	bool assigningPlayer2Key;
	/// <summary>
	/// Written by OnGUI and read by OnUpdate. It stays true until the next select call clears it.
	/// </summary>
	bool assignedKey;
	KeyCode detectedKey;

	UICamera uiCamera;

	public override void OnBackPressed ()
	{
		if(!assigningPlayer1Key && !assigningPlayer2Key)
		{
			TransitionBack(true, true);
		}
	}

	protected override void OnStart ()
	{
		base.OnStart();

		joypadKeyCodes = new KeyCode[JOYPAD_COUNT * JOYPAD_BUTTON_COUNT];
		for(int j = 0; j < JOYPAD_COUNT; ++j)
		{
			for(int i = 0; i < JOYPAD_BUTTON_COUNT; ++i)
			{
				// Preset to None, so a name the KeyCode enum lacks leaves the slot as None; the
				// empty catch swallows that parse failure. For example, j = 1 and i = 3 parse
				// "Joystick2Button3" into index 23.
				joypadKeyCodes[j * JOYPAD_BUTTON_COUNT + i] = KeyCode.None;
				try
				{
					joypadKeyCodes[j * JOYPAD_BUTTON_COUNT + i] = (KeyCode)System.Enum.Parse(typeof(KeyCode), string.Format("Joystick{0}Button{1}", j + 1, i));
				}
				catch
				{

				}
			}	
		}
	}

	protected override void OnEnter(Menu source, int data)
	{
		// Every control is refreshed from GameGlobal on each entry.
		vibrationToggle.value = GameGlobal.vibration;

		SetKeyboardText(p1Keyboard, GameGlobal.player1KeyboardJump);
		SetKeyboardText(p2Keyboard, GameGlobal.player2KeyboardJump);

		SetMouseText(p1Mouse, GameGlobal.player1MouseJump);
		SetMouseText(p2Mouse, GameGlobal.player2MouseJump);

		SetJoypadText(p1Controller, GameGlobal.player1ControllerJump);
		SetJoypadText(p2Controller, GameGlobal.player2ControllerJump);

		// Handlers are added on entry and removed in OnExit, so no duplicates pile up across
		// visits.
		EventDelegate.Add(vibrationToggle.onChange, OnVibrationToggle);

		EventDelegate.Add(player1SelectButton.onClick, OnSelectPlayer1);
		EventDelegate.Add(player2SelectButton.onClick, OnSelectPlayer2);
		EventDelegate.Add(resetButton.onClick, OnReset);
	}

	protected override void OnExit(Menu dest, int data)
	{
		EventDelegate.Remove(vibrationToggle.onChange, OnVibrationToggle);

		EventDelegate.Remove(player1SelectButton.onClick, OnSelectPlayer1);
		EventDelegate.Remove(player2SelectButton.onClick, OnSelectPlayer2);
		EventDelegate.Remove(resetButton.onClick, OnReset);
	}

	protected override void OnUpdate ()
	{
		base.OnUpdate();

		if(assigningPlayer1Key || assigningPlayer2Key)
		{
			bool assigned = false;

			// Escape or Backspace cancels and leaves every binding unchanged. OnGUI never captures
			// these keys, so they cannot become a binding.
			if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace))
			{
				assigned = true;
			}
			else if(assignedKey)
			{
				if(assigningPlayer1Key)
				{
					SaveManager.Set(SAVE_KEYBOARD_PLAYER1, detectedKey);
					GameGlobal.player1KeyboardJump = detectedKey;

					// Reset the other player's input if it is the same as this one of same type
					if(GameGlobal.player2KeyboardJump == detectedKey)
					{
						GameGlobal.player2KeyboardJump = KeyCode.None;
						SaveManager.Set(SAVE_KEYBOARD_PLAYER2, GameGlobal.player2KeyboardJump);
						SetKeyboardText(p2Keyboard, GameGlobal.player2KeyboardJump);
					}

					// Reset other buttons if they are the same as this one
					if(GameGlobal.player1KeyboardAltJump == detectedKey)
					{
						GameGlobal.player1KeyboardAltJump = KeyCode.None;
					}
					if(GameGlobal.player2KeyboardAltJump == detectedKey)
					{
						GameGlobal.player2KeyboardAltJump = KeyCode.None;
					}

					SetKeyboardText(p1Keyboard, detectedKey);
				}
				else
				{
					SaveManager.Set(SAVE_KEYBOARD_PLAYER2, detectedKey);
					GameGlobal.player2KeyboardJump = detectedKey;
					
					// Reset the other player's input if it is the same as this one of same type
					if(GameGlobal.player1KeyboardJump == detectedKey)
					{
						GameGlobal.player1KeyboardJump = KeyCode.None;
						SaveManager.Set(SAVE_KEYBOARD_PLAYER1, GameGlobal.player1KeyboardJump);
						SetKeyboardText(p1Keyboard, GameGlobal.player1KeyboardJump);
					}
					
					// Reset other buttons if they are the same as this one
					if(GameGlobal.player1KeyboardAltJump == detectedKey)
					{
						GameGlobal.player1KeyboardAltJump = KeyCode.None;
					}
					if(GameGlobal.player2KeyboardAltJump == detectedKey)
					{
						GameGlobal.player2KeyboardAltJump = KeyCode.None;
					}

					SetKeyboardText(p2Keyboard, detectedKey);
				}

				assigned = true;
			}
			else
			{
				// Mouse buttons are checked only when no key was captured. The lowest pressed
				// index wins, and -1 marks a player with no mouse binding.
				for(int mouseButton = 0; mouseButton < 3; ++mouseButton)
				{
					if(Input.GetMouseButtonDown(mouseButton))
					{
						if(assigningPlayer1Key)
						{
							SaveManager.Set(SAVE_MOUSE_PLAYER1, mouseButton);
							GameGlobal.player1MouseJump = mouseButton;
							
							// Reset the other player's input if it is the same as this one of same type
							if(GameGlobal.player2MouseJump == mouseButton)
							{
								GameGlobal.player2MouseJump = -1;
								SaveManager.Set(SAVE_MOUSE_PLAYER2, GameGlobal.player2MouseJump);
								SetMouseText(p2Mouse, GameGlobal.player2MouseJump);
							}
							
							SetMouseText(p1Mouse, mouseButton);
						}
						else
						{
							SaveManager.Set(SAVE_MOUSE_PLAYER2, mouseButton);
							GameGlobal.player2MouseJump = mouseButton;
							
							// Reset the other player's input if it is the same as this one of same type
							if(GameGlobal.player1MouseJump == mouseButton)
							{
								GameGlobal.player1MouseJump = -1;
								SaveManager.Set(SAVE_MOUSE_PLAYER1, GameGlobal.player1MouseJump);
								SetMouseText(p1Mouse, GameGlobal.player1MouseJump);
							}
							
							SetMouseText(p2Mouse, mouseButton);
						}

						assigned = true;
					}

					if(assigned)
						break;
				}

				// Joypads are scanned only when no mouse button was pressed. The first pressed
				// table entry wins, so a lower joystick number, then a lower button number, takes
				// precedence.
				if(!assigned)
				{
					bool found = false;
					KeyCode key = KeyCode.None;

					for(int i = 0; i < joypadKeyCodes.Length; ++i)
					{
						if(Input.GetKeyDown(joypadKeyCodes[i]))
						{
							found = true;
							key = joypadKeyCodes[i];
							break;
						}
					}

					if(found)
					{
						if(assigningPlayer1Key)
						{
							SaveManager.Set(SAVE_JOYPAD_PLAYER1, key);
							GameGlobal.player1ControllerJump = key;

							// Reset the other player's input if it is the same as this one of same type
							if(GameGlobal.player2ControllerJump == key)
							{
								GameGlobal.player2ControllerJump = KeyCode.None;
								SaveManager.Set(SAVE_JOYPAD_PLAYER2, GameGlobal.player2ControllerJump);
								SetJoypadText(p2Controller, GameGlobal.player2ControllerJump);
							}

							// Each player's controller pause is cleared if it equals the new jump,
							// and otherwise reset to Button7 on that player's joystick. For
							// example, binding Joystick1Button7 leaves player 1 with no pause and
							// player 2 with Joystick2Button7.
							if(GameGlobal.player1ControllerPause == key)
							{
								GameGlobal.player1ControllerPause = KeyCode.None;
							}
							else
							{
								GameGlobal.player1ControllerPause = KeyCode.Joystick1Button7;
							}
							
							if(GameGlobal.player2ControllerPause == key)
							{
								GameGlobal.player2ControllerPause = KeyCode.None;
							}
							else
							{
								GameGlobal.player2ControllerPause = KeyCode.Joystick2Button7;	
							}
							
							SetJoypadText(p1Controller, key);
						}
						else
						{
							SaveManager.Set(SAVE_JOYPAD_PLAYER2, key);
							GameGlobal.player2ControllerJump = key;

							// Reset the other player's input if it is the same as this one of same type
							if(GameGlobal.player1ControllerJump == key)
							{
								GameGlobal.player1ControllerJump = KeyCode.None;
								SaveManager.Set(SAVE_JOYPAD_PLAYER1, GameGlobal.player1ControllerJump);
								SetJoypadText(p1Controller, GameGlobal.player1ControllerJump);
							}
							
							if(GameGlobal.player1ControllerPause == key)
							{
								GameGlobal.player1ControllerPause = KeyCode.None;
							}
							else
							{
								GameGlobal.player1ControllerPause = KeyCode.Joystick1Button7;
							}
							if(GameGlobal.player2ControllerPause == key)
							{
								GameGlobal.player2ControllerPause = KeyCode.None;
							}
							else
							{
								GameGlobal.player2ControllerPause = KeyCode.Joystick2Button7;	
							}

							SetJoypadText(p2Controller, key);
						}

						assigned = true;
					}
				}
			}

			if(assigned)
			{
				// If controller mode, reselect selection button
				if(UICamera.currentScheme == UICamera.ControlScheme.Controller)
				{
					if(assigningPlayer1Key)
					{
						UICamera.selectedObject = player1SelectButton.gameObject;
					}
					else
					{
						UICamera.selectedObject = player2SelectButton.gameObject;
					}
				}

				// Both flags are cleared before input is restored and selectPanel is hidden.
				assigningPlayer1Key = false;
				assigningPlayer2Key = false;
				EnableScreen(true);
			}
		}
	}

	protected override bool IgnoreObjectSelection(GameObject obj)
	{
		if(obj == background)
			return true;
		return base.IgnoreObjectSelection (obj);
	}

	/// <summary>
	/// Keyboard events carry a keyCode here. The assignedKey check keeps only the first key of an
	/// assignment until OnUpdate commits it.
	/// </summary>
	void OnGUI()
	{
		if(assigningPlayer1Key || assigningPlayer2Key)
		{
			if(!assignedKey && Event.current.type == EventType.KeyDown)
			{
				KeyCode key = Event.current.keyCode;

				// ignore ESC for player1 and 2, it's used to cancel the assignment process
				// ignore backspace, it's defaulted to clearing the mapping
				if(key != KeyCode.Escape && key != KeyCode.Backspace)
				{
					assignedKey = true;
					detectedKey = key;
				}


			}
		}
	}

	public void OnVibrationToggle()
	{
		// Saved under "vibration". A short pulse plays as feedback only when it is turned on.
		SaveManager.Set("vibration", vibrationToggle.value);
		GameGlobal.vibration = vibrationToggle.value;
		if(GameGlobal.vibration)
		{
			GameGlobal.vibrate(0.06f);
		}

	}

	public void OnSelectPlayer1()
	{
		// Ignored while an assignment is already running.
		if(assigningPlayer1Key || assigningPlayer2Key)
			return;

		assigningPlayer1Key = true;
		// Clears a key left over from the previous assignment, so OnUpdate cannot commit it again.
		assignedKey = false;
		// The localized prompt takes the localized action name in its {0} slot.
		selectLabel.text = string.Format(LocalizationManager.GetString("@options_input_select"), LocalizationManager.GetString("@options_input_player1_jump"));

		EnableScreen(false);
	}

	public void OnSelectPlayer2()
	{
		if(assigningPlayer1Key || assigningPlayer2Key)
			return;
		
		assigningPlayer2Key = true;
		assignedKey = false;
		selectLabel.text = string.Format(LocalizationManager.GetString("@options_input_select"), LocalizationManager.GetString("@options_input_player2_jump"));
		
		EnableScreen(false);
	}

	/// <summary>
	/// Only the jump bindings are saved. The alt jump and pause defaults are set in GameGlobal
	/// alone.
	/// </summary>
	public void OnReset()
	{
		// Warning: Sync this with Awake() of GameGlobal
		GameGlobal.player1KeyboardJump = KeyCode.Space;
		GameGlobal.player1KeyboardAltJump = KeyCode.LeftControl;
		GameGlobal.player1MouseJump = 0;
		GameGlobal.player1ControllerJump = KeyCode.Joystick1Button0;
		GameGlobal.player1ControllerPause = KeyCode.Joystick1Button7;

		GameGlobal.player2KeyboardJump = KeyCode.Return;
		GameGlobal.player2KeyboardAltJump = KeyCode.RightControl;
		GameGlobal.player2MouseJump = 1;
		GameGlobal.player2ControllerJump = KeyCode.Joystick2Button0;
		GameGlobal.player2ControllerPause = KeyCode.Joystick2Button7;

		SaveManager.Set(SAVE_KEYBOARD_PLAYER1, GameGlobal.player1KeyboardJump);
		SaveManager.Set(SAVE_KEYBOARD_PLAYER2, GameGlobal.player2KeyboardJump);

		SaveManager.Set(SAVE_MOUSE_PLAYER1, GameGlobal.player1MouseJump);
		SaveManager.Set(SAVE_MOUSE_PLAYER2, GameGlobal.player2MouseJump);
		
		SaveManager.Set(SAVE_JOYPAD_PLAYER1, GameGlobal.player1ControllerJump);
		SaveManager.Set(SAVE_JOYPAD_PLAYER2, GameGlobal.player2ControllerJump);

		SetKeyboardText(p1Keyboard, GameGlobal.player1KeyboardJump);
		SetKeyboardText(p2Keyboard, GameGlobal.player2KeyboardJump);

		SetMouseText(p1Mouse, GameGlobal.player1MouseJump);
		SetMouseText(p2Mouse, GameGlobal.player2MouseJump);
		
		SetJoypadText(p1Controller, GameGlobal.player1ControllerJump);
		SetJoypadText(p2Controller, GameGlobal.player2ControllerJump);
	}

	/// <summary>
	/// Passing false turns off mouse, touch, keyboard and controller input on the UI camera, so
	/// presses made while assigning don't trigger buttons. It also shows selectPanel. The camera is
	/// looked up lazily; if none is found, only the panel toggles.
	/// </summary>
	void EnableScreen(bool enabled)
	{
		if(uiCamera == null)
		{
			uiCamera = FindObjectOfType<UICamera>();
		}
		if(uiCamera != null)
		{
			uiCamera.useMouse = enabled;
			uiCamera.useTouch = enabled;
			uiCamera.useKeyboard = enabled;
			uiCamera.useController = enabled;
		}
		selectPanel.gameObject.SetActive(!enabled);
	}
	
	void SetKeyboardText(UILabel label, KeyCode key)
	{
		label.text = key.ToString();
	}
	
	/// <summary>
	/// Buttons 0 and above show as "M0", "M1" and so on; -1 shows as "None".
	/// </summary>
	void SetMouseText(UILabel label, int mouseButton)
	{
		if(mouseButton > -1)
		{
			label.text = string.Format("M{0}", mouseButton);
		}
		else
		{
			label.text = "None";
		}
	}
	
	/// <summary>
	/// The joystick and button numbers are read from the KeyCode name. For example,
	/// Joystick2Button13 yields "2" and "13", shown as "Joy2 B13". A failed TryParse leaves 0.
	/// </summary>
	void SetJoypadText(UILabel label, KeyCode joypadButton)
	{
		if(joypadButton == KeyCode.None)
		{
			label.text = joypadButton.ToString();
		}
		else
		{
			int joystick = 1;
			int button = 0;
			string text = joypadButton.ToString();
			int joystickTextStart = text.IndexOf("Joystick");
			int buttonTextStart = text.IndexOf("Button");
			
			int.TryParse(text.Substring(joystickTextStart + "Joystick".Length, buttonTextStart - joystickTextStart - "Joystick".Length), out joystick);
			int.TryParse(text.Substring(buttonTextStart + "Button".Length, text.Length - buttonTextStart - "Button".Length), out button);
			
			label.text = string.Format("Joy{0} B{1}", joystick, button);
		}
	}
}
