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
        Misc.Start();
        int from = TestHost.Server.AnalyticsEvents.Count;
        string status = Misc.Run("get UIManager.connectionLoadingText");
        Misc.Run("set UIManager.connectionLoadingText.text x");
        try
        {
            LocalizationManager.CurrentLanguage = "French";
            Misc.Run("wait");
        }
        finally
        {
            LocalizationManager.CurrentLanguage = "English";
        }
        Assert.Equal(status, Misc.Run("get UIManager.connectionLoadingText"));
        Assert.Equal("French", (string)Misc.Events(from, "Language Switched")[0]["event_properties"]["Language"]);
    }
}
