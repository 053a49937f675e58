/*
 * Edits the horizontal divisions of one wall through a panel of sliders, each paired with a line
 * on a preview diagram. SetWall reads the wall's division values and trim flags from MeshCreator,
 * clears any earlier sliders, and rebuilds one slider and one diagram line per value through
 * AddDivision. SaveAndCloseWindow writes the sorted slider values and the trim flags back.
 * wallDivisionSliders and wallDivisionLines are kept parallel, so index i in one belongs to index
 * i in the other, with the bottom trim first and the top trim last when they are on. The two trim
 * sliders are reused scene objects that are shown and hidden, while ordinary sliders are cloned
 * from a template and destroyed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DORRATEC
{    
    public class UIWallDivisionEditor : MonoBehaviour
    {
        [Space(10)]
        [Header("Options")]
        public int maxDivisions = 10;
        [Space(10)]
        [Header("Preview Diagram")]
        public TextMeshProUGUI TotalHeightDisplay;
        /// <summary>
        /// Template for the preview lines; every division clones it into the same parent and
        /// activates the clone.
        /// </summary>
        public UIDiagramDivisionLine DiagramDivisionLine;
        [Space(10)]
        [Header("Sliders")]
        public Slider WallDivisionSlider;
        public ContentSizeFitter SlidersContainer;
        /// <summary>
        /// The add (+) control, kept as the last child of the sliders container and hidden once the
        /// division limit is reached.
        /// </summary>
        public Slider AddSliderIcon;
        [Space(10)]
        [Header("Trim")]
        public Sprite selectedSprite;
        public Sprite deselectedSprite;
        public Image TrimTopToggleImg;
        public UIWallDivision trimTopSlider;
        public Image TrimBottomToggleImg;
        public UIWallDivision trimBottomSlider;
        /// <summary>
        /// Starting slider value for a new bottom trim; a new top trim starts at 1 minus this, so
        /// 0.1 gives 0.1 and 0.9.
        /// </summary>
        public float trimHeight;

        public PaletteColor SelectedColor;
        /// <summary>
        /// Resolved from the white-label palette on every read; used to tint a selected trim
        /// toggle.
        /// </summary>
        public Color selectedColor => WhiteLabelConfig.GetColor(SelectedColor);

        /// <summary>
        /// Sliders in slot order, parallel to wallDivisionLines: bottom trim first and top trim
        /// last when they are on.
        /// </summary>
        private List<UIWallDivision> wallDivisionSliders = new List<UIWallDivision>();
        private List<UIDiagramDivisionLine> wallDivisionLines = new List<UIDiagramDivisionLine>();
        private Transform wallTransform;
        /// <summary>
        /// Values as loaded by SetWall; the saved result is built from the sliders instead.
        /// </summary>
        private List<float> originalWallDivisions;

        /// <summary>
        /// Current trim states; GetTrimCount reads them and SaveAndCloseWindow passes them to
        /// MeshCreator.
        /// </summary>
        private bool trimTop;
        private bool trimBottom;

        public void SetWall(Transform wall)
        {
            // Kept so SaveAndCloseWindow knows which wall to write the divisions back to.
            wallTransform = wall;
            originalWallDivisions = MeshCreator.instance.GetWallDivisions(wall);
            (bool topTrim, bool bottomTrim) trims = MeshCreator.instance.GetTrims(wall);


            // Old sliders and lines must go before the loop, because both lists are appended to
            // and inserted into.
            ClearOldData();
            // The trim flags are set before the AddDivision loop so that its limit check already
            // counts the trims.
            trimTop = trims.topTrim;
            trimBottom = trims.bottomTrim;

            for (int i = 0; i < originalWallDivisions.Count; i++)
            {
                // The last stored value becomes the top trim and the first the bottom trim; the
                // top-trim test comes first, so it takes a value that is both first and last.
                if (trims.topTrim && i == originalWallDivisions.Count - 1)
                {
                    AddDivision(originalWallDivisions[i], true, false);
                }
                else if (trims.bottomTrim && i == 0)
                {
                    AddDivision(originalWallDivisions[i], false, true);
                }
                else
                {
                    AddDivision(originalWallDivisions[i]);
                }
            }

            // Syncs the toggle icons with the loaded trim state.
            SetTopTrimUI(trims.topTrim);
            SetBottomTrimUI(trims.bottomTrim);

            //keep + at the end
            AddSliderIcon.transform.SetAsLastSibling();
            RefreshLayout();
        }

        public void SaveAndCloseWindow()
        {
            // Collects the values of all sliders, trims included, then sorts them ascending, so
            // they are stored in height order even if sliders were dragged past each other.
            List<float> newDivisions = new List<float>();

            for (int i = 0; i < wallDivisionSliders.Count; i++)
            {
                newDivisions.Add(wallDivisionSliders[i].slider.value);
            }

            newDivisions.Sort();

            MeshCreator.instance.SetWallDivision(newDivisions, wallTransform, trimTop, trimBottom);

            CloseWindow();
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
            // Also hides the wall options panel in the room editor.
            UIRoomEditor.instance.HideWallOption();
        }

        /// <summary>
        /// Removes a slider and the diagram line at the same index, which keeps both lists aligned.
        /// Trim sliders are only hidden because they are reused; ordinary sliders are destroyed,
        /// and the add button is shown again because the count just dropped. The loop breaks after
        /// the match since the list changed during iteration; a division not in the list does
        /// nothing.
        /// </summary>
        public void RemoveDivision(UIWallDivision division)
        {
            for (int i = 0; i < wallDivisionSliders.Count; i++)
            {
                if (wallDivisionSliders[i] == division)
                {
                    wallDivisionSliders.Remove(division);

                    UIDiagramDivisionLine diagramLine = wallDivisionLines[i];
                    wallDivisionLines.Remove(diagramLine);
                    Destroy(diagramLine.gameObject);

                    if (division == trimTopSlider)
                    {
                        trimTopSlider.gameObject.SetActive(false);
                        Debug.Log("removed top trim");
                    }
                    else if (division == trimBottomSlider)
                    {
                        trimBottomSlider.gameObject.SetActive(false);
                        Debug.Log("removed bottom trim");
                    }
                    else
                    {
                        Destroy(division.gameObject);
                        AddSliderIcon.gameObject.SetActive(true);
                        Debug.Log("removed non-trim");
                    }

                    RefreshLayout();
                    break;
                }
            }
        }

        /// <summary>
        /// This is for the UI
        /// </summary>
        /// <param name="startingValue"></param>
        public void AddDivision(float startingValue)
        {
            AddDivision(startingValue, false, false);
        }

        /// <summary>
        /// Adds one slider and one diagram line at matching positions: a top trim is appended, a
        /// bottom trim goes to index 0, and an ordinary division is appended or, when the top trim
        /// is last, placed just before it. It then updates the add button's visibility and the
        /// total height label.
        /// </summary>
        public void AddDivision(float startingValue, bool isTopTrim, bool isBottomTrim)
        {
            // Worked out before any list changes: true only for an ordinary division added while
            // the top trim is the last slider.
            bool insertBeforeTopTrim = !isTopTrim && !isBottomTrim && wallDivisionSliders.Count > 0 && wallDivisionSliders[wallDivisionSliders.Count - 1] == trimTopSlider;
            UIWallDivision newDivision;
            if (isTopTrim)
            {
                trimTopSlider.gameObject.SetActive(true);
                trimTopSlider.slider.value = startingValue;
                newDivision = trimTopSlider;
                wallDivisionSliders.Add(trimTopSlider);
            }
            else if (isBottomTrim)
            {
                trimBottomSlider.gameObject.SetActive(true);
                trimBottomSlider.slider.value = startingValue;
                newDivision = trimBottomSlider;
                wallDivisionSliders.Insert(0, trimBottomSlider);
            }
            else
            {
                // The template is switched on only while it is cloned, so the clone starts active.
                WallDivisionSlider.gameObject.SetActive(true);
                GameObject sliderobject = Instantiate(WallDivisionSlider.gameObject, SlidersContainer.transform);
                sliderobject.transform.position = AddSliderIcon.transform.position;

                if(insertBeforeTopTrim)
                {
                    // Moves the top trim slider below the new clone in the layout, so it stays at
                    // the end of the visible sliders.
                    wallDivisionSliders[wallDivisionSliders.Count-1].gameObject.transform.SetAsLastSibling();
                }

                // After these moves the container ends with the new clone, the top trim when
                // present, the hidden template and the add button.
                WallDivisionSlider.gameObject.transform.SetAsLastSibling();
                AddSliderIcon.gameObject.transform.SetAsLastSibling();
                
                WallDivisionSlider.gameObject.SetActive(false);
                RefreshLayout();
                newDivision = sliderobject.GetComponent<UIWallDivision>();
                newDivision.slider.value = startingValue;
                // Uses wallDivisionLines.Count because the new line has not been added yet. When the
                // top trim is already the last entry, this gives the index just before the trim in
                // both lists.
                if(insertBeforeTopTrim)
                {
                    wallDivisionSliders.Insert(wallDivisionSliders.Count - 1, newDivision);
                }
                else
                {
                    wallDivisionSliders.Add(newDivision);
                }
            }

            UIDiagramDivisionLine diagramLine = Instantiate(DiagramDivisionLine.gameObject, DiagramDivisionLine.transform.parent).GetComponent<UIDiagramDivisionLine>();
            diagramLine.gameObject.SetActive(true);
            // SetDivision places the line for the slider value and returns a height. A top trim
            // shows the ceiling height minus that height, e.g. ceiling 2.5 and height 2.3 give
            // 0.2.
            float height = diagramLine.SetDivision(startingValue);

            if (isTopTrim)
            {
                newDivision.SetInputFieldHeight(MeshCreator.instance.ceilingHeight-height);
            }
            else
            {
                newDivision.SetInputFieldHeight(height);
            }

            // Lines go to the same positions as the slider, so index i still pairs them.
            if (isBottomTrim)
            {
                wallDivisionLines.Insert(0, diagramLine);
            }
            else if(insertBeforeTopTrim)
            {
                wallDivisionLines.Insert(wallDivisionLines.Count - 1, diagramLine);
            }
            else
            {
                wallDivisionLines.Add(diagramLine);
            }


            Debug.Log($"Added slider\n" +
                $"Count:{wallDivisionSliders.Count} " +
                $"Lines:{wallDivisionLines.Count} " +
                $"newTopTrim:{isTopTrim} " +
                $"newBottomTrim:{isBottomTrim}");

            // Example: maxDivisions 10 with both trims on hides the add button once there are 12
            // sliders.
            if ((wallDivisionSliders.Count >= (maxDivisions + GetTrimCount())) )
            {
                AddSliderIcon.gameObject.SetActive(false);
            }
            else
            {
                AddSliderIcon.gameObject.SetActive(true);
            }

            if (UISettingsManager.isMetric)
            {
                // Rounded to three decimals, e.g. 2.4567 becomes 2457 / 1000 = 2.457m.
                TotalHeightDisplay.text = string.Format("{0}m", Mathf.Round(MeshCreator.instance.ceilingHeight * 1000f) / 1000f);
            }
            else
            {
                int inches = 0;
                int foot = 0;
                // Imperial units split the ceiling height into whole feet and inches, shown as
                // feet' inches".
                Utils.MetreToFootAndInch(MeshCreator.instance.ceilingHeight, out inches, out foot);
                TotalHeightDisplay.text = string.Format("{0}' {1}\"", foot, inches);
            }
        }

        /// <summary>
        /// Matches the changed slider by reference, moves its diagram line and updates its height
        /// field. isTopTrim comes from the caller and switches the field to the ceiling height
        /// minus the line height.
        /// </summary>
        public void OnSliderChanged(Slider slider, bool isTopTrim)
        {
            for (int i = 0; i < wallDivisionSliders.Count; i++)
            {
                if (slider == wallDivisionSliders[i].slider)
                {
                    float height = wallDivisionLines[i].SetDivision(slider.value);
                    if (isTopTrim)
                    {
                        wallDivisionSliders[i].SetInputFieldHeight(MeshCreator.instance.ceilingHeight-height);
                    }
                    else
                    {
                        wallDivisionSliders[i].SetInputFieldHeight(height);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the reused trim sliders, destroys ordinary sliders and the line at each same
        /// index, then empties both lists.
        /// </summary>
        private void ClearOldData()
        {
            Debug.Log(string.Format("Clearing {0} Sliders ",wallDivisionSliders.Count));
            for (int i = 0; i < wallDivisionSliders.Count; i++)
            {
                if (wallDivisionSliders[i] == trimTopSlider)
                {
                    trimTopSlider.gameObject.SetActive(false);
                }
                else if (wallDivisionSliders[i] == trimBottomSlider)
                {
                    trimBottomSlider.gameObject.SetActive(false);
                }
                else
                {
                    Destroy(wallDivisionSliders[i].gameObject);
                }
                
                Destroy(wallDivisionLines[i].gameObject);
            }

            wallDivisionSliders.Clear();

            wallDivisionLines.Clear();
        }

        /// <summary>
        /// Drops the fitter to MinSize and restores PreferredSize after the frame ends, so the
        /// container recalculates its height after children change. Being async void, it returns to
        /// callers before the restore happens.
        /// </summary>
        private async void RefreshLayout()
        {
            SlidersContainer.verticalFit = ContentSizeFitter.FitMode.MinSize;
            await new WaitForEndOfFrame();
            SlidersContainer.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        /// <summary>
        /// Re-syncs each slider's input display and redraws its diagram line from the current
        /// slider value.
        /// </summary>
        public void RefreshUiMetrics()
        {
            for (int i = 0; i < wallDivisionSliders.Count; i++)
            {
                wallDivisionSliders[i].UpdateInputSystemUsed();
                
                wallDivisionLines[i].SetDivision(wallDivisionSliders[i].slider.value);
            }
        }

        public void OnTopTrimToggled()
        {
            // The flag flips before AddDivision so the add button limit already counts the new
            // trim.
            trimTop = !trimTop;

            if (trimTop)
            {
                // Example: trimHeight 0.1 starts the top trim at 0.9.
                AddDivision(1f - trimHeight, true, false);
                AnalyticsManager.instance.recordEvent("Top trim added");
            }
            else
            {
                // Takes the last slider, which is where the top trim is kept.
                RemoveDivision(wallDivisionSliders[wallDivisionSliders.Count - 1]);
                AnalyticsManager.instance.recordEvent("Top trim removed");
            }

            SetTopTrimUI(trimTop);
        }

        /// <summary>
        /// Selected shows the selected sprite tinted with the palette colour; otherwise the
        /// deselected sprite in white.
        /// </summary>
        public void SetTopTrimUI(bool isTopTrim)
        {
            if (isTopTrim)
            {
                TrimTopToggleImg.sprite = selectedSprite;
                TrimTopToggleImg.color = selectedColor;
            }
            else
            {
                TrimTopToggleImg.sprite = deselectedSprite;
                TrimTopToggleImg.color = Color.white;
            }
        }

        public void OnBottomTrimToggled()
        {
            // Mirrors the top trim: the bottom trim starts at trimHeight and is removed from index
            // 0.
            trimBottom = !trimBottom;

            if (trimBottom)
            {
                AddDivision(trimHeight, false, true);
                AnalyticsManager.instance.recordEvent("Bottom trim added");
            }
            else
            {
                RemoveDivision(wallDivisionSliders[0]);
                AnalyticsManager.instance.recordEvent("Bottom trim removed");
            }

            SetBottomTrimUI(trimBottom);
        }

        public void SetBottomTrimUI(bool isBottomTrim)
        {

            if (isBottomTrim)
            {
                TrimBottomToggleImg.sprite = selectedSprite;
                TrimBottomToggleImg.color = selectedColor;
            }
            else
            {
                TrimBottomToggleImg.sprite = deselectedSprite;
                TrimBottomToggleImg.color = Color.white;
            }
        }

        public int GetTrimCount()
        {
            // Number of trims currently on, from 0 to 2.
            int count = 0;
            if (trimTop)
            {
                count += 1;
            }
            if (trimBottom)
            {
                count += 1;
            }
            return count;
        }
    }
}
