/*
 * Editor test harness that also runs in edit mode because of ExecuteInEditMode. On enable it wires
 * the static SmartAssets delegates to print-only handlers, and it looks up seriesAttribute when
 * Space is pressed.
 */
using UnityEngine;
using TaltaTia.Remote;

[ExecuteInEditMode]
public class SmartAssetsTest : MonoBehaviour
{
    [SerializeField] private string seriesAttribute;
    [SerializeField] private SmartAssets _smartAssets;

    /// <summary>
    /// Overwrites any delegates set earlier, since the fields are static and shared.
    /// </summary>
    private void OnEnable()
    {
        SmartAssets.ProcessFBX = ProcessFBX;
        SmartAssets.ProcessMaterial = ProcessMaterial;
    }

    void Update()
    {
        //SPACE BAR TO TRIGGER CONFIG FIND
        if (Input.GetKeyDown(KeyCode.Space))
        {
            _smartAssets.CheckForSeries(seriesAttribute);
        }
    }

    void ProcessFBX(SeriesConfiguration series)
    {
        print("Key is "+series.attributeKey);
        print("Need to enable "+series.FBX.Count);
    }

    void ProcessMaterial(SeriesConfiguration series)
    {
        print("Key is "+series.attributeKey);
        print("Need to Change Material to  "+series.selectedMaterial);
    }
}
