using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The wizards' date picker: a year, a month and a button per day of that month. Picking a day
/// hands the date on as yyyy-MM-dd (the form the bid date fields take) and closes the picker, which
/// is shown by activating its parent.
/// </summary>
public class UIDatePickerManager : MonoBehaviour
{
    public TMP_InputField yearField;
    public TMP_Text monthText;
    public Transform dayButtonsContainer;
    public Button dayButtonPrefab;

    /// <summary>
    /// Receives the picked date, e.g. UINewProjectValidator.SetNewProjectBidDate.
    /// </summary>
    public UnityEvent<string> onDateSelected = new UnityEvent<string>();

    private int year = DateTime.UtcNow.Year;
    private int month = DateTime.UtcNow.Month;
    private List<Button> dayButtons = new List<Button>();

    private void OnEnable()
    {
        yearField.SetTextWithoutNotify(year.ToString());
        SetSelectedMonth(month, true);
    }

    /// <summary>
    /// Takes a year of one to four digits; other text puts the current year back in the field.
    /// </summary>
    public void OnYearEdit(string year)
    {
        if (int.TryParse(year, out int newYear) && newYear >= 1 && newYear <= 9999)
        {
            this.year = newYear;
            ShowDays();
        }
        yearField.SetTextWithoutNotify(this.year.ToString());
    }

    /// <summary>
    /// Selects a month from 1 to 12; with showDays its days replace the ones shown.
    /// </summary>
    public void SetSelectedMonth(int month, bool showDays)
    {
        this.month = Mathf.Clamp(month, 1, 12);
        monthText.text = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(this.month);
        if (showDays)
        {
            ShowDays();
        }
    }

    private void ShowDays()
    {
        foreach (var button in dayButtons)
        {
            Destroy(button.gameObject);
        }
        dayButtons.Clear();

        for (int day = 1; day <= DateTime.DaysInMonth(year, month); day++)
        {
            int pickedDay = day;
            Button button = Instantiate(dayButtonPrefab, dayButtonsContainer);
            // The days may be made while the picker is still closed (the bid date sets its month
            // before opening it).
            button.gameObject.GetComponentInChildren<TMP_Text>(true).text = day.ToString();
            button.onClick.AddListener(() => SelectDay(pickedDay));
            dayButtons.Add(button);
        }
    }

    private void SelectDay(int day)
    {
        onDateSelected.Invoke(new DateTime(year, month, day).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        transform.parent.gameObject.SetActive(false);
    }
}
