/*
 * Checks per-frame motion scripts over frames of 0.1 s: AnimateUV and ObjectAnimation on plain
 * renderers, and the rotateme and rotatemeuv pair built by Ball. Ball makes its collider
 * Physics.arrangedHit, so a mouse-down counts as a hit on the ball. Gui sets Event.current before
 * sending OnGUI, so the scripts see a drag or press. H_Base's Dispose resets the event, the hit
 * and the mouse-release flag.
 */
using UnityEngine;
using Xunit;

// H9: cosmetic motion over frames of 0.1 s, and the drag and press that steer the ball preview.
public class H_MotionTests : H_Base
{
    [Fact]
    public void UvAndRotationAnimationsMoveEachFrame()
    {
        GameObject floor = Scene.Inactive("Floor", null);
        floor.AddComponent<MeshRenderer>();
        floor.AddComponent<AnimateUV>().offset = new Vector2(0.25f, 0.5f);
        floor.SetActive(true);
        GameObject crowd = Scene.Inactive("Crowd", null);
        crowd.AddComponent<MeshRenderer>();
        ObjectAnimation motion = crowd.AddComponent<ObjectAnimation>();
        motion.rotationSpeedX = 10f;
        motion.rotationSpeedY = -10f;
        motion.uvOffsetU = 0.5f;
        motion.uvSpeedU = -4f;
        crowd.SetActive(true);

        EngineHost.Run(2, 0.1f);

        Vector2 floorOffset = floor.GetComponent<Renderer>().material.GetTextureOffset("_MainTex");
        Near(new Vector3(0.25f, 0.5f, 0f), new Vector3(floorOffset.x, floorOffset.y, 0f));
        // Two frames are 0.2 s, so the rotation is 10 × 0.2 = 2 on x and −10 × 0.2 = −2 on y.
        Near(new Vector3(2f, -2f, 0f), crowd.transform.localEulerAngles);
        Near(0.3f, crowd.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x);
    }

    /// <summary>
    /// Both scripts share the same GUI camera. The layer passed in decides whether a mouse-down
    /// stops the ball.
    /// </summary>
    static GameObject Ball(int layer)
    {
        GameObject ball = Scene.Inactive("Ball", null);
        ball.layer = layer;
        Physics.arrangedHit = ball.AddComponent<BoxCollider>();
        ball.AddComponent<MeshRenderer>();
        rotateme spin = ball.AddComponent<rotateme>();
        spin.myNormalSpeed = 10f;
        spin.myDecreaseSpeed = 10f;
        spin.myMaxAdditionalSpeed = 12f;
        spin.myMovementMultiplier = 2f;
        spin.myGUICamera = new GameObject("Camera").AddComponent<Camera>();
        rotatemeuv scroll = ball.AddComponent<rotatemeuv>();
        scroll.myNormalSpeed = 4f;
        scroll.myGUICamera = spin.myGUICamera;
        ball.SetActive(true);
        return ball;
    }

    static void Gui(GameObject ball, EventType type, float dx)
    {
        Event.current = new Event { type = type, delta = new Vector2(dx, 0f) };
        ball.SendMessage("OnGUI");
    }

    // Idle: normal speed; a drag to the right turns it the other way with extra speed, capped
    // and decaying; the UV copy scrolls and wraps above 1.
    [Fact]
    public void DragSteersTheBallPreview()
    {
        GameObject ball = Ball(8);
        EngineHost.Run(3, 0.1f);
        // Idle for 0.3 s, the ball turns 10 × 0.3 = 3 degrees. The UV offset moves 4 × 0.3 = 1.2
        // and wraps to 0.2.
        Near(3f, ball.transform.localEulerAngles.y);
        Near(0.2f, ball.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x);

        Gui(ball, EventType.MouseDrag, 10f);
        EngineHost.Run(2, 0.1f);

        // -(10 + 19) * 0.1 - (10 + 11) * 0.1
        Near(3f - 5f, ball.transform.localEulerAngles.y);
        // The UV copy only reverses at its normal speed: 4 × 0.2 = 0.8 back from 0.2, with no
        // extra speed.
        Near(0.2f - 0.8f, ball.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x);
    }

    // A press on the ball (layer 9 only) stops it until the mouse button is released.
    [Fact]
    public void PressStopsTheBallUntilRelease()
    {
        GameObject ball = Ball(8);
        Gui(ball, EventType.MouseDown, 0f);
        EngineHost.Step(0.1f);
        // On layer 8, a mouse-down does not stop the ball, which still turns 10 × 0.1 = 1 degree
        // in one frame.
        Near(1f, ball.transform.localEulerAngles.y);

        ball.layer = 9;
        Gui(ball, EventType.MouseDown, 0f);
        EngineHost.Run(2, 0.1f);
        // On layer 9, the ball stays at 1 degree over both frames.
        Near(1f, ball.transform.localEulerAngles.y);

        Input.mouseButtonReleased = true;
        EngineHost.Run(2, 0.1f);
        // The two frames after the release add only 1 degree, one frame's worth at normal speed.
        Near(2f, ball.transform.localEulerAngles.y);
    }
}
