/*
 * Puts a series name and number, on two lines, into the title and its brand into the manufacturer
 * field.
 */
using UnityEngine;
using TMPro;

public class UIAttributeOptionsPrompt : MonoBehaviour {
    public TMP_InputField title;
    public TMP_InputField manufacturer;

    public void SetSeries(string name, string number, string brand) {
        title.text        = name + "\n" + number;
        manufacturer.text = brand;
    }
}
