using UnityEngine;

public class MenuButtonGraphicsMode : MonoBehaviour 
{
    public UILabel label;
    
    /// <summary>
    /// Only the switch is applied here. The label follows in LateUpdate.
    /// </summary>
    void OnClick()
    {
        // Toggle the render mode
        bool mode = !GameGlobal.IsHDMode();

        // Set with no save state first
        GameGlobal.SetHDGraphics(mode);

        // Save preference
        SaveManager.Set("pref_hd_graphics", mode, true);
    }

    /// <summary>
    /// Polls every frame so the label also tracks mode changes made elsewhere.
    /// </summary>
    void LateUpdate()
    {
        Refresh();
    }

    private void Refresh()
    {
        label.text = GameGlobal.IsHDMode() ? "3D" : "2D";
    }
}
