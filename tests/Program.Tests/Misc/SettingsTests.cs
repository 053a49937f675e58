using UnityEngine;
using Xunit;

/// <summary>
/// The settings menu's quality switch: opened, it starts at the "Very High" level, Next and
/// Previous pick a level (its name on the label, the screenshot level left out) and SwitchSetting
/// applies it with its frame cap.
/// </summary>
public class SettingsTests
{
    [Fact]
    public void TheQualitySwitchCyclesTheLevelsAndAppliesThem()
    {
        TestHost.StartMain();
        TestHost.Run("press SettingsButton", "wait");
        Assert.Equal(("Very High", "High"), (QualitySettings.names[QualitySettings.GetQualityLevel()], TestHost.Run("get QualityManager.qualityText.Term").Trim()));

        TestHost.Run("press Next", "press SwitchSetting");
        Assert.Equal(("Ultra", "Ultra"), (QualitySettings.names[QualitySettings.GetQualityLevel()], TestHost.Run("get QualityManager.qualityText.Term").Trim()));

        TestHost.Run("press Next", "press SwitchSetting");
        Assert.Equal(("Very Low", 30), (QualitySettings.names[QualitySettings.GetQualityLevel()], Application.targetFrameRate));

        TestHost.Run("press Previous", "press SwitchSetting");
        Assert.Equal("Ultra", QualitySettings.names[QualitySettings.GetQualityLevel()]);
    }
}
