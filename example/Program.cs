// Starts a scene of the example host: dotnet run --project example -- SCENE < actions.txt
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1 || Array.IndexOf(Scenes.Names, args[0]) < 0)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- " + string.Join("|", Scenes.Names) + " < actions.txt");
            return 2;
        }
        // example/Assets is the Unity project's assets folder.
        string assets = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "Assets");
        Host host = Host.Start(args[0], assets, Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            host.Run(line);
        }
        return 0;
    }
}
