/*
 * Backs the add-drawing tab, whose plus sign takes palette colors resolved through the label
 * configuration. Pressing the button moves the app into drawing-editor initialization and creates
 * a temporary drawing, and hovering the tab clears the spec tab selection. The button stays
 * disabled while a drawing is being created. It becomes usable again when the drawing editor state
 * is exited or when creation fails.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using System.Threading.Tasks;
using UnityEngine.EventSystems;

public class UISpecDrawingAdd : MonoBehaviour, IPointerEnterHandler
{ 
    public TextMeshProUGUI plusSign;

    public PaletteColor HighlightColor;
    public PaletteColor NonHightlightColor;

    private Color highlightColor
    {
        get
        {
            return WhiteLabelConfig.GetColor(this.HighlightColor);
        }
    }

    private Color nonHighlightColor
    {
        get
        {
            return WhiteLabelConfig.GetColor(this.NonHightlightColor);
        }
    }
    [Space(10f)]
    public Transform btnContainer;

    public Button AddDrawingButton;

    // Start is called before the first frame update
    void Start()
    {
        plusSign.color = nonHighlightColor;
    }

    private void OnEnable()
    {
        StateManager.Instance.OnStateExitCallback += EnableButton;
    }

    private void OnDisable()
    {
        // The state manager instance may already be gone by the time this is disabled, for example
        // while the scene is being torn down.
        if (StateManager.Instance != null)
        {
            StateManager.Instance.OnStateExitCallback -= EnableButton;
        }
    }

    protected void EnableButton(DORRATECState state)
    {
        if (state == DORRATECState.DrawingEditor)
        {
            this.AddDrawingButton.interactable = true;
        }
    }

    public async void NewDrawing()
    {
        AddDrawingButton.interactable = false;
        
        // On failure the button is re-enabled and the app returns to the 3D room editor. On
        // success it stays disabled until EnableButton sees the drawing editor state exit.
        bool createdTempDrawing = await this.CreateNewDrawing();
        if (createdTempDrawing == false)
        {
            AddDrawingButton.interactable = true;
            Debug.LogError("Something went wrong in trying to create a new empty drawing");
            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
        }
    }

    private async Task<bool> CreateNewDrawing()
    {
        StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeDrawingEditor);

        return DrawingEditorManager.Instance.CreateTempDrawing();
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        UIManager.Instance.uiMySpecManager.SelectTab(null);
    }

    public void SetThisTab(bool isActive)
    {
        if (isActive == true)
        {
            plusSign.color = highlightColor;
        }
        else
        {
            plusSign.color = nonHighlightColor;
        }
    }
}
