/*
 * Runs the audio options menu, with a music track button, a music volume slider and a sound volume
 * slider. Entering the menu sets both sliders from the current volumes, shows the current track
 * and attaches the handlers; exiting detaches them. The track button cycles and saves the track,
 * then plays it as a game track if an enabled GameManager exists and as a menu track otherwise.
 * Each slider change is turned into a whole number from 0 to 100, saved and applied. A sound
 * volume change also plays a pair of sample sounds, gated by a counter.
 */
using UnityEngine;

[AddComponentMenu("Menu/Audio Options")]
public class MenuAudioOptions : Menu
{
    public GameObject background;

    public UIButton musicButton;
    public UILabel musicLabel;
    public UISlider musicSlider;
    public UISlider soundSlider;

    public AudioClip window1Sound;
    public AudioClip window2Sound;

    /// <summary>
    /// Counts pending sample sounds: raised once per sample pair in OnSoundVolumeChanged and
    /// lowered by OnSoundFinished, so a new pair can only start after the previous one reports it
    /// finished.
    /// </summary>
    private int soundsPlayingCount;
    /// <summary>
    /// Looked up lazily by OnMusicChanged, and looked up again on each call while it is still null.
    /// </summary>
    private GameManager gameManager;

    public override void OnBackPressed()
    {
        TransitionBack(true, true, 0);
    }

    protected override void OnEnter(Menu source, int data)
    {
        // Set positions
        musicSlider.value = GameGlobal.musicManager.MusicVolume;
        // ForceUpdate refreshes the slider's visuals right away, since the value was assigned in
        // code rather than by dragging.
        musicSlider.ForceUpdate();
        soundSlider.value = GameGlobal.soundManager.SoundVolume;
        soundSlider.ForceUpdate();

        // Set the current music
        RefreshMusicLabel();

        // Add listeners
        EventDelegate.Add(musicButton.onClick, OnMusicChanged);
        // The handlers are attached only after the sliders are set, so the assignments above do
        // not save, re-apply or play the sample sound.
        EventDelegate.Add(musicSlider.onChange, OnMusicVolumeChanged);
        EventDelegate.Add(soundSlider.onChange, OnSoundVolumeChanged);
    }

    protected override void OnExit(Menu dest, int data)
    {
        // Remove listeners
        EventDelegate.Remove(musicButton.onClick, OnMusicChanged);
        // Each Add in OnEnter is matched by a Remove here, so the handlers are only attached while
        // this menu is entered.
        EventDelegate.Remove(musicSlider.onChange, OnMusicVolumeChanged);
        EventDelegate.Remove(soundSlider.onChange, OnSoundVolumeChanged);
    }

    protected override bool IgnoreObjectSelection(UnityEngine.GameObject obj)
    {
        // Don't allow the the background to be selected
        if (obj == background)
        {
            return true;
        }

        // Check the base implementation 
        return base.IgnoreObjectSelection(obj);
    }

    /// <summary>
    /// The index wraps with modulo; with a track count of 4, track 3 becomes (3 + 1) % 4 = 0.
    /// </summary>
    public void OnMusicChanged()
    {
        // Cycle music
        GameGlobal.currentMusic = (GameGlobal.currentMusic + 1) % GameGlobal.MUSIC_TRACK_COUNT;

        // Cache the value to PlayerPref storage
        SaveManager.Set("pref_music", GameGlobal.currentMusic);

        // Play the track
        if (gameManager == null)
        {
            // Try to find the game manager
            gameManager = FindObjectOfType<GameManager>();
        }
        // A GameManager that exists but is disabled counts as absent, so a menu track plays
        // instead.
        if (gameManager != null && gameManager.enabled)
        {
            // Game manager exists, so play a game track
            GameGlobal.musicManager.PlayTrack(GameGlobal.currentMusic);
        }
        else
        {
            // Game manager doesn't exist, so play a menu track
            GameGlobal.musicManager.PlayMenuTrack(GameGlobal.currentMusic);
        }

        // Refresh the label
        RefreshMusicLabel();
    }

    public void OnMusicVolumeChanged()
    {
        // The slider's 0–1 value is scaled and floored, e.g. 0.456 gives 45.6 and then 45; the
        // clamp keeps the result within 0–100.
        int volume = Mathf.Clamp(Mathf.FloorToInt(musicSlider.value * 100f), 0, 100);

        // Cache the value to PlayerPref storage
        SaveManager.Set("music_volume", volume);

        GameGlobal.SetMusicVolume(volume);
    }

    public void OnSoundVolumeChanged()
    {
        int volume = Mathf.Clamp(Mathf.FloorToInt(soundSlider.value * 100f), 0, 100);

        // Cache the value to PlayerPref storage
        SaveManager.Set("sound_volume", volume);

        GameGlobal.SetSoundVolume(volume);

        // The sample plays only when the sound is audible and no earlier sample is pending. Only
        // window1Sound gets the finish callback, so the counter is lowered when that clip ends,
        // whatever happens to window2Sound.
        if (volume > 0 && soundsPlayingCount == 0)
        {
            soundsPlayingCount++;

            GameGlobal.soundManager.PlaySound(window2Sound);
            GameGlobal.soundManager.PlaySound(window1Sound, OnSoundFinished);
        }
    }

    /// <summary>
    /// Any track value other than the three named constants falls through to the default "now
    /// playing" text.
    /// </summary>
    private void RefreshMusicLabel()
    {
        switch (GameGlobal.currentMusic)
        {
            case GameGlobal.MUSIC_DARING_ESCAPE:
                musicLabel.text = LocalizationManager.GetString("@nowplaying_daringescape");
                break;
            case GameGlobal.MUSIC_MACH_RUNNER:
                musicLabel.text = LocalizationManager.GetString("@nowplaying_machrunner");
                break;
            case GameGlobal.MUSIC_MEGA_RANABALT:
                musicLabel.text = LocalizationManager.GetString("@nowplaying_megaranabalt");
                break;
            default:
                musicLabel.text = LocalizationManager.GetString("@nowplaying_run");
                break;
        }
    }

    private void OnSoundFinished(bool success)
    {
        soundsPlayingCount--;

        // Keeps the count from going negative; a negative count would fail the == 0 test in
        // OnSoundVolumeChanged and block every later sample.
        if (soundsPlayingCount < 0)
        {
            soundsPlayingCount = 0;
        }
    }
}
