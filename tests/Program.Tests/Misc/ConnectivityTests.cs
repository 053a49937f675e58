using System;
using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// The connection monitor: a ping every few seconds, its quality on the connection label, the
/// toolbar's connection icons, and isConnected, which saves and loads read.
/// </summary>
public class ConnectivityTests
{
    // The grades of a ping that came back (its time is the machine's).
    static readonly string[] Connected = { "Excellent connection\n", "Average connection\n", "Below average connection\n", "Slow connection\n", "Very slow connection\n" };

    [Fact]
    public void TheStartShowsTheConnectionQuality()
    {
        TestHost.StartMain();

        Assert.Contains(TestHost.Run("get UIManager.connectionLoadingText"), Connected);
        Assert.Equal("True\n", TestHost.Run("get ConnectivityChecker.isConnected"));
        Assert.Equal((true, false), Icons());
    }

    // The toolbar's connection icons shown: the connected one's, the one without connection's.
    static (bool, bool) Icons() => (UIManager.Instance.connectionOnImages[0].activeSelf, UIManager.Instance.connectionOffImages[0].activeSelf);

    [Fact]
    public void TheLoopNoticesTheNetworkGoingAndComingBack()
    {
        TestHost.StartMain();
        string network = Environment.GetEnvironmentVariable("STANDIN_REDIRECT");
        try
        {
            // The network goes: the address the pings reach answers no more.
            Environment.SetEnvironmentVariable("STANDIN_REDIRECT", "http://127.0.0.1:9");
            TestHost.Run("wait 6", "wait");
            Assert.Equal("No connection\n", TestHost.Run("get UIManager.connectionLoadingText"));
            Assert.Equal("False\n", TestHost.Run("get ConnectivityChecker.isConnected"));
            Assert.Equal((false, true), Icons());
        }
        finally
        {
            Environment.SetEnvironmentVariable("STANDIN_REDIRECT", network);
        }
        TestHost.Run("wait 6", "wait");
        Assert.Contains(TestHost.Run("get UIManager.connectionLoadingText"), Connected);
        Assert.Equal("True\n", TestHost.Run("get ConnectivityChecker.isConnected"));
        Assert.Equal((true, false), Icons());
    }
}
