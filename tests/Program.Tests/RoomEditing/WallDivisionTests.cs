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
            TestHost.Press(UIRoomEditor.instance.wallOptions, "OpenWallDivisionEditor");
            TestHost.Run("wait");
        }

        [Fact]
        public void BandsTypedOrAddedAndTrimsAreSavedSortedToTheWall()
        {
            Editing.Open2D(Editing.Seed());
            OpenOnWall1();
            // A band added half way up, typed down to 0.6875 m (a quarter of the 2.75 m height),
            // and another added at 0.7 of it.
            TestHost.Run("press AddDivision", "set UIWallDivision.metersInput 0.6875", "set UIWallDivisionEditor.AddSliderIcon 0.7", "press AddDivision");
            TestHost.Run("press OnTopTrimToggled", "press OnBottomTrimToggled");
            Assert.Equal("2.75m\n", TestHost.Run("get UIWallDivisionEditor.TotalHeightDisplay"));

            TestHost.Run("press SaveAndCloseWindow", "wait");
            var wall = MeshCreator.instance.wallProperties[1];
            Assert.Equal(new[] { 0.05f, 0.25f, 0.7f, 0.95f }, wall.division);
            Assert.True(wall.trimTop && wall.trimBottom);
            var bands = MeshCreator.instance.backWalls[1].GetComponentsInChildren<RoomSurface>();
            Assert.Equal(new[] { 0f, 0.1375f, 0.6875f, 1.925f, 2.6125f }, bands.Select(b => (float)System.Math.Round(b.GetComponent<Renderer>().bounds.min.y, 4)).OrderBy(y => y));
            Assert.Single(MeshCreator.instance.backWalls[0].GetComponentsInChildren<RoomSurface>());
            Assert.Equal("False\nnull\n", TestHost.Run("get UIWallDivisionEditor.gameObject.activeSelf", "get UIWallEditorFloating.wall"));

            // Opened again, the wall's bands come back with the trims at the ends.
            OpenOnWall1();
            var values = Rows().Select(r => r.slider.value).OrderBy(v => v).ToArray();
            Assert.Equal(new[] { 0.05f, 0.25f, 0.7f, 0.95f }, values);
            Assert.True(Editor.trimTopSlider.gameObject.activeSelf && Editor.trimBottomSlider.gameObject.activeSelf);

            // Closed without saving, a band added is not kept.
            TestHost.Run("press AddDivision", "press CloseWindow", "wait");
            Assert.Equal((false, 4), (Editor.gameObject.activeSelf, MeshCreator.instance.wallProperties[1].division.Count));
        }

        [Fact]
        public void ABandAddedUnderTheTopTrimAloneStaysWhenTheTrimGoes()
        {
            Editing.Open2D(Editing.Seed());
            OpenOnWall1();
            TestHost.Run("press OnTopTrimToggled", "press AddDivision", "press OnTopTrimToggled", "press SaveAndCloseWindow", "wait");
            var wall = MeshCreator.instance.wallProperties[1];
            Assert.Equal(new[] { 0.5f }, wall.division);
            Assert.False(wall.trimTop);
        }

        /// <summary>Up to ten bands besides the trims: the add button hides at the limit and comes back when one goes.</summary>
        [Fact]
        public void TheAddButtonHidesAtTenBandsBesidesTheTrims()
        {
            Editing.Open2D(Editing.Seed());
            OpenOnWall1();
            TestHost.Run("press OnTopTrimToggled", "press OnBottomTrimToggled");
            for (int i = 1; i < 10; i++) TestHost.Run("set UIWallDivisionEditor.AddSliderIcon " + (i / 10f).ToString(System.Globalization.CultureInfo.InvariantCulture), "press AddDivision");
            Assert.Equal("True\n", TestHost.Run("get UIWallDivisionEditor.AddSliderIcon.gameObject.activeSelf"));
            TestHost.Run("press AddDivision");
            Assert.Equal("False\n", TestHost.Run("get UIWallDivisionEditor.AddSliderIcon.gameObject.activeSelf"));

            var band = Rows().First(r => !r.isTopTrim && r != UIRoomEditor.instance.finishTabWallDivisions.trimBottomSlider);
            TestHost.Press(band.removeSliderbutton);
            TestHost.Run("wait");
            Assert.Equal("True\n", TestHost.Run("get UIWallDivisionEditor.AddSliderIcon.gameObject.activeSelf"));
            TestHost.Run("press SaveAndCloseWindow", "wait");
            Assert.Equal(11, MeshCreator.instance.wallProperties[1].division.Count);
        }
    }
}
