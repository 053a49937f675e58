/*
 * Screen marker for a placed wall decor object: a click selects the followed object through
 * WallDecorPlacer, and a drag starts wall decor drag mode for it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIFollowPointLight : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IDragHandler
{
    private DORRATEC.WallDecorPlacer wallDecorPlacer;
    private UIFollowTarget uiFollowTarget;

    void Start()
    {
        wallDecorPlacer = DORRATEC.WallDecorPlacer.Instance;
        uiFollowTarget = GetComponent<UIFollowTarget>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        wallDecorPlacer.WallDecorSelect(uiFollowTarget.target.gameObject);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // OnDrag fires on every pointer move while dragging, so this call repeats throughout the
        // drag, always with the sibling UIFollowTarget's current target.
        wallDecorPlacer.StartDraggingWallDecorMode(uiFollowTarget.target.gameObject);
    }
}
