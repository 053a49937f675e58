using System.Diagnostics;
using Xunit;

public class LaunchArgumentsTests
{
    /// <summary>
    /// The start program as its own process, since only a real command line reaches
    /// GetCommandLineArgs: the main scene's DorratecApplication reads the link as it wakes.
    /// </summary>
    [Fact]
    public void LaunchLinkGivesTheSpecIdAndToken()
    {
        _ = TestHost.Server;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(typeof(Host).Assembly.Location);
        start.ArgumentList.Add("visualspecbuilder://load?specId=4242&token=eyJ.abc");
        using var process = Process.Start(start);
        process.StandardInput.Write("call DORRATEC.LaunchArgumentsHandler.GetSpecIdArg\ncall DORRATEC.LaunchArgumentsHandler.GetTokenArg\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        Assert.Contains("\n4242\neyJ.abc\n", output);
    }
}
