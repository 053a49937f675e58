using System.Linq;
using DORRATEC;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// White-label theming: once the start has the app's white label (title, palette, logos, footer),
/// the overrides on the login screen's and the toolbar's widgets and on the main camera paint them
/// in the palette's colours, put the logo in, and put the white label's title and footer in place
/// of the product's name.
/// </summary>
public class ThemeTests
{
    static Color Html(string hex, float alpha = 1)
    {
        ColorUtility.TryParseHtmlString(hex, out var colour);
        colour.a = alpha;
        return colour;
    }

    [Fact]
    public void TheOverridesPaintTheLoginScreenTheToolbarAndTheRoomAndNameTheApp()
    {
        Color main = Html("#1F6FB2"), light = Html("#5C9DE0"), dark = Html("#004582"), disabled = Html("#9E9E9E");
        (Color, Color, Color, Color, Color) Colours(Selectable widget) =>
            (widget.colors.normalColor, widget.colors.highlightedColor, widget.colors.pressedColor, widget.colors.selectedColor, widget.colors.disabledColor);
        T[] Painted<T>() where T : Component
        {
            var found = Object.FindObjectsOfType<T>();
            Assert.NotEmpty(found);
            return found;
        }

        // The toggles, shown on the sign-up's company page, take a shade a state.
        TestHost.StartMain();
        TestHost.Run("press ShowSignUp", "wait", "set UILoginManager.emailField " + TestHost.Unique("theme").Replace(' ', '-') + "@harbour.example",
            "set UILoginManager.firstNameField Ari", "set UILoginManager.lastNameField Stone", "set UILoginManager.signUpPasswordField " + Pz.Password,
            "set UILoginManager.confirmPasswordField " + Pz.Password, "press OnSignUpContinueButton", "wait");
        Assert.All(Painted<ToggleColorOverride>(), o => Assert.Equal((main, light, dark, main, disabled), Colours(o.GetComponent<Toggle>())));

        // The login button takes a shade a state; the other buttons keep their states' own alpha.
        Misc.OpenRoom();
        var login = TestHost.Find<UILoginManager>();
        Assert.Equal((main, light, dark, main, disabled), Colours(login.loginButton));
        Assert.All(Painted<ButtonColorsOverrideAlpha>(), o => Assert.Equal((main, light, dark, main, Html("#9E9E9E", 128 / 255f)), Colours(o.GetComponent<Button>())));
        Assert.Contains(Painted<ButtonColorsOverrideAlpha>(), o => o.name == "OnDashboardButtonPressed");
        Assert.All(Painted<TextColorOverride>(), o => Assert.Equal(Html("#212121"), o.GetComponent<TextMeshProUGUI>().color));
        Assert.All(Painted<ImageColorOverride>(), o => Assert.Equal(Html("#FAFAFA"), o.GetComponent<Image>().color));
        Assert.Equal(Html("#EEEEEE"), Camera.main.GetComponent<HDAdditionalCameraData>().backgroundColorHDR);

        // The title, logo and copyright are the white label's.
        Assert.Equal("Stand-in Spec Builder", login.GetComponentInChildren<NameOverride>().GetComponent<TextMeshProUGUI>().text);
        Assert.Same(WhiteLabelConfig.logo, login.GetComponentInChildren<LogoOverride>().GetComponent<Image>().sprite.texture);
        Assert.Equal("© Stand-in Catalogue Services", login.GetComponentInChildren<LinkOverride>().GetComponent<TextMeshProUGUI>().text);
    }
}
