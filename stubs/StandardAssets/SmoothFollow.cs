// Stand-in for the standard assets' camera-follow script: an empty component (the project only looks it up).
using UnityEngine;

public class SmoothFollow : MonoBehaviour { }
