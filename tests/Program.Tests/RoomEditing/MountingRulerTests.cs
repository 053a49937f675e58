using System.Linq;
using DORRATEC;
using DORRATEC.UndoRedo;
using UnityEngine;
using Xunit;

namespace RoomEditing
{
    /// <summary>
    /// The mounting-height ruler (UIMountingController) of the selected drawing: a button per height
    /// the product offers, the current one lit; another height's button moves the drawing there.
    /// </summary>
    public class MountingRulerTests
    {
        [Fact]
        public void TheRulerListsTheHeightsHighestFirstAndAnotherHeightsButtonMovesTheDrawing()
        {
            Editing.Open(Editing.Seed());
            var drawing = Editing.SelectDrawing();
            var ruler = Object.FindObjectOfType<UIMountingController>();

            // Highest first; accessibility heights (regional ones too) show their value only.
            Assert.Equal(new[] { "34\" ", "34\" ", "34\" MountCountertop", "34\" Standard", "32\" ", "32\" ", "24\" Child" },
                ruler.offsetHeightButtons.Select(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
            Assert.Equal(new[] { false, false, false, true, false, false, false }, ruler.offsetHeightButtons.Select(b => b.GetComponent<UISwitchImage>().active));
            OffsetHeightButton Button(OffsetHeight.HeightName name) => ruler.offsetHeightButtons.Single(b => b.offsetHeight.heightName == name);

            // The current height's button does nothing.
            TestHost.Press(Button(OffsetHeight.HeightName.Standard));
            Assert.Empty(UndoRedoSystem.Instance.commandsHistory);

            // Another height's button moves the drawing there, its button lit instead.
            TestHost.Press(Button(OffsetHeight.HeightName.Child));
            TestHost.Run("wait");
            Assert.Equal(Utils.InchToMetre(24f), drawing.transform.position.y, 5);
            Assert.Same(Button(OffsetHeight.HeightName.Child), ruler.currentHeightButton);
            Assert.Equal(new[] { false, false, false, false, false, false, true }, ruler.offsetHeightButtons.Select(b => b.GetComponent<UISwitchImage>().active));
        }
    }
}
