/*
 * Checks the generic product listing: one card per entry of
 * UIOfflineProductManager.offlineProducts in the same order, filtered by the active type tab, with
 * a count of what is shown. Pressing a card acts only while a drawing is being placed; it then
 * swaps that drawing for a generic one. A 3D click puts the generic drawing into the scene, and
 * the saved scene records it by offlineProductName.
 */
using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The generic products (UIOfflineProductManager, UIOfflineProductsContainer): a card per
    /// placeholder model, shown by type with a count; a card takes over the drawing being placed.
    /// </summary>
    public class OfflineProductTests
    {
        [Fact]
        public void GenericProductsShowByTypeAndOneTakesOverThePlacement()
        {
            var spec = Editing.Seed();
            Editing.Open(spec);
            var manager = UIOfflineProductManager.Instance;
            // Cards are the children of contentProductListing, read in sibling order, so their
            // order matches offlineProducts.
            var cards = manager.contentProductListing.Cast<Transform>().Select(t => t.GetComponent<UIProductDataController>()).ToList();
            Assert.Equal(manager.offlineProducts.Select(p => p.name), cards.Select(c => c.headerText.text));
            // Counters first.
            Assert.Equal(new[] { "Generic Counter", "Generic Corner Counter" }, cards.Where(c => c.gameObject.activeSelf).Select(c => c.headerText.text));
            // The quantity text begins with the number of visible cards.
            Assert.StartsWith("2", TestHost.Run("get UIOfflineProductManager.productQuantityText"));

            TestHost.Run("press OfflineProductsTab");
            // Switching to the DECOR tab leaves the mirror as the only active card and the count
            // at 1.
            TestHost.Press(manager.typeTabs.Single(t => t.type == GenericType.DECOR), "OnTabSelected");
            var mirror = Assert.Single(cards, c => c.gameObject.activeSelf);
            Assert.Equal("Generic Mirror", mirror.headerText.text);
            Assert.StartsWith("1", TestHost.Run("get UIOfflineProductManager.productQuantityText"));

            // With nothing being placed, the card does nothing.
            TestHost.Press(mirror);
            Assert.False(DrawingPlacer.movingObject);

            // While the spec's drawing is being placed, the card puts the mirror in its place.
            TestHost.Run("press MySpecTab");
            // Pressing the spec's drawing card starts placing that drawing.
            TestHost.Press(TestHost.Find<UISpecDrawingController>());
            TestHost.Run("wait");
            var held = DrawingPlacer.Instance.GetSelectedDrawing();
            Assert.Equal(spec.DrawingId, held.drawing.id);
            TestHost.Run("press OfflineProductsTab");
            TestHost.Press(mirror);
            TestHost.Run("wait");
            // held == null uses Unity's overloaded equality, which is true once the object is
            // destroyed, so the spec drawing was removed and not kept.
            Assert.True(held == null);
            Assert.True(DrawingPlacer.Instance.GetSelectedDrawing().IsOfflineDrawing);

            TestHost.LookAtSinkWall();
            // Clicking a point on the wall in view ends placement; the mirror lands at x -1.2
            // within two decimals and is saved with the scene.
            Editing.Click3D(new Vector3(-1.2f, 1.2f, 1.5f));
            Assert.False(DrawingPlacer.movingObject);
            var placed = SpecSceneManager.Instance.drawingsInstancesInScene.Last();
            Assert.Equal("Generic Mirror", placed.offlineProductName);
            Assert.Equal(-1.2f, placed.drawingPosition.x, 2);
            Assert.Equal("Generic Mirror", Editing.SavedScene(spec).drawingsInstances.Last().offlineProductName);

            // Selected, it offers no edit.
            var generic = SpecSceneManager.Instance.drawingsInScene.Single(d => d.IsOfflineDrawing);
            Editing.Click3D(generic.mainProduct.colliders[0].bounds.center);
            Assert.Same(generic, DrawingPlacer.Instance.GetSelectedDrawing());
            // Run returns each get's value followed by a newline, so the name and the edit
            // button's interactable flag come back as two lines.
            Assert.Equal("Generic Mirror\nFalse\n", TestHost.Run("get UIDrawingFloatingOptions.drawingName", "get UIDrawingFloatingOptions.editBtn.interactable"));
        }
    }
}
