/*
 * Lists the projects that masters can be copied into. Whenever the panel is enabled or
 * SearchProjects is called, it clears the previous buttons and fetches up to 50 projects from the
 * remote data service: all projects when the search field is blank, otherwise projects matched by
 * name. It then clones the template button once per result. Each clone receives its project and
 * the spec selection manager, which performs the copy when that button is clicked. When there are
 * no results, a localized message is shown with the search text inserted.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using I2.Loc;
using TaltaTia.Remote.Types;

public class UICopyToProjectOptions : MonoBehaviour
{
    public UISpecSelectionManager specSelectionManager;

    [Space(10)]
    #region References
    public GameObject LoadingScreen;
    public GameObject SearchPromptGO;
    public TextMeshProUGUI SearchPromptText;
    public UICopyToProjectSelection CopyToProjectSelectionPrefab;
    public TMP_InputField SearchField;
    #endregion

    #region Loc
    LocalizedString noSearchResults = "No Search results found for \"{text}\"";
    #endregion

    #region Lifecycle
    void OnEnable()
    {
        // Looks up the manager in the scene only when none was assigned in the Inspector.
        if (specSelectionManager == null) specSelectionManager = FindObjectOfType<UISpecSelectionManager>();
        SearchPromptGO.SetActive(false);
        SearchProjects();
    }
    #endregion

    #region Search
    // Search Projects and then provide a UICopyToProjectSelection button for each project found
    public async void SearchProjects()
    {
        CleanProjects();
        LoadingScreen.SetActive(true);
        SearchPromptGO.SetActive(false);

        // Starts empty, so a null container or a container with zero projects falls through to the
        // no-results message.
        ProjectResult[] results = new ProjectResult[0];
        if (string.IsNullOrWhiteSpace(SearchField.text))
        {
            ProjectSearchContainer container = await DORRATEC.UIManager.Instance.remoteDataService.GetAllProjectsAsync(50, 0);
            if (container != null && container.projects.Length > 0)
            {
                results = container.projects;
            }
        }
        else
        {
            ProjectSearchContainer container = await DORRATEC.UIManager.Instance.remoteDataService.GetProjectsByNameAsync(50, 0, SearchField.text);
            if (container != null && container.projects.Length > 0)
            {
                results = container.projects;
            }
        }
        if (results.Length > 0)
        {
            for (int i = 0; i < results.Length; ++i)
            {
                // Each clone goes under the template's own parent and is activated only after
                // Init, so it appears with its data already filled in.
                GameObject go = Instantiate(CopyToProjectSelectionPrefab.gameObject, CopyToProjectSelectionPrefab.transform.parent);

                UICopyToProjectSelection script = go.GetComponent<UICopyToProjectSelection>();
                script.Init(results[i], specSelectionManager);

                go.SetActive(true);

                Projects.Add(script);
            }
        }
        else
        {
            SearchPromptText.text = noSearchResults;
            // Replaces the {text} placeholder after localization; a search for Tower gives the
            // message with "Tower" quoted.
            SearchPromptText.text = SearchPromptText.text.Replace("{text}", SearchField.text);
            SearchPromptGO.SetActive(true);
        }

        LoadingScreen.SetActive(false);
    }

    /// <summary>
    /// Holds only the clones made by SearchProjects, so CleanProjects destroys them without
    /// touching the template.
    /// </summary>
    List<UICopyToProjectSelection> Projects = new List<UICopyToProjectSelection>();
    private void CleanProjects()
    {
        for (int i = 0; i < Projects.Count; ++i) Destroy(Projects[i].gameObject);
        Projects.Clear();
    }
    #endregion
}
