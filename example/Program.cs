// The host's part: starts the stand-in servers, builds the first scene's objects (what a scene
// file would hold) with their inspector settings, and runs frames, printing the log.
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        Scene.Build();
        Debug.Log("Example: first scene built; running " + frames + " frames");
        EngineHost.Run(frames);
        Debug.Log("Example: done at frame " + Time.frameCount);
        Scene.Backend.Stop();
        Scene.SdkServer.Stop();
        return 0;
    }
}
