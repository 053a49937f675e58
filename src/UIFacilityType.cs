/*
 * One facility tile on the explore screen: it keeps the project and manager handed to Init and
 * reports clicks back to UIExploreDorratec.OnFacilitySelected, so Init must run before any click.
 * Only tiles marked as additional take their label from the project's first building class.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TaltaTia.Remote.Types;

public class UIFacilityType : MonoBehaviour
{
    public Image Icon;
    public TextMeshProUGUI Label;
    public GameObject Selection;
    public Button FacilityButton;
    public string projectType;

    private UIExploreDorratec exploreDORRATECManager;
    private ProjectResult project;
    private bool isAdditional;

    public void Init(ProjectResult project, UIExploreDorratec exploreDORRATECManager, bool isAdd)
    {
        this.project = project;
        this.exploreDORRATECManager = exploreDORRATECManager;
        isAdditional = isAdd;
        if (isAdd)
        {
            string label = project.building?.buildingClasses[0]?.value;
            Label.text = label;
        }
    }

    public void OnFacilityTypeClicked()
    {
        exploreDORRATECManager.OnFacilitySelected(this, project);
    }

    public void SetSelection(bool show)
    {
        Selection.SetActive(show);
    }
}
