// Stand-in for NGUI (2.x) panels, layout and camera: clip ranges, a grid that lays its children out in a column, a draggable panel that counts its calls, a spring that moves a panel to a target over frames, and the last hit of the UI camera.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    // Centre x, y and size x, y of the clipped area.
    public Vector4 clipRange { get; set; }
}

// Counts its calls (the stand-in has no content bounds to scroll).
public class UIDraggablePanel : MonoBehaviour
{
    public int resetPositionCount;
    public int updateScrollbarsCount;

    public void ResetPosition() { resetPositionCount++; }
    public void UpdateScrollbars(bool recalculateBounds) { updateScrollbarsCount++; }
}

// Lays the active children out top to bottom, cellHeight apart, in their hierarchy order.
public class UIGrid : MonoBehaviour
{
    public float cellHeight = 200f;
    public int repositionCount;

    public void Reposition()
    {
        repositionCount++;
        int row = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(0f, -cellHeight * row, child.localPosition.z);
            row++;
        }
    }
}

// Moves its object's local position to target a bit each frame (faster with a higher strength),
// shifting the panel's clip range the other way so the clipped window stays put; snaps and
// disables itself when close.
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (!sp) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        float k = 1f - (float)System.Math.Exp(-strength * Time.unscaledDeltaTime);
        Vector3 after = Vector3.Distance(before, target) < 0.01f ? target : before + (target - before) * k;
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel)
        {
            Vector4 clip = panel.clipRange;
            clip.x -= after.x - before.x;
            clip.y -= after.y - before.y;
            panel.clipRange = clip;
        }
        if (after == target) enabled = false;
    }
}

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera;
}

public class UICamera : MonoBehaviour
{
    // What the last touch or click hit; hosts and tests set it before sending a click.
    public static RaycastHit lastHit;
}
