// Stand-in for MasterAudio: records the sounds played and stopped and the playlist clips asked for, and holds the volumes; nothing is heard.
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public static class MasterAudio
{
    // Every call, oldest first.
    public static readonly List<SoundCall> Calls = new List<SoundCall>();

    public static string LastSoundPlayed { get; private set; }
    public static float MasterVolumeLevel { get; set; } = 1f;
    public static float PlaylistMasterVolume { get; set; } = 1f;

    public static bool PlaySound(string soundGroupName)
    {
        Calls.Add(new SoundCall(SoundCallKind.Play, soundGroupName));
        LastSoundPlayed = soundGroupName;
        return true;
    }

    public static void StopAllOfSound(string soundGroupName)
    {
        Calls.Add(new SoundCall(SoundCallKind.Stop, soundGroupName));
    }

    public static void TriggerPlaylistClip(string clipName)
    {
        Calls.Add(new SoundCall(SoundCallKind.PlaylistClip, clipName));
    }
}

namespace DarkTonic.MasterAudio
{
    public enum SoundCallKind { Play, Stop, PlaylistClip }

    // One recorded MasterAudio call: what was asked and for which sound or clip.
    public sealed class SoundCall
    {
        public SoundCall(SoundCallKind kind, string name) { Kind = kind; Name = name; }
        public SoundCallKind Kind { get; }
        public string Name { get; }
        public override string ToString() { return Kind + " " + Name; }
    }
}
