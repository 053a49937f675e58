using UnityEngine;
using Xunit;

/// <summary>
/// The settings menu's quality switch: it starts at the "Very High" level, Next and Previous pick a
/// level (its name on the label, the screenshot level left out) and SwitchSetting applies it with
/// its frame cap.
/// </summary>
public class SettingsTests
{
    [Fact]
    public void TheQualitySwitchCyclesTheLevelsAndAppliesThem()
    {
        TestHost.StartMain();
        TestHost.Find<UISettingsManager>().transform.parent.gameObject.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(("Very High", "High"), (QualitySettings.names[QualitySettings.GetQualityLevel()], TestHost.Run("get QualityManager.qualityText.Term").Trim()));

        Misc.Click("Next");
        Misc.Click("SwitchSetting");
        Assert.Equal(("Ultra", "Ultra"), (QualitySettings.names[QualitySettings.GetQualityLevel()], TestHost.Run("get QualityManager.qualityText.Term").Trim()));

        Misc.Click("Next");
        Misc.Click("SwitchSetting");
        Assert.Equal(("Very Low", 30), (QualitySettings.names[QualitySettings.GetQualityLevel()], Application.targetFrameRate));

        Misc.Click("Previous");
        Misc.Click("SwitchSetting");
        Assert.Equal("Ultra", QualitySettings.names[QualitySettings.GetQualityLevel()]);
    }
}
