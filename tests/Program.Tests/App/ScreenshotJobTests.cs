/*
 * Drives the room screen through TestHost console commands and checks each screenshot in three
 * places: the PNG written under the persistent data path, the spec config's screenShots array on
 * the test server, and the gallery tiles. The Size helper reads a PNG's dimensions from its IHDR
 * header. Width is the big-endian integer at bytes 16–19 and height the one at 20–23, after the
 * 8-byte signature and the chunk's length and type. RoomWithShots writes three files and their
 * config entries to the server before the spec is opened, so the gallery loads them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using StandinServer;
using UnityEngine;
using Xunit;

/// <summary>The room screen's screenshots (standard and 4K) and the spec's screenshot gallery.</summary>
public class ScreenshotJobTests
{
    /// <summary>
    /// Passing true includes inactive tiles, because the gallery filters hide tiles by deactivating
    /// them; callers that want visible tiles filter on activeSelf themselves.
    /// </summary>
    static UIGalleryImage[] Tiles() => TestHost.Find<ImageGallery>().GalleryImagesContainer.GetComponentsInChildren<UIGalleryImage>(true);

    /// <summary>
    /// Reads the live JSON node from the server's spec record, keyed by the spec id parsed to long,
    /// so a call made after the app saves sees the new entries.
    /// </summary>
    static JsonArray StoredShots(MainSceneTests.Seed.Made spec) => TestHost.Server.Specs[long.Parse(spec.Id)].Config["config"]["screenShots"].AsArray();

    // A PNG's width and height, from its header.
    static (int, int) Size(byte[] png) => ((png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19], (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);

    /// <summary>
    /// A unique name gives each test its own spec id, and with it its own Screenshots subfolder for
    /// downloads.
    /// </summary>
    static MainSceneTests.Seed.Made Room() => MainSceneTests.Seed.Spec(TestHost.Unique("Shot Room"), withPlacedDrawing: true);

    [Fact]
    public void AStandardAndA4KScreenshotAreSavedUploadedAndShownAsTilesAndOnePickedIsDownloaded()
    {
        var spec = Room();
        Shell.Open(spec);
        // The capture list's standard shot: the effect shows the picture as it is taken, and goes.
        TestHost.Run("press ShowCaptureDropdown", "press OnTakeScreenshotButtonPressed");
        var effect = TestHost.Find<ScreenshotEffectController>();
        Assert.True(effect.img.transform.parent.gameObject.activeInHierarchy);
        TestHost.Run("wait", "press ShowCaptureDropdown", "press OnTakeScreenshotButtonPressedHD", "wait");
        // By the time the 4K capture and its wait have finished, the effect object has been
        // switched off.
        Assert.False(effect.gameObject.activeSelf);

        var shots = StoredShots(spec);
        // Entries follow press order, with index 0 the standard shot and index 1 the 4K one;
        // imageType 0 and 1 match the values RoomWithShots uses for those kinds.
        Assert.Equal(2, shots.Count);
        string name = (string)shots[0]["screenShotName"], name4K = (string)shots[1]["screenShotName"];
        Assert.Equal((true, 0, true, 1), (name.EndsWith("_SD"), (int)shots[0]["imageType"], name4K.EndsWith("_4K"), (int)shots[1]["imageType"]));
        // The local copy is named screenShotName plus .png. For example, header bytes 00 00 07 80
        // give a width of 0x0780 = 1920 and 00 00 04 38 give a height of 1080.
        Assert.Equal((1920, 1080), Size(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Screenshots", name + ".png"))));
        Assert.Equal((1920, 1080), Size(TestHost.Server.Files[(string)shots[0]["screenShotId"]].Bytes));
        Assert.Equal((3840, 2160), Size(TestHost.Server.Files[(string)shots[1]["screenShotId"]].Bytes));
        // The label shows the last capture's path with no extension, so after both presses it
        // names the 4K file.
        Assert.Equal("Saved at " + Path.Combine(Application.persistentDataPath, "Screenshots", name4K), effect.path.text);
        // The tiles are expected in the stored array's order, each carrying its name, its type
        // label and the file id it was fetched by.
        Assert.Equal(new[] { (name, "SD", (string)shots[0]["screenShotId"]), (name4K, "4K", (string)shots[1]["screenShotId"]) },
            Tiles().Select(t => (t.ssName, t.imgeTypeText.text, t.ssFileID)));

        // In the downloads, the 4K tile picked by its toggle, then the gallery's download.
        TestHost.Run("press ShowPannel", "wait", "press Select 1", "press OnDownload", "wait");
        // "Select 1" toggles only the second tile, the 4K one. A single file in the spec's folder
        // shows that the download took only the selection.
        Assert.Equal(new[] { name4K + ".png" }, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Screenshots", spec.Id)).Select(Path.GetFileName));
    }

    // A spec whose config lists screenshots already uploaded: a standard one, a 4K one and a 360.
    static MainSceneTests.Seed.Made RoomWithShots()
    {
        var spec = Room();
        var shots = new JsonArray();
        // Type numbers 0, 1 and 2 are the imageType values the gallery's standard, 4K and 360
        // filters separate.
        foreach (var (name, type) in new[] { ("Lobby_SD", 0), ("Lobby_4K", 1), ("Lobby_360", 2) })
        {
            // A fresh id per file keeps these entries from colliding with files other tests put on
            // the shared server.
            string id = Guid.NewGuid().ToString("N");
            TestHost.Server.Files[id] = new StoredFile { Id = id, MediaType = "image/png", FileName = name + ".png", Bytes = Png.Blank(64, 36), UserId = 1001 };
            shots.Add(new JsonObject { ["screenShotId"] = id, ["screenShotName"] = name, ["imageType"] = type });
        }
        // The whole screenShots array is replaced before Shell.Open, so the app sees these three
        // when it loads the spec's config.
        TestHost.Server.Specs[long.Parse(spec.Id)].Config["config"]["screenShots"] = shots;
        return spec;
    }

    [Fact]
    public void TheGalleryLoadsTheSpecsScreenshotsAndShowsOneTypeAtATime()
    {
        Shell.Open(RoomWithShots());
        TestHost.Run("press ShowPannel", "wait");
        // Names are sorted so the check does not depend on the order the tiles were created in.
        string[] Shown() => Tiles().Where(t => t.gameObject.activeSelf).Select(t => t.ssName).OrderBy(n => n).ToArray();

        Assert.Equal(new[] { "Lobby_360", "Lobby_4K", "Lobby_SD" }, Shown());
        // The download panel's filter buttons.
        var filters = TestHost.Find<UIDownloadTabsManager>();
        // Each filter leaves active only the tiles of its own type; ShowAllImages brings all three
        // back.
        TestHost.Press(filters, "ShowHDImages");
        Assert.Equal(new[] { "Lobby_4K" }, Shown());
        TestHost.Press(filters, "ShowStandardImages");
        Assert.Equal(new[] { "Lobby_SD" }, Shown());
        TestHost.Press(filters, "Show360Images");
        Assert.Equal(new[] { "Lobby_360" }, Shown());
        TestHost.Press(filters, "ShowAllImages");
        Assert.Equal(3, Shown().Length);

        // A tile's click shows its picture large.
        var gallery = TestHost.Find<ImageGallery>();
        // Tiles() is read again after the press so the comparison uses the clicked tile's current
        // sprite.
        TestHost.Press(Tiles()[1]);
        Assert.Equal((Tiles()[1].img, true), (gallery.PreviewImage.sprite, gallery.PreviewImagePanel.gameObject.activeSelf));
    }

    [Fact]
    public void SelectedScreenshotsAreSavedToTheSpecsFolderOrDeletedFromTheSpec()
    {
        var spec = RoomWithShots();
        Shell.Open(spec);
        var gallery = TestHost.Find<ImageGallery>();
        // In the downloads: nothing selected, nothing to download.
        TestHost.Run("press ShowPannel", "wait");
        // With nothing selected the download button is not interactable, and Press returns that
        // message instead of invoking the handler.
        Assert.Contains("not interactable", TestHost.Press(gallery, "OnDownload"));
        TestHost.Press(gallery, "OnSelectAll");
        TestHost.Press(gallery, "OnDeselectAll");
        // Selecting all and then deselecting all hides the selection panel and disables download
        // again, the same as never selecting.
        Assert.Equal((false, false), (gallery.selectionPanel.activeSelf, gallery.downloadButton.interactable));
        TestHost.Press(gallery, "OnSelectAll");
        Assert.Equal((true, "3 images selected"), (gallery.selectionPanel.activeSelf, gallery.selectionText.GetComponent<TMPro.TMP_Text>().text));

        TestHost.Press(gallery.downloadButton);
        TestHost.Run("wait");
        string folder = Path.Combine(Application.persistentDataPath, "Screenshots", spec.Id);
        // Every selected shot lands in the spec-id folder as screenShotName plus .png.
        Assert.Equal(new[] { "Lobby_360.png", "Lobby_4K.png", "Lobby_SD.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));

        // All three are still selected after the download. Toggling the standard tile deselects
        // it, so the delete acts on the 4K and 360 shots, and Lobby_SD is the one left.
        TestHost.Press(Tiles().Single(t => t.ssName == "Lobby_SD").toggle);
        TestHost.Press(gallery, "OnDelete");
        TestHost.Press(gallery, "OnDeleteConfirm");
        TestHost.Run("wait");
        Assert.Equal(new[] { "Lobby_SD" }, Tiles().Select(t => t.ssName));
        // The delete removes the entries from the server's config as well as from the gallery.
        Assert.Equal(new[] { "Lobby_SD" }, StoredShots(spec).Select(s => (string)s["screenShotName"]));
        Assert.False(gallery.selectionPanel.activeSelf);
    }
}
