using System;
using System.IO;
using UnityEngine;
using Xunit;

// Base of area H's tests: puts back the input, physics and screen that a test arranged.
public abstract class H_Base : GameTest
{
    public override void Dispose()
    {
        Screen.width = 1280;
        Screen.height = 720;
        Input.heldKeys.Clear();
        Input.mouseButtonReleased = false;
        Physics.arrangedHit = null;
        Event.current = new Event();
        base.Dispose();
    }

    protected static void Near(float expected, float actual)
    {
        Assert.InRange(actual, expected - 0.001f, expected + 0.001f);
    }

    protected static void Near(Vector3 expected, Vector3 actual)
    {
        Near(expected.x, actual.x);
        Near(expected.y, actual.y);
        Near(expected.z, actual.z);
    }
}
