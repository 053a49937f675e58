/*
 * Drives the running program through TestHost commands ("press", "set", "wait", "mouse") and
 * checks the settings menu, the profile and its change-password form, the tooltip, the warning
 * popup and the save effect. Each test starts the main scene with TestHost.StartMain and acts
 * through the UI. It then reads component fields, static flags, PlayerPrefs or the fake server's
 * account records. The settings test changes static flags, PlayerPrefs keys, the screen mode and
 * the language, all of which outlive a test, so its finally block puts them back. In the password
 * tests a "wait" follows each current-password entry before error texts are read or the save is
 * pressed.
 */
using System.Linq;
using DORRATEC;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The settings and profile menus, and the small widgets every screen uses: tooltips, the warning
/// popup, the save effect, the catalogue's search type list and the underlined tabs.
/// </summary>
public class UiPZSettingsTests
{
    /// <summary>
    /// The restart is simulated by setting the static flags back to true before the second
    /// StartMain, so any restored value can only have come from PlayerPrefs.
    /// </summary>
    [Fact]
    public void SettingsChoicesAreSavedAndTheNextStartRestoresThem()
    {
        // The finally block runs even when an assertion fails, so the changed preferences, screen
        // mode and language never reach the tests that follow.
        try
        {
            TestHost.StartMain();
            // These are the untouched defaults, read before any setting is changed.
            Assert.Equal("v1.0.0", TestHost.Get("UISettingsManager.versionNumberText"));
            Assert.Equal("1920 x 1080 (Recommended)", TestHost.Get("UISettingsManager.resolutionDropdown"));

            // The toolbar's button opens it; the tutorial can't start from the login screen.
            TestHost.Run("press SettingsButton", "wait");
            // Run returns the host's output, and a press on a disabled button reports "not
            // interactable" instead of raising its event.
            Assert.Contains("not interactable", TestHost.Run("press OnStartTutorialButton"));
            Assert.Equal("You must load a spec before you start the tutorial", TestHost.Get("UISettingsManager.startTutorialButtonTooltip.tooltipText"));
            // Each press selects one side of a toggle pair. The resolution is chosen by its
            // dropdown text, and Windowed then applies mode and size together, which gives the
            // (Windowed, 1600, 900) checked below.
            TestHost.Run("press Imperial", "press RemoteHide", "press TutorialShow", "set UISettingsManager.resolutionDropdown \"1600 x 900\"", "press Windowed");
            Assert.False(UISettingsManager.isMetric);
            Assert.False(UISettingsManager.isRemoteOn);
            Assert.False(TestHost.Find<UISettingsManager>().remoteControlPanel.activeSelf);
            Assert.False(UISettingsManager.isTutorialStartupOn);
            Assert.Equal((FullScreenMode.Windowed, 1600, 900), (Screen.fullScreenMode, Screen.width, Screen.height));
            Assert.Equal(0, PlayerPrefs.GetInt("METRIC_ON"));
            // The preference stores the dropdown position, not the text: "1600 x 900" is at index
            // 1 of this list.
            Assert.Equal(1, PlayerPrefs.GetInt("RESOLUTION_INDEX"));
            // The link opening is reported in the host output, which lets it be checked without a
            // browser.
            Assert.Contains("Application.OpenURL: https://vendor-home.example/", TestHost.Run("press OnDORRATECLinkButton"));

            // The next start, as a new process: the choices come back from the saved preferences,
            // with the language the login screen saved.
            UISettingsManager.isMetric = UISettingsManager.isRemoteOn = UISettingsManager.isTutorialStartupOn = UISettingsManager.isFullscreen = true;
            // LANGUAGE is written directly, as the login screen would leave it, and the next start
            // must read it back.
            PlayerPrefs.SetString("LANGUAGE", "French");
            TestHost.StartMain();
            var settings = TestHost.Find<UISettingsManager>();
            // Each saved choice must come back both as the toggle's state and, for metric, as the
            // static flag that was forced to true before this start.
            Assert.True(settings.imperialToggle.isOn);
            Assert.False(settings.metricToggle.isOn);
            Assert.False(UISettingsManager.isMetric);
            Assert.True(settings.remoteHideToggle.isOn);
            Assert.False(settings.tutorialShowToggle.isOn);
            Assert.True(settings.windowedToggle.isOn);
            Assert.Equal("1600 x 900", TestHost.Get("UISettingsManager.resolutionDropdown"));
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
        }
        finally
        {
            // All six keys are removed so that the next StartMain in any test reads the defaults
            // again.
            foreach (var key in new[] { "REMOTE_ON", "METRIC_ON", "TUTORIAL_ON", "FULLSCREEN_ON", "RESOLUTION_INDEX", "LANGUAGE" })
                PlayerPrefs.DeleteKey(key);
            // These are the same all-true values the restart relies on, so other tests begin from
            // a known state.
            UISettingsManager.isMetric = UISettingsManager.isRemoteOn = UISettingsManager.isTutorialStartupOn = UISettingsManager.isFullscreen = true;
            // This restores the recommended 1920 x 1080 fullscreen that the test found at its
            // start.
            Screen.SetResolution(1920, 1080, true);
            LocalizationManager.CurrentLanguage = "English";
        }
    }

    [Fact]
    public void ProfileShowsTheAccountAndTheFormChangesItsPassword()
    {
        string email = Pz.NewAccount("Rowan", "Hale");
        // The image id is put on the account's user record before start, so the profile has a
        // photo to load at login.
        TestHost.Server.Users[TestHost.Server.Accounts[email].UserId]["imageId"] = "img-bz-400";
        TestHost.StartMain();
        TestHost.LogIn(email, Pz.Password);
        var user = TestHost.Find<UIUserSettingsManager>();
        // The full name appears twice, in the panel and on its button, and next to it the
        // account's email.
        Assert.Equal(("Rowan Hale", "Rowan Hale", email), (user.nameText.text, user.buttonNameText.text, user.emailText.text));
        // The account's photo, untinted, in place of the default picture.
        Assert.All(user.userImages, photo => Assert.True(photo.texture != null && photo.texture != user.defaultUserImage));
        // Every copy of the photo has to be untinted (white) and sitting at its anchor (zero local
        // position).
        Assert.All(user.userImages, photo => Assert.Equal((Color.white, Vector3.zero), (photo.color, photo.rectTransform.localPosition)));

        // The form opened by its button: its show-password button shows the password typed.
        TestHost.Run("press ChangePasswordButton", "set UIUserSettingsManager.currentPasswordField Wrong-Pass-1", "wait", "press OnShowPasswordToggle");
        Assert.Equal("Password entered is incorrect", user.currentPasswordErrorText.text);
        Assert.Equal(TMPro.TMP_InputField.ContentType.Standard, user.currentPasswordField.contentType);
        TestHost.Run("set UIUserSettingsManager.currentPasswordField " + Pz.Password, "wait",
            "set UIUserSettingsManager.newPasswordField New-Tide-88", "set UIUserSettingsManager.confirmPasswordField New-Tide-88");
        // Once the current password is right and the new and confirm fields match, all three error
        // texts are empty.
        Assert.Equal(("", "", ""), (user.currentPasswordErrorText.text, user.newPasswordErrorText.text, user.confirmPasswordErrorText.text));

        // The 1.5 s wait covers the server call and the panel closing before the results are
        // checked.
        TestHost.Run("press OnSaveNewPasswordButton", "wait 1.5");
        Assert.Equal("New-Tide-88", TestHost.Server.Accounts[email].Password);
        Assert.False(user.closeChangePasswordPanel.activeSelf);
        Assert.Equal("", user.currentPasswordField.text);
        // A successful save also leaves the shared save popup fully visible.
        Assert.Equal(1f, user.saveEffects.popup.alpha);
    }

    [Fact]
    public void PasswordFormKeepsTheSaveBackUntilEveryFieldPasses()
    {
        string email = Pz.NewAccount();
        TestHost.StartMain();
        TestHost.LogIn(email, Pz.Password);
        var user = TestHost.Find<UIUserSettingsManager>();
        TestHost.Run("press ChangePasswordButton");
        // Each row gives the current, new and confirm values and the expected (current, new,
        // confirm) errors. "short-1" has only 7 characters and "No-Digits-Here" has no digit, and
        // each of these also sets the mismatch error even though new and confirm are equal. An
        // empty current password gives only "Required".
        foreach (var (current, next, confirm, errors) in new[]
        {
            (Pz.Password, "short-1", "short-1", ("", "Please input a minimum of 9 characters with at least 1 letter and number.", "The new password and confirmation password do not match.")),
            (Pz.Password, "No-Digits-Here", "No-Digits-Here", ("", "Please input a minimum of 9 characters with at least 1 letter and number.", "The new password and confirmation password do not match.")),
            (Pz.Password, "Tide-Harbour-9", "Tide-Harbour-8", ("", "", "The new password and confirmation password do not match.")),
            ("", "Tide-Harbour-9", "Tide-Harbour-9", ("Required", "", "")),
        })
        {
            TestHost.Run("set UIUserSettingsManager.currentPasswordField " + current, "wait", "set UIUserSettingsManager.newPasswordField " + next,
                "set UIUserSettingsManager.confirmPasswordField " + confirm, "press OnSaveNewPasswordButton", "wait");
            Assert.Equal(errors, (user.currentPasswordErrorText.text, user.newPasswordErrorText.text, user.confirmPasswordErrorText.text));
            // In every rejected case the form stays open and the server keeps the original
            // password.
            Assert.True(user.closeChangePasswordPanel.activeSelf);
            Assert.Equal(Pz.Password, TestHost.Server.Accounts[email].Password);
        }

        // Confirmed, then the new password typed again: the confirmation no longer matches it.
        TestHost.Run("set UIUserSettingsManager.currentPasswordField " + Pz.Password, "wait",
            "set UIUserSettingsManager.newPasswordField Tide-Harbour-7", "press OnSaveNewPasswordButton", "wait");
        // The confirm field still holds "Tide-Harbour-9" from the last row, so changing only the
        // new field to "Tide-Harbour-7" makes them differ.
        Assert.Equal("The new password and confirmation password do not match.", user.confirmPasswordErrorText.text);
        Assert.Equal(Pz.Password, TestHost.Server.Accounts[email].Password);
    }

    [Fact]
    public void TooltipShowsAtTheMouseAfterItsDelayAndFadesWhenTheMouseMoves()
    {
        TestHost.StartMain();
        // The first controller that has a tooltip assigned is taken. Its text is overwritten so
        // the shown text can be checked.
        var hover = System.Array.Find(Object.FindObjectsOfType<UITooltipController>(), c => c.tooltip != null);
        hover.tooltipText = "Aria Lavatory";
        var tooltip = TestHost.Find<UITooltip>();

        // The pointer is placed high on the right before the hover starts, and the tooltip's
        // placement is judged from this position.
        TestHost.Run("mouse 1500 1050");
        hover.OnPointerEnter(null);
        // After 0.5 s nothing shows yet. The next wait passes the delay, so the delay is longer
        // than 0.5 s and ends within that wait.
        TestHost.Run("wait 0.5");
        Assert.False(tooltip.gameObject.activeSelf);
        TestHost.Run("wait");
        Assert.True(tooltip.gameObject.activeSelf);
        Assert.Equal("Aria Lavatory", tooltip.tooltipText.text);
        // At this position the tooltip sits on the cursor with pivot (1, 1) and content aligned
        // right, so it opens to the left and downward.
        Assert.Equal(new Vector3(1500, 1050, 0), tooltip.transform.position);
        Assert.Equal(new Vector2(1, 1), tooltip.GetComponent<RectTransform>().pivot);
        Assert.Equal(TextAnchor.MiddleRight, tooltip.GetComponent<HorizontalLayoutGroup>().childAlignment);

        // A move of 10 pixels keeps the tooltip open, but the larger move of (-100, -50) below
        // hides it.
        TestHost.Run("mouse 1510 1040", "wait");
        Assert.True(tooltip.gameObject.activeSelf);
        TestHost.Run("mouse 1400 1000", "wait");
        Assert.False(tooltip.gameObject.activeSelf);

        // Low on the left the tooltip opens the other way; leaving before the delay shows nothing.
        TestHost.Run("mouse 200 300");
        hover.OnPointerEnter(null);
        TestHost.Run("wait");
        // Low on the left the pivot becomes (0, 0), so the tooltip opens to the right and upward
        // from the cursor.
        Assert.Equal(Vector2.zero, tooltip.GetComponent<RectTransform>().pivot);
        TestHost.Run("mouse 1500 1050", "wait");
        // Here the exit comes before the delay ends, so the tooltip must never appear.
        hover.OnPointerEnter(null);
        hover.OnPointerExit(null);
        TestHost.Run("wait");
        Assert.False(tooltip.gameObject.activeSelf);
    }

    [Fact]
    public void WarningPopupContinuesThenClosesAndHides()
    {
        // A drawing with a product that has no model; a masters.
        string spec = TestHost.NewSpec(TestHost.Unique("Popup Room")), masters = TestHost.Unique("Popup Masters");
        // Removing the "unity" entry from the product's file leaves it without a model. That
        // product is the one that makes the drawing's card warn.
        var faucet = TestHost.Product(41011);
        faucet["file"].AsObject().Remove("unity");
        TestHost.NewDrawing(spec, "Sink wall", new[] { TestHost.Product(41001), faucet });
        Seed.Project(masters, masters: true);
        TestHost.Open(spec);
        var popup = UIManager.Instance.warningPopUp;
        var calls = new System.Collections.Generic.List<string>();
        // The two handlers record the order in which the popup raises its events.
        popup.OnWarningWindowContinue += () => calls.Add("continue");
        popup.OnWarningWindowClosed += () => calls.Add("closed");

        // The drawing's card asks before it is picked up.
        TestHost.Press(TestHost.Find<UISpecDrawingController>());
        // With a caution message the left-aligned title is used and the centred title stays empty.
        Assert.Equal(("", "Caution", "CONTINUE"), (popup.CenterTitle.text, popup.LeftAlignedTitle.text, popup.ContinueButtonText.text));
        Assert.StartsWith("The current drawing contains product(s) that might not have proper assets", popup.CenteredMessage.text);
        TestHost.Press(popup, "OnContinueButtonClicked");
        // Continue raises its own event first and then the closing event, and the popup hides
        // itself.
        Assert.Equal(new[] { "continue", "closed" }, calls);
        Assert.False(popup.gameObject.activeSelf);

        // A masters' spec, picked in its tab of the spec list, only tells it can't be edited yet. No
        // button text: the cancel button alone, centred; no icon: the title centred.
        TestHost.Run("press OnDashboardButtonPressed");
        Assert.True(TestHost.WaitFor("SpecSelection"));
        // This switches to the masters tab, searches for the unique masters name and selects the
        // first row.
        TestHost.Run("wait", "press MastersToggle", "wait", $"set UISpecSelectionManager.searchField \"{masters}\"", "wait", "press OnSelected 0", "wait");
        // The card is picked by its name, which leaves no doubt about which masters' spec raises
        // the popup.
        TestHost.Press(Object.FindObjectsOfType<UISpecSelection>().Single(c => c.specName.text == masters), "OnSelected");
        Assert.Equal(("Coming Soon!", ""), (popup.CenterTitle.text, popup.LeftAlignedTitle.text));
        // With no button text only the cancel button shows, moved to x = 0. An icon alpha of 0
        // hides the icon, and that goes with the centred title.
        Assert.Equal(0f, popup.CancelButton.transform.localPosition.x);
        Assert.Equal(0f, popup.WarningIcon.color.a);
        TestHost.Press(popup, "OnCancelButtonClicked");
        // Cancel raises only the closing event, which adds one "closed" to the record.
        Assert.Equal(new[] { "continue", "closed", "closed" }, calls);
    }

    [Fact]
    public void SaveEffectTintsTheButtonShowsThePopupAndHidesItAgain()
    {
        TestHost.StartMain();
        var effects = TestHost.Find<MainScreenController>().specSaveEffects;
        // A grey starting colour lets the test see that the effect restores the exact colour it
        // found.
        effects.saveImage.color = Color.gray;
        var button = effects.saveImage.GetComponent<Button>();

        // The save button is disabled for the whole effect.
        effects.SaveEffect();
        Assert.False(button.interactable);
        TestHost.Run("wait 0.6");
        // After 0.6 s the image has reached the effect's end colour, and the popup is fully shown
        // 0.3 s later.
        Assert.Equal(effects.end, effects.saveImage.color);
        TestHost.Run("wait 0.3");
        Assert.Equal(1f, effects.popup.alpha);
        TestHost.Run("wait 2.5");
        // After 3.4 s the colour and the button are back, while the popup is still fully visible.
        // It reaches alpha 0 only within the next wait.
        Assert.Equal(Color.gray, effects.saveImage.color);
        Assert.True(button.interactable);
        Assert.Equal(1f, effects.popup.alpha);
        TestHost.Run("wait");
        Assert.Equal(0f, effects.popup.alpha);
    }
}
