/*
 * Keeps a UI element over a world-space target by projecting the target's position to screen
 * coordinates every frame.
 */
using UnityEngine;

public class UIFollowTransform : MonoBehaviour
{
    [SerializeField] protected Transform targetTransform = null;

    public Camera mainCamera;
    public Camera uiCamera;
    private void GetReferences()
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
    }

	// Update is called once per frame
	void Update () {
        UpdatePosition();
	}

    private void UpdatePosition()
    {
        GetReferences();
        if (targetTransform)
        {

            // Screen pixels are written straight to the RectTransform's world position, which
            // lines up with a screen-space overlay canvas.
            Vector3 pos = mainCamera.WorldToScreenPoint(targetTransform.position);
            rectTransform.position = pos;
        }
        
    }

    public void SetTargetTransform(Transform target)
    {
        targetTransform = target;
        // Repositions at once on retarget instead of waiting for the next Update.
        UpdatePosition();

    }
    RectTransform rectTransform;
}
