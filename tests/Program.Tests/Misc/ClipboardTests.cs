using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Copying a label to the clipboard by clicking it (CopyTextToClipboard.TextWasClicked, wired to
/// the label's click in the scene asset; the test places one as the asset did). The desktop's
/// Ctrl+C / Ctrl+V (CopyPasteShortcut) calls the browser's functions and is WebGL-only.
/// </summary>
public class ClipboardTests
{
    [Fact]
    public void ADoubleClickedLabelIsCopied()
    {
        TestHost.StartMain();
        var label = new GameObject("SpecId", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        label.text = "100042";
        var copy = label.gameObject.AddComponent<CopyTextToClipboard>();
        foreach (var (field, value) in new (string, object)[] { ("tmproText", label), ("doubleClickToCopy", true) })
            typeof(CopyTextToClipboard).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, value);
        GUIUtility.systemCopyBuffer = "";

        TestHost.Run("wait 1", "call CopyTextToClipboard.TextWasClicked", "wait 1", "call CopyTextToClipboard.TextWasClicked");
        Assert.Equal("", GUIUtility.systemCopyBuffer);
        TestHost.Run("call CopyTextToClipboard.TextWasClicked");
        Assert.Equal("100042", GUIUtility.systemCopyBuffer);
    }
}
