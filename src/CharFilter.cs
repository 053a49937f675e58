/*
 * Strips a configurable set of characters from a string in place. Each listed character that is
 * present becomes a space, and then every whitespace character is removed, so the listed
 * characters and any original spaces all disappear.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class CharFilter
{
    [Tooltip("List of Char you would liked removed from all strings")]
    public List<char> charFilter = new List<char>();

    public void FilterOutChars(ref string wordToFilter)
    {
        foreach (var char1 in charFilter)
        {
            if (wordToFilter.Contains(char1))
            {
                Debug.Log($"This string contains a {char1} Removing from {wordToFilter}");

                wordToFilter = wordToFilter.Replace(char1, ' ');

                Debug.Log($"Filtered Word :{wordToFilter}");
            }
        }

        // Example: with '-' listed, "a-b c" becomes "a b c" and then "abc".
        wordToFilter = new string(wordToFilter.Where(c => !char.IsWhiteSpace(c)).ToArray());

        Debug.Log(wordToFilter.Length);
    }
}
