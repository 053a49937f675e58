/*
 * Places a rotation gizmo on a selected object. Each frame it follows the target's position,
 * rescales itself with depth from the camera and, unless a drag is under way, turns toward the
 * camera about the vertical axis only. Selecting a target sets up the mounting ruler from the main
 * product's offset heights and sets a minimum scale from the product's collider footprint.
 * Horizontal drags rotate both the target and the circle ruler about the downward axis and hide
 * the arrow until EndDrag restores it. Show(false) clears the target, and Update hides the gizmo
 * once no target is set.
 */
using UnityEngine;

namespace DORRATEC
{
    public class TransformGizmo : MonoBehaviour
    {
        #region fields
        [SerializeField] private Transform targetObject;
        public float rotationSensitivity = 1;
        public float objectScale = 1;
        public GameObject horizontalArrow;
        public GameObject circleRuler;
        public UIMountingController uiMountingController;
        public bool hasVerticalGizmo = false;

        Camera mainCamera;
        public Vector3 initialScale;
        bool transformingTarget = false;
        public ProductObject targetMainProduct;

        /// <summary>
        /// Awake assigns this directly; the getter's FindObjectOfType search covers access before
        /// Awake.
        /// </summary>
        static TransformGizmo instance;
        public static TransformGizmo Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<TransformGizmo>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Multiplies the product's larger horizontal collider side to give minScale.
        /// </summary>
        float minScaleFactor = 2.134f;
        /// <summary>
        /// Lower bound for the depth-based scaling; reset for each drawing target in
        /// SetTargetMinScale.
        /// </summary>
        public float minScale = 3.5f;
        #endregion

        private void Awake()
        {
            instance = this;
            Initialize();
            uiMountingController.CreateGenericMountingRuler();
            uiMountingController.Show(false);
        }

        #region transform gizmo logic
        private void Initialize()
        {
            // initialScale is captured only on the first call, while no camera is cached. Later
            // calls, which come through RotateTowardsCamera, do not overwrite it with a scale
            // changed by KeepScreenSizeConstant.
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
                initialScale = this.transform.localScale;
            }
               

            horizontalArrow.SetActive(true);
            circleRuler.SetActive(false);
        }

        private void Update()
        {
            if (targetObject != null)
            {
                this.transform.position = targetObject.position;
                // Scaling runs every frame, during drags too. Turning toward the camera is skipped
                // mid-drag so the ruler does not swing.
                KeepScreenSizeConstant();

                if (!transformingTarget)
                    RotateTowardsCamera();
            }

            else if (this.gameObject.activeSelf)
                Show(false);
        }
        
        public void SetTargetObject(Transform targetObj)
        {
            targetObject = targetObj;
            transform.position = targetObj.position;
            RotateTowardsCamera();
            uiMountingController.Show(false);

            DrawingObject drawingObject = targetObj.GetComponent<DrawingObject>();
            
            if (drawingObject != null)
            {
                if (drawingObject.mainProduct != null)
                {
                    targetMainProduct = drawingObject.mainProduct;
                    // The vertical gizmo is offered only when the product has more than one offset
                    // height to choose from.
                    hasVerticalGizmo = targetMainProduct.GetOffsetHeightsCount() > 1;
                    
                    // Mount-independent products hide the ruler even when they have several
                    // heights.
                    if (hasVerticalGizmo && !drawingObject.mainProduct.IsMountIndependent)
                    {
                        uiMountingController.ChangeMountingRuler(targetMainProduct.availableOffsetHeights);
                        uiMountingController.SetActiveMountButton(targetMainProduct.currentOffsetHeight);
                    }
                    else
                    {
                        uiMountingController.Hide(false);
                    }
                }
            }
 
            // Runs after targetMainProduct has been set, because the minimum scale comes from that
            // product's collider.
            SetTargetMinScale(targetObj);
        }

        private void SetTargetMinScale(Transform targetObj)
        {
            if (targetObj.GetComponent<DrawingObject>() != null)
            {
                BoxCollider mainProductBoxCollider = this.targetMainProduct?.GetComponent<BoxCollider>();

                if (mainProductBoxCollider != null)
                {
                    // A collider 0.6 wide and 1.2 deep gives 1.2 × 2.134 ≈ 2.56.
                    minScale = Mathf.Max(mainProductBoxCollider.size.x,
                       mainProductBoxCollider.size.z) * minScaleFactor;

                    // Applied at once, so the gizmo starts at the floor size before Update's depth
                    // scaling takes over.
                    this.transform.localScale = Vector3.one * minScale;
                }
                   
            }

        }

        public void Show(bool show)
        {
            this.gameObject.SetActive(show);
            if (!show)
            {
                // Clearing both fields makes Update stop following and scaling until a new target
                // is set.
                targetObject = null;
                targetMainProduct = null;
            }
               
        }

        public void ApplyDrag(Vector3 gizmoDragDelta, GameObject gizmo)
        {
            transformingTarget = true;
            horizontalArrow.SetActive(false);

            //applying horizontal drag
            if (gizmo == horizontalArrow)
            {
                // Only the x component of the drag is used. A drag on any other gizmo object still
                // sets transformingTarget and hides the arrow but applies no rotation.
                ApplyHorizontalDrag(gizmoDragDelta.x);
            }
        }

        private void ApplyHorizontalDrag(float gizmoHorizontalDragDelta)
        {
            float angleDelta = gizmoHorizontalDragDelta * rotationSensitivity;
            RotateTargetObject(angleDelta);
            uiMountingController.Hide(false);
            circleRuler.SetActive(true);
        }

        private void ApplyVerticalDrag(float gizmoVerticalDragDelta)
        {
            if (!uiMountingController.IsVisible())
            {
                uiMountingController.Show(true);
                uiMountingController.SetStartingHeight(targetMainProduct.currentOffsetHeight);
                uiMountingController.SetActiveMountButton(targetMainProduct.currentOffsetHeight);
            }

            circleRuler.SetActive(false);
        }

        public void EndDrag(GameObject gizmo)
        {
            transformingTarget = false;

            if (gizmo == horizontalArrow)
            {
                horizontalArrow.SetActive(true);
                circleRuler.SetActive(false);
                // Re-faces the camera, which was skipped while transformingTarget was true.
                RotateTowardsCamera();
                uiMountingController.Hide(false);
            }
        }

        private void RotateTargetObject(float angleDelta) 
        {
            if(targetObject != null)
            {
                // Both turn by the same angle about their own centres, the ruler about the gizmo
                // position and the target about its own, so the ruler tracks the target's
                // rotation.
                circleRuler.transform.RotateAround(transform.position,
                                                   Vector3.down, angleDelta);

                targetObject.RotateAround(targetObject.position,
                                             Vector3.down, angleDelta);
            }

        }

        private void RotateTowardsCamera(bool animated = false)
        {
            // Makes sure a camera is cached. Initialize also shows the arrow and hides the circle
            // ruler.
            Initialize();

            if (!animated)
            {
                if (mainCamera != null)
                {
                    transform.LookAt(mainCamera.transform);
                }

                Vector3 lookRotationVector = transform.rotation.eulerAngles;
                // Zeroing pitch and roll keeps only yaw, so the gizmo stays level while facing the
                // camera horizontally.
                lookRotationVector.x = 0;
                lookRotationVector.z = 0;

                this.transform.rotation = Quaternion.Euler(lookRotationVector);
            }
        }

        private void KeepScreenSizeConstant()
        {
            // The distance is depth along the camera's forward axis, not straight-line distance.
            // An initialScale x of 0.1 at depth 10 with objectScale 1 gives 1.0.
            Plane cameraPlane = new Plane(mainCamera.transform.forward,
                     mainCamera.transform.position);

            float cameraDistanceFromObject = cameraPlane.GetDistanceToPoint(
                        this.transform.position);

            Vector3 targetGizmoScale = initialScale * cameraDistanceFromObject * objectScale;

            // Only x is compared. Below minScale the last applied scale is kept, such as the floor
            // size set by SetTargetMinScale.
            if(targetGizmoScale.x >= minScale)
                 this.transform.localScale = targetGizmoScale;
        }

        #endregion transform gizmo logic

    }

}
