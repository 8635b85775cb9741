/*
 * Drives the options screen. On start it hides the HD and vibration widgets and caches the intro
 * tweeners of the options panel and back button. On each entry it sets the HD toggle from the
 * camera and hooks the toggle and the three sub-menu buttons. On exit it unhooks them and rewinds
 * the tweeners. Toggle handlers store the choice through SaveManager and apply it to GameGlobal at
 * once, and the buttons move forward to the audio, graphics or input menu.
 */
using UnityEngine;

public class MenuOptions : Menu
{
    public const string PREF_HDGRAPHICS = "pref_hd_graphics";
    public const bool PREF_HDGRAPHICS_DEFAULT = false;
    public const string PREF_ANTIALIASING = "pref_anti_aliasing";
    public const int PREF_ANTIALIASING_DEFAULT = 0;
    public const string PREF_FULLSCREEN = "pref_fullscreen";
    public const int PREF_FULLSCREEN_DEFAULT = 1;
    public const string PREF_WINDOWED_WIDTH = "pref_windowedwidth";
    public const string PREF_WINDOWED_HEIGHT = "pref_windowedheight";

    public const string PREF_SOUND_VOLUME = "sound_volume";
    public const int PREF_SOUND_VOLUME_DEFAULT = 100;

    public const string PREF_MUSIC_VOLUME = "music_volume";
    public const int PREF_MUSIC_VOLUME_DEFAULT = 100;

    public const string PREF_MUSIC = "pref_music";
    public const int PREF_MUSIC_DEFAULT = 1;

    public const string PREF_VIBRATION = "vibration";
    public const bool PREF_VIBRATION_DEFAULT = true;

    public GameObject background;
    public UIButton audioOptionsButton;

    public UILabel hdLabel;
    public UIToggle hdToggle;
    public UIButton graphicsOptionsButton;

    public UILabel vibrationLabel;
    public UIToggle vibrationToggle;
    public UIButton inputOptionsButton;

    public UIButton backButton;

    public UIPanel optionsPanel;

    public Menu menuAudioOptions;
    public Menu menuGraphicsOptions;
    public Menu menuInputOptions;

    /// <summary>
    /// Holds the first tweener on the options panel whose group equals TweenGroupIn, found in
    /// OnStart and rewound in OnExit. It stays null if none matches, so the panel needs such a
    /// tweener for OnExit to run.
    /// </summary>
    UITweener optionsPanelInTweener;
    UITweener backTweener;

    protected override void OnStart()
    {
        base.OnStart();

        hdLabel.gameObject.SetActive( false );
        hdToggle.gameObject.SetActive( false );

        vibrationLabel.gameObject.SetActive( false );
        vibrationToggle.gameObject.SetActive( false );

        // Only the first match is kept because of the break. Other in-group tweeners on the same
        // object are not rewound on exit.
        UITweener[] optionsTweens = optionsPanel.GetComponents<UITweener>();
        for( int a = 0; a < optionsTweens.Length; a++ )
        {
            if( optionsTweens[a].tweenGroup == TweenGroupIn )
            {
                optionsPanelInTweener = optionsTweens[a];

                break;
            }
        }

        optionsTweens = backButton.GetComponents<UITweener>();
        for( int a = 0; a < optionsTweens.Length; a++ )
        {
            if( optionsTweens[a].tweenGroup == TweenGroupIn )
            {
                backTweener = optionsTweens[a];

                break;
            }
        }
    }

    protected override void OnEnter( Menu source, int data )
    {
        // A perspective camera counts as HD, so the toggle shows on when isOrthoGraphic is false.
        hdToggle.value = !GameGlobal.camera.camera.isOrthoGraphic;
        vibrationToggle.value = GameGlobal.vibration;

        // Handlers are added on each entry and removed in OnExit, so these callbacks only run
        // between entering and leaving this menu.
        EventDelegate.Add( hdToggle.onChange, OnHDToggle );
        EventDelegate.Add( audioOptionsButton.onClick, OnMenuAudioOptions );
        EventDelegate.Add( graphicsOptionsButton.onClick, OnMenuGraphicsOptions );
        EventDelegate.Add( inputOptionsButton.onClick, OnMenuInputOptions );
    }

    protected override void OnExit( Menu dest, int data )
    {    
        EventDelegate.Remove( hdToggle.onChange, OnHDToggle );
        EventDelegate.Remove( audioOptionsButton.onClick, OnMenuAudioOptions );
        EventDelegate.Remove( graphicsOptionsButton.onClick, OnMenuGraphicsOptions );
        EventDelegate.Remove( inputOptionsButton.onClick, OnMenuInputOptions );

        // Rewinding the intro tweeners lets the intro tween play from its start the next time the
        // menu is entered.
        optionsPanelInTweener.ResetToBeginning();
        backTweener.ResetToBeginning();
    }

    protected override bool IgnoreObjectSelection( GameObject obj )
    {
        // Clicks on the background object are not treated as a selection; any other object falls
        // back to the base rule.
        if( obj == background )
        {
            return true;
        }

        return base.IgnoreObjectSelection( obj );
    }

    public void OnHDToggle()
    {
        // Saves first, then applies, so the stored preference matches the graphics mode now in
        // effect.
        SaveManager.Set( PREF_HDGRAPHICS, hdToggle.value, true );
        GameGlobal.SetHDGraphics( hdToggle.value );
    }

    public void OnVibrationToggle()
    {
        SaveManager.Set( PREF_VIBRATION, vibrationToggle.value, true );
        GameGlobal.vibration = vibrationToggle.value;
        // A short 0.06 pulse gives feedback only when vibration has just been turned on.
        if( GameGlobal.vibration )
            GameGlobal.vibrate( 0.06f );
    }

    public void OnMenuAudioOptions()
    {
        TransitionForward( true, true, menuAudioOptions, 0 );
    }

    public void OnMenuGraphicsOptions()
    {
        TransitionForward( true, true, menuGraphicsOptions, 0 );
    }

    public void OnMenuInputOptions()
    {
        TransitionForward( true, true, menuInputOptions, 0 );
    }
}
