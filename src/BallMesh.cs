/// <summary>
/// Serializable data grouping a ball's object, renderer, texture and last-loaded material string.
/// </summary>
[System.Serializable()]
public class BallMesh
{
    public UnityEngine.GameObject myMesh;
    public UnityEngine.MeshRenderer myRenderer;
    public UnityEngine.Texture myMaterial;
    public string myLastLoadedMaterial = string.Empty;
}
