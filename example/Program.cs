// The host's part: starts the stand-in servers, builds the first scene's objects (what a scene
// file would hold) with their inspector settings, and runs frames, printing the log.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        // The stand-in servers keep their state in memory only, so a run starts as a new
        // install unless GAME_DATA_DIR names a folder to keep.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-data", Guid.NewGuid().ToString("N")));
        Scene.Build();
        Debug.Log("Example: first scene built; running " + frames + " frames");
        EngineHost.Run(frames);
        Debug.Log("Example: done at frame " + Time.frameCount);
        Scene.Backend.Stop();
        Scene.SdkServer.Stop();
        Scene.Pictures.Stop();
        return 0;
    }
}
