/*
 * Adds keyboard navigation to a form. Tab moves the selection forward through allFields and
 * Shift+Tab moves it backward; both wrap around and skip fields that are not interactable. Return
 * selects and clicks confirmationButton when one is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIFormNavigation : MonoBehaviour
{
    private int index = -1;
    public List<Selectable> allFields;
    public Button confirmationButton;
    private EventSystem eventSystem;

    // Start is called before the first frame update
    void Start()
    {
        eventSystem = EventSystem.current;
    }
    private void OnEnable()
    {
        // Resetting to -1 makes the first Tab land on field 0 and the first Shift+Tab on the last
        // field.
        index = -1;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            var currentItem = eventSystem.currentSelectedGameObject;
            if (currentItem != null)
            {
                // Resyncs with whatever the user clicked. A selected object outside allFields
                // restarts from -1, while having no selection keeps the last index.
                index = (allFields.Contains(currentItem.GetComponent<Selectable>())) ? 
                            allFields.FindIndex(x => x == currentItem.GetComponent<Selectable>()) : -1;
            }
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                PreviousIndex();
            }
            else
            {
                NextIndex();
            }
            
            allFields[index].Select();
        }
        if (confirmationButton != null && Input.GetKeyDown(KeyCode.Return))
        {
            confirmationButton.Select();
            confirmationButton.onClick.Invoke();
        }
    }

    void PreviousIndex()
    {
        index = (index > 0) ? index - 1 : (allFields.Count) - 1;
        if (!allFields[index].interactable)
        {
            PreviousIndex();
        }
    }

    void NextIndex()
    {
        // With three fields, index 2 wraps to 0, and a field that is not interactable is skipped
        // by calling again.
        index = (index < allFields.Count - 1) ? index + 1 : 0;
        if (!allFields[index].interactable)
        {
            NextIndex();
        }
    }
}
