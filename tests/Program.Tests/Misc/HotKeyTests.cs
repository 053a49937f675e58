using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The hotkey toggle (H by default): each press alternately raises its activate and deactivate
/// events, a press within half a second of the last one ignored. The scene asset's events are
/// unknown, so the test gives the component, as the scene held it, events of its own.
/// </summary>
public class HotKeyTests
{
    [Fact]
    public void EachPressTogglesAndPressesWithinHalfASecondAreIgnored()
    {
        TestHost.StartMain();
        var raised = new List<string>();
        var hotKey = new GameObject("HotKeys").AddComponent<HotKeyEvents>();
        hotKey.ActivateEvent = new UnityEngine.Events.UnityEvent();
        hotKey.DeactivateEvent = new UnityEngine.Events.UnityEvent();
        hotKey.ActivateEvent.AddListener(() => raised.Add("on"));
        hotKey.DeactivateEvent.AddListener(() => raised.Add("off"));

        TestHost.Run("key H", "wait 0.2", "key H");
        Assert.Equal(new[] { "on" }, raised);
        TestHost.Run("wait 0.5", "key H", "wait 1", "key H");
        Assert.Equal(new[] { "on", "off", "on" }, raised);
    }
}
