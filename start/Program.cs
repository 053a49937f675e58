// The host's part: loads a scene builder from src/Start/, runs frames and reads console commands.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("no scene yet");
        return 0;
    }
}
