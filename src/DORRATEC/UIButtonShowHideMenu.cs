/*
 * Wraps the left-menu toggle button. Awake caches the Button on the same GameObject, Enable sets
 * its interactable state, and the two arrow methods swap the icon's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC
{
    public class UIButtonShowHideMenu : MonoBehaviour
    {
        public Sprite leftArrow;
        public Sprite rightArrow;

        private Button button;
        public Image arrowIcon;

        private void Awake()
        {
            button = GetComponent<Button>();
        }

        public void Enable(bool isEnabled)
        {
            button.interactable = isEnabled;
        }

        public void ShowLeftArrow()
        {
            arrowIcon.sprite = leftArrow;
        }

        public void ShowRightArrow()
        {
            arrowIcon.sprite = rightArrow;
        }

    }
}
