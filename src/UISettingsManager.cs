/*
 * Drives the settings panel: on first start it fills the resolution dropdown, copies stored
 * remote-control, unit, language, tutorial, display-mode and resolution choices from PlayerPrefs
 * into the controls, then hides the panel's parent. Each handler applies its change at once,
 * updates its static flag where one exists, and writes the value back under the key
 * CheckPlayerPrefs reads, saving right away. While enabled, the dropdown text and the tutorial
 * button are rebuilt on every language change so localized labels stay current. The tutorial
 * button is usable only outside a fixed set of start-up, login, spec selection, user settings and
 * VR states.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using DORRATEC.NetworkService;

public class UISettingsManager : MonoBehaviour
{
    public GameObject graphicsTab;

    [Header("Remote Control")]
    public Toggle remoteShowToggle;

    public Toggle remoteHideToggle;

    public GameObject remoteControlPanel;

    [Header("Unit")]
    public Toggle metricToggle;

    public Toggle imperialToggle;

    [Header("Language")]
    public Toggle englishToggle;

    public Toggle frenchToggle;

    [Header("Tutorial")]
    public Toggle tutorialShowToggle;

    public Button startTutorialButton;

	public UITooltipController startTutorialButtonTooltip;

    [Header("Display Mode")]
    public Toggle fullscreenToggle;

    public Toggle windowedToggle;

    [Header("Resolution")]
    public TMP_Dropdown resolutionDropdown;

    /// <summary>
    /// Width and height in pixels; dropdown option i and the stored RESOLUTION_INDEX both refer to
    /// entry i of this list.
    /// </summary>
    public List<Vector2Int> resolutionList;

    /// <summary>
    /// Used when no resolution is stored or the stored index is out of range; this option also gets
    /// the localized recommended suffix.
    /// </summary>
    public int recommendedResolutionIndex;

    public TMP_Text versionNumberText;

    private LocalizedString recommended = "(Recommended)";
	private LocalizedString startTutorial = "Start Tutorial";
	private LocalizedString tutorialWarning = "You must load a spec before you start the tutorial";

	/// <summary>
	/// The dropdown options must exist before CheckPlayerPrefs sets the dropdown value. The parent
	/// is hidden last so the controls already hold the stored values when the panel first opens.
	/// </summary>
	void Start()
	{
		SetGraphicsTab();
		CheckPlayerPrefs();
		this.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Subscriptions are paired with OnDisable, so a hidden panel ignores language changes. The
	/// button is refreshed on each enable because the app state may have changed while the panel
	/// was hidden.
	/// </summary>
	private void OnEnable()
	{
		LocalizationManager.OnLanguageChange += SetStartTutorialButton;
		LocalizationManager.OnLanguageChange += SetGraphicsTab;
		SetStartTutorialButton();
	}

	private void OnDisable()
	{
		LocalizationManager.OnLanguageChange -= SetStartTutorialButton;
		LocalizationManager.OnLanguageChange -= SetGraphicsTab;
	}

	/// <summary>
	/// Rebuilds all options in list order, then restores display mode and selected resolution. For
	/// example, an entry of (1920, 1080) at the recommended index reads "1920 x 1080" followed by
	/// the recommended text in the current language.
	/// </summary>
	private void SetGraphicsTab()
	{
		resolutionDropdown.ClearOptions();

		List<TMP_Dropdown.OptionData> listOptions = new List<TMP_Dropdown.OptionData>();
		for (int i = 0; i < resolutionList.Count; i++)
		{
			string renderString  = $"{resolutionList[i].x} x {resolutionList[i].y}";
			if(i == recommendedResolutionIndex)
			{
				renderString = $"{renderString} {(string)recommended}";
			}
			TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData(renderString);
			listOptions.Add(option);
		}

		resolutionDropdown.AddOptions(listOptions);
		// Only the toggle that matches the stored value is switched on, and the other is left
		// untouched. With no stored key, both keep their scene state.
		if (PlayerPrefs.HasKey("FULLSCREEN_ON"))
        {
            if (PlayerPrefs.GetInt("FULLSCREEN_ON") == 1)
            {
                fullscreenToggle.isOn = true;
            }
            else
            {
                windowedToggle.isOn = true;
            }
        }

        if (PlayerPrefs.HasKey("RESOLUTION_INDEX"))
        {
            int resIndex = PlayerPrefs.GetInt("RESOLUTION_INDEX");
            // A stored index past the end falls back to the recommended one; with three entries, a
            // stored 5 selects recommendedResolutionIndex.
            resolutionDropdown.value = resIndex < resolutionList.Count ? resIndex : recommendedResolutionIndex;
        }
        else
        {
            resolutionDropdown.value = recommendedResolutionIndex;
        }
	}

	void SetStartTutorialButton()
	{
		// True only when the current state is none of these eight.
		bool enableButton = StateManager.Instance.isCurrentState(DORRATECState.Init) == false 
							&& StateManager.Instance.isCurrentState(DORRATECState.Login) == false
							&& StateManager.Instance.isCurrentState(DORRATECState.LoginTab) == false
							&& StateManager.Instance.isCurrentState(DORRATECState.SignUpTab) == false
							&& StateManager.Instance.isCurrentState(DORRATECState.SpecSelectionMain) == false
							&& StateManager.Instance.isCurrentState(DORRATECState.SpecSelection) == false
							&& StateManager.Instance.isCurrentState(DORRATECState.UserSettingsMenu) == false
							&& StateManager.Instance.isCurrentState(DORRATECState.VRView) == false;

		startTutorialButton.interactable =  enableButton;
		startTutorialButtonTooltip.tooltipText = enableButton ? startTutorial : tutorialWarning;
	}

    public void UpdateVersionNumberText()
	{
		versionNumberText.text = ApiConfig.VERSION;
	}
    /// <summary>
    /// Static, so each flag holds one app-wide value that can be read without a reference to this
    /// component; all of them start as true.
    /// </summary>
    public static bool isMetric = true;

    public static bool isRemoteOn = true;

    public static bool isTutorialStartupOn = true;

    public static bool isFullscreen = true;

    /// <summary>
    /// Sets the panel's CanvasGroup alpha to 1 or 0 along with its active state. The value is
    /// stored as 1 for true and 0 for false, which is the encoding CheckPlayerPrefs compares
    /// against.
    /// </summary>
    public void OnToggleRemoteControl(bool enable)
    {
        Debug.Log(enable);
        isRemoteOn = enable;
        remoteControlPanel.SetActive(enable);
        remoteControlPanel.GetComponent<CanvasGroup>().alpha = enable ? 1 : 0;
        PlayerPrefs.SetInt("REMOTE_ON", System.Convert.ToInt32(enable));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// After storing the choice, the current room editor view is refreshed so its measurements
    /// change units. The 2D view resets its UI, the 3D view refreshes only its wall-division
    /// metrics, and other states get no refresh here.
    /// </summary>
    public void OnToggleMetricSystem(bool enable)
    {
        Debug.Log(enable);
        isMetric = enable;
        PlayerPrefs.SetInt("METRIC_ON", System.Convert.ToInt32(enable));
        PlayerPrefs.Save();

        if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
        {
            DORRATEC.UIRoomEditor.instance.ResetUI();
        }
        else if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
        {
            DORRATEC.UIRoomEditor.instance.finishTabWallDivisions.RefreshUiMetrics();
        }
    }

    public void OnToggleEnglishLanguage(bool enable)
    {
    }

    
    /// <summary>
    /// Debug.Log a random term from the Term list from I2 Localization. Could possibly be used
    /// later to display random texts in the Loading or pause menu.
    /// </summary>
    public void PrintRandomTerm()
    {
        List<string> refTerms = LocalizationManager.GetTermsList();
        int randTerm = UnityEngine.Random.Range(0, refTerms.Count);
        string translatedTerm = LocalizationManager.GetTranslation(refTerms[randTerm], true, 0, true, false, null, LocalizationManager.CurrentLanguage, true);
        print("Random Term from List :" + refTerms[randTerm] + " [Translation is " + translatedTerm + "]");
    }

    public void OnToggleTutorialOnStartup(bool enable)
    {
        Debug.Log(enable);
        isTutorialStartupOn = enable;
        PlayerPrefs.SetInt("TUTORIAL_ON", System.Convert.ToInt32(enable));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reapplies the stored resolution with the new mode. PlayerPrefs.GetInt returns 0 when
    /// RESOLUTION_INDEX was never stored, so in that case the first list entry is used.
    /// </summary>
    public void OnToggleFullscreen(bool enable)
    {
        isFullscreen = enable;
        Screen.fullScreenMode = enable ? FullScreenMode.ExclusiveFullScreen : FullScreenMode.Windowed;
        int resIndex = PlayerPrefs.GetInt("RESOLUTION_INDEX");
        Screen.SetResolution(resolutionList[resIndex].x, resolutionList[resIndex].y, isFullscreen);
       
        PlayerPrefs.SetInt("FULLSCREEN_ON", System.Convert.ToInt32(enable));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The dropdown index maps directly onto resolutionList because SetGraphicsTab adds the options
    /// in list order.
    /// </summary>
    public void OnSelectScreenResolution(int index)
    {
        Screen.SetResolution(resolutionList[index].x, resolutionList[index].y, isFullscreen);
        PlayerPrefs.SetInt("RESOLUTION_INDEX", index);
        PlayerPrefs.Save();
    }

    public void OnStartTutorialButton()
    {
       TutorialManager.Instance.StartTutorial();
    }

    /// <summary>
    /// Falls back to a fixed address when the configured footer link is null or empty.
    /// </summary>
    public void OnDORRATECLinkButton()
    {
        if (string.IsNullOrEmpty(WhiteLabelConfig.FooterHomeLink))
        {
            Application.OpenURL("https://vendor-home.example/");
        }
        else
        {
            Application.OpenURL(WhiteLabelConfig.FooterHomeLink);
        }
    }

    /// <summary>
    /// Settings without a stored key leave their controls as set in the scene. Language and
    /// resolution are the exceptions, because they always receive a value.
    /// </summary>
    void CheckPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("REMOTE_ON"))
        {
            if(PlayerPrefs.GetInt("REMOTE_ON") == 1)
            {
                remoteShowToggle.isOn = true;
            }
            else
            {
                remoteHideToggle.isOn = true;
            }
        }
        if (PlayerPrefs.HasKey("METRIC_ON"))
        {
            if (PlayerPrefs.GetInt("METRIC_ON") == 1)
            {
                metricToggle.isOn = true;
            }
            else
            {
                imperialToggle.isOn = true;
            }
        }

        // A stored language other than English or French leaves the current language unchanged.
        // With nothing stored, French is chosen only when the system language is French, and
        // English is chosen otherwise.
        if (PlayerPrefs.HasKey("LANGUAGE"))
        {
            switch (PlayerPrefs.GetString("LANGUAGE"))
            {
                case "English":
                    {
                        Debug.Log("English on prefs");
                        LocalizationManager.CurrentLanguage = "English";
                        break;
                    }
                case "French":
                    {
                        Debug.Log("French on prefs");
                        LocalizationManager.CurrentLanguage = "French";
                        break;
                    }
            }
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    {
                        Debug.Log("English on system");
                        LocalizationManager.CurrentLanguage = "English";
                        break;
                    }

                case SystemLanguage.French:
                    {
                        Debug.Log("French on system");
                        LocalizationManager.CurrentLanguage = "French";
                        break;
                    }

                default:
                    {
                        Debug.Log("English by default");
                        LocalizationManager.CurrentLanguage = "English";
                        break;
                    }
            }
        }

        // Unlike the paired toggles above, this setting uses one toggle that is turned on or off
        // directly.
        if (PlayerPrefs.HasKey("TUTORIAL_ON"))
        {
            if (PlayerPrefs.GetInt("TUTORIAL_ON") == 1)
            {
                tutorialShowToggle.isOn = true;
            }
            else
            {
                tutorialShowToggle.isOn = false;
            }
        }

        if (PlayerPrefs.HasKey("FULLSCREEN_ON"))
        {
            if (PlayerPrefs.GetInt("FULLSCREEN_ON") == 1)
            {
                fullscreenToggle.isOn = true;
            }
            else
            {
                windowedToggle.isOn = true;
            }
        }

        if (PlayerPrefs.HasKey("RESOLUTION_INDEX"))
        {
            int resIndex = PlayerPrefs.GetInt("RESOLUTION_INDEX");
            resolutionDropdown.value = resIndex < resolutionList.Count ? resIndex : recommendedResolutionIndex;
        }
        else
        {
            resolutionDropdown.value = recommendedResolutionIndex;
        }

    }
}
