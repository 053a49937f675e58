/*
 * Tests that click the door and the light of a seeded 2D room and then check the option objects'
 * fields and the room's lists. Editing.Seed(decor: true) must give exactly one door and one light,
 * or the Decor lookup fails. State is read through TestHost.Run "get" commands, and buttons are
 * pressed through TestHost.Press. A "wait" comes before each check that something was destroyed,
 * because Unity defers Destroy to the end of the frame.
 */
using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// A door's and a light's options in the 2D editor (UIDeleteWallDecor, UIEditLight): picked with
    /// a click, highlighted, deleted, the light's editor opened.
    /// </summary>
    public class WallDecorTests
    {
        /// <summary>
        /// Single throws on zero matches or on more than one, so this lookup also asserts that the
        /// seed has exactly one decor of the given type.
        /// </summary>
        static WallDecorType Decor(WALL_DECOR_TYPE type) =>
            MeshCreator.instance.roomCreationLocation.GetComponentsInChildren<WallDecorType>().Single(d => d.type == type);

        [Fact]
        public void AClickedDoorIsHighlightedUntilDeselectedAndDeleteTakesItOut()
        {
            Editing.Open2D(Editing.Seed(decor: true));
            var door = Decor(WALL_DECOR_TYPE.Door);
            var model = door.GetComponentInChildren<Renderer>();
            // The name is captured before the door is selected, so the check after deselecting can
            // compare against it.
            string material = model.material.name;
            Assert.Single(UIRoomEditor.instance.followDoors);

            // Just inside the room, in front of the wall it is on.
            Editing.Click2D(door.transform.position + new Vector3(0.2f, 0, 0));
            // Run returns each command's output as its own line with a trailing newline, so one
            // "get" yields the value plus "\n".
            Assert.Equal(door.name + "\n", TestHost.Run("get UIRoomEditor.deleteWallDecorOption.wallDecor"));
            Assert.Equal("Selected Decor", model.material.name);
            // A click on a wall puts the door's own material back.
            Editing.Click2D(new Vector3(0.5f, 0, 1.55f));
            Assert.Equal(material, model.material.name);

            // The door is selected again because the wall click above cleared the selection, and
            // deleting works on the current selection.
            Editing.Click2D(door.transform.position + new Vector3(0.2f, 0, 0));
            TestHost.Press(UIRoomEditor.instance.deleteWallDecorOption);
            TestHost.Run("wait");
            // Unity's overloaded equality makes a destroyed object compare equal to null, even
            // though this test still holds the reference.
            Assert.True(door == null);
            // Deleting also removes the door from the first wall's list of decor, not only from
            // the scene.
            Assert.Empty(MeshCreator.instance.wallProperties[0].wallDecorTypes);
            Assert.Empty(UIRoomEditor.instance.followDoors);
            Assert.Equal("null\n", TestHost.Run("get UIRoomEditor.deleteWallDecorOption.wallDecor"));
        }

        [Fact]
        public void AClickedLightOpensItsEditorAndCanBeDeleted()
        {
            Editing.Open2D(Editing.Seed(decor: true));
            var light = Decor(WALL_DECOR_TYPE.Light);
            Assert.Single(MeshCreator.instance.lights);

            Editing.Click2D(light.transform.position);
            // When Run is given two commands, their outputs come back concatenated in order.
            // "(Clone)" is the suffix Unity's Instantiate gives a copied object.
            Assert.Equal("Light(Clone)\nLight(Clone)\n", TestHost.Run("get UILightOptionsFloating.lightEdit.wallDecor", "get UILightOptionsFloating.lightDelete.wallDecor"));
            TestHost.Press(UIRoomEditor.instance.lightOptions.lightEdit);
            Assert.Equal("True\nLight(Clone)\n", TestHost.Run("get UILightEditor.gameObject.activeSelf", "get UILightEditor.lightToEdit"));

            // The delete button on the light's floating options removes the light from the room's
            // light list and removes its marker.
            TestHost.Press(UIRoomEditor.instance.lightOptions.lightDelete);
            TestHost.Run("wait");
            Assert.True(light == null);
            Assert.Empty(MeshCreator.instance.lights);
            Assert.Empty(UIRoomEditor.instance.followLights);
        }
    }
}
