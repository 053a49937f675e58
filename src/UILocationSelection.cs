/*
 * Drives three chained country, state and city pickers, each made of a text field plus a
 * toggle-opened dropdown of pooled item objects. Countries load from the remote data service.
 * Choosing a country, by typing its exact name or clicking a dropdown item, fetches that country's
 * states, and choosing a state fetches its cities, so the levels fill strictly in that order. Each
 * level keeps a full list, a filtered current list and a pool of item GameObjects that are hidden
 * and rebound rather than destroyed. When the spec selection manager names a project or masters
 * being edited, each fetch reselects the stored entry from editedProjectLocation, cascading down
 * to the city.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DORRATEC;
using TaltaTia.Remote.Types;
using UnityEngine.UI;
using TaltaTia.Remote;
using System.Threading.Tasks;
using System.Linq;

public class UILocationSelection : MonoBehaviour
{
    /// <summary>
    /// SetDropdownLocations moves every dropdown list and its toggle under this transform.
    /// </summary>
    public UnityEngine.Transform DropdownParent;
    public UISpecSelectionManager specSelectionManager;
    [Header("Country Info")]
    [Space(10)]
    public TMP_InputField countriesField;
    public Toggle countriesDropdownListToggle;
    public Transform countryDropdownListTransform;
    public Transform countryItemListTransform;
    public GameObject countryListItemPrefab;
    public ListItem selectedCountry = new ListItem();
    /// <summary>
    /// The full fetched list. Searches filter it into currentCountriesList, and countryItemList is
    /// the pool of spawned item objects in display order.
    /// </summary>
    List<ListItem> allCountriesList = new List<ListItem>();
    List<ListItem> currentCountriesList = new List<ListItem>();
    List<GameObject> countryItemList = new List<GameObject>();

    [Header("State/Province Info")]
    [Space(10)]
    public TMP_InputField statesField;
    public Toggle statesDropdownListToggle;
    public Transform stateDropdownListTransform;
    public Transform stateItemListTransform;
    public GameObject stateListItemPrefab;
    public ListItem selectedState = new ListItem();
    List<ListItem> allStatesList = new List<ListItem>();
    List<ListItem> currentStatesList = new List<ListItem>();
    List<GameObject> stateItemList = new List<GameObject>();

    [Header("City Info")]
    [Space(10)]
    public TMP_InputField citiesField;
    public Toggle citiesDropdownListToggle;
    public Transform cityDropdownListTransform;
    public Transform cityItemListTransform;
    public GameObject cityListItemPrefab;
    public GameObject cityLoadingIcon;
    public ListItem selectedCity = new ListItem();
    List<ListItem> allCitiesList = new List<ListItem>();
    List<ListItem> currentCitiesList = new List<ListItem>();
    List<GameObject> cityItemList = new List<GameObject>();

    /// <summary>
    /// Location of the project being edited. Its names are replayed through the OnEndEdit methods
    /// after each fetch, and its province and city entries are checked for null before use.
    /// </summary>
    public LocationContainer editedProjectLocation = new LocationContainer();

    /// <summary>
    /// Upper bound on city items shown at once. With cityCap 50 and 300 cities, only the first 50
    /// appear. A value of zero or below shows none.
    /// </summary>
    public int cityCap;
    /// <summary>
    /// Uses the one-argument SetParent, which keeps world position, so the lists and toggles change
    /// parent without moving on screen.
    /// </summary>
    public void SetDropdownLocations()
    {
        countryDropdownListTransform.SetParent(DropdownParent);
        stateDropdownListTransform.SetParent(DropdownParent);
        cityDropdownListTransform.SetParent(DropdownParent);

        countriesDropdownListToggle.transform.SetParent(DropdownParent);
        statesDropdownListToggle.transform.SetParent(DropdownParent);
        citiesDropdownListToggle.transform.SetParent(DropdownParent);
    }

    public void CloseAllDropdowns()
    {
        if( countriesDropdownListToggle.isOn )
        {
            countriesDropdownListToggle.isOn = false;
        }

        if( statesDropdownListToggle.isOn )
        {
            statesDropdownListToggle.isOn = false;
        }

        if( citiesDropdownListToggle.isOn )
        {
            citiesDropdownListToggle.isOn = false;
        }
    }

    /// <summary>
    /// Called by the search methods so that opening one dropdown closes the other two. The excluded
    /// toggle keeps whatever state it has.
    /// </summary>
    public void CloseAllDropdownsExcept(Toggle excludeToggle)
    {
        if( countriesDropdownListToggle.isOn && countriesDropdownListToggle != excludeToggle )
        {
            countriesDropdownListToggle.isOn = false;
        }

        if( statesDropdownListToggle.isOn && statesDropdownListToggle != excludeToggle )
        {
            statesDropdownListToggle.isOn = false;
        }

        if( citiesDropdownListToggle.isOn && citiesDropdownListToggle != excludeToggle )
        {
            citiesDropdownListToggle.isOn = false;
        }
    }

    /// <summary>
    /// Being async void, callers cannot await it, and they never see an exception from the service
    /// call. It rebuilds both country lists from the response, hides the pool and shows every
    /// country.
    /// </summary>
    public async void GetAllCountries()
    {
        ListItem[] getCountriesResponse = await UIManager.Instance.remoteDataService.GetCountriesListAsync();

        allCountriesList = new List<ListItem>(getCountriesResponse.ToList());
        currentCountriesList = new List<ListItem>(allCountriesList);

        CleanCountryList();
        AddCountryList(currentCountriesList);

        if(specSelectionManager != null )
        {
            if( !string.IsNullOrEmpty( specSelectionManager.projectToEdit ) || !string.IsNullOrEmpty( specSelectionManager.mastersToEdit ) )
            {
                // This must run after allCountriesList is filled, because OnEndEditCountry matches
                // the name against it. A match there starts the states fetch, which continues the
                // cascade.
                OnEndEditCountry( editedProjectLocation.country?.value );
            }
        }
    }

    /// <summary>
    /// Closes the country dropdown, then fetches states for selectedCountry's id. Both callers set
    /// selectedCountry before calling.
    /// </summary>
    public async void GetAllStates()
    {
        countriesDropdownListToggle.isOn = false;

        ListItem[] getStatesResponse = await UIManager.Instance.remoteDataService.GetStatesListAsync(selectedCountry.id.ToString());

        allStatesList = new List<ListItem>(getStatesResponse.ToList());
        currentStatesList = new List<ListItem>(allStatesList);

        CleanStateList();
        AddStateList(currentStatesList);

        if(specSelectionManager != null )
        {
            if( !string.IsNullOrEmpty( specSelectionManager.projectToEdit ) || !string.IsNullOrEmpty( specSelectionManager.mastersToEdit ) )
            {
                // Reselects the stored province only if one exists. OnEndEditState then fetches
                // the cities.
                if( editedProjectLocation.province != null )
                {
                    OnEndEditState( editedProjectLocation.province.value );
                }
            }
        }
    }

    /// <summary>
    /// Wraps GetAllCitiesAsync so the loading icon is shown for the whole city fetch and hidden
    /// after it completes.
    /// </summary>
    public async void GetAllCities()
    {
        statesDropdownListToggle.isOn = false;

        cityLoadingIcon.SetActive(true);
        await GetAllCitiesAsync();
        cityLoadingIcon.SetActive(false);
    }

    /// <summary>
    /// Awaitable city fetch for selectedState's id. It refills the lists and pool, with the display
    /// capped by cityCap, reselects the stored city when editing, and returns true once done. No
    /// path returns false.
    /// </summary>
    public async Task<bool> GetAllCitiesAsync()
    {
        ListItem[] getCitiesResponse = await UIManager.Instance.remoteDataService.GetCitiesListAsync(selectedState.id.ToString());

        allCitiesList = new List<ListItem>(getCitiesResponse.ToList());
        currentCitiesList = new List<ListItem>(allCitiesList);

        CleanCityList();
        AddCityList(currentCitiesList);

        if(specSelectionManager != null )
        {
            if( !string.IsNullOrEmpty( specSelectionManager.projectToEdit ) || !string.IsNullOrEmpty( specSelectionManager.mastersToEdit ) )
            {
                if( editedProjectLocation.city != null )
                {
                    OnEndEditCity( editedProjectLocation.city.value );
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Grows the pool only when the list is longer than it. For example, with 3 pooled items and i
    /// = 3, Count &lt; 4, so a fourth item is instantiated. Existing items are reused and rebound,
    /// so callers hide the pool first with CleanCountryList; otherwise leftovers from a longer
    /// earlier list would stay visible.
    /// </summary>
    private void AddCountryList(List<ListItem> list)
    {
        for( int i = 0; i < list.Count; i++ )
        {
            if( countryItemList.Count < i + 1 )
            {
                countryItemList.Add(Instantiate(countryListItemPrefab, countryItemListTransform));
            }

            // Each item receives its ListItem, its display text and a reference back to this
            // component through locationSelection.
            UIRegistrationListItem countryListItem = countryItemList[i].GetComponent<UIRegistrationListItem>();
            countryListItem.listItem = list[i];
            countryListItem.listItemName.text = list[i].value;
            countryListItem.locationSelection = this;
            countryItemList[i].SetActive(true);
        }
    }

    /// <summary>
    /// Same pooling as AddCountryList, using the state pool, prefab and container.
    /// </summary>
    private void AddStateList(List<ListItem> list)
    {
        for( int i = 0; i < list.Count; i++ )
        {
            if( stateItemList.Count < i + 1 )
            {
                stateItemList.Add(Instantiate(stateListItemPrefab, stateItemListTransform));
            }

            UIRegistrationListItem stateListItem = stateItemList[i].GetComponent<UIRegistrationListItem>();
            stateListItem.listItem = list[i];
            stateListItem.listItemName.text = list[i].value;
            stateListItem.locationSelection = this;
            stateItemList[i].SetActive(true);
        }

    }

    /// <summary>
    /// Same pooling, but shows at most cityCap entries. With 120 cities and cityCap 100, i runs 0
    /// to 99, so the pool never grows past 100.
    /// </summary>
    private void AddCityList(List<ListItem> list)
    {
        int listCount = list.Count;

        if( list.Count > cityCap )
        {
            listCount = cityCap;
        }

        for( int i = 0; i < listCount; i++ )
        {
            if( cityItemList.Count < i + 1 )
            {
                cityItemList.Add(Instantiate(cityListItemPrefab, cityItemListTransform));
            }

            UIRegistrationListItem cityListItem = cityItemList[i].GetComponent<UIRegistrationListItem>();
            cityListItem.listItemName.text = list[i].value;
            cityListItem.listItem = list[i];
            cityListItem.locationSelection = this;
            cityItemList[i].SetActive(true);
        }
    }

    /// <summary>
    /// Hides every pooled item without destroying it, so the Add methods can reuse the objects.
    /// </summary>
    private void CleanCountryList()
    {
        foreach( GameObject item in countryItemList )
        {
            item.SetActive(false);
        }
    }

    private void CleanStateList()
    {
        foreach( GameObject item in stateItemList )
        {
            item.SetActive(false);
        }
    }

    private void CleanCityList()
    {
        foreach( GameObject item in cityItemList )
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Filters countries by a case-insensitive prefix: "can" keeps entries whose lowercased value
    /// starts with "can". Empty input restores the full list and returns without opening the
    /// dropdown. Otherwise the country dropdown opens and the other two close.
    /// </summary>
    public void SearchCountries(string name)
    {
        if( string.IsNullOrEmpty(name ) )
        {
            // currentCountriesList is always a list separate from allCountriesList, either a copy
            // or a FindAll result, so this Clear never empties the full list.
            currentCountriesList.Clear();
            currentCountriesList = new List<ListItem>(allCountriesList);
            CleanCountryList();
            AddCountryList(currentCountriesList);

            return;
        }

        currentCountriesList.Clear();
        name = name.ToLower();
        currentCountriesList = allCountriesList.FindAll(x => x.value.ToLower().StartsWith(name));
        CleanCountryList();
        AddCountryList(currentCountriesList);

        countriesDropdownListToggle.isOn = true;
        CloseAllDropdownsExcept(countriesDropdownListToggle);
    }

    /// <summary>
    /// Same prefix filtering as SearchCountries, over the state lists and dropdown.
    /// </summary>
    public void SearchStates(string name)
    {
        if( string.IsNullOrEmpty(name) )
        {
            currentStatesList.Clear();
            currentStatesList = new List<ListItem>(allStatesList);
            CleanStateList();
            AddStateList(currentStatesList);

            return;
        }

        currentStatesList.Clear();
        name = name.ToLower();
        currentStatesList = allStatesList.FindAll(x => x.value.ToLower().StartsWith(name));
        CleanStateList();
        AddStateList(currentStatesList);

        statesDropdownListToggle.isOn = true;
        CloseAllDropdownsExcept(statesDropdownListToggle);
    }

    /// <summary>
    /// Unlike the other searches, this opens its dropdown even for empty input. It filters the
    /// already loaded cities without fetching again. With no await it runs synchronously, so the
    /// loading icon is shown and hidden within one call.
    /// </summary>
    public async void SearchCities(string name)
    {
        citiesDropdownListToggle.isOn = true;
        CloseAllDropdownsExcept(citiesDropdownListToggle);

        cityLoadingIcon.SetActive(true);

        if( string.IsNullOrEmpty(name) )
        {
            currentCitiesList.Clear();
            currentCitiesList = new List<ListItem>(allCitiesList);
        }
        else
        {
            currentCitiesList.Clear();
            name = name.ToLower();
            currentCitiesList = allCitiesList.FindAll(x => x.value.ToLower().StartsWith(name));
        }

        Debug.Log("set city list");
        CleanCityList();
        // The filtered list is still capped by cityCap, so a prefix search can reach cities that
        // lie beyond the first cityCap entries of the full list.
        AddCityList(currentCitiesList);

        cityLoadingIcon.SetActive(false);
    }

    /// <summary>
    /// Selects the country whose value equals the typed name ignoring case, so "canada" matches
    /// "Canada". Every call clears the state and city text and selections. A match rewrites the
    /// field with the stored value, enables the state controls, locks the city controls and fetches
    /// states. No match locks both lower levels.
    /// </summary>
    public void OnEndEditCountry(string name)
    {
        name = name.ToLower();
        selectedCountry = allCountriesList.Find(x => x.value.ToLower().Equals(name));        

        statesField.text = "";
        citiesField.text = "";

        selectedState = null;
        selectedCity = null;

        if( selectedCountry != null )
        {
            countriesField.text = selectedCountry.value;
            countriesDropdownListToggle.isOn = false;
            statesField.interactable = true;
            statesDropdownListToggle.interactable = true;

            citiesField.interactable = false;
            citiesDropdownListToggle.isOn = false;
            citiesDropdownListToggle.interactable = false;

            GetAllStates();
        }
        else
        {
            selectedCountry = null;
            statesField.interactable = false;
            statesDropdownListToggle.isOn = false;
            statesDropdownListToggle.interactable = false;
            citiesField.interactable = false;
            citiesDropdownListToggle.isOn = false;
            citiesDropdownListToggle.interactable = false;
        }
    }

    /// <summary>
    /// Same exact-name match against the loaded states. It always clears the city text and
    /// selection. A match enables the city controls and fetches cities; no match locks them. The
    /// country selection is left unchanged.
    /// </summary>
    public void OnEndEditState(string name)
    {
        name = name.ToLower();
        selectedState = allStatesList.Find(x => x.value.ToLower().Equals(name));

        citiesField.text = "";

        selectedCity = null;

        if( selectedState != null )
        {
            statesField.text = selectedState.value;
            statesDropdownListToggle.isOn = false;
            citiesField.interactable = true;
            citiesDropdownListToggle.interactable = true;

            GetAllCities();
        }
        else
        {
            citiesField.interactable = false;
            citiesDropdownListToggle.isOn = false;
            citiesDropdownListToggle.interactable = false;
        }
    }

    /// <summary>
    /// Selects a city by exact case-insensitive name and closes every dropdown on a match. With no
    /// match, selectedCity becomes null but the typed text stays, so ValidateCitySelection then
    /// fails.
    /// </summary>
    public void OnEndEditCity(string name)
    {
        name = name.ToLower();
        selectedCity = allCitiesList.Find(x => x.value.ToLower().Equals(name));

        if( selectedCity != null )
        {
            citiesField.text = selectedCity.value;
            CloseAllDropdowns();
        }
    }

    /// <summary>
    /// Like OnEndEditCountry, this clears the state and city fields.
    /// </summary>
    public void OnCountryDropdownSelect(ListItem listItem)
    {
        // Takes the clicked item directly instead of matching by name, so there is no lookup to
        // miss. The remaining steps mirror the matching branch of OnEndEditCountry.
        selectedCountry = listItem;
        statesField.text = "";
        citiesField.text = "";
        selectedState = null;
        selectedCity = null;
        countriesField.text = selectedCountry.value;
        countriesDropdownListToggle.isOn = false;
        statesField.interactable = true;
        statesDropdownListToggle.interactable = true;
        citiesField.interactable = false;
        citiesDropdownListToggle.isOn = false;
        citiesDropdownListToggle.interactable = false;
        GetAllStates();
    }

    /// <summary>
    /// Unlike OnEndEditState, this neither clears the city text nor nulls selectedCity.
    /// GetAllCities then replaces the city lists.
    /// </summary>
    public void OnStateDropdownSelect(ListItem listItem)
    {
        selectedState = listItem;
        statesField.text = selectedState.value;
        statesDropdownListToggle.isOn = false;
        citiesField.interactable = true;
        citiesDropdownListToggle.interactable = true;
        GetAllCities();
    }

    /// <summary>
    /// Sets the chosen city and closes all three dropdowns directly.
    /// </summary>
    public void OnCityDropdownSelect(ListItem listItem)
    {
        selectedCity = listItem;
        citiesField.text = selectedCity.value;
        countriesDropdownListToggle.isOn = false;
        statesDropdownListToggle.isOn = false;
        citiesDropdownListToggle.isOn = false;
    }

    /// <summary>
    /// Empties all three fields, then passes the empty country text through OnEndEditCountry. That
    /// call resets the selections and locks the lower controls when no country matches.
    /// </summary>
    public void ClearAllLocations()
    {
        countriesField.text = "";
        statesField.text = "";
        citiesField.text = "";

        OnEndEditCountry(countriesField.text);
    }

    /// <summary>
    /// Valid only when the field has text and a country object is selected. Otherwise the
    /// UINewProjectRequiredField component on the field's GameObject is asked to show its error, so
    /// that component must be present.
    /// </summary>
    public bool ValidateCountrySelection()
    {
        bool isValid = !string.IsNullOrEmpty(countriesField.text) && selectedCountry != null;

        if( !isValid )
        {
            countriesField.GetComponent<UINewProjectRequiredField>().ShowError();
        }

        return isValid;
    }

    /// <summary>
    /// Same rule as ValidateCountrySelection, applied to the state field and selectedState.
    /// </summary>
    public bool ValidateStateSelection()
    {
        bool isValid = !string.IsNullOrEmpty(statesField.text) && selectedState != null;

        if( !isValid )
        {
            statesField.GetComponent<UINewProjectRequiredField>().ShowError();
        }

        return isValid;
    }

    /// <summary>
    /// Same rule as ValidateCountrySelection, applied to the city field and selectedCity.
    /// </summary>
    public bool ValidateCitySelection()
    {
        bool isValid = !string.IsNullOrEmpty(citiesField.text) && selectedCity != null;

        if( !isValid )
        {
            citiesField.GetComponent<UINewProjectRequiredField>().ShowError();
        }

        return isValid;
    }
}
