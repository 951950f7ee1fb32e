/*
 * One entry in the achievement list shows a title, a description and a star. It loads the earned
 * badge from Resources or falls back to the default texture, and shows its mesh only while it
 * overlaps the collider named AchievementTrigger. The screen calls SetCamera once, Setup on each
 * show and Unload on each hide.
 */
using UnityEngine;

public class AchievementPrefab : MonoBehaviour
{
    public UILabel myTitle;
    public UILabel myDescr;
    public GameObject myStar;
    public MeshRenderer myRenderer;
    private Texture myTexture;
    public Texture myDefaultTexture;

    public UIAnchor myLeftUIAnchor;
    public UIAnchor myRightUIAnchor;

    public void SetCamera(Camera aCamera)
    {
        myLeftUIAnchor.uiCamera = aCamera;
        myRightUIAnchor.uiCamera = aCamera;
    }

    public void Setup(string aTitle, string aDescr, string anImage, bool aHasBeenCompleted)
    {
        myTitle.text = aTitle;
        myDescr.text = aDescr;
        myStar.SetActive(aHasBeenCompleted);
        if(aHasBeenCompleted == true)
        {
            // The `as` cast yields null when the path holds no Texture, so the material is left
            // without a texture.
            myTexture = Resources.Load(anImage) as Texture; 
            myRenderer.material.mainTexture = myTexture;
        }
        else
        {
            myRenderer.material.mainTexture = myDefaultTexture;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.GetComponent<Collider>().name == "AchievementTrigger")
        {
            myRenderer.enabled = true;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.GetComponent<Collider>().name == "AchievementTrigger")
        {
            myRenderer.enabled = false;
        }
    }

    public void Unload()
    {
        if (myTexture != null)
        {
            // The material's reference is cleared before unloading so it does not point at a
            // released asset.
            myRenderer.material.mainTexture = null;
            Resources.UnloadAsset(myTexture);
        }
    }
}
