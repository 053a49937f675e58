/*
 * Orbits and zooms the drawing editor camera around DrawingRoot with eased motion. Drag and scroll
 * input only set targets, and Update moves Time.deltaTime * animSpeed of the remaining way toward
 * them each frame. Yaw turns DrawingRoot and pitch turns the camera's parent, clamped to 1–75.
 * Which side panels are closed shifts the camera sideways in proportion to its depth and changes
 * the product list padding. A floating UI element follows DrawingRoot's screen position.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class DrawingEditorCamera : MonoBehaviour
{
    [Header("Player Input")]
    [Space(10f)]
    public Transform DrawingRoot;
    public CameraManager cameraManager;
    public RectTransform leftMenu;
    public VerticalLayoutGroup drawingEditorProducts;
    public RectTransform productResultsPannel;
    public float uiHeight;
    public float MaxZoom; 
    public float MinZoom;
    public bool invertUpAndDownLook = false;

    public bool OffsetRight = false;
    public bool OffsetLeft = false;
    public float OffsetCameraAngle;

    public float rotFactor;
    public float zoomFactor;
    public float animSpeed;
    public Vector3 absMouseLook;
    public Vector3 defaultPos;
    public Vector3 defaultRot;

    private Vector3 intendedPosition;
    private Vector3 intendedRotationDiff;
    private Camera drawingEditorCamera;
    private RectTransform floatingUI;
    /// <summary>
    /// Fallback target for the product list's left padding; OnEnable overwrites it with the current
    /// padding when the left panel is open.
    /// </summary>
    private int productPannelPadding = 412;

    private void OnEnable()
    {
        EventManager.DraggingEvent += DraggingEventHandler;

        if(!drawingEditorCamera)
        {
            drawingEditorCamera = GetComponent<Camera>();
        }

        if(!floatingUI)
        {
            floatingUI = DrawingEditorManager.Instance.drawingEditorUI.GetComponent<RectTransform>();
        }
        
        // Pitch is reset to defaultRot on every enable, and absMouseLook is seeded from that pitch
        // and the current yaw.
        transform.parent.localEulerAngles = defaultRot;
        absMouseLook = new Vector3(transform.parent.localEulerAngles.x, DrawingRoot.localEulerAngles.y, transform.parent.localEulerAngles.z);

        // The previous local position becomes the target before the camera snaps to defaultPos, so
        // the camera eases back from defaultPos. UpdateIntendedXOffset below then recomputes the
        // target's x for the panel state.
        intendedPosition = transform.localPosition;
        transform.localPosition = defaultPos;

        intendedRotationDiff = DrawingRoot.localEulerAngles;

        // The right panel counts as closed when the search results canvas group is not
        // interactable, and the left menu counts as closed when its anchored x is at or below
        // zero.
        RightPannelChanged(!UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.interactable);
        LeftPannelChange(leftMenu.anchoredPosition.x <= 0f);
        UpdateIntendedXOffset();
        UpdateUIPos();

        if(!OffsetLeft)
        {
            productPannelPadding = drawingEditorProducts.padding.left;
        }
    }

    private void OnDisable()
    {
        EventManager.DraggingEvent -= DraggingEventHandler;
    }

    void Update()
    {
        Zoom(Input.mouseScrollDelta.y);

        if(transform.localPosition != intendedPosition)
        {
            // With deltaTime 0.02 and animSpeed 5 the factor is 0.1, so an x of 0 heading for 10
            // becomes 1. Only x and z move; y stays.
            float xPos = Mathf.Lerp(transform.localPosition.x, intendedPosition.x, Time.deltaTime * animSpeed);
            float zPos = Mathf.Lerp(transform.localPosition.z, intendedPosition.z, Time.deltaTime * animSpeed);

            transform.localPosition = new Vector3(xPos, transform.localPosition.y,zPos);
            UpdateUIPos();

            float xOffset;
            // The left padding eases only while the camera is moving: toward 0 when the left panel
            // is closed, and toward productPannelPadding otherwise.
            if(OffsetLeft)
            {
                xOffset = Mathf.Lerp(drawingEditorProducts.padding.left, 0, Time.deltaTime * animSpeed);
            }
            else
            {
                xOffset = Mathf.Lerp(drawingEditorProducts.padding.left, productPannelPadding, Time.deltaTime * animSpeed);
            }

            drawingEditorProducts.padding.left = Mathf.RoundToInt(xOffset);

            //wierd half ass way to trigger a refresh
            drawingEditorProducts.enabled = false;
            drawingEditorProducts.enabled = true;
        }

        if(DrawingRoot.localEulerAngles.y != intendedRotationDiff.y)
        {
            float yStart = DrawingRoot.localEulerAngles.y;
            float yEnd = DrawingRoot.localEulerAngles.y + intendedRotationDiff.y;
            float yPos = Mathf.Lerp(yStart, yEnd, Time.deltaTime * animSpeed);

            //calculate the rotation to subtract from the diff since it is relative to the intended (which needs to peristit throuhg frame updates)
            intendedRotationDiff.y -= (yPos - DrawingRoot.localEulerAngles.y);

            DrawingRoot.localEulerAngles = new Vector3(DrawingRoot.localEulerAngles.x, yPos, DrawingRoot.localEulerAngles.z);
        }

        if(transform.parent.localEulerAngles.x != intendedRotationDiff.x)
        {
            float xPos = Mathf.Lerp(transform.parent.localEulerAngles.x, transform.parent.localEulerAngles.x + intendedRotationDiff.x, Time.deltaTime * animSpeed);
            // When the clamp cuts the step, only the movement actually made is removed from the
            // pending pitch.
            xPos = Mathf.Clamp(xPos, 1, 75);

            //calculate the rotation to subtract from the diff since it is relative to the intended (which needs to peristit throuhg frame updates)
            intendedRotationDiff.x -= (xPos - transform.parent.localEulerAngles.x);

            transform.parent.localEulerAngles = new Vector3(xPos, transform.parent.localEulerAngles.y, transform.parent.localEulerAngles.z);
        }
    }

    public void DraggingEventHandler(int mouseButton, Vector2 mouseScreenPos, GameObject objUnderMouse, RayHitMetadata rayhitMetadata, bool mouseDownWasOnUI)
    {
        if(mouseDownWasOnUI)
        {
            return;
        }

        // A left or right drag replaces the pending rotation with this frame's scaled mouse
        // movement rather than adding to it; for example, Mouse X of 2 with rotFactor 3 gives a
        // pending yaw of -6.
        if (mouseButton == 0 || mouseButton == 1)
        {
            absMouseLook.y = Input.GetAxis("Mouse X") * rotFactor;
            
            if (invertUpAndDownLook)
            {
                absMouseLook.x = Input.GetAxis("Mouse Y") * rotFactor;
            }
            else
            {
                absMouseLook.x = -Input.GetAxis("Mouse Y") * rotFactor;
            }

            intendedRotationDiff = -absMouseLook;
        }
    }

    public void RightPannelChanged(bool isClosed)
    {
        OffsetRight = isClosed;

        if(gameObject.activeSelf)
        {
            UpdateIntendedXOffset();
        }
    }
    public void LeftPannelChange(bool isClosed)
    {
        OffsetLeft = isClosed;

        if (gameObject.activeSelf)
        {
            UpdateIntendedXOffset();
        }
    }

    void UpdateUIPos()
    {
        Vector3 objectPos = drawingEditorCamera.WorldToScreenPoint(DrawingRoot.position);
        objectPos.y += uiHeight;
        floatingUI.position = objectPos;
    }

    void UpdateIntendedXOffset()
    {
        //position
        intendedPosition = new Vector3(GetXPos(intendedPosition.z), transform.localPosition.y, intendedPosition.z);

        //UI
        if(OffsetRight)
        {
            drawingEditorProducts.padding.right = 0;
        }
        else
        {
            // Leaves room on the right of the product list equal to the results panel's width
            // while that panel is open.
            drawingEditorProducts.padding.right = Mathf.RoundToInt(productResultsPannel.sizeDelta.x);
        }
    }


    void Zoom(float amount)  
    {  
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        if (amount == 0)
        {
            return;
        }
        
        // The depth is taken from the current position, not the previous target. A step past
        // MaxZoom while scrolling down, or past MinZoom while scrolling up, is dropped rather than
        // clamped; for example, z -10, scroll 1 and zoomFactor 2 give -8, which is rejected if
        // MinZoom is -9.
        float scrollAmount =  transform.localPosition.z + amount * zoomFactor;
        float xScroll = GetXPos(scrollAmount);

        if (scrollAmount < MaxZoom && amount < 0)  
        {  
            return;  
        }  
        if (scrollAmount > MinZoom && amount > 0)  
        {  
            return;  
        }

        intendedPosition = new Vector3(xScroll, transform.localPosition.y, scrollAmount);
    }

    float GetXPos(float zPos)
    {
        float xScroll = 0;
        // The camera shifts only when exactly one panel is closed: x is z / OffsetCameraAngle for
        // the right panel and its negative for the left, otherwise 0. For example, z -20 with an
        // angle of 4 gives -5.
        if(OffsetRight && !OffsetLeft)
        {
            xScroll = zPos / OffsetCameraAngle;
        }
        else if(!OffsetRight && OffsetLeft)
        {
            xScroll = -zPos / OffsetCameraAngle;
        }

        return xScroll;
    }
}
