// The host's part: builds the first scene's objects (what a scene file would hold), sets their
// inspector settings and runs frames, printing the log.
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        Debug.Log("Example: running " + frames + " frames");
        EngineHost.Run(frames);
        Debug.Log("Example: done at frame " + Time.frameCount);
        return 0;
    }
}
