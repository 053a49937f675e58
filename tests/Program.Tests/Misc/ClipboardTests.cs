using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// Copying a label to the clipboard by clicking it: the product detail card's product number. The
/// desktop's Ctrl+C / Ctrl+V (CopyPasteShortcut) calls the browser's functions and is WebGL-only.
/// </summary>
public class ClipboardTests
{
    [Fact]
    public void ClickingTheProductNumberCopiesIt()
    {
        Misc.OpenRoom();
        TestHost.Run("press SpecProduct(Clone)", "wait");
        GUIUtility.systemCopyBuffer = "";

        TestHost.Press(UIManager.Instance.uiSpecProductDetailManager, "ProductNumberText");
        Assert.Equal("AR-100-W", GUIUtility.systemCopyBuffer);
    }
}
