/*
 * Builds a two-column panel of attribute option controls for a product series, then narrows the
 * matching products as the user toggles answers. DisplayProductOptions stores the series, its
 * attributes and the candidate products in fields, creates one option controller per attribute
 * that has displayable values, can preselect a product's answers, and then calls ValidateDisplay.
 * ValidateDisplay asks GetProductsBasedOnOptionsSelected for matches. That method sends the
 * selected toggles through MatchProduct to the remote data service and enables only the toggles
 * the response still allows. Depending on how many products match and how many non-option
 * attributes are answered, ValidateDisplay updates the shared product search result display, its
 * select-product prompt and the reset button. The validating and matching methods read the fields
 * set by DisplayProductOptions, so it has to run first.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TaltaTia.Remote.Types;
using DORRATEC;

/// <summary>
/// Attach to a GameObject that also has a Button component; Awake fetches it and
/// DisplayProductOptions sets whether it is interactable.
/// </summary>
public class UISearchResultOptionsManager: MonoBehaviour
{
    /// <summary>
    /// Option controllers go alternately into these two columns. Each column needs a
    /// VerticalLayoutGroup, which DisplayProductOptions switches off and HackyDisplayFix switches
    /// back on.
    /// </summary>
    public Transform containerColumn1;
    public Transform containerColumn2;
    /// <summary>
    /// Optional outer layout; when null, none of the three layout groups is toggled while the
    /// options are rebuilt.
    /// </summary>
    public HorizontalLayoutGroup content;
    public Button ResetOptionsBtn;
    /// <summary>
    /// Shown while a match request runs and hidden afterwards. When a product is added to the
    /// drawing, it is switched on and left shown here.
    /// </summary>
    public GameObject loadingPanel;

    /// <summary>
    /// Must carry a UIOptionController component, because DisplayProductOptions reads it right
    /// after instantiating.
    /// </summary>
    public GameObject OptionPrefab;

    Button button;

    /// <summary>
    /// Controllers currently on screen. ClearOldOptions empties this list before each rebuild, and
    /// most methods walk it together with each controller's Answers.
    /// </summary>
    List<UIOptionController> options = new List<UIOptionController>();

    /// <summary>
    /// Candidate products of the shown series. GetProductsBasedOnOptionsSelected returns them
    /// unchanged when it can't make a request. ValidateDisplay reads their Length, so they must be
    /// set by DisplayProductOptions first.
    /// </summary>
    ProductResult[] products = null;
    SeriesResult series;
    SeriesAttributeData[] seriesAttributes;

    /// <summary>
    /// Its token goes to every MatchProductAsync call made in MatchProduct.
    /// </summary>
    CancellationTokenSource cts = new CancellationTokenSource();

    public UIOptionController[] Options
    {
        // ToArray hands out a new array, so callers can't add to or remove from the internal list.
        get { return options.ToArray(); }
    }

    void Awake()
    {
        // Cached because DisplayProductOptions sets its interactable state on every call.
        button = GetComponent<Button>();
    }

    public async void DisplayProductOptions(SeriesAttributeData[] attributeOptions, SeriesResult series, ProductResult[] products, ProductResult productToDisplay)
    {
        // With no connection the method returns before clearing anything, so the previous options
        // stay on screen.
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected)
            return;

        this.series = series;
        ClearOldOptions();

        if (content != null)
        {
            // The layout groups stay off while controllers are added; HackyDisplayFix turns them
            // back on two frames later.
            content.enabled = false;
            containerColumn1.GetComponent<VerticalLayoutGroup>().enabled = false;
            containerColumn2.GetComponent<VerticalLayoutGroup>().enabled = false;
        }

        seriesAttributes = attributeOptions;
        this.products = products;

        // With no attributes there is nothing to pick, so the component's button is disabled and
        // only validation runs.
        if (attributeOptions.Length == 0)
        {
            button.interactable = false;
            ValidateDisplay();
            return;
        }
        button.interactable = true;

        Transform container;
        int validOptions = 0;

        for (int i = 0; i < attributeOptions.Length; i++)
        {
            // Attributes whose values are all unavailable or null give an empty array and get no
            // controller.
            SeriesAttributeDataOptions[] values = GetDisplayableValues(seriesAttributes[i]);
            if (values.Length == 0)
            {
                Debug.Log("Attribute " + seriesAttributes[i].name + " does not have active options.");
                continue;
            }

            // Columns alternate by the count of created controllers, not by attribute index.
            // Example: for attributes A, B and C where A has no displayable values, B goes to
            // column 1 and C to column 2.
            if (validOptions % 2 == 0)
            {
                container = containerColumn1;
            }
            else
            {
                container = containerColumn2;
            }

            UIOptionController option = Instantiate(OptionPrefab, container).GetComponent<UIOptionController>();
            option.Init(seriesAttributes[i].name, seriesAttributes[i].id, seriesAttributes[i].key, values, seriesAttributes[i].isOption);
            options.Add(option);

            validOptions++;
        }

        // SetSelection already ends with ValidateDisplay, so with a product to show, validation
        // runs there and again below.
        if(productToDisplay != null)
        {
            SetSelection(productToDisplay.GetAttributeData());
            Debug.Log("<color=#1163E5>Set Product: </color>" + JsonConvert.SerializeObject(productToDisplay, Formatting.Indented));
        }

        ValidateDisplay();
        StartCoroutine(HackyDisplayFix());
    }

    /// <summary>
    /// Waits for the end of two frames, then re-enables the layout groups disabled in
    /// DisplayProductOptions. If content is null, they were never disabled and nothing changes.
    /// </summary>
    IEnumerator HackyDisplayFix()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (content != null)
        {
            content.enabled = true;
            containerColumn1.GetComponent<VerticalLayoutGroup>().enabled = true;
            containerColumn2.GetComponent<VerticalLayoutGroup>().enabled = true;
        }

    }

    /// <summary>
    /// Destroy takes effect later in the frame, but clearing the list right away means no later
    /// method sees the old controllers.
    /// </summary>
    void ClearOldOptions()
    {
        for (int i = 0; i < options.Count; i++)
        {
            Destroy(options[i].gameObject);
        }
        options.Clear();
    }

    /// <summary>
    /// First clears every IsOption answer. Then it turns on each answer whose optionId equals the
    /// optionId of a product attribute with the same attribute id. Non-option answers are not
    /// cleared first. All changes bypass toggle notifications, so the single ValidateDisplay at the
    /// end does the update.
    /// </summary>
    void SetSelection(ProductAttributeData[] productAttributes)
    {
        for (int i = 0; i < options.Count; ++i)
        {
            for (int j = 0; j < options[i].Answers.Length; ++j)
                if (options[i].Answers[j].IsOption)
                    options[i].Answers[j].SetToggleWithoutNotify(false);

            for (int l = 0; l < productAttributes.Length; ++l)
            {
                if (productAttributes[l].id == options[i].attributeId)
                {
                    for (int k = 0; k < options[i].Answers.Length; ++k)
                        if (options[i].Answers[k].optionId == productAttributes[l].optionId)
                            options[i].Answers[k].SetToggleWithoutNotify(true);
                }
            }
        }

        ValidateDisplay();
    }

    /// <summary>
    /// Turns off every answer that is on, without notifications, and revalidates once;
    /// ValidateDisplay then sets the reset button from what remains.
    /// </summary>
    public void ResetSelection()
    {
        Debug.Log("resetting all selection");
        for (int i = 0; i < options.Count; ++i)
        {
            for (int j = options[i].Answers.Length - 1; j > -1; --j)
                if (options[i].Answers[j].isOn)
                    options[i].Answers[j].SetToggleWithoutNotify(false);
        }

        ValidateDisplay();
    }

    /// <summary>
    /// Declared async void, so callers can't await it, and it returns at once when offline. Passing
    /// updateAsset as true lets a completed selection add the product to the drawing when the
    /// display has a productToReplace.
    /// </summary>
    public async void ValidateDisplay(bool updateAsset = false)
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected)
            return;


        // A non-configurator series with exactly one candidate product makes no match request. The
        // reset button is disabled, the display is cleared with UpdateProductDisplay(null) and the
        // prompt is hidden.
        if (products.Length == 1 && !series.isConfigurator)
        {
            ResetOptionsBtn.interactable = false;
            Debug.Log("set reset button to be false - 1 product");

			DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.UpdateProductDisplay(null);
			DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.ShowSelectProductPrompt(false);
            return;
        }    

        // The default arguments count toggles that are on plus every IsOption toggle, on or off.
        // So the reset button stays interactive whenever any IsOption toggle exists.
        UIAttributeToggle[] attributeToggles = GetAttributetogglesThatAreOn();
        Debug.Log($"Validating display with {attributeToggles.Length} answers selected");
        if (attributeToggles.Length == 0)
        {
            ResetOptionsBtn.interactable = false;
			Debug.Log("set reset button to be false");
        }
        else
        {
            ResetOptionsBtn.interactable = true;
			Debug.Log("set reset button to be true");
        }

		// Sends only the toggles that are on; a null product list is treated as zero matches.
		ProductResult[] validProducts = await GetProductsBasedOnOptionsSelected(false);
        if (validProducts == null)
            validProducts = new ProductResult[0];
        Debug.Log($"{validProducts.Length} products found that match the selection!");

		// With one match, the product is shown and the prompt hidden. With several, the display is
		// cleared and the prompt hidden only if every interactive non-option attribute has an
		// answer. With none, the display is cleared and the prompt shown.
		if (validProducts.Length == 1)
        {
            DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.UpdateProductDisplay(validProducts);
            // Adding to the drawing needs both the updateAsset flag and an existing
            // productToReplace on the display.
            if (updateAsset && DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productToReplace != null)
            {
                loadingPanel.SetActive(true);
                DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.AddProductToDrawing();
            }
            
			DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.ShowSelectProductPrompt(false);
        }
        else if(validProducts.Length > 1)
        {
            DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.UpdateProductDisplay(null);

            // Compares the count of interactive non-option attributes with the count of selected
            // non-option toggles. Example: 3 such attributes and 3 selected toggles hides the
            // prompt; 2 selected shows it.
            int notOptions = GetNumberOfNotOptionAttributes();
            int selectedNotOptions = GetAttributetogglesThatAreOn(false, true).Length;

            if (notOptions == selectedNotOptions)
            {
                if (updateAsset && DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productToReplace != null)
                {
                    loadingPanel.SetActive(true);
                    DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.AddProductToDrawing();
                }
                DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.ShowSelectProductPrompt(false);
            }
            else
            {
				Debug.LogWarning($"<color=orange>{validProducts.Length} valid products found</color>");
                DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.ShowSelectProductPrompt(true);
            }
        }
        else
        {
            DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.UpdateProductDisplay(null);
            DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.ShowSelectProductPrompt(true);
        }
    }

    /// <summary>
    /// Checks the provided Attributes and Values and returns the MatchProduct call result
    /// !NOTE: SeriesAttributeData IS BEING USED TO PASS THE ATTRIBUTE OPTIONS SO MATCH PRODUCT HAS TO HANDLE WITH THEM DIFFERENTLY!
    /// </summary>
    async Task<MatchProductResult> MatchProduct(UIAttributeToggle[] attributeToggles, bool createNewProduct)
    {
		// The attribute list comes from the series itself, so attributes that have no controller
		// on screen still go into the query.
		SeriesAttributeData[] allAttributes = series.SeriesAttributesData();
		List<UIAttributeToggle> attributeTogglesList = new List<UIAttributeToggle>(attributeToggles);
		List<SeriesAttributeData> queryAttributes = new List<SeriesAttributeData>();

		//validate current series matches the original
		if (series.isConfigurator && series.draft)
		{
			// A draft configurator is matched only if its parent series can be fetched and
			// AttributesMatch finds both attribute lists identical. Otherwise null is returned,
			// and GetProductsBasedOnOptionsSelected falls back to the stored products.
			SeriesResult originalSeriesResult = await UIManager.Instance.remoteDataService.GetSeriesAsync(series.draftParentId.ToString());
			if (originalSeriesResult != null)
			{
				SeriesAttributeData[] originalAttributeData = originalSeriesResult.SeriesAttributesData();

				if (!AttributesMatch(originalAttributeData, allAttributes)) 
				{
					//tell the return statment of the funciton that something went wrong
					Debug.Log("Attributes are out of Sync!"); return null; 
				}
			}
			else { Debug.LogWarning("No original series was found!"); return null; }
		}

        //match the attributes and update any command attributes accordingly
        foreach (SeriesAttributeData attributeData in allAttributes)
        {
            //if its just a plain attribute add it without modification
			if (attributeData.isAttribute)
            {
                // Plain attributes go into the query with their full value list.
                queryAttributes.Add(attributeData);
            }
			//skip command attrributes due to vsbeditor adding it back as an option that has wierd requirements
			else if(attributeData.id == 90634)
			{
				continue;
			}
			//create a fake attribute out of the selected options from the user otherwise
			else
            {
				// Other attributes are sent with only the values the user selected. Example:
				// values a, b and c with only b on gives a values array holding just b; with
				// nothing selected the array is empty.
				List<UIAttributeToggle> enabledAttributeToggles = attributeTogglesList.FindAll(x => x.attributeId == attributeData.id);

				SeriesAttributeData fakeAttribute	 = attributeData;
				List<SeriesAttributeDataOptions> fakeOptions = new List<SeriesAttributeDataOptions>();
				List<SeriesAttributeDataOptions> originalOptions = new List<SeriesAttributeDataOptions>(attributeData.values);

				//find the values that match the enabled toggles to set as available options for MatchProduct
				foreach (UIAttributeToggle selectedToggle in enabledAttributeToggles)
				{
					// Find returns null when no value has the toggle's optionId, and that null is
					// added as it is.
					fakeOptions.Add(originalOptions.Find(x => x.id == selectedToggle.optionId));
				}

				//add this modified attribute as an option to match with
				fakeAttribute.values = fakeOptions.ToArray();
				queryAttributes.Add(fakeAttribute);
			}
		} 
		
		//check to see if they match by finding the original series and using that to check for products
		string query = DORRATEC.NetworkService.RequestQueries.FormatMatchProductAttributes(queryAttributes.ToArray());

		// MatchProductAsync takes the create flag as the text "true" or "false".
		string create = "false";
		if (createNewProduct)
			create = "true";

        // The request carries the series id, the create flag and the formatted query, and can be
        // cancelled through cts.
        MatchProductResult matchProductResult = await UIManager.Instance.remoteDataService.MatchProductAsync(series.id.ToString(), create, query, cts.Token);

		//If this is a draft configurator then check back to the parent to see if this is a valid product, otherwise break. This shouldn't currently happen
		if (series.isConfigurator && series.draft)
		{
			// For a draft with results, the same query runs against the parent series. The first
			// draft product gets the first parent product's id as draftParentId. An empty parent
			// result makes the whole call return null.
			if (matchProductResult.product != null && matchProductResult.product.Length > 0)
			{
				MatchProductResult originalProductResult = await UIManager.Instance.remoteDataService.MatchProductAsync(series.draftParentId.ToString(), create, query, cts.Token);

				if (originalProductResult != null && originalProductResult.product != null && originalProductResult.product.Length > 0)
				{
					matchProductResult.product[0].draftParentId = originalProductResult.product[0].id;
				}
				else { Debug.LogError("MatchProduct to find the original series failed! There may be modifications to this series draft data that doesn't match the original. Aborted function."); return null; }
			}
		}

        return matchProductResult;
    }

    /// <summary>
    /// Turns off all attributes that will no longer be selectable based on the attributes/values that have been returned
    /// from the MatchProduct call done in GetProductsBasedOnOptionsSelected
    /// </summary>
    void TurnOffIrrelevantToggles(SeriesAttributeData[] attributeData, bool isConfigurator)
    {
        // A null list is treated as empty, so no toggle is kept.
        if (attributeData == null)
        {
            attributeData = new SeriesAttributeData[0];
        }

        List<UIAttributeToggle> toggles = GetTogglesThatRemainOn(attributeData, isConfigurator);

        string log = "Set toggles:";
        for (int i = 0; i < options.Count; ++i)
        {
            for (int j = 0; j < options[i].Answers.Length; ++j)
            {
                UIAttributeToggle toggle = options[i].Answers[j];
                // Each toggle gets EnableToggle(true) if GetTogglesThatRemainOn kept it and
                // EnableToggle(false) otherwise, including toggles the user had on.
                toggle.EnableToggle(toggles.Contains(toggle));
                log += $"\nSet {toggles.Contains(toggle)} :  {toggle.attributeLabel.text}";
            }
        } 
        Debug.Log(log);
    }

    /// <summary>
    /// Returns the select options if IncludeDeselectedOptions is true it will return the options that are not marked as ON as well
    /// </summary>
    public UIAttributeToggle[] GetAttributetogglesThatAreOn(bool includeDeselectedOptions = true, bool excludeOptions = false)
    {
        // There are three modes. When includeDeselectedOptions is true, excludeOptions is ignored
        // and the result is the on toggles plus every IsOption toggle. When both flags are false,
        // only on toggles are returned. When only excludeOptions is true, only on toggles that are
        // not IsOption are returned.
        List<UIAttributeToggle> attributeToggles = new List<UIAttributeToggle>();
        for (int i = 0; i < options.Count; ++i)
        {
            for (int j = 0; j < options[i].Answers.Length; ++j)
            {
                if (includeDeselectedOptions)
                {
                    if (options[i].Answers[j].isOn)
                        attributeToggles.Add(options[i].Answers[j]);
                    else if (options[i].Answers[j].IsOption)
                        attributeToggles.Add(options[i].Answers[j]);
                }
                else if (excludeOptions)
                {
                    if (!options[i].Answers[j].IsOption && options[i].Answers[j].isOn)
                        attributeToggles.Add(options[i].Answers[j]);
                }
                else
                {
                    if (options[i].Answers[j].isOn)
                        attributeToggles.Add(options[i].Answers[j]);
                }
            }
        }
        return attributeToggles.ToArray();
    }

    /// <summary>
    /// Counts the number of attributes that are not IsOption, and the toggles on that attribute that are interactable
    /// </summary>
    int GetNumberOfNotOptionAttributes()
    {
        // An attribute counts when its defaultAnswer is not IsOption and at least one of its
        // toggles is interactable; attributes with no interactable toggle are left out.
        int count = 0;
        for (int i = 0; i < options.Count; ++i)
        {
            if (!options[i].defaultAnswer.IsOption)
            {
                bool interactable = false;
                for(int j = 0; j < options[i].Answers.Length; ++j)
                {
                    if (options[i].Answers[j].toggle.interactable)
                    {
                        interactable = true;
                        break;
                    }
                }

                if (interactable)
                    count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Takes and returns the products matching the selected attributes & values
    /// </summary>
    public async Task<ProductResult[]> GetProductsBasedOnOptionsSelected(bool createProduct)
    {
        // When offline, with no controllers, or when MatchProduct returns null, the stored
        // products come back unchanged and no toggles change.
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected)
            return products;

        if (options.Count == 0)
            return products;

        loadingPanel.SetActive(true);
        // Only the toggles that are on are sent.
        MatchProductResult response = await MatchProduct(GetAttributetogglesThatAreOn(false), createProduct);
        if (response == null)
        {
            Debug.LogError("Match Product Call found no products or selectable attributes!");
            loadingPanel.SetActive(false);
            return products;
        }

        // The response's attribute data decides which toggles stay enabled. This happens before
        // returning, so it also applies when the response has no products.
        TurnOffIrrelevantToggles(response.MatchProductAttributes(), series.isConfigurator);
        loadingPanel.SetActive(false);

		if(response.product != null)
			Debug.Log($"Configurator found {response.product.Length} products \n" +
				JsonConvert.SerializeObject(response.product, DORRATEC.NetworkService.RequestQueries.jsonSerializerSettings));
        else
            Debug.Log($"Configurator found no products, but {response.attribute.Count} attributes. select more options");

        // May be null when the response has attributes but no products; ValidateDisplay turns that
        // into an empty array.
        return response.product;
    }

    /// <summary>
    /// Returns the remaining toggles available for user selection that are compatible with the attribute data returned by MatchProduct
    /// </summary>
    List<UIAttributeToggle> GetTogglesThatRemainOn(SeriesAttributeData[] attributeData, bool isConfigurator)
    {
        // Response attributes are paired with controllers by key. A configurator compares each
        // value's id with the toggle's optionId; any other series compares the value's optionId.
        // Controllers whose key isn't in the response contribute no toggles.
        List<UIAttributeToggle> result = new List<UIAttributeToggle>();
        List<SeriesAttributeData> retrievedAttributes = new List<SeriesAttributeData>(attributeData);

        string log = "Checking attributes:";
        for (int iOption = 0; iOption < options.Count; ++iOption)
        {
            SeriesAttributeData matched = retrievedAttributes.Find(x => x.key == options[iOption].attributeKey);
            log += $"\n<b>{options[iOption].attributeKey}</b> with {options[iOption].Answers.Length} toggles";

            if (matched != null)
            {
                List<SeriesAttributeDataOptions> values = new List<SeriesAttributeDataOptions>(matched.values);

                for (int iAnswer = 0; iAnswer < options[iOption].Answers.Length; ++iAnswer)
                {
                    SeriesAttributeDataOptions ans;

                    if (isConfigurator)
                    {
                        ans = values.Find(x => x.id == options[iOption].Answers[iAnswer].optionId);
                    }
                    else
                    {
                        ans = values.Find(x => x.optionId == options[iOption].Answers[iAnswer].optionId);
                    }

                    if (ans != null)
                    {
                        log += "\n      <color=green>" + options[iOption].Answers[iAnswer].attributeLabel.text + "</color> is available!";

                        // Keeps the same toggle from being added twice.
                        if (!result.Contains(options[iOption].Answers[iAnswer]))
                        {
                            result.Add(options[iOption].Answers[iAnswer]);
                        }
                    }
                    else
                    {
                        log += "\n      <color=orange>" + options[iOption].Answers[iAnswer].attributeLabel.text + "</color> isn't selectable";
                    }
                }
            }
            else
            {
                log +="\n      <color=orange>No Matches Found!</color>";
            }
        }
        Debug.Log(log);

        return result;
    }

    public UIOptionController[] OptionsThatCanBeInteractedWith()
    {
        // Returns a new array holding every current option controller.
        List<UIOptionController> returnList = options;
        
        for(int i = 0; i < options.Count; ++i)
        {
            bool isInteractable = false;
            for(int j = 0; j < options[i].Answers.Length; ++j)
            {
                if (options[i].Answers[j].toggle.interactable == true)
                {
                    isInteractable = true;
                }
            }
        }
        return returnList.ToArray();
    }

    /// <summary>
    /// The check depends on order. Attributes are compared position by position on id, isOption,
    /// name and key, then on value count and on each value's id and description. Example: the same
    /// attributes in a different order return false. The first difference is logged and ends the
    /// check.
    /// </summary>
    private bool AttributesMatch(SeriesAttributeData[] originalSeriesAttributes, SeriesAttributeData[] newSeriesAttributes)
    {
        if(originalSeriesAttributes.Length == newSeriesAttributes.Length)
        {
            for (int k = 0; k < originalSeriesAttributes.Length; k++)
            {
                if(originalSeriesAttributes[k].id == newSeriesAttributes[k].id &&
                    originalSeriesAttributes[k].isOption == newSeriesAttributes[k].isOption &&
                    originalSeriesAttributes[k].name == newSeriesAttributes[k].name &&
                    originalSeriesAttributes[k].key == newSeriesAttributes[k].key)
                {
                    if (originalSeriesAttributes[k].values.Length == newSeriesAttributes[k].values.Length)
                    {
                        for(int j = 0; j < originalSeriesAttributes[k].values.Length; j++)
                        {
                            if(originalSeriesAttributes[k].values[j].id != newSeriesAttributes[k].values[j].id ||
                                originalSeriesAttributes[k].values[j].description != newSeriesAttributes[k].values[j].description)
                            {
                                Debug.LogWarning(originalSeriesAttributes[k].name + ":" + originalSeriesAttributes[k].values[j].description + " != " +
                                    newSeriesAttributes[k].name + newSeriesAttributes[k].values[j].description);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning(originalSeriesAttributes[k].name + " != " + newSeriesAttributes[k].name);
                        return false;
                    }
                }
                else
                {
                    Debug.LogWarning(originalSeriesAttributes[k].name + " != " + newSeriesAttributes[k].name);
                    return false;
                }
            }

            Debug.Log("<color=green>Attributes Match!</color>");
            return true;
        }
        else
        {
            Debug.LogWarning("series have different attribute lengths!");
            return false;
        }
    }	

    /// <summary>
    /// Returns an empty array for a null attribute or null values, which makes
    /// DisplayProductOptions skip that attribute.
    /// </summary>
    private SeriesAttributeDataOptions[] GetDisplayableValues(SeriesAttributeData attributeData)
    {
        List<SeriesAttributeDataOptions> results = new List<SeriesAttributeDataOptions>();
        if (attributeData != null && attributeData.values != null)
        {
            foreach (var options in attributeData.values)
            {
                if (!CanDisplayAttributeValue(options))
                {
                    Debug.Log("The option value [" + options?.value + " - status: " + options?.status + "] for attribute [" + attributeData.name + "] will not be displayed.");
                    continue;
                }

                results.Add(options);
            }
        }
        return results.ToArray();
    }

    /// <summary>
    /// Null values, and values whose IsAvailable is false, are not displayed.
    /// </summary>
    bool CanDisplayAttributeValue(SeriesAttributeDataOptions options)
    {
        return (options != null && options.IsAvailable);
    }
}
