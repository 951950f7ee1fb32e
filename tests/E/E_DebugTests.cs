/*
 * Builds the benchmark's shooting controller and the debug camera by hand and checks them over
 * counted engine steps, with mouse and wheel input set through the test Input class. The benchmark
 * controller is found by name in BallController's assembly. It is wired up while its object is
 * inactive, so its ball, hoop and aiming references are in place before it first runs.
 */
using System;
using UnityEngine;
using Xunit;

// E19, E20: the benchmark's self-shooting controller and the debug camera.
public class E_DebugTests : E_Base
{
    // E19: shooting on, the benchmark controller shoots a ball from its fixed spot every 3 s.
    [Fact]
    public void BenchmarkShootsEveryThreeSeconds()
    {
        StartGame();
        Scene.LoadCourt(null);
        EngineHost.Step();
        GameObject go = Scene.Inactive("Benchmark", null);
        BallController bench = (BallController)go.AddComponent(typeof(BallController).Assembly.GetType("BenchmarkBallController"));
        bench.myBallPrefab = Scene.CourtScene.transform.Find("Ball").gameObject;
        bench.myHoop = Scene.Balls.myHoop;
        bench.myAimingController = Scene.Balls.myAimingController;
        go.SetActive(true);
        EngineHost.Step();
        bench.StartGame();

        // There is no ball after 90 steps and one after 10 more, at x = -4.6. Another 95 steps
        // give a different ball.
        EngineHost.Run(90);
        Assert.Null(bench.GetLastBall());
        EngineHost.Run(10);
        Ball first = bench.GetLastBall();
        Assert.Equal(-4.6f, first.transform.position.x, 3);
        EngineHost.Run(95);
        Assert.NotEqual(first, bench.GetLastBall());
    }

    // E20: dragging pans the camera by the mouse's movement; the wheel zooms to the limit.
    [Fact]
    public void DebugCameraPansAndZooms()
    {
        GameObject go = new GameObject("DebugCamera");
        go.transform.position = new Vector3(0f, 10f, 0f);
        SimpleCameraController controller = go.AddComponent<SimpleCameraController>();
        controller.maxIn = 5f;
        controller.maxOut = 20f;
        Input.mouseButtonHeld = true;
        Input.mousePosition = new Vector3(100f, 100f, 0f);
        // The first held step records the mouse but moves nothing: x and z stay at zero.
        EngineHost.Step();
        Assert.Equal(Vector3.zero, new Vector3(go.transform.position.x, 0f, go.transform.position.z));
        Input.mousePosition = new Vector3(130f, 100f, 0f);
        EngineHost.Step();
        // Moving the mouse 30 px right moves the camera 1 unit left.
        Assert.Equal(-1f, go.transform.position.x, 3);
        Input.mouseButtonHeld = false;

        // One step of wheel input starts a zoom that goes on after the axis is cleared. y is 10 −
        // 10/3 after 10 steps and rests at maxIn, 5, after 20 more.
        Input.axes["Mouse ScrollWheel"] = 0.1f;
        EngineHost.Step();
        Input.axes.Clear();
        EngineHost.Run(10);
        Assert.Equal(10f - 10f / 3f, go.transform.position.y, 3);
        EngineHost.Run(20);
        Assert.Equal(5f, go.transform.position.y);
    }
}
