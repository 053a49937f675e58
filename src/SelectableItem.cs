/*
 * Tints this object's material from the InterfaceManager's hovered and selected objects, checked
 * in LateUpdate. The selection color wins over the hover color, and when the object is neither
 * hovered nor selected the color captured in Start is written back.
 */
using UnityEngine;

public class SelectableItem : MonoBehaviour
{
    private Renderer r;
    private InterfaceManager im;
    private Color materialColor;
    private bool isSelected = false;
    private bool isHovered = false;
    public Color HoverColor = Color.clear;
    public Color SelectionColor = Color.clear;

    public void Start()
    {
        r = gameObject._GetOrAddComponent<MeshRenderer>();
        im = FindObjectOfType<InterfaceManager>();
        // Color.clear means unset, so a color left clear becomes yellow or green.
        if (this.HoverColor == Color.clear)
        {
            this.HoverColor = Color.yellow;
        }

        if (this.SelectionColor == Color.clear)
        {
            this.SelectionColor = Color.green;
        }

        // Reading r.material gives this renderer its own material copy, so tinting does not change
        // other objects sharing the material.
        materialColor = r.material.color;
    }

    private void ToggleHover(bool enabled)
    {
        if (enabled)
        {
            r.material.color = this.HoverColor;
        }

        // Turning hover off only clears the flag; SetOldStyle restores the color once neither flag
        // is set.
        this.isHovered = enabled;
    }

    private void ToggleSelected(bool enabled)
    {
        if (enabled)
        {
            r.material.color = this.SelectionColor;
        }

        this.isSelected = enabled;
    }

    private void SetOldStyle()
    {
        Color goColor = r.material.color;
        r.material.color = materialColor;
    }

    public void LateUpdate()
    {
        if (im == null)
        {
            return;
        }

        if (!isSelected && !isHovered)
        {
            if (im.HoveredObject == gameObject)
            {
                ToggleHover(true);
            }
        }
        else if (!isSelected && isHovered)
        {
            if (im.HoveredObject != gameObject)
            {
                ToggleHover(false);
            }
        }

        if (!isSelected && im.SelectedObject == gameObject)
        {
            ToggleSelected(true);
        }
        else if (isSelected)
        {
            if (im.SelectedObject != gameObject)
            {
                ToggleSelected(false);
            }
        }

        if (!isSelected && !isHovered)
        {
            SetOldStyle();
        }
    }
}
