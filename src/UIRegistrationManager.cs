/*
 * Collects company details for a sign-up step. Text inputs are cached when editing ends, and the
 * company-type dropdown is filled from a remote list. ConfirmInformation validates everything
 * before handing it to UILoginManager and sliding the form to the role page. Field errors are
 * shown through UILoginRequiredField components, while country, state and city checks are
 * delegated to UILocationSelection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TaltaTia.Remote.Types;

public class UIRegistrationManager : MonoBehaviour
{
    public UILoginManager uiLoginManager;
    public UIRegistrationIndexController indexController;
    
    //loaciton details
    [Space(10)]
    public UILocationSelection locationInfo;
    
    //company info
    [Header("Company Info")]
    [Space(10)]
    public TMP_InputField companyNameField;
    public UILoginRequiredField companyNameRequiredField;
    /// <summary>
    /// Validation reads these cached strings, not the input fields' live text.
    /// </summary>
    private string companyName;

    [Space(5)]
    public TMP_InputField companyAddressField;
    public UILoginRequiredField companyAddressRequiredField;
    private string companyAddress;

    [Space(5)]
    public TMP_InputField companyPostcodeField;
    public UILoginRequiredField copmanyPostcodeRequiredField;
    private string companyPostcode;

    [Space(5)]
    public TMP_Dropdown companyTypesDropdown;
    private List<ListItem> companyTypesList = new List<ListItem>();
    private List<string> companyTypeNamesList = new List<string>();

    private ListItem companyType = new ListItem();

    //role info
    [Header("Role Info")]
    [Space(10)]
    public ToggleGroup roleToggleGroup;
    private string jobTitle;

    public void OnEndEditCompanyName(string name)
    {
        companyName = name;
    }

    public void OnEndEditCompanyAddress(string name)
    {
        companyAddress = name;
    }

    public void OnEndEditCompanyPostcode(string name)
    {
        companyPostcode = name;
    }

    /// <summary>
    /// When offline, this returns before clearing anything, so any earlier dropdown options remain.
    /// </summary>
    public async void GetCompanyTypes()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected)
            return;

        companyTypesList.Clear();
        companyTypeNamesList.Clear();

        // The fetched array replaces the list outright rather than being appended to the cleared
        // list.
        ListItem[] listBuf = await uiLoginManager.remoteDataService.GetFirmTypeListAsync();
        companyTypesList = listBuf.ToList<ListItem>();

        // A blank first option stands for "no type chosen", which shifts every fetched type's
        // dropdown index up by one.
        companyTypeNamesList.Add("");
        foreach (ListItem companyType in companyTypesList)
            companyTypeNamesList.Add(companyType.value);

        companyTypesDropdown.ClearOptions();
        companyTypesDropdown.AddOptions(companyTypeNamesList);
    }

    public void SetCompanyType(int i)
    {
        // Option 0 is the blank entry, so the type is cleared and an error is shown. Otherwise
        // option i maps to companyTypesList[i - 1]; for example, option 3 picks the third fetched
        // type at index 2.
        if (i < 1)
        {
            companyTypesDropdown.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            companyType = null;
        }
        else
        {
            companyType = companyTypesList[i - 1];
            AnalyticsManager.instance.recordEvent("Step 2 - Organization type");
            companyTypesDropdown.gameObject.GetComponent<UILoginRequiredField>().ClearError();
        }
    }

    public void ConfirmInformation()
    {
        StartCoroutine(I_ConfirmInformation());
    }

    private IEnumerator I_ConfirmInformation() 
    {
        locationInfo.CloseAllDropdowns();
        // Waits 0.2 s after closing the location dropdowns before validating.
        yield return new WaitForSeconds(0.2f);
        
        // A type with id 0 is also rejected. Because || stops at the first true condition, the
        // location validators run only when every earlier check passes.
        if (string.IsNullOrEmpty(companyName) || string.IsNullOrEmpty(companyAddress) || string.IsNullOrEmpty(companyPostcode) || companyType == null || companyType.id == 0 || !locationInfo.ValidateCountrySelection() || !locationInfo.ValidateStateSelection() || !locationInfo.ValidateCitySelection())
        {
            if (string.IsNullOrEmpty(companyName))
                companyNameRequiredField.ShowError();

            if (string.IsNullOrEmpty(companyAddress))
                companyAddressRequiredField.ShowError();

            if (string.IsNullOrEmpty(companyPostcode))
                copmanyPostcodeRequiredField.ShowError();

            if (companyType == null || companyType.id == 0)
                companyTypesDropdown.gameObject.GetComponent<UILoginRequiredField>().ShowError();
        } 
        else
        {
            // The location selections are read from locationInfo at this moment, not cached
            // earlier.
            uiLoginManager.SetCompanyInfo(companyName, companyAddress, companyPostcode, locationInfo.selectedCountry, locationInfo.selectedState, locationInfo.selectedCity, companyType);
            indexController.NextPage();
            AnalyticsManager.instance.recordEvent("Sign Up - Step 3");
        }
    }

    public void SetJobTitle(string title)
    {
        jobTitle = title;
    }

    public void ClearFields()
    {
        // Both the visible field and the cached value are cleared, since validation reads only the
        // cached strings.
        companyNameField.text = companyName = "";
        companyAddressField.text = companyAddress = "";
        companyPostcodeField.text = companyPostcode = "";
        locationInfo.ClearAllLocations();
        // Resets the dropdown to the blank first option.
        companyTypesDropdown.value = 0;
    }
}
