/*
 * Tests of the room's download panel, driven by pressing buttons by name through TestHost.Run and
 * reading fields with TestHost.Get. OpenDownloads opens a spec with a unique name and waits for
 * the panel. It returns that name because the brochure file name and the print job's contents
 * include it. Results are checked both in the UI and on TestHost.Server, which records uploaded
 * files, print jobs and user records. The contact tests change the shared user record 1001; one
 * puts the changed fields back in a finally block.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The room's download panel (toolbar's download button, then the brochure, spec-booklet and
/// submittal tabs): covers, a screenshot per drawing, the booklet's contact card, the prepare and
/// download steps.
/// </summary>
public class DownloadTests
{
    static UIBrochureDownloadManager Panel => TestHost.Find<UIBrochureDownloadManager>();

    // The room of a new spec with its download panel open (the covers and the user's card loaded).
    static string OpenDownloads(string name)
    {
        // A unique name keeps the specs of separate tests apart and gives each downloaded file its
        // own name.
        name = TestHost.Unique(name);
        App.OpenSpec(name);
        TestHost.Run("press ShowPannel", "wait");
        // Wrapping WaitFor in an assertion fails the test if the panel never appears.
        Assert.True(TestHost.WaitFor("DownloadPanel"));
        return name;
    }

    [Fact]
    public void BrochureIsPreparedWithTheDrawingsScreenshotAndDownloadedThenTheNextPreparationIsCancelled()
    {
        string name = OpenDownloads("Brochure");
        Assert.Equal(new[] { "Classic", "Modern" }, Panel.brochureCoverImagesHolder.GetComponentsInChildren<UIBrochureCoverImageButton>().Select(c => c.text.text));
        Assert.Equal("101", TestHost.Get("UIBrochureDownloadManager.brochureCoverImageId"));
        // Nothing to prepare until the drawing has a screenshot: one taken, picked from its row's list.
        Assert.Equal("ContinueBrochure is not interactable\n", TestHost.Run("press ContinueBrochure"));
        TestHost.Run("press ShowCaptureDropdown", "press OnTakeScreenshotButtonPressed", "wait");
        var row = Panel.drawingScreenshotSelectorHolder.GetComponentInChildren<UIBrochureDrawingScreenshotSelector>();
        Assert.Equal("Sink wall", row.drawingNameText.text);
        TestHost.Press(row, "OnScreenshotSelectionButton");
        var shot = Panel.screenshotButtonHolder.GetComponentInChildren<UIBrochureScreenshotButton>();
        TestHost.Press(shot, "OnScreenshotButton");
        Assert.False(Panel.screenshotDropdownPanel.activeSelf);
        // The row shows the same sprite instance as the chosen screenshot button.
        Assert.Same(shot.screenshotImage.sprite, row.drawingCurrentScreenshotImage.sprite);
        // The screenshot is uploaded, and its file id is a key in the server's files.
        Assert.True(TestHost.Server.Files.ContainsKey(shot.fileId));

        TestHost.Run("press ContinueBrochure", "wait");
        Assert.True(Panel.loadingSuccessPanel.activeSelf);
        // The slider at its maximum shows that preparation finished.
        Assert.Equal(Panel.loadingSlider.maxValue, Panel.loadingSlider.value);
        TestHost.Run("press OnDownloadButtonPressed", "wait");
        // The file name has a space after "product-brochure-", and the file sits under
        // persistentDataPath/Downloads.
        string file = Path.Combine(Application.persistentDataPath, "Downloads", "product-brochure- " + name + ".txt");
        Assert.Contains("AR-100-W  Aria Wall-Hung Lavatory  (Northshore)", File.ReadAllText(file));
        Assert.False(Panel.downloadFilePanel.activeSelf);

        // The next one, cancelled while it is prepared: the tabs are locked meanwhile, and no file
        // is offered.
        var tab = Panel.uiDownloadTabsManager.tabs[0].GetComponent<Button>();
        TestHost.Run("press ContinueBrochure");
        // No wait is run here, so the check sees the tabs while preparation is still going.
        Assert.False(tab.interactable);
        TestHost.Run("press OnCancelButtonPressed", "wait");
        Assert.False(Panel.downloadFilePanel.activeSelf);
        Assert.False(Panel.loadingSuccessPanel.activeSelf);
        Assert.True(tab.interactable);
    }

    [Fact]
    public void PickedCoverAndOfficeCardGoIntoTheSpecBooklet()
    {
        OpenDownloads("Booklet");
        // The spec booklet keeps its own cover id, separate from the brochure's.
        Assert.Equal("201", TestHost.Get("UIBrochureDownloadManager.specBookletCoverImageId"));
        TestHost.Press(Panel.brochureCoverImagesHolder.GetComponentsInChildren<UIBrochureCoverImageButton>()[1]);
        Assert.Equal("102", TestHost.Get("UIBrochureDownloadManager.brochureCoverImageId"));

        // The card starts with the user; the office's has no e-mail and can't be edited.
        Assert.Equal("Dana Reyes", Panel.nameText.text);
        Assert.Equal("designer@northwind.example", Panel.emailText.text);
        // Option 1 of the dropdown is the office card.
        TestHost.Run("set UIBrochureDownloadManager.contactInfoDropdown 1", "wait");
        Assert.Equal("Northwind Interiors", Panel.nameText.text);
        Assert.False(Panel.emailHolder.activeSelf);
        Assert.False(Panel.contactInfoEditButton.interactable);
        Assert.Equal("office", TestHost.Get("UIBrochureDownloadManager.specBookletContactInfo.type"));

        TestHost.Run("press SpecificationBookletTab", "press ContinueSpecificationBooklet", "wait");
        Assert.True(Panel.loadingSuccessPanel.activeSelf);
        // The print job is found by its "type" field, and its contents include the unique spec
        // name.
        Assert.Contains(TestHost.Server.PrintJobs.Values, job => (string)job.Data["type"] == "spec-booklet" && job.Contents.Contains("Booklet"));
    }

    [Fact]
    public void EditedContactDetailsAreSavedToTheUsersProfile()
    {
        OpenDownloads("Contact");
        // This is the server's live record, so saves made through the panel show up in it
        // directly.
        var user = TestHost.Server.Users[1001];
        string mobile = (string)user["mobilePhone"];
        try
        {
            TestHost.Run("press ContactInfoEditInit", "wait");
            Assert.True(Panel.contactInfoEditPanel.activeSelf);
            Assert.Equal("Reyes", Panel.lastNameField.text);
            // The quoted "" sets the direct line to an empty string.
            TestHost.Run("set UIBrochureDownloadManager.jobTitleField Lead Designer", "set UIBrochureDownloadManager.directLineField \"\"",
                "set UIBrochureDownloadManager.mobileField 416-555-0177", "press ContactInfoEditSave", "wait");

            Assert.Equal("Lead Designer", (string)user["jobTitle"]);
            // No office line: the card shows the mobile number.
            Assert.Equal("416-555-0177", Panel.phoneText.text);
        }
        finally
        {
            user["mobilePhone"] = mobile;
            // Office phone and job title are reset to fixed values rather than captured ones.
            user["officePhone"] = "416-555-0114";
            user["jobTitle"] = "Interior Designer";
        }
    }

    [Fact]
    public void EmptyRequiredContactFieldIsMarkedAndNothingIsSaved()
    {
        OpenDownloads("Required");
        TestHost.Run("press ContactInfoEditInit", "wait", "set UIBrochureDownloadManager.lastNameField \"\"",
            "set UIBrochureDownloadManager.jobTitleField Owner", "press ContactInfoEditSave", "wait");

        var marker = Panel.lastNameField.GetComponent<UIContactInfoRequiredFields>();
        Assert.Equal("Required", marker.errorText.text);
        Assert.Equal(marker.invalidColour, marker.titleText.color);
        // Neither the missing last name nor the job title reached the server, so the save was
        // rejected as a whole.
        Assert.Equal("Reyes", (string)TestHost.Server.Users[1001]["lastName"]);
        Assert.Equal("Interior Designer", (string)TestHost.Server.Users[1001]["jobTitle"]);
        TestHost.Run("set UIBrochureDownloadManager.lastNameField Reyes");
        // Typing a value into the field clears its error text.
        Assert.Equal("", marker.errorText.text);
    }
}
