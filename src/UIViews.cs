/*
 * Drives the 2D and 3D view buttons. Clicks ask StateManager to move between RoomEdit2D and
 * RoomEdit3D. UpdateViewBtnUI marks the active button with a tinted background and the active icon
 * colour, and gives the other button a clear background and the inactive icon colour.
 * SetInitialColors shows 3D as active and runs whenever the palette is populated while this is
 * enabled.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DORRATEC;

public class UIViews : MonoBehaviour
{
    [Header("Orthographic View")]
    [Space(10)]
    public Image orthoViewBG;
    public Image orthoViewIcon;

    [Header("Perspective View")]
    [Space(10)]
    public Image perspViewBG;
    public Image perspViewIcon;

    [Header("Colors")]
    [Space(10)]
    public PaletteColor ActiveBgColor;
    [Range(0, 1)]
    public float ActiveBgAlpha;
    public PaletteColor ActiveIconColor;
    public PaletteColor InactiveIconColor;
    /// <summary>
    /// Takes RGB from the palette and replaces alpha with ActiveBgAlpha. For example, palette
    /// (0.2,0.4,0.8,1) with alpha 0.3 gives (0.2,0.4,0.8,0.3). The palette is looked up three times
    /// on each read.
    /// </summary>
    private Color activeBgColor => new Color(
        WhiteLabelConfig.GetColor(ActiveBgColor).r, 
        WhiteLabelConfig.GetColor(ActiveBgColor).g, 
        WhiteLabelConfig.GetColor(ActiveBgColor).b, 
        ActiveBgAlpha);

    private Color activeIconColor => WhiteLabelConfig.GetColor(ActiveIconColor);
    private Color inactiveIconColor => WhiteLabelConfig.GetColor(InactiveIconColor);

    /// <summary>
    /// Colours are applied only when the palette-populated event fires while this is enabled.
    /// </summary>
    private void OnEnable()
    {
        WhiteLabelConfig.OnColorPalletePopulated += SetInitialColors;
    }

    private void OnDisable()
    {
        WhiteLabelConfig.OnColorPalletePopulated -= SetInitialColors;
    }

    protected void SetInitialColors()
    {
        orthoViewBG.color = Color.clear;
        orthoViewIcon.color = inactiveIconColor;
        perspViewBG.color = activeBgColor;
        perspViewIcon.color = activeIconColor;
    }

    /// <summary>
    /// Only acts in RoomEdit3D. Button colours are not changed here; that happens in
    /// UpdateViewBtnUI.
    /// </summary>
    public void SetOrthoView()
    {
        if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
        {
            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit2D);
        }
    }

    public void UpdateViewBtnUI(bool is2d)
    {
        if (is2d)
        {
            Debug.Log("Enter 2D");
            orthoViewBG.color = activeBgColor;
            orthoViewIcon.color = activeIconColor;
            perspViewBG.color = Color.clear;
            perspViewIcon.color = inactiveIconColor;
        }
        else
        {
            Debug.Log("Enter 3D");
            orthoViewBG.color = Color.clear;
            orthoViewIcon.color = inactiveIconColor;
            perspViewBG.color = activeBgColor;
            perspViewIcon.color = activeIconColor;           
        }
    }

    public void SetPerspView()
    {
        if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
        {
            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
        }
    }

    /// <summary>
    /// Any state other than RoomEdit2D goes to SetOrthoView, which itself does nothing unless the
    /// state is RoomEdit3D.
    /// </summary>
    public void ToggleViews()
    {
        if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
        {
            SetPerspView();
        }
        else
        {
            SetOrthoView();
        }
    }
}
