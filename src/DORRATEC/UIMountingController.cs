/*
 * Builds a vertical ruler of mounting-height buttons separated by bars under parentTransform, and
 * tracks which button is highlighted. CreateMountHeightsRuler reads offsetHeights from last to
 * first, alternating buttons and bars, and wires each button so that a press asks DrawingPlacer to
 * move the selected drawing by that offset. SetActiveMountButton highlights one button through its
 * UISwitchImage and records it as current, and presses on the current button are ignored.
 * ChangeMountingRuler and CreateGenericMountingRuler destroy every child of parentTransform before
 * rebuilding the ruler.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace DORRATEC
{
    public class UIMountingController : MonoBehaviour
    {
        /// <summary>
        /// The capacity of 6 only preallocates space, and the list starts empty.
        /// ChangeMountingRuler replaces it with a copy of the given heights.
        /// </summary>
        public List<OffsetHeight> offsetHeights = new List<OffsetHeight>(6);

        public List<OffsetHeightButton> offsetHeightButtons = new List<OffsetHeightButton>();

        public GameObject mountVertButton;
        public GameObject mountVertChoices;

        [Space(10)]
        public float defaultContainerHeight;
        public float additionContainerHeight;

        public RectTransform container;
        public Transform parentTransform;

        [Space(10)]
        public GameObject mountPointUI;
        public GameObject mountPointUiADA;
        public GameObject mountBarUI;

        public GameObject mountPointDraggablePrefab;
        /// <summary>
        /// Created by Init under parentTransform, together with its cached RectTransform.
        /// </summary>
        private GameObject mountPointDraggable;
        private RectTransform mountPointRT;

        public List<float> mountingHeights;

        public OffsetHeightButton currentHeightButton;
        public OffsetHeight startingHeight;

        public float pointDragAreaX;
        public float pointDragAreaYMin;
        public float pointDragAreaYMax;

        const float HEIGHT_POINT_SNAP_DISTANCE = 16;

        #region Unity Events

        void Awake()
        {
            Init();
        }

        #endregion

        #region Custom Methods

        /// <summary>
        /// The null check makes repeated calls from Awake and Show create the draggable only once.
        /// </summary>
        void Init()
        {
            //The below instantiate is only made ONCE. After this, code is geared towards disabling gameObject instead of destroy and re-instantiate
            if (mountPointDraggable == null)
            {
                mountPointDraggable = Instantiate(mountPointDraggablePrefab, parentTransform.transform);
                mountPointRT = mountPointDraggable.GetComponent<RectTransform>();
            }
        }

        #endregion

        #region Trigger Events

        /// <summary>
        /// Ignores a press on the button that is already current. This method does not change the
        /// highlight; currentHeightButton changes only through SetActiveMountButton.
        /// </summary>
        void OnOffsetHeightButtonPressed(OffsetHeightButton selectedButton)
        {
            if (currentHeightButton == selectedButton) return;

            DrawingPlacer.Instance.MoveSelectedDrawingByVerticalOffset(selectedButton.offsetHeight);
        }

        void ClearOffsetButtonsState()
        {
            foreach (OffsetHeightButton offsetHeightButton in offsetHeightButtons)
            {
                offsetHeightButton.GetComponent<UISwitchImage>().ShowImage(false);
            }
        }

        #endregion

        #region Handlers

        //Mapps out locations on the wall to snap to and creates the needed buttons
        public void CreateMountHeightsRuler()
        {
            // Clears only the list. The old button objects stay in the hierarchy unless the caller
            // destroys them, as both rebuild methods here do with ClearContainer.
            offsetHeightButtons.Clear();

            int j = 0;
            int temp = offsetHeights.Count-1;
            // With n heights there are 2n-1 items. For n=3 the order is button[2], bar, button[1],
            // bar, button[0]. With an empty list loops is -1 and nothing is instantiated.
            var loops = (offsetHeights.Count * 2) - 1;
            for (int i = 0; i < loops; i++)
            {
                //Create Height Marks
                if (j % 2 == 0)
                {
                    // Handicap heights use the ADA prefab and leave the name out of the label. The
                    // label is heightLabel followed by an inch mark and the name.
                    GameObject mountingPoint = Instantiate(offsetHeights[temp].IsHandicapHeight() ? mountPointUiADA : mountPointUI, parentTransform.transform);
                    var name = offsetHeights[temp].IsHandicapHeight() ? "" : offsetHeights[temp].heightName.ToString();
                    
                    mountingPoint.GetComponentInChildren<TextMeshProUGUI>().text = offsetHeights[temp].heightLabel + "\" " + name;
                    mountingPoint.GetComponent<OffsetHeightButton>().offsetHeight = offsetHeights[temp];
                    
                    // mountingPoint is declared inside the loop, so each listener captures its own
                    // button.
                    mountingPoint.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        OnOffsetHeightButtonPressed(mountingPoint.GetComponent<OffsetHeightButton>());
                    });

                    offsetHeightButtons.Add(mountingPoint.GetComponent<OffsetHeightButton>()); 
                    temp--;
                }
                //Create Bars
                else
                {
                    Instantiate(mountBarUI, parentTransform.transform);
                }

                j++;
                // Recomputed on every iteration, so only the final item count matters. Up to 3
                // items keeps defaultContainerHeight; a fourth item or more adds
                // additionContainerHeight.
                if (j > 3)
                {
                    container.sizeDelta = new Vector2(container.sizeDelta.x, defaultContainerHeight + additionContainerHeight);
                }
                else
                {
                    container.sizeDelta = new Vector2(container.sizeDelta.x,defaultContainerHeight );
                }
                
            }
        }

        public void SetStartingHeight(OffsetHeight offsetHeight)
        {
            startingHeight = offsetHeight;
        }

        /// <summary>
        /// Matches on both name and value. Each match clears all highlights before setting its own,
        /// so if several buttons match, the last one stays highlighted and current.
        /// </summary>
        public void SetActiveMountButton(OffsetHeight offsetHeight)
        {
            foreach (OffsetHeightButton offsetHeightButton in offsetHeightButtons)
            {
                if (offsetHeightButton == null) continue;
                if (offsetHeightButton.offsetHeight.heightName == offsetHeight.heightName && offsetHeightButton.offsetHeight.heightValue == offsetHeight.heightValue)
                {
                    SetActiveMountButton(offsetHeightButton);
                }
            }
        }

        /// <summary>
        /// Matches on the height name only. If several buttons match, the last one wins as above.
        /// </summary>
        public void SetActiveMountButton(OffsetHeight.HeightName offsetHeight)
        {
            foreach (OffsetHeightButton offsetHeightButton in offsetHeightButtons)
            {
                if (offsetHeightButton == null) continue;
                if (offsetHeightButton.offsetHeight.heightName == offsetHeight)
                {
                    SetActiveMountButton(offsetHeightButton);
                }
            }
        }

        /// <summary>
        /// A null button is ignored. Otherwise every highlight is cleared before this button is
        /// highlighted and stored as current.
        /// </summary>
        public void SetActiveMountButton(OffsetHeightButton offsetHeightButton)
        {
            if (offsetHeightButton != null)
            {
                ClearOffsetButtonsState();
                offsetHeightButton.GetComponent<UISwitchImage>().ShowImage(true);
                currentHeightButton = offsetHeightButton;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Ensures the draggable exists, then shows the vertical-mount button with its choices
        /// collapsed.
        /// </summary>
        public void Show(bool show)
        {
            Init();
            mountVertButton.SetActive(true);
            mountVertChoices.SetActive(false);
        }
        /// <summary>
        /// Sets the button and the choices to the same state, so true shows both.
        /// </summary>
        public void Hide(bool state)
        {
            mountVertButton.SetActive(state);
            mountVertChoices.SetActive(state);
        }

        public bool IsVisible()
        {
            // Uses activeSelf, so the result is true even while a parent is inactive.
            return gameObject.activeSelf;
        }

        #endregion


        /// <summary>
        /// Deletes every GameObject in Parent
        /// </summary>
        [ContextMenu("Test Remove")]

        public void ClearContainer()
        {
            // Destroy is deferred until the end of the frame, so the children remain in the
            // hierarchy, and are still counted, until then.
            foreach (Transform child in parentTransform)
            {
                Destroy(child.gameObject);
            }
        }


        public void CreateGenericMountingRuler()
        {
            ClearContainer();
            offsetHeights.Clear();
            CreateMountHeightsRuler();
        }

        public void ChangeMountingRuler(List<OffsetHeight> heights)
        {
            ClearContainer();
            offsetHeights.Clear();

            // Copies the list, so later changes to the caller's list do not affect the ruler.
            offsetHeights = new List<OffsetHeight>(heights);
            CreateMountHeightsRuler();
        }
    }
}
