using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The connection monitor: a ping every few seconds, its quality on the connection label, and
/// isConnected, which saves and loads read.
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
    }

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
        }
        finally
        {
            Environment.SetEnvironmentVariable("STANDIN_REDIRECT", network);
        }
        TestHost.Run("wait 6", "wait");
        Assert.Contains(TestHost.Run("get UIManager.connectionLoadingText"), Connected);
        Assert.Equal("True\n", TestHost.Run("get ConnectivityChecker.isConnected"));
    }
}
