using I2.Loc;
using Xunit;

/// <summary>
/// A language change (I2's language selector sets LocalizationManager.CurrentLanguage): analytics
/// records it, and the connection label is written again in the new language.
/// </summary>
public class LanguageTests
{
    [Fact]
    public void ALanguageChangeIsRecordedAndTheConnectionLabelRewritten()
    {
        TestHost.StartMain();
        int from = TestHost.Server.AnalyticsEvents.Count;
        string status = TestHost.Run("get UIManager.connectionLoadingText");
        TestHost.Run("set UIManager.connectionLoadingText.text x");
        try
        {
            LocalizationManager.CurrentLanguage = "French";
            TestHost.Run("wait");
        }
        finally
        {
            LocalizationManager.CurrentLanguage = "English";
        }
        Assert.Equal(status, TestHost.Run("get UIManager.connectionLoadingText"));
        Assert.Equal("French", (string)Misc.Events(from, "Language Switched")[0]["event_properties"]["Language"]);
    }
}
