// Stand-in for GoKit: tweens of float properties and Transform scale, and chains of tweens and delays, driven once a frame by a hidden driver object; linear easing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum GoUpdateType { Update, TimeScaleIndependentUpdate }

// The tweens being driven. Go.to starts one (unless made paused); a tween made with new, or a
// chain, is driven from its first play/restart call.
public static class Go
{
    static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
    static GoDriver driver;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween t = new GoTween(target, duration, config);
        if (!config.paused) t.play();
        return t;
    }

    internal static void Add(AbstractGoTween t)
    {
        if (!driver)
        {
            tweens.Clear();
            GameObject go = new GameObject("GoKit");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<GoDriver>();
        }
        if (!tweens.Contains(t)) tweens.Add(t);
    }

    internal static void Remove(AbstractGoTween t) { tweens.Remove(t); }

    internal static void Tick()
    {
        foreach (AbstractGoTween t in tweens.ToList())
        {
            if (t.TargetGone()) { tweens.Remove(t); continue; }
            float dt = t.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            t.Tick(dt);
        }
    }

    internal static void Clear() { tweens.Clear(); }
}

internal class GoDriver : MonoBehaviour
{
    void Update() { Go.Tick(); }
    void OnDestroy() { Go.Clear(); }
}

public class GoTweenConfig
{
    internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
    internal bool paused;
    internal GoUpdateType updateType;
    internal Action<AbstractGoTween> onCompleteHandler, onStartHandler;

    // Tweens a float property or field of the target, found by name.
    public GoTweenConfig floatProp(string propertyName, float endValue)
    {
        properties.Add(new GoFloatProperty(propertyName, endValue));
        return this;
    }
    public GoTweenConfig scale(Vector3 endValue) { return scale(endValue, false); }
    public GoTweenConfig scale(Vector3 endValue, bool isRelative)
    {
        properties.Add(new GoScaleProperty(endValue, isRelative));
        return this;
    }
    public GoTweenConfig onComplete(Action<AbstractGoTween> handler) { onCompleteHandler = handler; return this; }
    public GoTweenConfig onStart(Action<AbstractGoTween> handler) { onStartHandler = handler; return this; }
    public GoTweenConfig setUpdateType(GoUpdateType type) { updateType = type; return this; }
    public GoTweenConfig startPaused() { paused = true; return this; }
}

// Time runs from 0 to duration (or back when played backwards); reaching the end calls the
// completion handler and, with autoRemoveOnComplete, stops driving the tween.
public abstract class AbstractGoTween
{
    enum State { Paused, Running, Complete, Destroyed }
    State state = State.Paused;
    float position;
    bool reversed, began;
    internal Action<AbstractGoTween> onCompleteHandler, onStartHandler;
    internal GoUpdateType updateType;

    public int id { get; set; }
    public bool autoRemoveOnComplete { get; set; } = true;
    public float duration { get; protected set; }

    public void setOnCompleteHandler(Action<AbstractGoTween> handler) { onCompleteHandler = handler; }

    public void play() { Run(reversed); }
    public void playForward() { Run(false); }
    public void playBackwards() { Run(true); }
    public void restart() { restart(true); }
    /// <summary>
    /// This stub ignores skipDelay because it has no tween delays; in GoKit the flag decides
    /// whether a restarted tween waits out its delay again.
    /// </summary>
    public void restart(bool skipDelay)
    {
        if (state == State.Destroyed) return;
        ResetRun();
        GoTo(reversed ? duration : 0f);
        Run(reversed);
    }
    // Back to the start and paused.
    public void rewind()
    {
        if (state == State.Destroyed) return;
        ResetRun();
        GoTo(reversed ? duration : 0f);
        state = State.Paused;
    }
    public void destroy()
    {
        state = State.Destroyed;
        Go.Remove(this);
    }

    void Run(bool backwards)
    {
        if (state == State.Destroyed) return;
        if (state == State.Complete || reversed != backwards) began = false;
        reversed = backwards;
        state = State.Running;
        Go.Add(this);
    }

    void Begin()
    {
        began = true;
        Prepare();
        if (onStartHandler != null) onStartHandler(this);
    }

    void Finish()
    {
        position = reversed ? 0f : duration;
        GoTo(position);
        state = State.Complete;
        if (autoRemoveOnComplete) Go.Remove(this);
        if (onCompleteHandler != null) onCompleteHandler(this);
    }

    void ResetRun()
    {
        began = false;
        position = reversed ? duration : 0f;
    }

    internal void Tick(float dt)
    {
        if (state != State.Running) return;
        if (!began) Begin();
        position = Mathf.Clamp(position + (reversed ? -dt : dt), 0f, duration);
        if (reversed ? position <= 0f : position >= duration) Finish();
        else GoTo(position);
    }

    internal virtual bool TargetGone() { return false; }
    // Captures start values (once).
    internal abstract void Prepare();
    // Applies the values at that time.
    internal abstract void GoTo(float time);
}

public class GoTween : AbstractGoTween
{
    readonly object target;
    readonly List<GoTweenProperty> properties;
    bool prepared;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        properties = config.properties.ToList();
        onCompleteHandler = config.onCompleteHandler;
        onStartHandler = config.onStartHandler;
        updateType = config.updateType;
    }

    internal override bool TargetGone() { return target is UnityEngine.Object o && !o; }

    internal override void Prepare()
    {
        if (prepared) return;
        prepared = true;
        foreach (GoTweenProperty p in properties) p.Prepare(target);
    }

    internal override void GoTo(float time)
    {
        if (!prepared || TargetGone()) return;
        float t = duration <= 0f ? 1f : Mathf.Clamp01(time / duration);
        foreach (GoTweenProperty p in properties) p.Apply(target, t);
    }
}

// Tweens and delays one after another; each tween's start and completion handlers are called as
// the chain passes it.
public class GoTweenChain : AbstractGoTween
{
    class Item
    {
        public float start;
        public float length;
        public AbstractGoTween tween;
        public bool begun, done;
    }

    readonly List<Item> items = new List<Item>();

    public GoTweenChain append(AbstractGoTween tween)
    {
        Go.Remove(tween);
        items.Add(new Item { start = duration, length = tween.duration, tween = tween });
        duration += tween.duration;
        return this;
    }

    public GoTweenChain appendDelay(float delay)
    {
        items.Add(new Item { start = duration, length = delay });
        duration += delay;
        return this;
    }

    internal override void Prepare()
    {
        foreach (Item i in items) i.begun = i.done = false;
    }

    // Forward: runs every tween up to the time, calling its handlers as it starts and ends.
    // At 0: puts the tweens that have run back at their start values.
    internal override void GoTo(float time)
    {
        if (time <= 0f)
        {
            foreach (Item i in Enumerable.Reverse(items))
                if (i.tween != null) i.tween.GoTo(0f);
            foreach (Item i in items) i.begun = i.done = false;
            return;
        }
        foreach (Item i in items)
        {
            if (i.start > time) break;
            if (i.tween == null || i.done) continue;
            if (!i.begun)
            {
                i.begun = true;
                i.tween.Prepare();
                if (i.tween.onStartHandler != null) i.tween.onStartHandler(i.tween);
            }
            i.tween.GoTo(Math.Min(time - i.start, i.length));
            if (time - i.start >= i.length)
            {
                i.done = true;
                if (i.tween.onCompleteHandler != null) i.tween.onCompleteHandler(i.tween);
            }
        }
    }
}

internal abstract class GoTweenProperty
{
    internal abstract void Prepare(object target);
    internal abstract void Apply(object target, float t);
}

internal class GoFloatProperty : GoTweenProperty
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    readonly string name;
    readonly float end;
    float start;

    internal GoFloatProperty(string name, float end) { this.name = name; this.end = end; }

    internal override void Prepare(object target)
    {
        PropertyInfo p = target.GetType().GetProperty(name, Flags);
        start = Convert.ToSingle(p != null ? p.GetValue(target) : target.GetType().GetField(name, Flags).GetValue(target));
    }

    internal override void Apply(object target, float t)
    {
        float v = start + (end - start) * t;
        PropertyInfo p = target.GetType().GetProperty(name, Flags);
        if (p != null) p.SetValue(target, v);
        else target.GetType().GetField(name, Flags).SetValue(target, v);
    }
}

internal class GoScaleProperty : GoTweenProperty
{
    readonly Vector3 value;
    readonly bool relative;
    Vector3 start, end;

    internal GoScaleProperty(Vector3 value, bool relative) { this.value = value; this.relative = relative; }

    static Transform TransformOf(object target) { return target as Transform ?? ((Component)target).transform; }

    internal override void Prepare(object target)
    {
        start = TransformOf(target).localScale;
        end = relative ? start + value : value;
    }

    internal override void Apply(object target, float t) { TransformOf(target).localScale = Vector3.Lerp(start, end, t); }
}
