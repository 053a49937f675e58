using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// A wall's horizontal bands and trims (UIWallDivisionEditor), opened from the clicked wall's
    /// options in the 2D editor.
    /// </summary>
    public class WallDivisionTests
    {
        // The editor's rows shown: the bands and the trims.
        static UIWallDivision[] Rows() => UIRoomEditor.instance.finishTabWallDivisions.GetComponentsInChildren<UIWallDivision>();

        static UIWallDivisionEditor Editor => UIRoomEditor.instance.finishTabWallDivisions;

        static void OpenOnWall1()
        {
            Editing.Click2D(new Vector3(0.5f, 0, 1.55f));
            TestHost.Click(UIRoomEditor.instance.wallOptions, "OpenWallDivisionEditor");
            TestHost.Run("wait");
        }

        [Fact]
        public void BandsAndTrimsAreSavedSortedToTheWall()
        {
            Editing.Open2D(Editing.Seed());
            OpenOnWall1();
            TestHost.Run("call UIWallDivisionEditor.AddDivision 0.7", "call UIWallDivisionEditor.AddDivision 0.3");
            TestHost.Click(Editor, "OnTopTrimToggled");
            TestHost.Click(Editor, "OnBottomTrimToggled");
            Assert.Equal("2.75m\n", TestHost.Run("get UIWallDivisionEditor.TotalHeightDisplay"));

            TestHost.Click(Editor, "SaveAndCloseWindow");
            TestHost.Run("wait");
            var wall = MeshCreator.instance.wallProperties[1];
            Assert.Equal(new[] { 0.05f, 0.3f, 0.7f, 0.95f }, wall.division);
            Assert.True(wall.trimTop && wall.trimBottom);
            Assert.Equal(5, MeshCreator.instance.backWalls[1].GetComponentsInChildren<RoomSurface>().Length);
            Assert.Equal(1, MeshCreator.instance.backWalls[0].GetComponentsInChildren<RoomSurface>().Length);
            Assert.Equal("False\nnull\n", TestHost.Run("get UIWallDivisionEditor.gameObject.activeSelf", "get UIWallEditorFloating.wall"));

            // Opened again, the wall's bands come back with the trims at the ends.
            OpenOnWall1();
            var values = Rows().Select(r => r.slider.value).OrderBy(v => v).ToArray();
            Assert.Equal(new[] { 0.05f, 0.3f, 0.7f, 0.95f }, values);
            Assert.True(Editor.trimTopSlider.gameObject.activeSelf && Editor.trimBottomSlider.gameObject.activeSelf);

            // Closed without saving, a band added is not kept.
            TestHost.Run("call UIWallDivisionEditor.AddDivision 0.5");
            TestHost.Click(Editor, "CloseWindow");
            TestHost.Run("wait");
            Assert.Equal((false, 4), (Editor.gameObject.activeSelf, MeshCreator.instance.wallProperties[1].division.Count));
        }

        /// <summary>Up to ten bands besides the trims: the add button hides at the limit and comes back when one goes.</summary>
        [Fact]
        public void TheAddButtonHidesAtTenBandsBesidesTheTrims()
        {
            Editing.Open2D(Editing.Seed());
            OpenOnWall1();
            TestHost.Run("call UIWallDivisionEditor.OnTopTrimToggled", "call UIWallDivisionEditor.OnBottomTrimToggled");
            for (int i = 1; i < 10; i++) TestHost.Run("call UIWallDivisionEditor.AddDivision " + (i / 10f).ToString(System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("True\n", TestHost.Run("get UIWallDivisionEditor.AddSliderIcon.gameObject.activeSelf"));
            TestHost.Run("call UIWallDivisionEditor.AddDivision 0.55");
            Assert.Equal("False\n", TestHost.Run("get UIWallDivisionEditor.AddSliderIcon.gameObject.activeSelf"));

            var band = Rows().First(r => !r.isTopTrim && r != UIRoomEditor.instance.finishTabWallDivisions.trimBottomSlider);
            band.removeSliderbutton.onClick.Invoke();
            TestHost.Run("wait");
            Assert.Equal("True\n", TestHost.Run("get UIWallDivisionEditor.AddSliderIcon.gameObject.activeSelf"));
            TestHost.Run("call UIWallDivisionEditor.SaveAndCloseWindow", "wait");
            Assert.Equal(11, MeshCreator.instance.wallProperties[1].division.Count);
        }
    }
}
