/*
 * Copies a TextMeshPro label's text to the system clipboard on click or, in double-click mode,
 * only on a click that comes within the event manager's sensitivity of the previous click.
 */
using TMPro;
using UnityEngine;
using DORRATEC;

public class CopyTextToClipboard : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tmproText;
    [SerializeField] private bool doubleClickToCopy;

    private float timeOfLastClick;
    private EventManager eventManager;

    private void Awake()
    {
        eventManager = FindObjectOfType<EventManager>();
    }

    public void TextWasClicked()
    {
        if (!doubleClickToCopy)
        {
            copy();
            return;
        }

        // Unscaled time keeps the window working while timeScale is zero; with a sensitivity of
        // 0.3, clicks at 5.0 and 5.2 copy.
        if (Time.unscaledTime - timeOfLastClick < eventManager.DoubleClickSensitivity)
        {
            copy();
        }
        timeOfLastClick = Time.unscaledTime;
    }

    private void copy()
    {
        TextEditor textEditor = new TextEditor();
        textEditor.text = tmproText.text;
        textEditor.SelectAll();
        textEditor.Copy();
        Debug.Log("Copied to clipboard");
    }
}
