// Stand-in for iTween: MoveTo as a component on the moved object that moves it over frames (after a delay, by time or speed, linear, optional loops) and calls the onstart/oncomplete methods by name on it; Stop cancels without the completion call.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }
    public enum LoopType { none, loop, pingPong }

    string type;
    string tweenName;
    Vector3 from, to;
    bool isLocal, ignoreTimeScale, running, stopped;
    float time, speed, delay, elapsed;
    LoopType loopType;
    string onStart, onComplete;
    object onStartParams, onCompleteParams;

    // Moves the object to args["position"] over args["time"] seconds (or at args["speed"] units a
    // second) after args["delay"]; a new move replaces the object's running move.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Stop(target, "move");
        iTween t = target.AddComponent<iTween>();
        t.type = "move";
        t.tweenName = args["name"] as string ?? "";
        t.to = args["position"] is Vector3 p ? p : Vector3.zero;
        t.isLocal = args["islocal"] is bool local && local;
        t.ignoreTimeScale = args["ignoretimescale"] is bool ignore && ignore;
        t.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        t.speed = args.ContainsKey("speed") ? Convert.ToSingle(args["speed"]) : 0f;
        t.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        t.loopType = args["looptype"] is LoopType l ? l : args["looptype"] is string s && Enum.TryParse(s, true, out LoopType ls) ? ls : LoopType.none;
        t.onStart = args["onstart"] as string;
        t.onStartParams = args["onstartparams"];
        t.onComplete = args["oncomplete"] as string;
        t.onCompleteParams = args["oncompleteparams"];
    }

    // Stops the object's tweens of that type ("move") or name, without their completion call.
    public static void Stop(GameObject target, string type)
    {
        if (!target) return;
        foreach (iTween t in target.GetComponents<iTween>())
            if (!t.stopped && (t.type == type || t.tweenName == type)) t.Cancel();
    }

    // The object's running tweens (tests wait for 0).
    public static int Count(GameObject target)
    {
        int n = 0;
        if (target) foreach (iTween t in target.GetComponents<iTween>()) if (!t.stopped) n++;
        return n;
    }

    void Cancel()
    {
        stopped = true;
        Destroy(this);
    }

    Vector3 Position
    {
        get { return isLocal ? transform.localPosition : transform.position; }
        set { if (isLocal) transform.localPosition = value; else transform.position = value; }
    }

    void Update()
    {
        if (stopped) return;
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!running)
        {
            if (elapsed < delay) return;
            elapsed -= delay;
            running = true;
            from = Position;
            if (speed > 0f) time = Vector3.Distance(from, to) / speed;
            Call(onStart, onStartParams);
            if (stopped) return;
        }
        float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
        Position = Vector3.Lerp(from, to, t);
        if (t < 1f) return;
        if (loopType == LoopType.none) Cancel();
        else
        {
            elapsed = 0f;
            if (loopType == LoopType.pingPong) { Vector3 x = from; from = to; to = x; }
            else Position = from;
        }
        Call(onComplete, onCompleteParams);
    }

    void Call(string method, object value)
    {
        if (string.IsNullOrEmpty(method)) return;
        if (value == null) gameObject.SendMessage(method);
        else gameObject.SendMessage(method, value);
    }
}
