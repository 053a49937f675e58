/*
 * Cursor-following icon shown while an item is held. IndicatorAppear shows it and subscribes
 * UpdateMousePos to EventManager.MouseMoveEvent; IndicatorDisappear unsubscribes and hides it.
 * Calls must be paired, since each Appear adds another handler. The icon tracks the pointer only
 * while it is over nothing in the scene or over UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DORRATEC;

public class UIHeldDrawingIndicator : MonoBehaviour
{
    public Image IconBoundary;
    public Image IconImage;
    public Image DefaultIconImage;
    public Image IconImageBG;
    public PaletteColor ImageLineColor;

    /// <summary>
    /// The line colour is read from the white-label palette on each access.
    /// </summary>
    private Color imageLineColor { get { return WhiteLabelConfig.GetColor(ImageLineColor); ; } }

    //To set the indicator's prefab
    public void IndicatorAppear(Sprite img = null) //never 'null' for Wall Art
    {
        gameObject.SetActive(true);
        EventManager.MouseMoveEvent += UpdateMousePos;
        // A given sprite is tinted with the line colour and the default icon is hidden; otherwise
        // only the default icon shows, in white.
        if (img != null)
        {
            IconImage.sprite = img; //default is the WallArt's.
            IconImage.color = imageLineColor;
            DefaultIconImage.color = Color.clear;
        }
        else
        {
            IconImage.color = Color.clear;
            DefaultIconImage.color = Color.white;
        }
    }

    public void IndicatorDisappear()
    {
        EventManager.MouseMoveEvent -= UpdateMousePos;
        gameObject.SetActive(false);
    }

    public void UpdateMousePos(Vector2 mouseScreenPos, GameObject objUnderMouse, RayHitMetadata rayHitMetadata)
    {
        if (objUnderMouse == null || EventSystem.current.IsPointerOverGameObject()) //when the mouse isn't over anything
        {
            if (!DefaultIconImage.enabled)
            {
                DefaultIconImage.enabled = true;
                IconImageBG.enabled = true;
                IconImage.enabled = true;
                IconBoundary.enabled = true;
            }
            transform.position = mouseScreenPos;
        }
        else if (DefaultIconImage.enabled)
        {
            DefaultIconImage.enabled = false;
            IconImageBG.enabled = false;
            IconImage.enabled = false;
            IconBoundary.enabled = false;
        }
    }
}
