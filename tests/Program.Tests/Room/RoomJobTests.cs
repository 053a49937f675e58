using System;
using System.Collections.Generic;
using System.Linq;
using DORRATEC;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace RoomJobs
{
    /// <summary>
    /// The room's meshes (MeshCreator) as a spec opens, and what the room editor and the 3D room do to
    /// them: wall points, divisions, trims, wall decor and lights, surface finishes with undo, the
    /// surfaces hidden from the camera.
    /// </summary>
    public class RoomJobTests
    {
        static MeshCreator Mesh => MeshCreator.instance;

        // The mesh's vertices in world space.
        static Vector3[] Vertices(GameObject surface) =>
            surface.GetComponent<MeshFilter>().sharedMesh.vertices.Select(surface.transform.TransformPoint).ToArray();

        static void Contains(IEnumerable<Vector3> points, Vector3 point) =>
            Assert.True(points.Any(p => Vector3.Distance(p, point) < 1e-3f), $"no vertex at {point}: {string.Join(" ", points)}");

        [Fact]
        public void OpeningASpecBuildsTheRoomFromItsWallPoints()
        {
            TestHost.Open(TestHost.NewSpec("Build"));

            var corners = Mesh.wallProperties.Select(w => w.wallPoints).ToArray();
            Assert.Equal(new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) }, corners);
            var floor = Mesh.meshSurfaces.Single(s => s.name == "Floor");
            var ceiling = Mesh.meshSurfaces.Single(s => s.name == "Ceiling");
            foreach (var corner in corners)
            {
                Contains(Vertices(floor), corner);
                Contains(Vertices(ceiling), corner + Vector3.up * 2.75f);
            }
            Assert.Equal("Floor Tiles", floor.GetComponent<RoomSurface>().assignedMaterial.productTitle);

            // One band a wall, upright between its two corners; a back wall behind each, outside the room.
            Assert.Equal(4, Mesh.backWalls.Count);
            for (int i = 0; i < 4; i++)
            {
                var band = Mesh.backWalls[i].GetComponentsInChildren<RoomSurface>().Single().gameObject;
                Assert.Equal("Wall", band.tag);
                foreach (var corner in new[] { corners[i], corners[(i + 1) % 4] })
                {
                    Contains(Vertices(band), corner);
                    Contains(Vertices(band), corner + Vector3.up * 2.75f);
                }
                Assert.All(Vertices(Mesh.backWalls[i]), v => Assert.True(v.y >= 0 && v.y <= 2.75f + 1e-3f && (Math.Abs(v.x) >= 2 - 1e-3f || Math.Abs(v.z) >= 1.5f - 1e-3f), "back wall vertex " + v));
                var middle = (corners[i] + corners[(i + 1) % 4]) / 2;
                Assert.Equal(0.15f, Vertices(Mesh.backWalls[i]).Max(v => Vector3.Dot(v - middle, middle.normalized)), 3);
            }
            Assert.Equal(new[] { "Floor", "Ceiling", "Wall", "Wall", "Wall", "Wall" }, RoomManager.Instance.currentRoomTemplate.roomSurfaces.Select(s => s.tag));

            // The room's default light hangs over the middle of the floor at the ceiling.
            Rooms.Near(new Vector3(0, 2.75f, 0), Assert.Single(Mesh.lightObjects).transform.position);
            Assert.Equal(4, RoomManager.Instance.currentRoomDefinition.wallProperties.Count);
        }

        [Fact]
        public void SurfacesFacingAwayFromTheCameraAreHidden()
        {
            TestHost.Open(TestHost.NewSpec("Visibility"));
            // The camera looks from the -z side: the near wall (the fourth) is hidden, the far one shown.
            var walls = Mesh.backWalls.Select(b => b.GetComponentInChildren<RoomSurface>()).ToArray();
            Assert.Equal(new[] { true, true, true, false }, walls.Select(w => w.IsVisible()));
            Assert.Equal((int)Layer.Mask, Mesh.backWalls[3].layer);
            Assert.True(Mesh.meshSurfaces.Single(s => s.name == "Floor").GetComponent<RoomSurface>().IsVisible());

            TestHost.Run("press RotateRight", "press RotateRight", "press RotateRight", "press RotateRight", "wait 0.1");   // on-screen, an eighth of a turn each
            Assert.Equal(new[] { true, false, true, true }, walls.Select(w => w.IsVisible()));
            Assert.Equal((int)Layer.RoomWithCutout, Mesh.backWalls[3].layer);
        }

        [Fact]
        public void WallPointsDivisionsAndTrimsEditedInTheRoomEditorRebuildTheRoom()
        {
            TestHost.Open(TestHost.NewSpec("Edit"));
            TestHost.Run("press SetOrthoView", "wait");
            Assert.True(Mesh.backWalls.All(b => b.GetComponent<BoxCollider>().enabled));
            Assert.DoesNotContain(Mesh.meshSurfaces, s => s.name == "Ceiling");

            // A point added on the far wall (pushed out to 2.5 m, dropped to the floor) splits it in two.
            UIRoomEditor.instance.CreateWallPoint(new Vector3(0, 0.7f, 2.5f), Mesh.backWalls[1].transform);
            Assert.Equal(new Vector3(0, 0, 2.5f), Mesh.wallProperties[2].wallPoints);
            Assert.Equal(5, Mesh.backWalls.Count);
            Assert.Equal(5, UIRoomEditor.instance.followPoints.Count);
            Contains(Vertices(Mesh.meshSurfaces.Single(s => s.name == "Floor")), new Vector3(0, 0, 2.5f));

            // A division at 40 % of the height with a top trim: the first wall gets two bands.
            Mesh.SetWallDivision(new List<float> { 0.4f }, Mesh.backWalls[0].transform, true, false);
            Assert.Equal((true, false), Mesh.GetTrims(Mesh.backWalls[0].transform));
            var bands = Mesh.backWalls[0].GetComponentsInChildren<RoomSurface>().Select(b => Vertices(b.gameObject).Select(v => v.y)).ToArray();
            Assert.Equal(new[] { (0f, 1.1f), (1.1f, 2.75f) }, bands.Select(y => ((float)Math.Round(y.Min(), 3), (float)Math.Round(y.Max(), 3))));

            // Deleting the added point joins the far wall again; the first wall keeps its division.
            TestHost.Press(UIRoomEditor.instance.followPoints[2]);
            TestHost.Run("press DeletePoint", "wait");
            Assert.Equal(4, Mesh.backWalls.Count);
            Assert.Equal(new List<float> { 0.4f }, Mesh.GetWallDivisions(Mesh.backWalls[0].transform));

            // Back in the 3D room the ceiling is built again, and the room definition holds the walls.
            TestHost.Run("press SetPerspView", "wait");
            Assert.Contains(Mesh.meshSurfaces, s => s.name == "Ceiling");
            Assert.False(Mesh.backWalls[0].GetComponent<BoxCollider>().enabled);
            Assert.Equal(new List<float> { 0.4f }, RoomManager.Instance.currentRoomDefinition.wallProperties[0].division);
        }

        [Fact]
        public void ADoorAWindowAndALightPlacedFromTheEditorsButtonsAreMovedAndStoredWithTheSpec()
        {
            string specId = TestHost.NewSpec("Decor");
            TestHost.Open(specId);
            TestHost.Run("press SetOrthoView", "wait");

            // A door held over the far wall near its corner stays its half width and padding (0.6 m) in.
            Rooms.Place(WALL_DECOR_TYPE.Door, new Vector3(-1.9f, 0, 1.575f));
            var door = Mesh.wallProperties[1].wallDecor.Single();
            Assert.Equal("Door", Mesh.wallProperties[1].wallDecorTypes.Single());
            Rooms.Near(new Vector3(-1.4f, 0, 1.5f), door.transform.position);

            // The door (selected as placed) dragged along its wall; the 2D camera doesn't pan with it.
            var camera = UIRoomEditor.instance.roomEditorCamera.transform.position;
            string onDoor = Rooms.Over(door.transform.position + new Vector3(0, 0, -0.2f));
            TestHost.Run(onDoor);
            InputSimulation.MouseButton(0, true);
            TestHost.Run(onDoor, Rooms.Over(new Vector3(-0.5f, 0, 1.4f)));
            InputSimulation.MouseButton(0, false);
            TestHost.Run("wait 0.1");
            Rooms.Near(new Vector3(-0.5f, 0, 1.5f), door.transform.position);
            Assert.Equal(camera, UIRoomEditor.instance.roomEditorCamera.transform.position);

            Rooms.Place(WALL_DECOR_TYPE.Window, new Vector3(1, 0, -1.575f));
            Assert.Equal("Window", Mesh.wallProperties[3].wallDecorTypes.Single());

            // A light follows the cursor at the ceiling; its marker then drags it elsewhere.
            Rooms.Place(WALL_DECOR_TYPE.Light, new Vector3(1, 0, -0.5f));
            var light = Mesh.lightObjects.Last();
            Rooms.Near(new Vector3(1, 2.75f, -0.5f), Mesh.lights[1].lightPosition);
            var marker = UIRoomEditor.instance.followLights.Single(m => m.target == light.transform);
            EventSystem.hostPointerOverUI = true;
            InputSimulation.MouseButton(0, true);
            marker.GetComponent<UIFollowPointLight>().OnDrag(new PointerEventData(EventSystem.current));
            TestHost.Run(Rooms.Over(new Vector3(-1, 0, 1)));
            EventSystem.hostPointerOverUI = false;
            InputSimulation.MouseButton(0, false);
            TestHost.Run("wait 0.1");
            Assert.Equal(2, Mesh.lights.Count);
            Rooms.Near(new Vector3(-1, 2.75f, 1), Mesh.lights[1].lightPosition);

            // The 3D room rebuilt from the edited definition has them where they were put; the
            // toolbar's save (confirmed) stores them with the spec.
            TestHost.Run("press SetPerspView", "wait");
            Rooms.Near(new Vector3(-0.5f, 0, 1.5f), Mesh.wallProperties[1].wallDecor.Single().transform.position);
            Assert.Equal(2, Mesh.lightObjects.Count);
            Rooms.Near(new Vector3(0, 2.75f, 0), Mesh.lightObjects[0].transform.position);
            Rooms.Near(new Vector3(-1, 2.75f, 1), Mesh.lightObjects[1].transform.position);
            TestHost.Run("press OnSaveSpecRemotelyButtonPressed", "press OnContinueButtonClicked", "wait");
            var stored = TestHost.Server.Specs[long.Parse(specId)].Config["config"]["currentRoomDefinition"];
            Assert.Equal(new[] { "", "Door", "", "Window" }, stored["wallProperties"].AsArray().Select(w => string.Join(",", w["wallDecorTypes"].AsArray().Select(t => (string)t))));
            Assert.Equal(2, stored["lights"].AsArray().Count);
            // Both give light: the new spec's default one and the one placed.
            Assert.All(stored["lights"].AsArray(), l => Assert.True((float)l["lightIntensity"] > 0));
        }

        // A left click on a point of the room as the 3D room's camera shows it.
        static string Click(Vector3 world)
        {
            var screen = Camera.main.WorldToScreenPoint(world);
            return $"mouse {screen.x} {screen.y} 0";
        }

        [Fact]
        public void AClickedWallIsPaintedThenTiledAndCtrlZUndoesBoth()
        {
            TestHost.Open(TestHost.NewSpec("Paint"));
            TestHost.Run("scroll 10");   // zoomed in: the camera inside the room
            TestHost.Run(Click(new Vector3(0.5f, 1.5f, 1.5f)), "wait 0.1");
            var wall = Mesh.backWalls[1].GetComponentInChildren<RoomSurface>();
            Assert.Equal(wall.gameObject, RoomManager.Instance.selectedObject);
            Assert.Equal(wall, UIManager.Instance.uiTabsMaterialManager.currentSurface);

            var paint = UIManager.Instance.uiTabsMaterialManager.paintColourPaletteManager.paintTiles[12];
            TestHost.Run("press " + paint.name);
            Assert.Equal(paint.paintColour, wall.assignedColor);
            Assert.Equal(paint.paintColour, wall.GetComponent<Renderer>().material.GetColor("_BaseColor"));
            var saved = RoomManager.Instance.currentRoomDefinition.wallProperties[1];
            Assert.Equal((paint.paintColour, -1), (saved.divisionColor.Single(), saved.divisionMatIds.Single()));

            TestHost.Run("press MATERIAL_IMG_Tile_1", "wait");
            Assert.Equal("Floor Tiles", wall.assignedMaterial.productTitle);
            Assert.StartsWith("Floor Tiles Cutout", wall.GetComponent<Renderer>().material.name);
            Assert.Equal(0, RoomManager.Instance.currentRoomDefinition.wallProperties[1].divisionMatIds.Single());
            Assert.Contains(TestHost.Server.AnalyticsEvents, e => e.ToJsonString().Contains("New Tiled Surface Material"));

            InputSimulation.SetKey(KeyCode.LeftControl, true);
            TestHost.Run("key Z");
            Assert.Null(wall.assignedMaterial);
            Assert.Equal(paint.paintColour, wall.assignedColor);
            TestHost.Run("key Z");
            Assert.Equal(Color.white, wall.assignedColor);
            TestHost.Run("key Y");
            Assert.Equal(paint.paintColour, wall.assignedColor);
        }

        [Fact]
        public void LeavingForTheSpecListClearsTheRoomsFinishes()
        {
            TestHost.Open(TestHost.NewSpec("Reset"));
            TestHost.Run("scroll 10", Click(new Vector3(0.5f, 1.5f, 1.5f)), "wait 0.1", "press MATERIAL_IMG_Tile_1");
            var wall = Mesh.backWalls[1].GetComponentInChildren<RoomSurface>();
            Assert.NotNull(wall.assignedMaterial);

            TestHost.Run("press OnDashboardButtonPressed");
            Assert.True(TestHost.WaitFor("SpecSelection"));
            Assert.Null(wall.assignedMaterial);
            Assert.Equal(Color.white, wall.assignedColor);
            Assert.Equal(Color.white, wall.GetComponent<Renderer>().material.GetColor("_BaseColor"));
            Assert.Equal("Floor Tiles", Mesh.meshSurfaces[0].GetComponent<RoomSurface>().assignedMaterial.productTitle);
        }

        [Fact]
        public void RoomEditorEditsOfWallPointsAreUndoneAndRedoneWithCtrlZAndCtrlY()
        {
            TestHost.Open(TestHost.NewSpec("Undo"));
            TestHost.Run("press SetOrthoView", "wait");

            // A point added where the near wall is clicked.
            // (The mouse is there a frame before the click, or the editor camera's drag would take the jump.)
            TestHost.Run(Rooms.Over(new Vector3(0, 0, -1.575f)), Rooms.Over(new Vector3(0, 0, -1.575f)) + " 0", "wait 0.1", "press CreatePoint");
            Assert.Equal(5, Mesh.wallProperties.Count);
            Rooms.Near(new Vector3(0, 0, -1.575f), Mesh.wallProperties[4].wallPoints, 0.01f);

            // The third corner dragged out, snapped to the 10 cm grid.
            var drag = new PointerEventData(EventSystem.current);
            var marker = UIRoomEditor.instance.followPoints[2];
            marker.OnBeginDrag(drag);
            TestHost.Run(Rooms.Over(new Vector3(2.55f, 0, 2.05f)));
            marker.OnDrag(drag);
            marker.OnEndDrag(drag);
            Rooms.Near(new Vector3(2.5f, 0, 2), Mesh.wallProperties[2].wallPoints);

            UIRoomEditor.instance.followPoints[1].OnPointerClick(drag);   // the marker clicked shows its delete button
            TestHost.Run("press DeletePoint");
            Assert.Equal(4, Mesh.wallProperties.Count);

            InputSimulation.SetKey(KeyCode.LeftControl, true);
            TestHost.Run("key Z", "key Z", "key Z");
            Assert.Equal(new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) },
                Mesh.wallProperties.Select(w => Round(w.wallPoints)));
            TestHost.Run("key Y", "key Y");
            Assert.Equal(5, Mesh.backWalls.Count);
            Rooms.Near(new Vector3(2.5f, 0, 2), Mesh.wallProperties[2].wallPoints);
        }

        [Fact]
        public void AClickedCornerMarkerTakesTheThemesPrimaryColour()
        {
            TestHost.Open(TestHost.NewSpec("Theme"));
            TestHost.Run("press SetOrthoView", "wait");
            var marker = UIRoomEditor.instance.followPoints[0];
            TestHost.Press(marker);
            Assert.True(ColorUtility.TryParseHtmlString("#1F6FB2", out var primaryMain));   // the account's app config
            Assert.Equal(primaryMain, marker.img.color);
        }

        static Vector3 Round(Vector3 v) => new Vector3((float)Math.Round(v.x, 2), (float)Math.Round(v.y, 2), (float)Math.Round(v.z, 2));
    }
}
