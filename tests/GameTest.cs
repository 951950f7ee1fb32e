using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: each test starts from a fresh engine, a fresh data folder and the game's
// static state as at process start (the game keeps its singletons in statics).
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir;

    protected GameTest()
    {
        EngineHost.Reset();
        DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        ResetStatics(typeof(InitHandler).Assembly);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
    }

    // Builds the first scene as the start does.
    protected static void StartGame()
    {
        Scene.Build();
        EngineHost.Step();
    }

    // Runs frames until the condition holds. A frame lasts at least a millisecond of real time
    // here, so that the stand-in servers' replies can arrive.
    protected static void Until(Func<bool> condition, int frames = 3000, float deltaTime = EngineHost.DefaultDeltaTime)
    {
        EngineHost.RunUntil(() => condition() || Pause(), frames, deltaTime);
        Assert.True(condition(), "not reached within " + frames + " frames");
    }

    static bool Pause()
    {
        Thread.Sleep(1);
        return false;
    }

    protected static Player ThePlayer { get { return RootSingleton.instance.CurrentPlayer; } }
    protected static PlayMakerFSM Flow(GUI_FlowFsm flow) { return Scene.Flows[flow]; }
    protected static void Send(PMMessageType type, object data = null) { Postmaster.GetInstance().SendMessage(type, data); }
    protected static void Tap(Component button) { button.gameObject.SendMessage("OnClick"); }
    protected static bool Shown(PopUpScreen screen) { return Scene.Popups[screen].gameObject.activeSelf; }

    // The lines logged while the action runs.
    protected static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    // The payloads of every message of the type sent from now on.
    protected static List<object> Watch(PMMessageType type)
    {
        List<object> seen = new List<object>();
        Postmaster.GetInstance().AddSubsriber(m => seen.Add(m.UserData), type);
        return seen;
    }

    // The game's static fields as they were before the first test, collections with their contents.
    static List<(FieldInfo field, object value)> initial;

    static void ResetStatics(Assembly game)
    {
        if (initial == null)
        {
            initial = new List<(FieldInfo, object)>();
            foreach (Type t in game.GetTypes().Where(t => !t.ContainsGenericParameters))
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral) initial.Add((f, Copy(f.GetValue(null))));
        }
        foreach (var (field, value) in initial)
        {
            object current = field.GetValue(null);
            if (field.IsInitOnly)
            {
                if (current is IList list && !(current is Array)) { list.Clear(); foreach (object o in (IList)value) list.Add(o); }
                else if (current is IDictionary dict) { dict.Clear(); foreach (DictionaryEntry e in (IDictionary)value) dict.Add(e.Key, e.Value); }
            }
            else field.SetValue(null, Copy(value));
        }
    }

    static object Copy(object value)
    {
        if (value is IList list && !(value is Array))
        {
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (object o in list) copy.Add(o);
            return copy;
        }
        if (value is IDictionary dict)
        {
            var copy = (IDictionary)Activator.CreateInstance(value.GetType());
            foreach (DictionaryEntry e in dict) copy.Add(e.Key, e.Value);
            return copy;
        }
        return value;
    }
}
