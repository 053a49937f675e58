using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using DORRATEC.UndoRedo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Drawings in the room, driven by the pointer as the user does: picking one from My Spec and
/// placing it, moving it along the walls, turning it with the gizmo and raising it on the ruler,
/// returning and erasing drawings, undo and redo with Ctrl+Z and Ctrl+Y; the spec's scene file
/// and the server's config that follow.
/// </summary>
public class DrawingSceneTests
{
    static readonly float Standard = Utils.InchToMetre(34f);

    // A wall-hung lavatory placed on the sink wall, the room seen from inside.
    static (Room.Spec spec, DrawingObject drawing) Lavatory(params (int drawing, Vector3 position)[] placed)
    {
        var spec = Room.Seed(new[] { new long[] { 41001 }, new long[] { 41031 } }, placed.Length > 0 ? placed : new[] { (0, new Vector3(0, Standard, 1.5f)) });
        Room.Open(spec);
        TestHost.LookAtSinkWall();
        TestHost.Run("wait");
        return (spec, Room.Placed(spec.DrawingIds[0], "1"));
    }

    // Where the drawing is and which way it faces, to Unity's vector precision.
    static void Near((Vector3 position, Vector3 rotation) expected, DrawingObject drawing) =>
        Assert.True(expected.position == drawing.transform.position && expected.rotation == drawing.transform.eulerAngles,
            $"expected {expected}, got {(drawing.transform.position, drawing.transform.eulerAngles)}");

    [Fact]
    public void ADrawingPickedFromMySpecFollowsThePointerUntilAClickPlacesIt()
    {
        var (spec, placed) = Lavatory();
        var card = Object.FindObjectsOfType<UISpecDrawingController>().Single(c => c.Drawing.DrawingID == spec.DrawingIds[0]);

        TestHost.Press(card);
        var held = DrawingPlacer.Instance.GetSelectedDrawing();
        Pointer.Move(new Vector3(-1, 1.2f, 1.5f));
        Near((new Vector3(-1, Standard, 1.5f), new Vector3(0, 180, 0)), held);
        Pointer.Click(new Vector3(-1, 1.2f, 1.5f));

        // Placed as instance 2 (the loaded instance 1 moved the counter on), saved in the spec's scene file.
        Assert.False(DrawingPlacer.movingObject);
        Assert.Equal(new[] { placed, held }, Room.Scene.drawingsInScene);
        Assert.Equal("2", held.drawingObjectInstanceId);
        var saved = Room.SavedScene(spec.Id).drawingsInstances.Single(i => i.drawingInstanceId == "2");
        Assert.Equal((spec.DrawingIds[0], new Vector3(-1, Standard, 1.5f)), (saved.drawingId, saved.drawingPosition));
        Assert.Equal("x 2", card.drawingInstanceQuantity.text);

        // A right click drops the next one picked.
        TestHost.Press(card);
        var dropped = DrawingPlacer.Instance.GetSelectedDrawing();
        Pointer.Move(new Vector3(1, 1.2f, 1.5f));
        Pointer.Click(new Vector3(1, 1.2f, 1.5f), 1);
        Assert.True(dropped == null);
        Assert.Equal(2, Room.Scene.drawingsInScene.Count);
    }

    [Fact]
    public void ADrawingMovedAlongTheWallsStaysOnThemFacingTheRoom()
    {
        var (spec, drawing) = Lavatory();

        // Past the sink wall's end: held back so the lavatory's side ends with the wall.
        Pointer.Drag(Pointer.On(drawing), new Vector3(1.95f, 1.5f, 1.5f));
        float halfWidth = drawing.mainProduct.colliders[0].bounds.extents.x;
        Near((new Vector3(2 - halfWidth, Standard, 1.5f), new Vector3(0, 180, 0)), drawing);
        Assert.Equal(drawing.transform.position, Room.SavedScene(spec.Id).drawingsInstances[0].drawingPosition);

        // Onto the left wall: it turns to face out of that wall, at its mounting height.
        Pointer.Drag(Pointer.On(drawing), new Vector3(-2, 1.5f, 0));
        Near((new Vector3(-2, Standard, 0), new Vector3(0, 90, 0)), drawing);
    }

    [Fact]
    public void ADrawingHeldAndDraggedAlongTheWallWithThePointerOnItsFaucetStaysAtTheWallsFace()
    {
        var spec = Room.Seed(new[] { new long[] { 41001, 41011 } }, (0, new Vector3(0, Standard, 1.5f)));
        Room.Open(spec);
        TestHost.LookAtSinkWall();
        var drawing = Room.Placed(spec.DrawingIds[0], "1");
        var faucet = drawing.products[1].GetComponentInChildren<Collider>();

        // Pressed on the lavatory, then held over the wall where its faucet (behind the wall's
        // face) comes under the pointer: the drawing's own products are no surface to stack on.
        string press = "mouse " + Pointer.At(Pointer.On(drawing));
        TestHost.Run(press);
        InputSimulation.MouseButton(0, true);
        TestHost.Run(press);
        foreach (float x in new[] { 0f, 0.3f, 0.6f, 0.6f, 0.6f })
            TestHost.Run("mouse " + Pointer.At(new Vector3(x, 1.2f, 1.5f)));
        Assert.Equal((int)Layer.SEE_THROUGH, faucet.gameObject.layer);
        InputSimulation.MouseButton(0, false);
        TestHost.Run("mouse " + Pointer.At(new Vector3(0.6f, 1.2f, 1.5f)), "wait");

        Near((new Vector3(0.6f, Standard, 1.5f), new Vector3(0, 180, 0)), drawing);
        // Let go, its colliders are off that layer again (the selected drawing's glow has its own).
        Assert.NotEqual((int)Layer.SEE_THROUGH, faucet.gameObject.layer);
    }

    [Fact]
    public void TheGizmoTurnsTheSelectedDrawingAndTheRulerSetsItsHeight()
    {
        var (spec, drawing) = Lavatory();
        Pointer.Click(Pointer.On(drawing));

        var gizmo = TransformGizmo.Instance;
        var options = Object.FindObjectOfType<UIDrawingFloatingOptions>();
        Assert.Equal((true, drawing.transform.position), (gizmo.gameObject.activeSelf, gizmo.transform.position));
        // Never smaller than the lavatory's wider side (0.55 m) times 2.134.
        Assert.True(gizmo.transform.localScale.x >= 0.55f * 2.134f - 1e-4f, gizmo.transform.localScale.ToString());
        Assert.Equal((true, "Drawing 1", "1"), (options.gameObject.activeSelf, options.drawingName.text, options.drawingInstanceId));
        // The ruler: a button a height of the lavatory, the standard one lit.
        var ruler = Object.FindObjectOfType<UIMountingController>();
        Assert.Equal(drawing.mainProduct.availableOffsetHeights.Count, ruler.offsetHeightButtons.Count);
        Assert.Equal(OffsetHeight.HeightName.Standard, ruler.currentHeightButton.offsetHeight.heightName);

        // Dragging the arrow 40 pixels to the right turns the drawing 40° clockwise seen from above.
        var arrow = gizmo.horizontalArrow.GetComponent<Collider>().bounds.center;
        var right = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(arrow) + new Vector3(40, 0, 0)).GetPoint(Vector3.Distance(Camera.main.transform.position, arrow));
        Pointer.Drag(arrow, right);
        Assert.Equal(140f, drawing.transform.eulerAngles.y, 1);
        Assert.Equal(140f, Room.SavedScene(spec.Id).drawingsInstances[0].drawingRotation.y, 1);

        // The ADA button lowers it to that height.
        TestHost.Press(ruler.offsetHeightButtons.First(b => b.offsetHeight.heightName == OffsetHeight.HeightName.ADAHeight));
        TestHost.Run("wait");
        Assert.Equal(Utils.InchToMetre(32f), drawing.transform.position.y, 5);
        Assert.Equal(OffsetHeight.HeightName.ADAHeight, ruler.currentHeightButton.offsetHeight.heightName);
        Assert.Equal(OffsetHeight.HeightName.ADAHeight, Room.SavedScene(spec.Id).drawingsInstances[0].mainProductOffsetHeight.heightName);

        // Ctrl+Z puts the height back, then the turn.
        Room.Control("Z");
        Assert.Equal(Standard, drawing.transform.position.y, 5);
        Assert.Equal(OffsetHeight.HeightName.Standard, Room.SavedScene(spec.Id).drawingsInstances[0].mainProductOffsetHeight.heightName);
        Room.Control("Z");
        Assert.Equal(180f, drawing.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void ReturningOrDeletingDrawingsTakesThemOutOfTheRoomAndItsFile()
    {
        var (spec, drawing) = Lavatory((0, new Vector3(-1, Standard, 1.5f)), (0, new Vector3(1, Standard, 1.5f)), (1, new Vector3(0, 1, 1.5f)));
        var card = Object.FindObjectsOfType<UISpecDrawingController>().Single(c => c.Drawing.DrawingID == spec.DrawingIds[0]);

        // The selected drawing's return button.
        Pointer.Click(Pointer.On(drawing));
        TestHost.Run("press OnButtonReturnItemPressed", "wait");
        Assert.True(drawing == null);
        Assert.Equal(new[] { "2", "3" }, Room.Scene.drawingsInScene.Select(d => d.drawingObjectInstanceId));
        Assert.Equal(new[] { "2", "3" }, Room.SavedScene(spec.Id).drawingsInstances.Select(i => i.drawingInstanceId));
        Assert.Equal("x 1", card.drawingInstanceQuantity.text);

        // Deleting the other drawing from the spec (its card, confirmed) takes its instance too.
        TestHost.Press(Object.FindObjectsOfType<UISpecDrawingController>().Single(c => c.Drawing.DrawingID == spec.DrawingIds[1]), "DeleteDrawingButton");
        TestHost.Run("press OnContinueButtonClicked", "wait");
        Assert.Equal(new[] { spec.DrawingIds[0] }, Room.Scene.drawingsInScene.Select(d => d.drawing.id));
        Assert.Equal(new[] { "2" }, Room.SavedScene(spec.Id).drawingsInstances.Select(i => i.drawingInstanceId));
        Assert.Single(Object.FindObjectsOfType<ProductObject>());
    }

    [Fact]
    public void CtrlZAndCtrlYUndoAndRedoTheDrawingEditsInOrder()
    {
        var (spec, drawing) = Lavatory();
        var start = drawing.transform.position;
        Pointer.Drag(Pointer.On(drawing), new Vector3(1, 1.5f, 1.5f));
        var moved = drawing.transform.position;
        Pointer.Click(Pointer.On(drawing));
        TestHost.Run("press OnButtonReturnItemPressed", "wait");
        Assert.Empty(Room.Scene.drawingsInScene);

        // Undo the return: the drawing is back where it was moved to, in the file too.
        Room.Control("Z");
        var back = Assert.Single(Room.Scene.drawingsInScene);
        Assert.Equal(("1", moved), (back.drawingObjectInstanceId, back.transform.position));
        Assert.Equal(moved, Room.SavedScene(spec.Id).drawingsInstances.Single().drawingPosition);
        // Undo the move.
        Room.Control("Z");
        Assert.Equal(start, back.transform.position);
        Assert.Equal(start, Room.SavedScene(spec.Id).drawingsInstances.Single().drawingPosition);
        // Redo both.
        Room.Control("Y");
        Assert.Equal(moved, back.transform.position);
        Room.Control("Y");
        Assert.Empty(Room.Scene.drawingsInScene);
        Assert.Empty(Room.SavedScene(spec.Id).drawingsInstances);

        // A new edit after an undo drops what could have been redone.
        Room.Control("Z");
        TestHost.Press(Object.FindObjectsOfType<UISpecDrawingController>().Single(c => c.Drawing.DrawingID == spec.DrawingIds[1]));
        Pointer.Move(new Vector3(-1, 1.2f, 1.5f));
        Pointer.Click(new Vector3(-1, 1.2f, 1.5f));
        Assert.Equal(new[] { typeof(MoveDrawingCommand), typeof(AddDrawingCommand) }, UndoRedoSystem.Instance.commandsHistory.Select(c => c.GetType()));
        Room.Control("Y");
        Assert.Equal(2, Room.Scene.drawingsInScene.Count);
    }

    [Fact]
    public void ScreenshotsOfTheSpecAreMergedWithTheServersListAndRemovedFromBoth()
    {
        var (spec, _) = Lavatory();
        string[] Stored() => Room.StoredConfig(spec.Id)["screenShots"].AsArray().Select(s => (string)s["screenShotId"]).ToArray();
        string[] Saved() => Room.SavedScene(spec.Id).screenShots.Select(s => s.screenShotId).ToArray();

        // The toolbar's screenshot: uploaded and listed in the spec's config.
        TestHost.Run("press ShowCaptureDropdown", "press OnTakeScreenshotButtonPressed", "wait");
        var first = Assert.Single(Room.StoredConfig(spec.Id)["screenShots"].AsArray());
        Assert.EndsWith("_SD", (string)first["screenShotName"]);
        Assert.Equal((int)DORRATECImageType.Standard, (int)first["imageType"]);

        // Another session lists one of its own; the next screenshot keeps both lists, this session's first.
        Room.StoredConfig(spec.Id)["screenShots"].AsArray().Add(new JsonObject { ["screenShotId"] = "elsewhere", ["screenShotName"] = "Elsewhere_SD", ["imageType"] = 0 });
        TestHost.Run("press ShowCaptureDropdown", "press OnTakeScreenshotButtonPressed", "wait");
        var ids = Stored();
        Assert.Equal(3, ids.Length);
        Assert.Equal(((string)first["screenShotId"], "elsewhere"), (ids[0], ids[2]));
        Assert.Equal(ids, Saved());

        // The gallery's delete takes it off the server's list and the file.
        Room.Scene.RemoveScreenShotsFromSpec(new List<string> { ids[0] });
        TestHost.Run("wait");
        Assert.Equal(ids.Skip(1), Stored());
        Assert.Equal(ids.Skip(1), Saved());
    }
}
