/*
 * Lets the user step through quality levels and applies one. Start copies QualitySettings.names
 * into quailtyNames without the last entry, then sets index 4 and applies it. Next and Previous
 * only wrap the index around that list and update the localized label term. Quality is applied
 * only through SwitchSetting or the SetQuality methods, which map indices 0 to 5 to levels and
 * frame-rate caps.
 */
using System.Collections.Generic;
using UnityEngine;

public class QualityManager : MonoBehaviour
{
    string[] names;
    public int currentQualityIndex;

    [SerializeField]
    private List<string> quailtyNames = new List<string>();

    public I2.Loc.Localize qualityText;
    void Start()
    {
        names = QualitySettings.names;
   
        foreach (string name in names)
        {
            quailtyNames.Add(name);
        }

        // With six quality names, the list keeps five, so Next and Previous cycle through indices
        // 0 to 4.
        quailtyNames.RemoveAt((quailtyNames.Count - 1));

        currentQualityIndex = 4;
        qualityText.Term = "High";
        SwitchSetting();
    }
    
    public void Next()
    {
        NextIndex(ref currentQualityIndex , quailtyNames);
        qualityText.Term = quailtyNames[currentQualityIndex];
        print(quailtyNames[currentQualityIndex]);
    }

    public void Previous()
    {
        PreviousIndex(ref currentQualityIndex, quailtyNames);
        qualityText.Term = quailtyNames[currentQualityIndex];
    }
    /// <summary>
    /// Wraps to 0 when stepping past the end: with five names, index 4 becomes 0.
    /// </summary>
    protected int NextIndex<T>(ref int currentIndex, List<T> list)
    {
        currentIndex += 1;

        if (currentIndex == list.Count)
        {
            currentIndex = 0;
        }

        return currentIndex;
    }

    /// <summary>
    /// Wraps to the last index when stepping below 0: with five names, index 0 becomes 4.
    /// </summary>
    protected int PreviousIndex<T>(ref int currentIndex, List<T> list)
    {
        currentIndex -= 1;

        if (currentIndex == -1)
        {
            currentIndex = (list.Count - 1);
        }

        return currentIndex;
    }

    public void SwitchSetting()
    {
        // Indices outside 0 to 5 match no case and change nothing. Levels 4 and 5 leave
        // targetFrameRate as it was.
        switch (currentQualityIndex)
        {
            case 0:   
                SetQualityToVeryLow();
                break;
            case 1:
                SetQualityToLow();
                break;
            case 2:
                SetQualityToMedium();
                break;
            case 3:   
                SetQualityToHigh();
                break;
            case 4:
                SetQualityToVeryHigh();
                break;
            case 5:
                SetQualityToVeryDeluxe();
                break;
        }
    }

    public void SetQualityLevel(int level)
    {
        // The second argument, true, applies expensive changes such as anti-aliasing immediately.
        QualitySettings.SetQualityLevel(level,true);
    }


    public void SetQualityToVeryDeluxe()
    {
        SetQualityLevel(5);
    }

    public void SetQualityToVeryHigh()
    {
        SetQualityLevel(4);
    }

    public void SetQualityToHigh()
    {
        SetQualityLevel(3);
        Application.targetFrameRate = 90;
    }

    public void SetQualityToMedium()
    {
        SetQualityLevel(2);
        Application.targetFrameRate = 90;
    }

    public void SetQualityToLow()
    {
        SetQualityLevel(1);
        Application.targetFrameRate = 60;
    }

    public void SetQualityToVeryLow()
    {
        SetQualityLevel(0);
        Application.targetFrameRate = 30;
    }
}
