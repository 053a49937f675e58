using DORRATEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// White-label theming: once the start has the app's white label (palette, logos, footer), the
/// overrides on the widgets recolour them, put the logo in and replace the product's name with the
/// footer's values; a palette colour that isn't there leaves the widget as it was.
/// </summary>
public class ThemeTests
{
    [Fact]
    public void TheLoginScreenTakesTheWhiteLabelsColoursLogoAndCopyright()
    {
        TestHost.StartMain();
        var login = TestHost.Find<UILoginManager>();

        ColorUtility.TryParseHtmlString("#1F6FB2", out var primary);
        Assert.Equal(primary, login.loginButton.colors.normalColor);
        var logo = login.GetComponentInChildren<LogoOverride>().GetComponent<Image>().sprite;
        Assert.Same(WhiteLabelConfig.logo, logo.texture);
        Assert.Equal("© Stand-in Catalogue Services", login.GetComponentInChildren<LinkOverride>().GetComponent<TextMeshProUGUI>().text);
    }
}
