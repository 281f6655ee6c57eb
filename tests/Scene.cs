using System;
using System.IO;

// Starts a scene of the example host on a copy of example/Assets, so that what a job writes stays out
// of the repository.
public static class Scene
{
    public static readonly StringWriter Output = new StringWriter();

    public static Host Start(string scene)
    {
        Console.SetOut(TextWriter.Null);
        string assets = Path.Combine(Directory.CreateTempSubdirectory("assets-").FullName, "Assets");
        Copy(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "example", "Assets"), assets);
        Output.GetStringBuilder().Clear();
        return Host.Start(scene, assets, Output);
    }

    // Runs the host's actions, one a line.
    public static void Act(this Host host, string actions)
    {
        foreach (string line in actions.Split('\n'))
        {
            host.Run(line);
        }
    }

    public static T Get<T>(string path)
    {
        return Host.Find(path).GetComponent<T>();
    }

    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
        {
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }
        foreach (string folder in Directory.GetDirectories(from))
        {
            Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }
}
