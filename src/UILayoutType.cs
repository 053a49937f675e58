/*
 * List entry for one layout spec. Init fills the label and tooltip from the spec name and stores
 * the UIExploreDorratec manager, and a click passes this entry to the manager's SelectLayout, so
 * Init must run before any click.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UILayoutType : MonoBehaviour
{
    public Image Icon;
    public Image IconBG;
    public TextMeshProUGUI label;
    public GameObject Selection;
    public UITooltipController tooltip;

    private UIExploreDorratec exploreDORRATECManager; 

    private TaltaTia.Remote.Types.SpecResult spec;
    /// <summary>
    /// Read-only from outside; only Init sets it.
    /// </summary>
    public TaltaTia.Remote.Types.SpecResult Spec { get { return spec; } }

    public void Init(TaltaTia.Remote.Types.SpecResult spec, UIExploreDorratec exploreDorratecManager)
    {
        Debug.Log(JsonUtility.ToJson(spec));
        label.text = spec.name;
        tooltip.tooltipText = spec.name;
        exploreDORRATECManager = exploreDorratecManager;
        this.spec = spec;
    }

    public void OnLayoutTypeSelected()
    {
        exploreDORRATECManager.SelectLayout(this);
    }

    public void SetSelection(bool show)
    {
        Selection.SetActive(show);
    }
}
