// The host that stands in for the engine's part: registers the scenes, loads "mainMenu", runs the
// frames in real time at 60 a second and runs the commands read from standard input, one a line.
// HOST_REALTIME=0 runs the frames as fast as they go (scripted runs). It ends on "quit", at the
// end of the input, or when the game called Application.Quit. An argument names the first scene.
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = System.Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        Host.realTime = System.Environment.GetEnvironmentVariable("HOST_REALTIME") != "0";
        Host.echo = System.Console.IsInputRedirected;
        Scenes.Register();
        Engine.LoadScene(args.Length > 0 ? args[0] : "mainMenu");
        while (!Engine.quitRequested)
        {
            if (lines.TryTake(out string line)) { if (!Host.Execute(line)) break; }
            else if (lines.IsCompleted) break;
            else Host.Frame();
        }
    }
}
