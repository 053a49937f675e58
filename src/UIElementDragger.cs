/*
 * Makes draggedIcon follow the mouse pointer every frame between DragReady and DragEnd, using the
 * pointer's screen position directly as the icon's position.
 */
using UnityEngine;

public class UIElementDragger : MonoBehaviour
{
    private bool dragging;
    public Transform draggedIcon;

    public void Update()
    {
        if (dragging) {
            draggedIcon.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }
    }

    public void DragReady()
    {
        dragging = true;
    }

    public void DragEnd()
    {
        dragging = false;
    }
}
