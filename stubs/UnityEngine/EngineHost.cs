// Stand-in for Unity's player loop: the frame loop that the example and the tests drive, with Time, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One frame: posted actions and timers, Start, FixedUpdate, Update, Invoke, coroutines,
    // LateUpdate, end-of-frame coroutines, then the objects destroyed during the frame.
    public static class EngineHost
    {
        public const float DefaultDeltaTime = 1f / 30f;
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<Task> requests = new List<Task>();

        class Timer
        {
            public float due, rate;
            public Action action;
            public MonoBehaviour owner;
        }

        public static void Step() { Step(DefaultDeltaTime); }
        public static void Step(float deltaTime)
        {
            // Objects destroyed between frames (e.g. in Awake while the host builds a scene) go
            // before the frame, so they get no Start or Update.
            DestroyQueued();
            AwaitRequests(deltaTime);
            Time.Advance(deltaTime);
            foreach (Action a in TakePosted()) Guard(a);
            foreach (Timer t in timers.ToList())
            {
                if (!timers.Contains(t) || t.due > Time.time) continue;
                if (t.rate > 0f) t.due += t.rate; else timers.Remove(t);
                if (t.owner is object && !t.owner) { timers.Remove(t); continue; }
                Guard(t.action);
            }
            foreach (Behaviour b in Running())
            {
                if (b.started || !b.isActiveAndEnabled || !b) continue;
                b.started = true;
                Messages.Call(b, "Start", null, false);
            }
            Broadcast("FixedUpdate");
            Broadcast("Update");
            ResumeRoutines(false);
            Broadcast("LateUpdate");
            ResumeRoutines(true);
            DestroyQueued();
        }

        // Destroys the queued objects, and those that their OnDestroy queues in turn.
        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                List<Object> queued = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (Object o in queued) o.DestroyNow();
            }
        }

        // Runs frames until the condition holds or the budget is spent; returns the frames run.
        public static int RunUntil(Func<bool> condition, int maxFrames = 3000, float deltaTime = DefaultDeltaTime)
        {
            int frames = 0;
            while (frames < maxFrames && !condition())
            {
                Step(deltaTime);
                frames++;
            }
            return frames;
        }

        public static void Run(int frames, float deltaTime = DefaultDeltaTime)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        // Runs an action at the start of the next frame (stand-ins use it for their callbacks).
        public static void Post(Action action) { lock (posted) posted.Add(action); }

        // Runs an action once the given game time has passed.
        public static void After(float seconds, Action action)
        {
            timers.Add(new Timer { due = Time.time + seconds, action = action });
        }

        // Destroys every object and clears the loop, Time and PlayerPrefs held in memory.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.live.Where(g => g.transform.parent == null).ToList()) go.DestroyNow();
            destroyQueue.Clear();
            routines.Clear();
            timers.Clear();
            lock (posted) posted.Clear();
            lock (requests) requests.Clear();
            Time.Reset();
            PlayerPrefs.Forget();
        }

        // A web request in flight: while one is, a frame lasts its time in real time too, as on a
        // device, so that the game's own timeouts (counted in frames or game time) mean what they
        // say; with none in flight, frames run at once.
        internal static void Track(Task request) { lock (requests) requests.Add(request); }

        static void AwaitRequests(float seconds)
        {
            Task[] pending;
            lock (requests)
            {
                requests.RemoveAll(t => t.IsCompleted);
                pending = requests.ToArray();
            }
            if (pending.Length > 0) Task.WaitAny(pending, TimeSpan.FromSeconds(seconds));
        }

        static List<Action> TakePosted()
        {
            lock (posted)
            {
                var list = posted.ToList();
                posted.Clear();
                return list;
            }
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static IEnumerable<Behaviour> Running()
        {
            return GameObject.live.ToList().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.ToList()).OfType<Behaviour>().Where(b => b.awoken).ToList();
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in Running())
                if (b.isActiveAndEnabled && b && b.started && Messages.Has(b, message)) Messages.Call(b, message, null, false);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            Coroutine c = new Coroutine { owner = owner, methodName = method };
            if (routine == null) { c.done = true; return c; }
            c.stack.Push(routine);
            owner.routines.Add(c);
            routines.Add(c);
            c.Advance();
            return c;
        }

        internal static void Finish(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
            if (c.owner != null) c.owner.routines.Remove(c);
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToList())
                if (!c.done && (c.frame < Time.frameCount || endOfFrame) && (c.wait is WaitForEndOfFrame) == endOfFrame && c.Ready()) c.Advance();
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            timers.Add(new Timer
            {
                due = Time.time + delay, rate = rate, owner = owner,
                action = () => Messages.Call(owner, method, null, false)
            });
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float waitUntil;
        internal bool done;
        // The frame it last ran in: one waiting for anything but the end of the frame resumes at
        // the earliest in the next frame.
        internal int frame;

        internal void Stop() { EngineHost.Finish(this); }

        internal bool Ready()
        {
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= waitUntil;
                case Coroutine c: return c.done;
                case WWW w: return w.isDone;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested first.
        internal void Advance()
        {
            frame = Time.frameCount;
            try
            {
                while (!done)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        if (stack.Count == 0) { Stop(); return; }
                        continue;
                    }
                    object current = top.Current;
                    if (current is IEnumerator nested) { stack.Push(nested); continue; }
                    wait = current;
                    if (current is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Stop();
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
