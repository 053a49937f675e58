/*
 * Drives a small panel for entering a spec ID. Enabling the panel focuses the input field and
 * wires the load and reset buttons; disabling it clears the field and removes the buttons' runtime
 * listeners. Load reads the ID from a separate Text element rather than from the input field, logs
 * it, logs the parsed number when the text parses as a long, and then empties that text. Reset
 * hands off to the assigned spec builder. Toggle and Show switch the GameObject's active state,
 * which is what raises the enable and disable handlers.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DORRATEC
{
    public class LoadSpecPanelController : MonoBehaviour
    {
        public Button SpecLoadButton;
        public Button SpecResetButton;

        public InputField specIdInputField;
        public Text SpecIdText;

        #region MonoBehaviour Methods
        void OnEnable()
        {
            // focus on the inputfield so the user doesn't have to click input field to start typing
            specIdInputField.ActivateInputField();
            specIdInputField.Select();

            if (SpecLoadButton != null)
                SpecLoadButton.onClick.AddListener(onSpecLoadButtonClicked);

            if(SpecResetButton != null)
                SpecResetButton.onClick.AddListener(onSpecResetButtonClicked);
        }

        /// <summary>
        /// Pairs with OnEnable: RemoveAllListeners drops the listeners added there, so re-enabling
        /// adds them back without a click firing twice. It also drops any other listener added to
        /// these buttons in code.
        /// </summary>
        void OnDisable()
        {
            specIdInputField.text = string.Empty;

            if (SpecLoadButton != null)
                SpecLoadButton.onClick.RemoveAllListeners();

            if (SpecResetButton != null)
                SpecResetButton.onClick.RemoveAllListeners();
        }

        #endregion MonoBehaviour Methods
        
        public void Toggle()
        {
            // The test uses activeInHierarchy, so while a parent is inactive the panel counts as
            // hidden and the call requests SetActive(true).
            gameObject.SetActive(!gameObject.activeInHierarchy);
        }

        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        public SpecBuilder specBuilder;

        #region Button Methods

        private void onSpecResetButtonClicked()
        {
            specBuilder.ClearSpec();
        }

        private void onSpecLoadButtonClicked()
        {
            if(SpecIdText == null)
            {
                return;
            }

            var speccode = SpecIdText.text;
            Debug.Log("SpecLoadButtonClicked: " + speccode);
            if (!string.IsNullOrWhiteSpace(speccode) )
            {
                long specId;
                // The text is read again rather than reusing speccode. "123" logs "loading spec
                // 123"; "12a", or a number outside the long range, fails the parse and logs
                // nothing more.
                if (long.TryParse(SpecIdText.text, out specId))
                {
                    Debug.Log("SpecLoadButtonClicked: loading spec " + specId);
                }
            }
            // Cleared in every case that gets this far, including blank input and a failed parse.
            SpecIdText.text = string.Empty;
        }
        #endregion
    }
}
