// Stand-in for the Mixpanel plug-in: only its static coroutine runner, on a hidden host object made on demand.
using System.Collections;
using UnityEngine;

public static class Mixpanel
{
    class Host : MonoBehaviour { }

    static Host host;

    public static Coroutine StartCoroutine(IEnumerator routine)
    {
        if (host == null) host = new GameObject("Mixpanel").AddComponent<Host>();
        return host.StartCoroutine(routine);
    }
}
