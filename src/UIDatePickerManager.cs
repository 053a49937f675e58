using UnityEngine;

public class UIDatePickerManager : MonoBehaviour
{
    public void OnYearEdit(string year)
    {
    }

    public void SetSelectedMonth(int month, bool select)
    {
    }
}
