using System.Linq;
using DORRATEC;
using DORRATEC.UndoRedo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The mounting-height ruler (UIMountingController) of the selected drawing: a button per height
    /// the product offers, the current one lit; a button moves the drawing to its height (undoable).
    /// </summary>
    public class MountingRulerTests
    {
        [Fact]
        public void AHeightsButtonMovesTheDrawingThereUndoably()
        {
            var spec = Editing.Seed();
            Editing.Open(spec);
            var drawing = Editing.SelectDrawing();
            var ruler = Object.FindObjectOfType<UIMountingController>();

            // Highest first; accessibility heights (regional ones too) show their value only.
            Assert.Equal(new[] { "0.86\" ", "0.86\" ", "0.86\" MountCountertop", "0.86\" Standard", "0.81\" ", "0.81\" ", "0.6\" Child" },
                ruler.offsetHeightButtons.Select(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
            Assert.Equal(new[] { false, false, false, true, false, false, false }, ruler.offsetHeightButtons.Select(b => b.GetComponent<UISwitchImage>().active));
            OffsetHeightButton Button(OffsetHeight.HeightName name) => ruler.offsetHeightButtons.Single(b => b.offsetHeight.heightName == name);

            // The current height's button does nothing.
            Button(OffsetHeight.HeightName.Standard).GetComponent<Button>().onClick.Invoke();
            Assert.Empty(UndoRedoSystem.Instance.commandsHistory);

            Button(OffsetHeight.HeightName.Child).GetComponent<Button>().onClick.Invoke();
            Editing.Run("wait");
            Assert.Equal(Utils.InchToMetre(0.6f), drawing.transform.position.y, 5);
            Assert.Equal(OffsetHeight.HeightName.Child, drawing.mainProduct.currentOffsetHeight.heightName);
            Assert.Same(Button(OffsetHeight.HeightName.Child), ruler.currentHeightButton);
            Assert.True(Button(OffsetHeight.HeightName.Child).GetComponent<UISwitchImage>().active);
            Assert.False(Button(OffsetHeight.HeightName.Standard).GetComponent<UISwitchImage>().active);
            Assert.Equal(OffsetHeight.HeightName.Child, Editing.SavedScene(spec).drawingsInstances[0].mainProductOffsetHeight.heightName);

            Editing.Run("call MainScreenController.OnUndoButtonPressed", "wait");
            Assert.Equal(Utils.InchToMetre(0.86f), drawing.transform.position.y, 5);
            Assert.Same(Button(OffsetHeight.HeightName.Standard), ruler.currentHeightButton);
            Assert.Equal(OffsetHeight.HeightName.Standard, Editing.SavedScene(spec).drawingsInstances[0].mainProductOffsetHeight.heightName);
        }
    }
}
