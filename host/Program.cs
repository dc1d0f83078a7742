// The short program that plays Unity's part: it builds the game's scenes and prefabs, runs the
// frames, turns typed commands into touches and device events, and prints the screen after each.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        GameHost host;
        try { host = new GameHost(HostOptions.Parse(args)); }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine(HostOptions.Usage);
            return 2;
        }
        Console.WriteLine(host.Start());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            Console.WriteLine("> " + line);
            Console.WriteLine(host.Execute(line));
        }
        host.Quit();
        return 0;
    }
}
