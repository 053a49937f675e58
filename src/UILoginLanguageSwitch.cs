/*
 * Switches the I2 Localization language from a dropdown and stores the choice in PlayerPrefs under
 * the "LANGUAGE" key, saving at once. Two toggle overloads share isDropdownActive to keep the
 * panel and its up and down arrows in step. Choosing a language always closes the dropdown.
 */
using I2.Loc;
using UnityEngine;
using DORRATEC;

public class UILoginLanguageSwitch : MonoBehaviour
{
    public GameObject languageDropdown;
    public GameObject dropdownArrowDown;
    public GameObject dropdownArrowUp;
    bool isDropdownActive;

    public void OnLanguageSelect(string language)
    {
        LocalizationManager.CurrentLanguage = language;
        print(LocalizationManager.CurrentLanguage);
        PlayerPrefs.SetString("LANGUAGE", language);
        PlayerPrefs.Save();
        OnToggleDropdown(false);
    }

    public void OnToggleDropdown()
    {
        // Flips the shared flag, so clicking twice returns the dropdown to its starting state.
        isDropdownActive = !isDropdownActive;

        languageDropdown.SetActive(isDropdownActive);
        dropdownArrowDown.SetActive(!isDropdownActive);
        dropdownArrowUp.SetActive(isDropdownActive);
    }

    public void OnToggleDropdown(bool enable)
    {
        isDropdownActive = enable;

        languageDropdown.SetActive(isDropdownActive);
        dropdownArrowDown.SetActive(!isDropdownActive);
        dropdownArrowUp.SetActive(isDropdownActive);
    }
}
