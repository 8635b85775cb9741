/*
 * Runs the graphics options menu. Entering sets the fullscreen toggle from GameGlobal.fullscreen
 * and the anti-aliasing label from QualitySettings, then attaches handlers that exiting removes.
 * The button cycles anti-aliasing through 0, 2, 4 and 8, back to 0, saving each step. The toggle
 * writes fullscreen to GameGlobal and to PlayerPrefs.
 */
using UnityEngine;

public class MenuGraphicsOptions : Menu
{
    public GameObject background;

    public UIButton antiAliasingButton;
    public UILabel fullscreenLabel;
    public UIToggle fullscreenToggle;

    private UILabel antiAliasingLabel;

    public override void OnBackPressed()
    {
        TransitionBack(true, true, 0);
    }

    protected override void OnStart()
    {
        base.OnStart();

        // The label is taken from the button's first child; RefreshAntiAliasingLabel writes to it.
        antiAliasingLabel = antiAliasingButton.transform.GetChild(0).GetComponent<UILabel>();
    }

    protected override void OnEnter(Menu source, int data)
    {
        // Reset from persistent values
        fullscreenToggle.value = GameGlobal.fullscreen;

        // Set anti-aliasing level
        RefreshAntiAliasingLabel();

        // Add listeners
        EventDelegate.Add(antiAliasingButton.onClick, OnAntiAliasingButton);
        // Attached after the toggle is set, so restoring its value above does not go through
        // OnFullscreenToggle.
        EventDelegate.Add(fullscreenToggle.onChange, OnFullscreenToggle);
    }

    protected override void OnExit(Menu dest, int data)
    {
        // Remove listeners
        EventDelegate.Remove(antiAliasingButton.onClick, OnAntiAliasingButton);
        EventDelegate.Remove(fullscreenToggle.onChange, OnFullscreenToggle);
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

    public void OnAntiAliasingButton()
    {
        // Each known level steps up to the next, e.g. 4 becomes 8; 8 and any unlisted value, such
        // as 3, reset to 0.
        switch (QualitySettings.antiAliasing)
        {
            case 0:
                QualitySettings.antiAliasing = 2;
                break;
            case 2:
                QualitySettings.antiAliasing = 4;
                break;
            case 4:
                QualitySettings.antiAliasing = 8;
                break;
            case 8:
            default:
                QualitySettings.antiAliasing = 0;
                break;
        }

        // Cache the value to PlayerPref storage
        SaveManager.Set("pref_anti_aliasing", QualitySettings.antiAliasing, true);

        // Change label
        RefreshAntiAliasingLabel();
    }

    public void OnFullscreenToggle()
    {
        // Save to persistent values
        GameGlobal.fullscreen = fullscreenToggle.value;

        // The flag is stored as 1 or 0, and written straight to PlayerPrefs rather than through
        // SaveManager.
        PlayerPrefs.SetInt("pref_fullscreen", fullscreenToggle.value ? 1 : 0);
    }

    private void RefreshAntiAliasingLabel()
    {
        // Level 0 shows an empty label; any other level shows its multiplier, e.g. 4 shows "4x".
        if (QualitySettings.antiAliasing == 0)
        {
            antiAliasingLabel.text = string.Empty;
        }
        else
        {
            antiAliasingLabel.text = string.Format("{0}x", QualitySettings.antiAliasing);
        }
    }
}
