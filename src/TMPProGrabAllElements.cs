/*
 * Finds every TMP_Text through Resources.FindObjectsOfTypeAll, which also returns inactive ones,
 * and adds missing I2 Localization terms. Each kept string is filtered, its first 20 characters
 * become the key with slashes turned into underscores, and the unfiltered text becomes the
 * translation at index 0. UpdateDictionary runs once at the end.
 */
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;

public class TMPProGrabAllElements : MonoBehaviour
{
    [SerializeField]
    LanguageSourceAsset languageAsset;

    [SerializeField] 
    private CharFilter _charFilter = new CharFilter();
   

    [SerializeField]
    private string testString;
    
    public void FilterOutChar()
    {
       _charFilter.FilterOutChars(ref testString);
    }
   
    public void GrabAllText()
    {
        var arrayTextMesh = Resources.FindObjectsOfTypeAll<TMPro.TMP_Text>();

        for (int i = 0; i < arrayTextMesh.Length; i++)
        {
            string currentString = arrayTextMesh[i].text;

            if (string.IsNullOrEmpty(currentString) || string.IsNullOrWhiteSpace(currentString))
                continue;

            // Skips text wrapped in square brackets, such as "[Title]".
            if (currentString[0] == '[' && currentString[currentString.Length - 1] == ']')
                continue;

            if (currentString.Any(x => char.IsLetter(x)) == false || currentString.Length < 2)
                continue;

            string originalString = currentString;
            _charFilter.FilterOutChars(ref currentString);

            // Example: with ',' filtered, "Hello, World" becomes "HelloWorld", which is under 20
            // characters, so the whole string becomes the key.
            var t = currentString.Substring(0, Mathf.Clamp(20, 0, currentString.Length)).Replace("/", "_");

            // Text containing a double slash or a backslash gets no term; this unbraced if governs
            // the whole block below it.
            if (!currentString.Contains("//") && !currentString.Contains("\\"))

                if (!languageAsset.mSource.ContainsTerm(t))
                {
                    if (string.IsNullOrEmpty(t) || string.IsNullOrWhiteSpace(t))
                        continue;

                    Debug.Log(currentString);
                    languageAsset.mSource.AddTerm(t).SetTranslation(0, originalString);
                }
        }

        languageAsset.mSource.UpdateDictionary();
    }
}
