using UnityEngine;

// The game's Branch glue, on the object tagged "branch_object": the deep-link data the app was
// opened with, as JSON; null until a link arrives.
public class MyBranchScript : MonoBehaviour
{
    public static string branchLinkPropertiesJSON;
    public static string branchUniversalObjectJSON;
}
